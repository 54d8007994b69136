using UnityEngine;

/// <summary>
/// The bridge to the web page that hosts the web build: what the page is told is kept here, as
/// there is no page outside a browser.
/// </summary>
public static class GetUrlVar
{
    public static int isPlaying;
    public static string roomUrl;

    public static void SendIsPlaying(int playing)
    {
        isPlaying = playing;
    }

    public static void DisplayRoomURL(string roomIp)
    {
        roomUrl = roomIp;
        Logger.Log("Room URL: " + roomIp);
    }

    public static void OpenWindowFromUrl(string url)
    {
        Application.OpenURL(url);
    }
}
