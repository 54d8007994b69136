/*
 * Converts a player save from the old JSON layout to the new one in a single static call. Five
 * string fields are copied under new keys. The boolean Achievement array becomes a list of named
 * entries with timestamps, and the numeric TotalStatistics array becomes a list of named values.
 * Names are chosen by array position, so the order of the old arrays decides which name each value
 * gets. The result is printed as compact JSON.
 */
using System;
using System.Collections.Generic;


public class ConvertPlayerState {
    public ConvertPlayerState() {
    }

    public static string ToNew(string oldUserDataJson) {
        JSONObject oldUserData = new JSONObject(oldUserDataJson, -2, false, false);

        JSONObject newUserData = new JSONObject(JSONObject.Type.OBJECT);

        var cid = oldUserData["CID"].str;
        newUserData.AddField("cid", cid);

        var playerName = oldUserData["Name"].str;
        newUserData.AddField("playerName", playerName);

        var ip = oldUserData["IP"].str;
        newUserData.AddField("ip", ip);

        var facebookName = oldUserData["FBName"].str;
        newUserData.AddField("facebookName", facebookName);

        var facebookId = oldUserData["FBID"].str;
        newUserData.AddField("facebookId", facebookId);

        var keysMapping = new Dictionary<string, string> {
            { "ACH01", "barbarzyńca" },
            { "ACH02", "pasibrzuch" },
            { "ACH03", "rozczłonkowany" },
            { "ACH04", "nieśmiertelny" },
            { "ACH05", "dominator" },
            { "ACH06", "triumfator" },
            { "ACH07", "degustator" },
            { "ACH08", "tępiciel" },
            { "ACH09", "fanatyk" },
            { "ACH10", "gorliwy" }
        };

        // One time is taken before the loop, so every unlocked achievement gets the same
        // conversion time, not its own unlock time.
        var now = DateTime.Now;
        var oldAchievementList = oldUserData["Achievement"].list;
        var newAchievementList = new JSONObject(JSONObject.Type.ARRAY);
        newUserData.AddField("achievements", newAchievementList);
        for (var i = 0; i < oldAchievementList.Count; ++i) {
            // Index i maps to a zero-padded key: i = 0 gives ACH01 and i = 9 gives ACH10. The
            // mapping holds ten keys, so an eleventh old entry finds no key and the dictionary
            // lookup throws.
            var key = "ACH" + (i + 1 < 10 ? "0" + (i + 1) : (i + 1).ToString());
            var achievementName = keysMapping[key];
            // Unlocked entries get whole seconds since the epoch times 1000, as a float; locked
            // entries get 0.
            var achivementDate = oldAchievementList[i].b ? ((float)ConvertUnixTimestamp.FromDate(now) * 1000.0f) : 0.0f;
            var achievementElem = new JSONObject(JSONObject.Type.OBJECT);
            achievementElem.AddField(achievementName, achivementDate);
            newAchievementList.Add(achievementElem);
        }

        var statisticsStructure = new List<string> {
            "FoodEaten",
            "TimeAlive",
            "HigestMass",
            "LeaderboardTime",
            "TopPosition",
            "CellsEaten",
            "GameSessions",
            "ResultRatio"
        };

        var oldStatisticsList = oldUserData["TotalStatistics"].list;
        var newStatisticsList = new JSONObject(JSONObject.Type.ARRAY);
        newUserData.AddField("statistics", newStatisticsList);
        for (var i = 0; i < oldStatisticsList.Count; ++i) {
            // Position picks the name, so index 2 becomes HigestMass. More than eight old values
            // run past the list and throw.
            var statisticsName = statisticsStructure[i];
            var statisticsValue = oldStatisticsList[i].n;
            var statisticsElem = new JSONObject(JSONObject.Type.OBJECT);
            statisticsElem.AddField(statisticsName, statisticsValue);
            newStatisticsList.Add(statisticsElem);
        }

        return newUserData.Print(false);
    }
}
