/*
 * Sets up push notifications through Pushwoosh once per run. The first instance persists across
 * scenes and configures the plugin, while later copies destroy their GameObject. Configure sets
 * the app identifiers and attaches three handlers, which only log, before it requests
 * registration. The static helpers forward straight to the plugin singleton.
 */
using UnityEngine;

public class PushwooshNotification : MonoBehaviour {

    private static PushwooshNotification instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);

            Configure();
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public static void UnregisterForPushNotifications()
    {
        Pushwoosh.Instance.UnregisterForPushNotifications();
    }

    public static void ClearNotificationCenter()
    {
        Pushwoosh.Instance.ClearNotificationCenter();
    }

    private void Configure()
    {
        Pushwoosh.ApplicationCode = "XXXXX-XXXXX";
        Pushwoosh.GcmProjectNumber = "000000000000";

        Pushwoosh.Instance.OnRegisteredForPushNotifications += OnRegisteredForPushNotifications;
        Pushwoosh.Instance.OnFailedToRegisteredForPushNotifications += OnFailedToRegisteredForPushNotifications;
        Pushwoosh.Instance.OnPushNotificationsReceived += OnPushNotificationsReceived;

        // Requested after the handlers are attached, so the token or error callback has a
        // listener.
        Pushwoosh.Instance.RegisterForPushNotifications();
    }

    private void OnRegisteredForPushNotifications(string token)
    {
        Logger.Log("Received token: " + token);
    }

    private void OnFailedToRegisteredForPushNotifications(string error)
    {
        Logger.Log("Error ocurred while registering to push notifications: " + error);
    }

    private void OnPushNotificationsReceived(string payload)
    {
        Logger.Log("Received push notification: " + payload);
    }
}
