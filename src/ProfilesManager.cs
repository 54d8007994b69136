using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's profile: the item, achievement and statistics managers, and what is kept on the
/// device (client id, name, skin).
/// </summary>
public static class ProfilesManager
{
    private const string CID_KEY = "PROFILE_CID";
    private const string NAME_KEY = "PROFILE_NAME";
    private const string SKIN_KEY = "PROFILE_SKIN";
    private const string BOTH_DEVICES_REWARD_KEY = "PROFILE_BOTH_DEVICES_REWARD";

    public static ItemManager items;
    public static AchievementManager achievements;
    public static StatisticsManager statistics;

    public static string cid;
    public static string ip = string.Empty;
    public static string playerName;
    public static string skin;
    public static bool isNewPlayer;
    public static bool bothDevicesReward;

    /// <summary>
    /// Creates and fills the managers, then reads the profile kept on the device; GameManager calls
    /// it once its language is loaded.
    /// </summary>
    public static void Init()
    {
        items = new ItemManager();
        achievements = new AchievementManager();
        statistics = new StatisticsManager();
        items.Init();
        achievements.Init();
        statistics.Init();

        LoadProfileFromDevice();
    }

    /// <summary>
    /// A device with no saved profile is a new player and gets a new client id.
    /// </summary>
    private static void LoadProfileFromDevice()
    {
        isNewPlayer = !PlayerPrefs.HasKey(CID_KEY);
        cid = isNewPlayer ? System.Guid.NewGuid().ToString("N") : PlayerPrefs.GetString(CID_KEY);
        playerName = PlayerPrefs.GetString(NAME_KEY);
        skin = PlayerPrefs.GetString(SKIN_KEY);
        bothDevicesReward = PlayerPrefs.GetInt(BOTH_DEVICES_REWARD_KEY) == 1;

        if (isNewPlayer)
        {
            SaveProfileInDevice();
        }
    }

    public static void SaveProfileInDevice()
    {
        PlayerPrefs.SetString(CID_KEY, cid);
        PlayerPrefs.SetString(NAME_KEY, playerName ?? string.Empty);
        PlayerPrefs.SetString(SKIN_KEY, skin ?? string.Empty);
        PlayerPrefs.SetInt(BOTH_DEVICES_REWARD_KEY, bothDevicesReward ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Starts a new session: session statistics at zero and the timed achievements measured
    /// from now.
    /// </summary>
    public static void ResetSessionStatistics()
    {
        statistics.ResetSession();
        achievements.ResetTimedAchievementsData();
    }

    /// <summary>
    /// Adds the session to the totals and sends them to the server: counts are summed, the highest
    /// mass and the best top position are kept. Returns the session's values, time alive and
    /// leaderboard time included, and starts the session again.
    /// </summary>
    public static Dictionary<StatisticsManager.Type, float> UpdateTotalStatistics()
    {
        statistics.SetSessionValue(StatisticsManager.Type.TIME_ALIVE, Time.time - GameManager.GM.timeAlive);
        statistics.SetSessionValue(StatisticsManager.Type.LEADERBOARD_TIME, Leaderboard.leaderBoardTime);
        statistics.SetSessionValue(StatisticsManager.Type.GAME_SESSIONS, 1);

        Dictionary<StatisticsManager.Type, float> session = new Dictionary<StatisticsManager.Type, float>();
        foreach (KeyValuePair<StatisticsManager.Type, Statistic> pair in statistics.sessionStatistics)
        {
            session.Add(pair.Key, pair.Value.value);
        }

        foreach (KeyValuePair<StatisticsManager.Type, float> pair in session)
        {
            float total = statistics.GetTotalValue(pair.Key);
            switch (pair.Key)
            {
                case StatisticsManager.Type.LEVEL:
                case StatisticsManager.Type.EXPERIENCE:
                case StatisticsManager.Type.RESULT_RATIO:
                    continue;
                case StatisticsManager.Type.HIGEST_MASS:
                    total = Mathf.Max(total, pair.Value);
                    break;
                case StatisticsManager.Type.TOP_POSITION:
                    total = (total == 0f || (pair.Value != 0f && pair.Value < total)) ? pair.Value : total;
                    break;
                default:
                    total += pair.Value;
                    break;
            }
            statistics.Update(pair.Key, total);
        }

        statistics.ResetSession();
        Leaderboard.leaderBoardTime = 0;
        GameManager.GM.timeAlive = (int)Time.time;
        return session;
    }
}
