/*
 * Each mode button sends a fixed mode name to GUAInterface, stores it in
 * playerSettings.globalDropdownValue and starts play through the entry point. Advanced instead
 * hides this screen and shows the master server client's menu panel. Settings are saved when the
 * screen is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModeScreen : MonoBehaviour
{
    [SerializeField] private EntryPoint entryPoint;
    [SerializeField] private MasterServerClient masterServerClient;

    private void OnDisable()
    {
        // Skips saving when the game manager or its settings are missing.
        if (GameManager.GM != null && GameManager.GM.playerSettings != null)
            GameManager.GM.playerSettings.Save();
    }

    public void StartSlitherMode()
    {
        StartMode("SLITHER");
    }

    public void StartCTFMode()
    {
        StartMode("CTF");
    }

    public void StartSoccerMode()
    {
        StartMode("SOCCER");
    }
    
    public void StartPaintMode()
    {
        StartMode("PAINT");
    }

    public void StartPayloadMode()
    {
        StartMode("PAYLOAD");
    }

    public void StartFFAMode()
    {
        StartMode("FFA");
    }
    public void StartTeamMode()
    {
        StartMode("TEAMS");
    }
    public void Advanced()
    {
        GUAInterface.SendScreenMode("ADVANCED");
        this.gameObject.SetActive(false);
        masterServerClient.menuPanel.SetActive(true);
    }

   


    private void StartMode(string mode)
    {
        GUAInterface.SendScreenMode(mode);

        // Stored before PlayGame is called, so the chosen mode is already in the settings when
        // play starts.
        GameManager.GM.playerSettings.globalDropdownValue = mode;
        this.entryPoint.PlayGame();
    }
}
