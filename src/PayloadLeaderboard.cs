/*
 * Keeps the payload mode's team counts and goal feed. Twice a second it counts players per team
 * and records the local player's highest mass. AddShooter pushes a team line onto the top of a
 * list of text slots and shifts older lines down. Static helpers format and colour a shooter's
 * name, and ToogleLeaderboard flips the list and its switch icons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PayloadLeaderboard : MonoBehaviour
{
    public static Color OWN_GOAL_COLOR = new Color(1f, 0.078f, 0.577f);

    [SerializeField] private Image lbSwitchOn;
    [SerializeField] private Image lbSwitchOff;
    [SerializeField] private GameObject leaderboardList;

    private float maxPlayerMass;

    public List<Text> shooters;
    public Text redTeam;
    public Text blueTeam;

    private void Awake()
    {
        foreach (var shooter in this.shooters)
        {
            shooter.text = string.Empty;
        }

        this.redTeam.text = this.blueTeam.text = string.Empty;
        this.maxPlayerMass = 0f;
    }

    private void Start()
    {
        // Both repeating calls begin immediately and run every 0.5 s until OnDestroy cancels them.
        InvokeRepeating("UpdateLeaderboard", 0f, 0.5f);
        InvokeRepeating("SavePlayerMaxMass", 0f, 0.5f);
    }

    private void OnDestroy()
    {
        CancelInvoke();
    }

    private void UpdateLeaderboard()
    {
        if (!gameObject.activeInHierarchy)
            return;

        if (!GameManager.GM.IsLocalPlayerReady())
            return;

        int redTeamCount = 0;
        int blueTeamCount = 0;

        var allPlayers = GameManager.GM.MultiplayerController.GetPlayerListSortByMass();

        foreach (var player in allPlayers)
        {
            // Team 0 counts as blue and any other team id counts as red.
            if (player.TeamId == 0)
                blueTeamCount++;
            else
                redTeamCount++;
        }

        this.redTeam.text = "Red [" + redTeamCount + "]";
        this.blueTeam.text = "Blue [" + blueTeamCount + "]";
    }

    private void SavePlayerMaxMass()
    {
        if (GameManager.GM.LocalPlayer == null)
            return;

        float playerMass = GameManager.GM.LocalPlayer.GetMass();
        if (playerMass > this.maxPlayerMass)
            this.maxPlayerMass = playerMass;
    }

    public static string FormatShooterInfo(PlayerDot player)
    {
        // The virus player id gets a placeholder name instead of a name and level.
        if (player.Id == Config.virusPlayerId)
        {
            return "None";
        }

        return string.Format("{0} [lv {1}]", player.Name, player.Level);
    }

    public static Color GetShooterColor(PlayerDot player, bool ownGoal)
    {
        if (ownGoal)
            return OWN_GOAL_COLOR;

        return player.Id == Config.virusPlayerId ? Color.black : player.DotColor;
    }

    public void AddShooter(int team, bool ownGoal)
    {
        // Runs from the last slot down so each slot copies its neighbour before that neighbour is
        // overwritten; at least one slot is needed.
        for (int i = this.shooters.Count - 1; i >= 1; i--)
        {
            this.shooters[i].text = this.shooters[i - 1].text;
            this.shooters[i].fontSize = this.shooters[i - 1].fontSize;
            this.shooters[i].color = this.shooters[i - 1].color;
        }

        // Team values other than 0 and 1 leave slot 0 unchanged, so it keeps the text just copied
        // into slot 1.
        if (team == 0)
        {
            this.shooters[0].text = "BLUE TEAM BOOM";
            this.shooters[0].color = Color.blue;
        }
        else if (team == 1)
        {
            this.shooters[0].text = "RED TEAM BOOM";
            this.shooters[0].color = Color.red;
        }
    }


    private int ComputeFontSize(string text)
    {
        int defaultFontSize = 40;
        int minFontSize = 10;
        // For example, 20 characters gives 40 - 5 = 35, and 50 characters gives 5, which is raised
        // to the minimum of 10.
        if (text.Length <= 15) return defaultFontSize;
        defaultFontSize -= (text.Length - 15);
        defaultFontSize = Mathf.Max(defaultFontSize, minFontSize);
        return defaultFontSize;
    }

    public void ToogleLeaderboard()
    {
        this.leaderboardList.SetActive(!this.leaderboardList.activeInHierarchy);
        // Reads the state just set, so the on switch shows while the list is hidden and the off
        // switch shows while it is visible.
        this.lbSwitchOn.gameObject.SetActive(!this.leaderboardList.activeInHierarchy);
        this.lbSwitchOff.gameObject.SetActive(this.leaderboardList.activeInHierarchy);
    }

    public float MaxPlayerMass
    {
        get { return maxPlayerMass; }
        set { maxPlayerMass = value; }
    }
}
