/*
 * Every half second, rebuilds a top-ten list of active snakes sorted by mass into the label list
 * and marks the local player's row in red bold. When the local player is outside the shown rows,
 * the last row shows their real rank instead. Font size shrinks for long rows, and the toggle
 * hides or shows the list and swaps the switch icons.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class SnakeLeaderboard : MonoBehaviour
{
    private const int MAX_PLAYERS_ON_LEADERBOARD = 10;

    public List<Text> playerLabel;

    public Image lbSwitchOn;
    public Image lbSwitchOff;

    [SerializeField]
    private SnakesManager snakesManager = null;

    void Start()
    {
        foreach (var label in playerLabel)
        {
            label.text = string.Empty;
        }

        // The first refresh runs at once and then every 0.5 s; OnDestroy cancels it.
        InvokeRepeating("UpdateLeaderboard", 0, 0.5f);
    }

    void OnDestroy()
    {
        CancelInvoke();
    }

    #region Update Leaderboard

    private void UpdateLeaderboard()
    {
        // While the list is hidden, or before the local player and snake exist, the labels keep
        // their old text.
        if (gameObject.activeInHierarchy && GameManager.GM.IsLocalPlayerReady() && GameManager.GM.LocalSnake != null)
        {
            foreach (var label in playerLabel)
            {
                label.text = string.Empty;
            }

            PlayerDot player = GameManager.GM.LocalPlayer;
            List<Snake> sortedSnakes = snakesManager.GetActiveSnakesSortByMass();

            int playerCount = sortedSnakes.Count;
            // At most ten rows are filled, and playerLabel needs an entry for each row used.
            int playerNumOnLeaderboard = playerCount < MAX_PLAYERS_ON_LEADERBOARD ? playerCount : MAX_PLAYERS_ON_LEADERBOARD;

            bool isLocalPlayerSet = false;

            for (int i = 0; i < playerNumOnLeaderboard; i++)
            {
                var currentSnake = sortedSnakes[i];

                // A row reads like "3. Name: 412", with the mass truncated to an int.
                playerLabel[i].text = string.Format("{0}. {1}: {2}", i + 1, currentSnake.Head.Parent.Name, (int)currentSnake.Mass);

                if (currentSnake.Head.Parent == player)
                {
                    isLocalPlayerSet = true;

                    playerLabel[i].color = Color.red;
                    playerLabel[i].fontStyle = FontStyle.Bold;

                    // Achievements are checked only when the local player reaches a row by rank,
                    // not when shown in the substituted last row.
                    CheckAchievements(i);
                }
                else
                {
                    playerLabel[i].color = Color.black;
                    playerLabel[i].fontStyle = FontStyle.Normal;
                }

                // On the last row, if the local player has not appeared yet, the code searches the
                // full sorted list. With 14 snakes and the local one at index 12, the last row
                // becomes "13. …". If the local snake is not in the list, the index stays -1 and
                // the row is left as it is.
                if (i == playerNumOnLeaderboard - 1 && !isLocalPlayerSet)
                {
                    // lokalni player nije setovan, pa treba da ga proderamo

                    int localPlayerIndex = -1;

                    for (int j = 0; j < playerCount; j++)
                    {
                        if (sortedSnakes[j].Head.Parent == player)
                        {
                            localPlayerIndex = j;
                            break;
                        }
                    }

                    if (localPlayerIndex > playerNumOnLeaderboard - 1)
                    {
                        playerLabel[i].text = string.Format("{0}. {1}: {2}", localPlayerIndex + 1, GameManager.GM.LocalSnake.Head.Parent.Name, (int)GameManager.GM.LocalSnake.Mass);

                        playerLabel[i].color = Color.red;
                        playerLabel[i].fontStyle = FontStyle.Bold;
                    }
                }

                playerLabel[i].fontSize = ComputeFontSize(playerLabel[i].text);
            }
        }
    }

    private int ComputeFontSize(string text)
    {
        // Rows of up to 15 characters use size 40, and each extra character removes one point,
        // down to a floor of 10. A row of 22 characters gets 33, and one of 60 characters gets 10.
        int fontSize = 40;

        if (text.Length <= 15)
        {
            return fontSize;
        }

        fontSize -= (text.Length - 15);

        fontSize = Mathf.Max(fontSize, MAX_PLAYERS_ON_LEADERBOARD);

        return fontSize;
    }

    #endregion

    public void ToogleLeaderboard()
    {
        // After SetActive, activeInHierarchy reflects the new state, so the icons and sounds below
        // follow it. The "on" icon is visible while the list is hidden.
        gameObject.SetActive(!gameObject.activeInHierarchy);
        lbSwitchOn.gameObject.SetActive(!gameObject.activeInHierarchy);
        lbSwitchOff.gameObject.SetActive(gameObject.activeInHierarchy);

        if (gameObject.activeInHierarchy)
        {
            if (!GameManager.GM.playerSettings.muteSounds)
            {
                SoundManager.SM.PlaySound(SoundManager.Sound.SELECT);
            }
        }
        else
        {
            if (!GameManager.GM.playerSettings.muteSounds)
            {
                SoundManager.SM.PlaySound(SoundManager.Sound.BACK);
            }
        }
    }

    private void CheckAchievements(int i)
    {
        float seasonTopPosition = ProfilesManager.statistics.GetSessionValue(StatisticsManager.Type.TOP_POSITION);

        // The session value holds the best rank, with 0 meaning none yet. It is replaced when
        // unset or worse; a stored 4 becomes 2 when the player is second.
        if (seasonTopPosition > (i + 1) || seasonTopPosition == 0)
        {
            ProfilesManager.statistics.SetSessionValue(StatisticsManager.Type.TOP_POSITION, i + 1);
        }

        // The boss achievement needs first place while the MultiplayerController lists at least
        // ten active players.
        if (i == 0 && GameManager.GM.MultiplayerController.GetActivePlayerList().Count >= MAX_PLAYERS_ON_LEADERBOARD)
        {
            ProfilesManager.achievements.Unlock(AchievementManager.Type.PLAY_LIKE_A_BOSS);
        }
    }
}
