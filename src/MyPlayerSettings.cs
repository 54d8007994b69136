/*
 * Holds the player's local options and account data and stores them as one JSON string under the
 * PlayerPrefs key PLAYER_SETTINGS. Init either reads that string, keeping field defaults for
 * absent keys, or on a first run moves values from older separate PlayerPrefs keys and writes the
 * JSON at once. Callers change the public fields and call Save to persist them.
 */
using UnityEngine;

public class MyPlayerSettings {
    /// <summary>
    /// The initial values below stay in effect whenever no saved value overrides them.
    /// </summary>
    public bool useRightHand;
    public bool rateDone;
    public bool muteSounds;
    public bool useMobileJoystick = true;
    public bool displayFps = true;
    public bool displayPing = true;
    public bool displayRadar = true;
    public string accountEmail = string.Empty;
    public string accountPassword = string.Empty;
    public string globalDropdownValue = "PAINT";
    public string remindRateTime = string.Empty;
    public string horn = "default";

    /// <summary>
    /// With no saved JSON, a random mode is chosen, then old single keys are moved over it and the
    /// result saved, so later starts always take the JSON path.
    /// </summary>
    public void Init() {
        if (PlayerPrefs.HasKey("PLAYER_SETTINGS")) {
            string json = PlayerPrefs.GetString("PLAYER_SETTINGS");
            JSONObject jsonObj = new JSONObject(json);
            DeserializeSettings(jsonObj);
            Logger.LogWarning("Deserialize Player Settings");
        } else {
            globalDropdownValue = GetRandomMode();
            Convert();
            Save();
        }
    }

    public void Save() {
        // Writes all twelve fields, so after one save every key is present for
        // DeserializeSettings.
        JSONObject jsonObj = new JSONObject(JSONObject.Type.OBJECT);
        jsonObj.AddField("mobile_joystick", useMobileJoystick);
        jsonObj.AddField("fps", displayFps);
        jsonObj.AddField("ping", displayPing);
        jsonObj.AddField("radar", displayRadar);
        jsonObj.AddField("account_email", accountEmail);
        jsonObj.AddField("account_password", accountPassword);
        jsonObj.AddField("global_dropdown_value", globalDropdownValue);
        jsonObj.AddField("rate_done", rateDone);
        jsonObj.AddField("remind_rate_time", remindRateTime);
        jsonObj.AddField("use_right_hand", useRightHand);
        jsonObj.AddField("mute_sounds", muteSounds);
        jsonObj.AddField("horn", horn);
        string json = jsonObj.Print();
        PlayerPrefs.SetString("PLAYER_SETTINGS", json);
        // PlayerPrefs.Save writes to storage right away instead of waiting for a normal quit.
        PlayerPrefs.Save();
        Logger.LogWarning("Save Player Settings");
    }

    /// <summary>
    /// Each field is read only if present, so saved JSON without, for example, horn keeps the
    /// default "default".
    /// </summary>
    private void DeserializeSettings(JSONObject json) {
        if (json.HasField("mobile_joystick")) {
            useMobileJoystick = json["mobile_joystick"].b;
        }

        if (json.HasField("fps")) {
            displayFps = json["fps"].b;
        }

        if (json.HasField("ping")) {
            displayPing = json["ping"].b;
        }

        if (json.HasField("radar")) {
            displayRadar = json["radar"].b;
        }

        if (json.HasField("account_email")) {
            accountEmail = json["account_email"].str;
        }

        if (json.HasField("account_password")) {
            accountPassword = json["account_password"].str;
        }

        if (json.HasField("global_dropdown_value")) {
            globalDropdownValue = json["global_dropdown_value"].str;
        }

        if (json.HasField("rate_done")) {
            rateDone = json["rate_done"].b;
        }

        if (json.HasField("remind_rate_time")) {
            remindRateTime = json["remind_rate_time"].str;
        }

        if (json.HasField("use_right_hand")) {
            useRightHand = json["use_right_hand"].b;
        }

        if (json.HasField("mute_sounds")) {
            muteSounds = json["mute_sounds"].b;
        }

        if (json.HasField("horn"))
        {
            horn = json["horn"].str;
        }
    }
    

    public void Convert() {

        // Each old key holds 1 for true; it is deleted after reading, so it is moved only once.
        if (PlayerPrefs.HasKey("USE_JOYSTICK")) {
            int joy = PlayerPrefs.GetInt("USE_JOYSTICK");
            useMobileJoystick = (joy == 1);
            PlayerPrefs.DeleteKey("USE_JOYSTICK");
        }

        if (PlayerPrefs.HasKey("DISPLAY_FPS")) {
            int fps = PlayerPrefs.GetInt("DISPLAY_FPS");
            displayFps = (fps == 1);
            PlayerPrefs.DeleteKey("DISPLAY_FPS");
        }

        if (PlayerPrefs.HasKey("DISPLAY_PING")) {
            int ping = PlayerPrefs.GetInt("DISPLAY_PING");
            displayPing = (ping == 1);
            PlayerPrefs.DeleteKey("DISPLAY_PING");
        }

        if (PlayerPrefs.HasKey("DISPLAY_RADAR")) {
            int radar = PlayerPrefs.GetInt("DISPLAY_RADAR");
            displayRadar = (radar == 1);
            PlayerPrefs.DeleteKey("DISPLAY_RADAR");
        }

        // CHECK_ACCOUNT marks that the old account keys were examined. An old email equal to the
        // computed guest form is dropped, and the password is copied only when an email is kept.
        if (!PlayerPrefs.HasKey("CHECK_ACCOUNT")) {
            string oldEmail = GetOldEmailAccount();
            string guestEmail = "Guest_" + SystemInfo.deviceUniqueIdentifier.GetHashCode() + "@guest.example";
            accountEmail = (oldEmail == guestEmail) ? string.Empty : oldEmail;
            if (accountEmail != string.Empty) {
                accountPassword = GetOldPasswordAccount();
            }

            PlayerPrefs.SetInt("CHECK_ACCOUNT", 0);
        }

        if (PlayerPrefs.HasKey("NEW_GLOBAL_DROPDOWN_VALUE")) {
            globalDropdownValue = PlayerPrefs.GetString("NEW_GLOBAL_DROPDOWN_VALUE");
            PlayerPrefs.DeleteKey("NEW_GLOBAL_DROPDOWN_VALUE");
        }

        // Only the existence of RATE_DONE counts, not its value, and that key is left in place.
        rateDone = PlayerPrefs.HasKey("RATE_DONE");
        

        if (PlayerPrefs.HasKey("REMIND_RATE_TIME")) {
            remindRateTime = PlayerPrefs.GetString("REMIND_RATE_TIME");
            PlayerPrefs.DeleteKey("REMIND_RATE_TIME");
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Compares against the same device-based email that SetGuestAccount writes.
    /// </summary>
    public bool IsGuestAccount() {
        string guestEmail = "Guest_" + SystemInfo.deviceUniqueIdentifier + "@guests.example";
        return accountEmail == guestEmail;
    }

    public void SetGuestAccount() {
        // Email and password both come from the device identifier, and the result is saved at
        // once.
        accountEmail = "Guest_" + SystemInfo.deviceUniqueIdentifier + "@guests.example";
        accountPassword = SystemInfo.deviceUniqueIdentifier;
        Save();
    }

    public string GetOldEmailAccount() {
        return PlayerPrefs.HasKey("ACCOUNT_EMAIL") ? PlayerPrefs.GetString("ACCOUNT_EMAIL") : string.Empty;
    }

    public string GetOldPasswordAccount() {
        return PlayerPrefs.HasKey("ACCOUNT_PASSWORD") ? PlayerPrefs.GetString("ACCOUNT_PASSWORD") : string.Empty;
    }

    public string GetRandomMode() {
        string[] modeArray = new string[] {"SOCCER", "PAINT", "PAYLOAD"};
        // The int overload of Random.Range excludes the upper bound, so index 0, 1 or 2 is picked
        // with equal chance.
        return modeArray[Random.Range(0, modeArray.Length)];
    }

}
