/*
 * Holds the game's achievements, keyed by the Type enum, in parallel tables: localized name,
 * localized description, server-side name, sprite, and an Achievement record whose time field
 * marks the unlock (0 means locked). Init must run before any other member, because every lookup
 * reads tables it creates. Server data comes in through SetData, which matches records by server
 * name. Unlock stamps the time, tells the server, saves the profile and shows a notification. The
 * timed checks compare the current game state with a baseline that ResetTimedAchievementsData
 * records.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementManager
{
    /// <summary>
    /// Every table uses these values as keys. NONE is what GetIdByName returns when nothing
    /// matches, and no table holds an entry for it.
    /// </summary>
    public enum Type
    {
        NONE = -1,
        EAT_LIKE_A_SIR,
        FIVE_THOUSAND_SERIOUSLY,
        SPLIT_GENIUS,
        WAITING_FOR_SOMEONE_TO_BEAT_ME,
        NOT_BAD_BRO,
        PLAY_LIKE_A_BOSS,
        MOTHER_OF_GOD,
        EPIC_MEAL,
        STILL_FEELS_GOOD,
        YU_DONT_HAVE_A_LIFE
    }

    /// <summary>
    /// The record for each type holds its server name and unlock time. Time 0 means locked; Unlock
    /// stores a nonzero timestamp.
    /// </summary>
    private Dictionary<Type, Achievement> achievements;
    private Dictionary<Type, string> names;
    private Dictionary<Type, string> descriptions;
    /// <summary>
    /// These are the identifiers sent to the server and received back in SetData. GetIdByName
    /// matches incoming strings against these values, so each one must be unique to map back to a
    /// single type.
    /// </summary>
    private Dictionary<Type, string> serverNames;
    private Dictionary<Type, Sprite> images;

    #region OtherAchieves
    /// <summary>
    /// Baseline captured by ResetTimedAchievementsData and read by CheckTimedAchievements.
    /// </summary>
    public float startTimeSession;
    public int startPlayers;
    #endregion

    /// <summary>
    /// Builds fresh dictionaries on each call, so calling it again replaces the old tables and
    /// returns every achievement to locked. Localized text is read once here, so a language change
    /// after Init does not reach these names and descriptions.
    /// </summary>
    public void Init()
    {
        names = new Dictionary<Type, string>();
        names.Add(Type.EAT_LIKE_A_SIR, GameManager.GM.language.GetLockit("#achiev_eat_like_a_sir"));
        names.Add(Type.FIVE_THOUSAND_SERIOUSLY, GameManager.GM.language.GetLockit("#achiev_5000"));
        names.Add(Type.SPLIT_GENIUS, GameManager.GM.language.GetLockit("#achiev_split_genius"));
        names.Add(Type.WAITING_FOR_SOMEONE_TO_BEAT_ME, GameManager.GM.language.GetLockit("#achiev_waiting_for_someone_to_beat_me"));
        names.Add(Type.NOT_BAD_BRO, GameManager.GM.language.GetLockit("#achiev_not_bad_bro"));
        names.Add(Type.PLAY_LIKE_A_BOSS, GameManager.GM.language.GetLockit("#achiev_play_like_a_boss"));
        names.Add(Type.MOTHER_OF_GOD, GameManager.GM.language.GetLockit("#achiev_mother_of_god"));
        names.Add(Type.EPIC_MEAL, GameManager.GM.language.GetLockit("#achiev_epic_meal"));
        names.Add(Type.STILL_FEELS_GOOD, GameManager.GM.language.GetLockit("#achiev_still_feels_good"));
        names.Add(Type.YU_DONT_HAVE_A_LIFE, GameManager.GM.language.GetLockit("#achiev_you_dont_have_a_life"));

        // Must be filled before the achievements table below, because MakeAchievement reads the
        // server name from it.
        serverNames = new Dictionary<Type, string>();
        serverNames.Add(Type.EAT_LIKE_A_SIR, "barbarzyńca");
        serverNames.Add(Type.FIVE_THOUSAND_SERIOUSLY, "pasibrzuch");
        serverNames.Add(Type.SPLIT_GENIUS, "rozczłonkowany");
        serverNames.Add(Type.WAITING_FOR_SOMEONE_TO_BEAT_ME, "nieśmiertelny");
        serverNames.Add(Type.NOT_BAD_BRO, "dominator");
        serverNames.Add(Type.PLAY_LIKE_A_BOSS, "triumfator");
        serverNames.Add(Type.MOTHER_OF_GOD, "degustator");
        serverNames.Add(Type.EPIC_MEAL, "tępiciel");
        serverNames.Add(Type.STILL_FEELS_GOOD, "fanatyk");
        serverNames.Add(Type.YU_DONT_HAVE_A_LIFE, "gorliwy");

        descriptions = new Dictionary<Type, string>();
        descriptions.Add(Type.EAT_LIKE_A_SIR, GameManager.GM.language.GetLockit("#achiev_desc_eat_like_a_sir"));
        descriptions.Add(Type.FIVE_THOUSAND_SERIOUSLY, GameManager.GM.language.GetLockit("#achiev_desc_5000"));
        descriptions.Add(Type.SPLIT_GENIUS, GameManager.GM.language.GetLockit("#achiev_desc_split_genius"));
        descriptions.Add(Type.WAITING_FOR_SOMEONE_TO_BEAT_ME, GameManager.GM.language.GetLockit("#achiev_desc_waiting_for_someone_to_beat_me"));
        descriptions.Add(Type.NOT_BAD_BRO, GameManager.GM.language.GetLockit("#achiev_desc_not_bad_bro"));
        descriptions.Add(Type.PLAY_LIKE_A_BOSS, GameManager.GM.language.GetLockit("#achiev_desc_play_like_a_boss"));
        descriptions.Add(Type.MOTHER_OF_GOD, GameManager.GM.language.GetLockit("#achiev_desc_mother_of_god"));
        descriptions.Add(Type.EPIC_MEAL, GameManager.GM.language.GetLockit("#achiev_desc_epic_meal"));
        descriptions.Add(Type.STILL_FEELS_GOOD, GameManager.GM.language.GetLockit("#achiev_desc_still_feels_good"));
        descriptions.Add(Type.YU_DONT_HAVE_A_LIFE, GameManager.GM.language.GetLockit("#achiev_desc_you_dont_have_a_life"));

        achievements = new Dictionary<Type, Achievement>();
        achievements.Add(Type.EAT_LIKE_A_SIR, MakeAchievement(Type.EAT_LIKE_A_SIR));
        achievements.Add(Type.FIVE_THOUSAND_SERIOUSLY, MakeAchievement(Type.FIVE_THOUSAND_SERIOUSLY));
        achievements.Add(Type.SPLIT_GENIUS, MakeAchievement(Type.SPLIT_GENIUS));
        achievements.Add(Type.WAITING_FOR_SOMEONE_TO_BEAT_ME, MakeAchievement(Type.WAITING_FOR_SOMEONE_TO_BEAT_ME));
        achievements.Add(Type.NOT_BAD_BRO, MakeAchievement(Type.NOT_BAD_BRO));
        achievements.Add(Type.PLAY_LIKE_A_BOSS, MakeAchievement(Type.PLAY_LIKE_A_BOSS));
        achievements.Add(Type.MOTHER_OF_GOD, MakeAchievement(Type.MOTHER_OF_GOD));
        achievements.Add(Type.EPIC_MEAL, MakeAchievement(Type.EPIC_MEAL));
        achievements.Add(Type.STILL_FEELS_GOOD, MakeAchievement(Type.STILL_FEELS_GOOD));
        achievements.Add(Type.YU_DONT_HAVE_A_LIFE, MakeAchievement(Type.YU_DONT_HAVE_A_LIFE));

        // LoadImage stores null when a sprite is missing, so GetImage can return null for that
        // type.
        images = new Dictionary<Type, Sprite>();
        images.Add(Type.EAT_LIKE_A_SIR, LoadImage(Type.EAT_LIKE_A_SIR));
        images.Add(Type.FIVE_THOUSAND_SERIOUSLY, LoadImage(Type.FIVE_THOUSAND_SERIOUSLY));
        images.Add(Type.SPLIT_GENIUS, LoadImage(Type.SPLIT_GENIUS));
        images.Add(Type.WAITING_FOR_SOMEONE_TO_BEAT_ME, LoadImage(Type.WAITING_FOR_SOMEONE_TO_BEAT_ME));
        images.Add(Type.NOT_BAD_BRO, LoadImage(Type.NOT_BAD_BRO));
        images.Add(Type.PLAY_LIKE_A_BOSS, LoadImage(Type.PLAY_LIKE_A_BOSS));
        images.Add(Type.MOTHER_OF_GOD, LoadImage(Type.MOTHER_OF_GOD));
        images.Add(Type.EPIC_MEAL, LoadImage(Type.EPIC_MEAL));
        images.Add(Type.STILL_FEELS_GOOD, LoadImage(Type.STILL_FEELS_GOOD));
        images.Add(Type.YU_DONT_HAVE_A_LIFE, LoadImage(Type.YU_DONT_HAVE_A_LIFE));
    }

    /// <summary>
    /// Every record is set back to locked first, so any achievement absent from data ends up
    /// locked. Entries whose name matches no server name are skipped. If a name appears twice, the
    /// later time wins.
    /// </summary>
    public void SetData(Achievement[] data)
    {
        Reset();
        for (int i = 0; i < data.Length; i++)
        {
            Type id = GetIdByName(data[i].name);
            if (id != Type.NONE)
            {
                achievements[id].time = data[i].time;
            }
        }
    }

    /// <summary>
    /// Only the unlock times change; names, descriptions and images stay as Init built them.
    /// </summary>
    public void Reset()
    {
        foreach (Achievement ach in achievements.Values)
        {
            ach.time = 0;
        }
    }

    public string GetName(Type achievType)
    {
        return names[achievType];
    }

    /// <summary>
    /// An unknown server name maps to NONE, which no table contains, so this throws
    /// KeyNotFoundException. The other string overloads below behave the same way.
    /// </summary>
    public string GetName(string serverName)
    {
        Type id = GetIdByName(serverName);
        return GetName(id);
    }

    public string GetDescription(Type achievType)
    {
        return descriptions[achievType];
    }

    public string GetDescription(string name)
    {
        Type id = GetIdByName(name);
        return GetDescription(id);
    }

    public Sprite GetImage(Type achievType)
    {
        return images[achievType];
    }

    public Sprite GetImage(string name)
    {
        Type id = GetIdByName(name);
        return GetImage(id);
    }

    /// <summary>
    /// Any nonzero time, however small, counts as unlocked.
    /// </summary>
    public bool IsUnlocked(Type achievType)
    {
        return achievements[achievType].time != 0f;
    }

    public bool IsUnlocked(string name)
    {
        Type id = GetIdByName(name);
        return IsUnlocked(id);
    }

    /// <summary>
    /// The IsUnlocked guard makes repeated calls do nothing, so the server message and the
    /// notification happen once per achievement. The time is set before the profile is saved so
    /// that the saved profile contains the unlock.
    /// </summary>
    public void Unlock(Type achievType)
    {
        if (!IsUnlocked(achievType))
        {
            Logger.Log("Achievement " + achievType + " unlocked!");
            AchGet(achievType);
            // Stores the value from ConvertUnixTimestamp.FromDate for local time, multiplied by
            // 1000.
            achievements[achievType].time = (float)ConvertUnixTimestamp.FromDate(System.DateTime.Now) * 1000;
            ProfilesManager.SaveProfileInDevice();
            UIAchievementNotification.instance.Add(achievType);
        }
    }

    /// <summary>
    /// Returns references to the records the manager holds, in dictionary order, so changing their
    /// fields changes the manager's state.
    /// </summary>
    public Achievement[] GetAll()
    {
        return achievements.Values.ToArray();
    }

    /// <summary>
    /// Uses the same nonzero-time rule as IsUnlocked.
    /// </summary>
    public Achievement[] GetAllUnlocked()
    {
        List<Achievement> list = new List<Achievement>();
        foreach (Achievement ach in achievements.Values)
        {
            if (ach.time != 0)
            {
                list.Add(ach);
            }
        }
        return list.ToArray();
    }

    #region OtherAchieves
    /// <summary>
    /// Checks split count over 8, session time over 600 s, and growth from a lone start to at least
    /// 10 active players. ResetTimedAchievementsData must set the baseline first.
    /// </summary>
    public void CheckTimedAchievements()
    {
        // With no local player in the scene, none of the three checks runs.
        if (GameManager.GM.LocalPlayer == null) { return; }
        // Requires more than 8 dots, so 9 or more.
        if (GameManager.GM.LocalPlayer.Dots.Count > 8) { ProfilesManager.achievements.Unlock(Type.SPLIT_GENIUS); }

        // Counts seconds since the baseline, truncated to a whole number. The check is strictly
        // greater than 600, so 600.9 s becomes 600 and does not unlock; 601 s does.
        int sessionTime = (int)(Time.time - startTimeSession);
        if (sessionTime > 600) { ProfilesManager.achievements.Unlock(Type.WAITING_FOR_SOMEONE_TO_BEAT_ME); }

        // Unlocks only when the baseline count was exactly 1. For example, a start of 1 with 10
        // active players now unlocks; a start of 2 never unlocks this session.
        if (startPlayers == 1 && GameManager.GM.MultiplayerController.GetActivePlayerList().Count >= 10)
        {
            ProfilesManager.achievements.Unlock(Type.YU_DONT_HAVE_A_LIFE);
        }
    }

    /// <summary>
    /// Call at the start of each session, before CheckTimedAchievements. Left at the defaults of 0,
    /// the session time counts from game start, and the player-growth check can never pass because
    /// 0 is not 1.
    /// </summary>
    public void ResetTimedAchievementsData()
    {
        startTimeSession = Time.time;
        startPlayers = GameManager.GM.MultiplayerController.GetActivePlayerList().Count;
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Информирует сервер о получении ачивки.
    /// </summary>
    /// <param name="achievType">Тип ачивки</param>
    private void AchGet(Type achievType)
    {
        // The server receives the server name stored in the record, not the enum value.
        ClientCommand clientCommand = GameManager.GM.commands.AchGet(achievements[achievType].name);
        GameManager.GM.clientToServer.SendCommand(clientCommand);
    }

    private Achievement MakeAchievement(Type achievType)
    {
    Achievement ach = new Achievement();
        ach.name = serverNames[achievType];
        // A new record starts locked.
        ach.time = 0;
        return ach;
    }

    private Sprite LoadImage(Type achievType)
    {
        // The resource path is built from the enum value's name, for example
        // "Achievs/SPLIT_GENIUS".
        Sprite sprite = Resources.Load<Sprite>("Achievs/" + achievType);
        if (sprite == null)
        {
            Logger.LogError(achievType + " sprite not loaded !");
        }
        return sprite;
    }

    /// <summary>
    /// Scans the server-name table linearly and returns the first key whose value equals name. It
    /// returns NONE when nothing matches, including when name is null.
    /// </summary>
    private Type GetIdByName(string name)
    {
        foreach (KeyValuePair<Type, string> pair in serverNames)
        {
            if (pair.Value == name)
            {
                return pair.Key;
            }
        }
        return Type.NONE;
    }
    #endregion
}
