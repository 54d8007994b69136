/*
 * Shows a leaderboard of players ranked by mass, refreshing it every half second while it is
 * active and the local player is ready. A separate once-a-second timer counts the seconds the
 * local player spends in the top ten. That count is static, so it is shared across instances, and
 * reaching 300 of them with at least ten active players unlocks an achievement. Each refresh
 * highlights the local player's row, records their best session rank, and unlocks another
 * achievement for first place with at least ten active players.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Leaderboard : MonoBehaviour
{
    /// <summary>
    /// Caps the rows shown; the same value also serves as the minimum font size and the
    /// active-player threshold for both achievements.
    /// </summary>
    private const int MAX_PLAYERS_ON_LEADERBOARD = 10;

    /// <summary>
    /// Rows are indexed by rank, so this needs as many labels as rows printed, up to ten.
    /// </summary>
    public List<Text> playerLabel;
    public Image lbSwitchOn;
    public Image lbSwitchOff;

    /// <summary>
    /// Nothing in this class resets it.
    /// </summary>
    public static int leaderBoardTime = 0;

    void Start()
    {
        InvokeRepeating("AddLeaderBoardTime", 1.0f, 1.0f);

        foreach (Text label in playerLabel)
        {
            label.text = string.Empty;
        }

        InvokeRepeating("UpdateLeaderboard", 0.0f, 0.5f);
    }

    void OnDestroy()
    {
        CancelInvoke();
    }

    private void UpdateLeaderboard()
    {
        // Labels are cleared first so that rows beyond the current player count stay blank.
        if (gameObject.activeInHierarchy && GameManager.GM.IsLocalPlayerReady())
        {
            foreach (Text label in playerLabel)
            {
                label.text = string.Empty;
            }

            List<PlayerDot> orderedPlayerList = GameManager.GM.MultiplayerController.GetPlayerListSortByMass();
            // This is -1 when the local player is not in the list, which never triggers the
            // last-row replacement below.
            int index = orderedPlayerList.IndexOf(GameManager.GM.LocalPlayer);

            // Print Top 10 Players
            int nbPlayerPrinted = (orderedPlayerList.Count < MAX_PLAYERS_ON_LEADERBOARD) ? orderedPlayerList.Count : MAX_PLAYERS_ON_LEADERBOARD;
            for (int i = 0; i < nbPlayerPrinted; i++)
            {
                PlayerDot playerDot = orderedPlayerList[i];
                playerLabel[i].text = string.Format("{0}. {1}: {2}", i + 1, playerDot.Name, (int)playerDot.GetMass());

                if (GameManager.GM.LocalPlayer == playerDot)
                {
                    playerLabel[i].color = Color.red;
                    playerLabel[i].fontStyle = FontStyle.Bold;

                    float topPosition = ProfilesManager.statistics.GetSessionValue(StatisticsManager.Type.TOP_POSITION);
                    // A stored 0 means no rank recorded yet, and a lower number is better: stored
                    // 4, current rank 2 stores 2.
                    if (topPosition > i + 1 || topPosition == 0)
                    {
                        ProfilesManager.statistics.SetSessionValue(StatisticsManager.Type.TOP_POSITION, i + 1);
                    }

                    if (i == 0 && GameManager.GM.MultiplayerController.GetActivePlayerList().Count >= MAX_PLAYERS_ON_LEADERBOARD)
                    {
                        ProfilesManager.achievements.Unlock(AchievementManager.Type.PLAY_LIKE_A_BOSS);
                    }
                }
                else
                {
                    playerLabel[i].color = Color.black;
                    playerLabel[i].fontStyle = FontStyle.Normal;
                }

                // Print LocalPlayer Index
                if (i == nbPlayerPrinted - 1 && index > nbPlayerPrinted - 1)
                {
                    // When the local player ranks below the shown rows, the last row shows their
                    // real rank instead; with 20 players and the local player 14th, row 10 reads
                    // "14. name: mass".
                    playerLabel[i].text = string.Format("{0}. {1}: {2}", index + 1, GameManager.GM.LocalPlayer.Name, (int)GameManager.GM.LocalPlayer.GetMass());
                    playerLabel[i].color = Color.red;
                    playerLabel[i].fontStyle = FontStyle.Bold;
                }


                // Adjust Size
                playerLabel[i].fontSize = ComputeFontSize(playerLabel[i].text);
            }
        }
    }

    /// <summary>
    /// Shrinks one point per character past 15, down to 10: 20 characters gives 35, and 50 gives
    /// 10.
    /// </summary>
    private int ComputeFontSize(string text)
    {
        int maxFontSize = 40;

        if (text.Length <= 15)
        {
            return maxFontSize;
        }

        maxFontSize -= text.Length - 15;
        maxFontSize = Mathf.Max(maxFontSize, MAX_PLAYERS_ON_LEADERBOARD);

        return maxFontSize;
    }

    public void ToogleLeaderboard()
    {
        // Both switch images are set from the new state, so the On image is visible while the
        // board is hidden.
        gameObject.SetActive(!gameObject.activeInHierarchy);
        lbSwitchOn.gameObject.SetActive(!gameObject.activeInHierarchy);
        lbSwitchOff.gameObject.SetActive(gameObject.activeInHierarchy);

        if (gameObject.activeInHierarchy)
        {
            if (!GameManager.GM.playerSettings.muteSounds)
                SoundManager.SM.PlaySound(SoundManager.Sound.SELECT);
        }
        else
        {
            if (!GameManager.GM.playerSettings.muteSounds)
                SoundManager.SM.PlaySound(SoundManager.Sound.BACK);
        }
    }

    private void AddLeaderBoardTime()
    {
        // Runs every second even while the board is hidden; -1 (absent) fails the range check.
        int index = GameManager.GM.MultiplayerController.GetPlayerListSortByMass().IndexOf(GameManager.GM.LocalPlayer);
        if (index >= 0 && index < MAX_PLAYERS_ON_LEADERBOARD)
        {
            leaderBoardTime++;

            if (leaderBoardTime >= 300 && GameManager.GM.MultiplayerController.GetActivePlayerList().Count >= MAX_PLAYERS_ON_LEADERBOARD)
            {
                ProfilesManager.achievements.Unlock(AchievementManager.Type.NOT_BAD_BRO);
            }
        }
    }
}
