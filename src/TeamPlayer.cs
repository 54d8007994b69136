/*
 * Holds the data for one team: its id, name, color, size, leader id and members as id/name pairs.
 * The constructor sets both ids to -1.
 */
using System.Collections.Generic;


public class TeamPlayer
{
	public int id;
	public string name;
	public int color;
	public int size;
	public int playerLeaderId;
	public List<PlayerByTeam> PlayerList = new List<PlayerByTeam>();

	/// <summary>
	/// Static, so a single map from player id to team id is shared by every team.
	/// </summary>
	public static Dictionary<int, int> TeamByPlayerId = new Dictionary<int, int>();

	public TeamPlayer()
	{
		this.id = -1;
		this.name = string.Empty;
		this.color = 0;
		this.size = 0;
		this.playerLeaderId = -1;
	}

	public class PlayerByTeam
	{
		public int playerId;
		public string playerName;

		public PlayerByTeam(int id, string name)
		{
			this.playerId = id;
			this.playerName = name;
		}
	}
}
