/*
 * Runs a soccer-mode HUD. Every half second it counts the players on each team from the
 * mass-sorted player list and writes the two team counters. On the same schedule it records the
 * highest mass the local player has reached. Scorer lines form a newest-first list: AddShooter
 * moves every entry down one slot, which drops the oldest, and writes the new scorer at the top.
 * Both repeating calls start in Start and are cancelled in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SoccerLeaderboard : MonoBehaviour
{
    public static Color OWN_GOAL_COLOR = new Color(1f, 0.078f, 0.577f);
    public Image lbSwitchOn;
    public Image lbSwitchOff;

    public List<Text> shooters;
    public Text redTeam;
    public Text blueTeam;

    public GameObject leaderboardList;

    /// <summary>
    /// The highest mass seen for the local player. It only ever rises, unless code outside this
    /// class sets it through MaxPlayerMass.
    /// </summary>
    private float maxPlayerMass;

    private void Awake()
    {
        foreach (Text shooter in shooters)
        {
            shooter.text = string.Empty;
        }
        redTeam.text = blueTeam.text = string.Empty;

        maxPlayerMass = 0;
    }

    private void Start()
    {
        InvokeRepeating("UpdateLeaderboard", 0, 0.5f);
        InvokeRepeating("SavePlayerMaxMass", 0, 0.5f);
    }

    void OnDestroy()
    {
        CancelInvoke();
    }

    private void UpdateLeaderboard()
    {
        // Skips the update while the leaderboard object is inactive in the hierarchy.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (GameManager.GM.IsLocalPlayerReady())
        {
            int redCount = 0;
            int blueCount = 0;

            List<PlayerDot> sortedPlayers = GameManager.GM.MultiplayerController.GetPlayerListSortByMass();

            foreach (PlayerDot player in sortedPlayers)
            {
                // Team id 0 counts as blue, and every other id counts as red.
                if (player.TeamId == 0)
                {
                    blueCount++;
                }
                else
                {
                    redCount++;
                }
            }

            redTeam.text = GameManager.GM.language.GetLockit("#red_score_counter", redCount.ToString());
            blueTeam.text = GameManager.GM.language.GetLockit("#blue_score_counter", blueCount.ToString());
        }
    }

    private void SavePlayerMaxMass()
    {
        if (GameManager.GM.IsLocalPlayerReady())
        {
            float mass = GameManager.GM.LocalPlayer.GetMass();
            if (mass > maxPlayerMass)
            {
                maxPlayerMass = mass;
            }
        }
    }

    public static string FormatShooterInfo(PlayerDot player)
    {
        if (player.Id == Config.virusPlayerId)
        {
            return "None";
        }
        else
        {
            return string.Format("{0} [lv {1}]", player.Name, player.Level);
        }
    }

    public static Color GetShooterColor(PlayerDot player, bool ownGoal)
    {
        if (ownGoal)
        {
            return OWN_GOAL_COLOR;
        }

        // Virus entries are drawn in black. Other players use their own dot color.
        return (player.Id == Config.virusPlayerId) ? Color.black : player.DotColor;
    }
    public static Color GetShooterColor(PlayerDot player)
    {
        return (player.Id == Config.virusPlayerId) ? Color.black : player.DotColor;
    }

    public void AddShooter(PlayerDot player, bool ownGoal)
    {
        // Walks from the last slot down to slot 1, so each slot copies its predecessor before that
        // predecessor is overwritten. With three slots the copies are 2←1, then 1←0, and slot 0
        // then takes the new scorer.
        for (int i = shooters.Count - 1; i >= 1; --i)
        {
            shooters[i].text = shooters[i - 1].text;
            shooters[i].fontSize = shooters[i - 1].fontSize;
            shooters[i].color = shooters[i - 1].color;
        }

        string text = FormatShooterInfo(player);

        shooters[0].text = text;
        shooters[0].fontSize = this.ComputeFontSize(text);
        shooters[0].color = GetShooterColor(player, ownGoal);
    }

    private int ComputeFontSize(string text)
    {
        int defaultFontSize = 40;
        int lenToAdjust = 15;
        if (text.Length <= lenToAdjust)
        {
            return defaultFontSize;
        }

        // Shrinks the font by one point for each character past 15, with a floor of 10. Examples:
        // 22 characters give 40 − 7 = 33, and 60 characters give −5, which is clamped to 10.
        defaultFontSize -= text.Length - lenToAdjust;

        defaultFontSize = Mathf.Max(defaultFontSize, 10);
        return defaultFontSize;
    }

    public void ToogleLeaderboard()
    {
        // The list is flipped first, so the two switch images read its new state. The on-switch
        // shows while the list is hidden, and the off-switch shows while it is visible.
        leaderboardList.SetActive(!leaderboardList.activeInHierarchy);
        lbSwitchOn.gameObject.SetActive(!leaderboardList.activeInHierarchy);
        lbSwitchOff.gameObject.SetActive(leaderboardList.activeInHierarchy);
    }

    public float MaxPlayerMass
    {
        get { return this.maxPlayerMass; }
        set { this.maxPlayerMass = value; }
    }

}
