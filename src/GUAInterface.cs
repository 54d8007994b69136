/*
 * Static helpers that report game happenings to the shared Analytics.gua object, so callers need
 * no reference to it. Screen changes go out as screen hits prefixed "Screen: ". All other methods
 * send event hits: an event name, a text, and a number slot that holds -1 when there is none.
 */
using UnityEngine;

public class GUAInterface : MonoBehaviour
{
    #region SCREENS
    public static void ChangeScreen(string newScreenName)
    {
        Analytics.gua.sendAppScreenHit("Screen: " + newScreenName);
    }
    #endregion

    #region GAME SYSTEM

    public static void ChatMessage(string msg)
    {
        Analytics.gua.sendEventHit("ChatMessage:", msg, null, -1);
    }



    /// <summary>
    /// Unlike most events here, the ping fills the numeric slot instead of -1, with the ip as its
    /// text.
    /// </summary>
    public static void AveragePing(string ip, int ping)
    {
        Analytics.gua.sendEventHit("AveragePing:", ip, null, ping);
    }

    public static void OpenRoom(string roomName)
    {
        Analytics.gua.sendEventHit("OpenRoom:", roomName, null, -1);
    }

    /// <summary>
    /// The text is always the fixed "Play Time", so only the number differs between hits.
    /// </summary>
    public static void PlayTime(int playTime)
    {

        Analytics.gua.sendEventHit("PlayTime:", "Play Time", null, playTime);
    }

    public static void Logger(string text)
    {
        Analytics.gua.sendEventHit("Logger:", text, null, -1);
    }

    public static void LoadTime(string time)
    {
        Analytics.gua.sendEventHit("LoadTime:", time, null, -1);
    }

    public static void SendServerIP(string serverIP)
    {
        // Joins the local ProfilesManager.ip with the server's, so a local "A" and serverIP "B"
        // send "A -> B".
        string ipRatio = ProfilesManager.ip + " -> " + serverIP;
        Analytics.gua.sendEventHit("Server IP:", ipRatio, null, -1);
    }

	public static void SendRateButton(string buttonName)
	{
		Analytics.gua.sendEventHit("Rate Us Popup:",buttonName, null, -1);
	}

    public static void OpinionPost(string opinion)
    {
        Analytics.gua.sendEventHit("OpinionPost:", opinion, null, -1);
    }
    public static void PremiumRespawn(int mode)
    {
        // Modes 0, 1 and 2 become "coins", "ads" and "default"; any other mode keeps its digits,
        // so 5 sends "5".
        string value = mode.ToString();
        switch (mode)
        {
            case 0:
                value = "coins";
                break;
            case 1:
                value = "ads";
                break;
            case 2:
                value = "default";
                break;
        }
        Analytics.gua.sendEventHit("Premium Respawn:", value, null, -1);
    }

	public static void SendQuitValue(string value)
	{
		Analytics.gua.sendEventHit("Quit:", value, null, -1);
	}

    public static void SendNotificationReward(string reward)
    {
        Analytics.gua.sendEventHit("LocalNotificationReward:", reward, null, -1);
    }

    public static void SendScreenMode(string mode)
    {
        Analytics.gua.sendEventHit("ScreenMode:", mode, null, -1);
    }

    /// <summary>
    /// Both promotion popup events send the constant text "0"; only the event name tells them
    /// apart.
    /// </summary>
    public static void SendShowPromotionPopup()
    {
        Analytics.gua.sendEventHit("PromotionPopupShowed:", "0", null, -1);
    }

    public static void SendPromotionPopupPayment()
    {
        Analytics.gua.sendEventHit("PromotionPopupPayment", "0", null, -1);
    }
    #endregion
}
