// Stand-ins for the SDKs the scripts call: Pushwoosh (push notifications), Vungle (video ads) and the Google
// Universal Analytics plugin. They record what they are asked; Vungle has no ad, and push registration succeeds
// with a token made here.
using System;
using System.Collections.Generic;

public class Pushwoosh
{
    public delegate void RegistrationSuccessHandler(string token);
    public delegate void RegistrationErrorHandler(string error);
    public delegate void NotificationHandler(string payload);

    public static string ApplicationCode;
    public static string GcmProjectNumber;

    static Pushwoosh instance;

    public static Pushwoosh Instance { get { return instance ?? (instance = new Pushwoosh()); } }

    public event RegistrationSuccessHandler OnRegisteredForPushNotifications;
    public event RegistrationErrorHandler OnFailedToRegisteredForPushNotifications;
    public event NotificationHandler OnPushNotificationsReceived;

    public bool Registered { get; private set; }
    public int ClearedCount { get; private set; }

    public void RegisterForPushNotifications()
    {
        Registered = true;
        string token = "push-" + ApplicationCode + "-" + UnityEngine.SystemInfo.deviceUniqueIdentifier;
        UnityEngine.Engine.Post(() => { if (OnRegisteredForPushNotifications != null) OnRegisteredForPushNotifications(token); });
    }

    public void UnregisterForPushNotifications() { Registered = false; }
    /// <summary>
    /// This only counts the calls, unlike the SDK, which clears the notifications shown.
    /// </summary>
    public void ClearNotificationCenter() { ClearedCount++; }
}

public class AdFinishedEventArgs : EventArgs
{
    public bool IsCompletedView { get; set; }
    public double TimeWatched { get; set; }
    public double TotalDuration { get; set; }
    public bool WasCallToActionClicked { get; set; }
}

public class Vungle
{
    public static event Action<bool> adPlayableEvent;
    public static event Action onAdStartedEvent;
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

    public static readonly List<string> AppIds = new List<string>();

    public static void init(string androidAppId, string iosAppId, string windowsAppId)
    {
        // Only the Android id is recorded, and the iOS and Windows ids are ignored.
        AppIds.Add(androidAppId);
        // This is raised at once, inside init and always with false, while the SDK raises it later
        // as ads load.
        if (adPlayableEvent != null) adPlayableEvent(false);
    }
}

public class GoogleUniversalAnalytics
{
    /// <summary>What was sent, one line a hit.</summary>
    public readonly List<string> Hits = new List<string>();

    public void sendAppScreenHit(string screenName) { Hits.Add("screen " + screenName); }

    public void sendEventHit(string category, string action, string label, int value)
    {
        Hits.Add("event " + category + " " + action + " " + label + " " + value);
    }
}

public class Analytics
{
    public static GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();
}
