/*
 * Sends statistic updates and achievement unlocks to the server. The setters store the typed
 * values, and each send method checks its values, builds a ClientCommand from
 * GameManager.GM.commands and sends it through clientToServer.
 */
using UnityEngine;

public class SendAchievAndStatData : MonoBehaviour {
    private string statName;
    private string statValue;
    private string achievName;

    private void Awake()
    {
        statName = string.Empty;
        statValue = string.Empty;
        achievName = string.Empty;
    }

    public void SetStatName(string value)
    {
        statName = value;
    }

    public void SetStatValue(string value)
    {
        statValue = value;
    }

    public void SetAchievName(string value)
    {
        achievName = value;
    }

    public void SendUpdateStat()
    {
        if (string.IsNullOrEmpty(statName) || string.IsNullOrEmpty(statValue))
        {
            Logger.LogError("Statistic name or statistic value is null or empty !");
            return;
        }
        float floatValue = 0;
        // Parsing uses the current culture, so "1.5" fails where a comma is the decimal separator
        // and only the error is logged.
        if (float.TryParse(statValue, out floatValue))
        {
            ClientCommand clientCommand = GameManager.GM.commands.UpdateStat(statName, floatValue);
            GameManager.GM.clientToServer.SendCommand(clientCommand);
            Logger.LogWarning("Update Stat | " + statName + " | " + statValue);
            return;
        }
        Logger.LogError(statValue + " is not float !");
    }

    public void SendUnlockAchiev()
    {
        if (string.IsNullOrEmpty(achievName))
        {
            Logger.LogError("Achievement name is null or empty !");
            return;
        }
        // Only an empty name is rejected; any other text is sent as-is.
        ClientCommand clientCommand = GameManager.GM.commands.AchGet(achievName);
        GameManager.GM.clientToServer.SendCommand(clientCommand);
        Logger.LogWarning("Unlock Achiev | " + achievName);
    }
}
