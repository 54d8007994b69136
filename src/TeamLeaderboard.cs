/*
 * Builds a team-share leaderboard every half second from the mass-sorted player list. It groups
 * players by TeamId and sums each team's mass. For each team it writes the name, the player count
 * and the percentage of total mass, along with up to three player rows. If the local player ranks
 * below the shown rows, the last row is replaced by the local player's own rank. The dictionaries
 * are created once in Awake and cleared on each pass, and the local player's peak mass is tracked
 * alongside.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class TeamLeaderboard : MonoBehaviour
{
	/// <summary>
	/// This is the highest team id, not a count. The loops run from 0 to 2 inclusive, so they cover
	/// three teams.
	/// </summary>
	const int TEAM_COUNTER = 2;
	const int MAX_PLAYERS_ON_LEADERBOARD = 3;

	public Image lbSwitchOn;
	public Image lbSwitchOff;
	public List<Text> teamsTexts;
	public List<Text> teamsPlayersTexts;

	private Dictionary<int, float> teamsScore;
	private Dictionary<int, string> teamNames;
	private Dictionary<int, int> teamPlayersCounter;
	private Dictionary<int, List<PlayerDot>> playersInTeam;

	private float maxPlayerMass;

	private void Awake()
	{
		foreach (Text team in teamsTexts) {
			team.text = string.Empty;
		}

		foreach (Text player in teamsPlayersTexts) {
			player.text = string.Empty;
		}

		teamsScore = new Dictionary<int, float>();
		teamNames = new Dictionary<int, string>();
		teamPlayersCounter = new Dictionary<int, int>();
		playersInTeam = new Dictionary<int, List<PlayerDot>>();

		// Ids 0 to 9 have names, but only ids 0 to 2 have visible names. Ids 3 to 9 map to empty
		// text.
		teamNames.Add(0, GameManager.GM.language.GetLockit("#red_team"));
		teamNames.Add(1, GameManager.GM.language.GetLockit("#green_team"));
		teamNames.Add(2, GameManager.GM.language.GetLockit("#blue_team"));
		teamNames.Add(3, string.Empty);
		teamNames.Add(4, string.Empty);
		teamNames.Add(5, string.Empty);
		teamNames.Add(6, string.Empty);
		teamNames.Add(7, string.Empty);
		teamNames.Add(8, string.Empty);
		teamNames.Add(9, string.Empty);


		// Player lists exist only for team ids 0 to 2.
		for (int i = 0; i <= TEAM_COUNTER; i++) {
			playersInTeam.Add(i, new List<PlayerDot>());
		}

		maxPlayerMass = 0;
	}

	private void Start()
	{
		InvokeRepeating("UpdateLeaderboard", 0, 0.5f);
	}

	void OnDestroy()
	{
		CancelInvoke();
	}

	private void UpdateLeaderboard()
	{
		if (!gameObject.activeInHierarchy) {
			return;
		}


		if (GameManager.GM.IsLocalPlayerReady()) {

			List<PlayerDot> teamSorted = GameManager.GM.MultiplayerController.GetPlayerListSortByMass();

			teamsScore.Clear();
			teamPlayersCounter.Clear();

			for (int i = 0; i <= TEAM_COUNTER; i++) {
				playersInTeam[i].Clear();
				// A team left with no players shows nothing; the others are rewritten below.
				teamsTexts[i].text = string.Empty;
				teamsPlayersTexts[i].text = string.Empty;
			}

			float sumMass = 0;

			foreach (PlayerDot player in teamSorted) {
				playersInTeam[player.TeamId].Add(player);
				float playerMass = player.GetMass();
				sumMass += playerMass;

				// Only teams with at least one player get an entry, so only their texts are
				// filled this pass.
				if (teamsScore.ContainsKey(player.TeamId)) {
					teamsScore[player.TeamId] += playerMass;
					teamPlayersCounter[player.TeamId]++;
				} else {
					teamsScore.Add(player.TeamId, playerMass);
					teamPlayersCounter.Add(player.TeamId, 1);
				}
			}

			PlayerDot localPlayer = GameManager.GM.LocalPlayer;
			if (localPlayer.GetMass() > maxPlayerMass) {
				maxPlayerMass = localPlayer.GetMass();
			}

			// The local player's zero-based position within its own team, in the sorted order.
			int index = playersInTeam[localPlayer.TeamId].IndexOf(localPlayer);

			StringBuilder sb = new StringBuilder();

			foreach (KeyValuePair<int, float> team in teamsScore) {

				// Example: teams with 300 and 100 mass show 75.00% and 25.00%, formatted to two
				// decimals.
				float counterPercent = (team.Value / sumMass) * 100;

				sb.AppendFormat("{0} [{1}]: {2}%", teamNames[team.Key], teamPlayersCounter[team.Key], string.Format("{0:F2}", counterPercent));
				teamsTexts[team.Key].text = sb.ToString();
				// Resetting Length lets the same builder be reused for the player rows.
				sb.Length = 0;

				List<PlayerDot> playersSorted = playersInTeam[team.Key];

				// This is min(player count, 3).
				int maxItems = playersSorted.Count < MAX_PLAYERS_ON_LEADERBOARD ? playersSorted.Count : MAX_PLAYERS_ON_LEADERBOARD;

				for (int i = 0; i < maxItems; i++) {

					// Example: in a team of 5 with the local player at index 4, the rows read
					// "1.", "2.", then "5. name: mass" in place of the third player. A local
					// player at index 2 or less is already shown in its normal row.
					if (i == maxItems - 1 && team.Key == localPlayer.TeamId && (index > (maxItems - 1))) {
						sb.AppendFormat("{0}. {1}: {2}", index + 1, localPlayer.Name, (int)localPlayer.GetMass());
						sb.AppendLine();
					} else {
						sb.AppendFormat("{0}. {1}: {2}", i + 1, playersSorted[i].Name, (int)playersSorted[i].GetMass());
						sb.AppendLine();
					}
				}

				teamsPlayersTexts[team.Key].text = sb.ToString();
				sb.Length = 0;
			}
		}
	}

	public void ToogleLeaderboard()
	{
		// Toggles this whole object. Reading activeInHierarchy afterwards gives the new state for
		// the switch images.
		gameObject.SetActive(!gameObject.activeInHierarchy);
		lbSwitchOn.gameObject.SetActive(!gameObject.activeInHierarchy);
		lbSwitchOff.gameObject.SetActive(gameObject.activeInHierarchy);
	}

	public float MaxPlayerMass
	{
		get { return this.maxPlayerMass; }
		set { this.maxPlayerMass = value; }
	}
}
