// Stand-in for the AdColony video-ad SDK. No zone has an ad unless a test's own call (MakeAdReady) makes one ready;
// showing a ready ad uses it up and reports it watched to the end on the next frame.
using System.Collections.Generic;

public static class AdColony
{
    public delegate void VideoFinishedDelegate(bool adShown);

    public static VideoFinishedDelegate OnVideoFinished;

    static readonly HashSet<string> readyZones = new HashSet<string>();

    /// <summary>For tests only: the zone has an ad to show.</summary>
    public static void MakeAdReady(string zoneId) { readyZones.Add(zoneId); }

    public static void Configure(string appVersion, string appId, params string[] zoneIds) { }

    public static bool IsVideoAvailable(string zoneId) { return readyZones.Contains(zoneId); }

    public static void ShowVideoAd(string zoneId)
    {
        bool shown = readyZones.Remove(zoneId);
        UnityEngine.Engine.Post(() => { if (OnVideoFinished != null) OnVideoFinished(shown); });
    }
}
