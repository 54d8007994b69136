/*
 * Keeps two parallel sets of player statistics: lifetime totals in statistics and per-session
 * values in sessionStatistics, each with its own Statistic object per Type. Init must run first,
 * because it builds the names table. Those strings become each Statistic's name and are also what
 * incoming server data is matched against. SetData loads totals from the server, and Update
 * changes one total and can report it through GameManager.GM.commands and clientToServer; session
 * values change only locally.
 */
using System.Collections.Generic;
using System.Linq;

public class StatisticsManager
{
	/// <summary>
	/// NONE is -1, so FOOD_EATEN is 0 and the rest count up from there; NONE has no entry in any
	/// dictionary and marks an unmatched name.
	/// </summary>
	public enum Type{ NONE=-1, FOOD_EATEN, TIME_ALIVE, HIGEST_MASS, LEADERBOARD_TIME, TOP_POSITION, CELLS_EATEN, GAME_SESSIONS, RESULT_RATIO, LEVEL, EXPERIENCE }

	
	public Dictionary<Type, Statistic> statistics;
	public Dictionary<Type, Statistic> sessionStatistics;
	
	/// <summary>
	/// Names stored in each Statistic and sent to the server; GetIdByName maps them back to a Type.
	/// </summary>
	private Dictionary<Type, string> names;
	/// <summary>
	/// Text shown to the player, read by GetDisplayName.
	/// </summary>
	private Dictionary<Type, string> displayNames;
	public StatisticsManager()
	{
	}
	
	public void Init() 
	{
		names = new Dictionary<Type, string> ();
		names.Add (Type.FOOD_EATEN, GameManager.GM.language.GetLockit("#stat_food_eaten"));
		names.Add (Type.TIME_ALIVE, GameManager.GM.language.GetLockit("#stat_time_alive"));
		names.Add (Type.HIGEST_MASS, GameManager.GM.language.GetLockit("#stat_highest_mass"));
		names.Add (Type.LEADERBOARD_TIME, GameManager.GM.language.GetLockit("stat_leaderboard_time"));
		names.Add (Type.TOP_POSITION, GameManager.GM.language.GetLockit("#stat_top_position"));
		names.Add (Type.CELLS_EATEN, GameManager.GM.language.GetLockit("#stat_cells_eaten"));
		names.Add (Type.GAME_SESSIONS, GameManager.GM.language.GetLockit("#stat_game_sessions"));
		names.Add (Type.RESULT_RATIO, GameManager.GM.language.GetLockit("#stat_result_ratio"));
		names.Add (Type.LEVEL, "LV");
		names.Add (Type.EXPERIENCE, "EXP");
		
		displayNames = new Dictionary<Type, string> ();
		displayNames.Add (Type.FOOD_EATEN, GameManager.GM.language.GetLockit("#stat_food_eaten"));
		displayNames.Add (Type.TIME_ALIVE, GameManager.GM.language.GetLockit("#stat_time_alive"));
		displayNames.Add (Type.HIGEST_MASS, GameManager.GM.language.GetLockit("#stat_highest_mass"));
		displayNames.Add (Type.LEADERBOARD_TIME, GameManager.GM.language.GetLockit("#stat_leaderboard_time"));
		displayNames.Add (Type.TOP_POSITION, GameManager.GM.language.GetLockit("#stat_top_position"));
		displayNames.Add (Type.CELLS_EATEN, GameManager.GM.language.GetLockit("#stat_cells_eaten"));
		displayNames.Add (Type.GAME_SESSIONS, GameManager.GM.language.GetLockit("#stat_game_sessions"));
		displayNames.Add (Type.RESULT_RATIO, GameManager.GM.language.GetLockit("#stat_result_ratio"));
		displayNames.Add (Type.LEVEL, GameManager.GM.language.GetLockit("#stat_level"));
		displayNames.Add (Type.EXPERIENCE, GameManager.GM.language.GetLockit("#stat_exp"));

		// names must be filled before these tables are built, because MakeStatistic reads
		// names[statType].
		statistics = new Dictionary<Type, Statistic>();
		statistics.Add(Type.FOOD_EATEN, MakeStatistic(Type.FOOD_EATEN));
		statistics.Add(Type.TIME_ALIVE, MakeStatistic(Type.TIME_ALIVE));
		statistics.Add(Type.HIGEST_MASS, MakeStatistic(Type.HIGEST_MASS));
		statistics.Add(Type.LEADERBOARD_TIME, MakeStatistic(Type.LEADERBOARD_TIME));
		statistics.Add(Type.TOP_POSITION, MakeStatistic(Type.TOP_POSITION));
		statistics.Add(Type.CELLS_EATEN, MakeStatistic(Type.CELLS_EATEN));
		statistics.Add(Type.GAME_SESSIONS, MakeStatistic(Type.GAME_SESSIONS));
		statistics.Add(Type.RESULT_RATIO, MakeStatistic(Type.RESULT_RATIO));
		statistics.Add(Type.LEVEL, MakeStatistic(Type.LEVEL));
		statistics.Add(Type.EXPERIENCE, MakeStatistic(Type.EXPERIENCE));

		sessionStatistics = new Dictionary<Type, Statistic>();
		sessionStatistics.Add(Type.FOOD_EATEN, MakeStatistic(Type.FOOD_EATEN));
		sessionStatistics.Add(Type.TIME_ALIVE, MakeStatistic(Type.TIME_ALIVE));
		sessionStatistics.Add(Type.HIGEST_MASS, MakeStatistic(Type.HIGEST_MASS));
		sessionStatistics.Add(Type.LEADERBOARD_TIME, MakeStatistic(Type.LEADERBOARD_TIME));
		sessionStatistics.Add(Type.TOP_POSITION, MakeStatistic(Type.TOP_POSITION));
		sessionStatistics.Add(Type.CELLS_EATEN, MakeStatistic(Type.CELLS_EATEN));
		sessionStatistics.Add(Type.GAME_SESSIONS, MakeStatistic(Type.GAME_SESSIONS));
		sessionStatistics.Add(Type.RESULT_RATIO, MakeStatistic(Type.RESULT_RATIO));
		sessionStatistics.Add(Type.LEVEL, MakeStatistic(Type.LEVEL));
		sessionStatistics.Add(Type.EXPERIENCE, MakeStatistic(Type.EXPERIENCE));
	}

	/// <summary>
	/// Zeroes every total first, so any statistic absent from data ends at 0; entries whose name
	/// matches no Type are skipped.
	/// </summary>
	public void SetData(Statistic[] data)
    {
		Reset();
		for (int i=0; i<data.Length; i++) 
		{
			Type statType = GetIdByName(data[i].name);
			if(statType != Type.NONE)
				statistics[statType].value = data[i].value;
		}
	}

	/// <summary>
	/// The local total is set before the optional server command, so it changes even when
	/// updateOnServer is false.
	/// </summary>
	public void Update(Type statType, float statValue, bool updateOnServer = true)
    {
		statistics[statType].value = statValue;
		if(updateOnServer){
			ClientCommand cmd = GameManager.GM.commands.UpdateStat(statistics[statType].name, statValue);
			GameManager.GM.clientToServer.SendCommand(cmd);
		}
	}

	public float GetTotalValue(Type statType)
    {
		return statistics[statType].value;
	}

	public float GetSessionValue(Type statType)
    {
		return sessionStatistics[statType].value;
	}

	public void SetSessionValue(Type statType, float value)
    {
		sessionStatistics[statType].value = value;
	}

	/// <summary>
	/// Adds to the session value, so adding 5 and then 3 after ResetSession gives 8;
	/// SetSessionValue overwrites instead.
	/// </summary>
	public void UpdateSession(Type statType, float statValue)
    {
		sessionStatistics [statType].value += statValue;
	}

	public void ResetSession()
    {
		foreach (Type statType in sessionStatistics.Keys) 
		{
			sessionStatistics[statType].value = 0;
		}
	}
	
	/// <summary>
	/// Clears only the totals; session values keep theirs until ResetSession.
	/// </summary>
	public void Reset()
	{
		foreach (Statistic stat in statistics.Values)
        {
			stat.value = 0;
		}
	}
	
	/// <summary>
	/// The array holds the live Statistic objects, so changing their values changes the totals.
	/// </summary>
	public Statistic[] GetAll()
	{
		return statistics.Values.ToArray();
	}
	
	/// <summary>
	/// Goes from a stored name to its Type, then from that Type to the display text.
	/// </summary>
	public string GetDisplayName(string name)
	{
		Type statType = GetIdByName (name);
		return displayNames [statType];
	}

	/// <summary>
	/// Linear search by value; if two types shared a name, the first one enumerated would win.
	/// </summary>
	private Type GetIdByName(string name)
    {
		foreach(KeyValuePair<Type, string> kvp in names)
        {
			if(kvp.Value == name) return kvp.Key;
		}
		return Type.NONE;
	}

	/// <summary>
	/// Each call makes a new object, so the totals and session tables never share a Statistic.
	/// </summary>
	private Statistic MakeStatistic(Type statType)
    {
		Statistic stat = new Statistic ();
		stat.name = names [statType];
		stat.value = 0;
		return stat;
	}
}
