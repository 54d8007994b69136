/*
 * Shows the player's account screen: the button set depends on whether the player is logged in and
 * whether the account is a guest, and the statistics and achievements panels are filled from
 * ProfilesManager. Each time the component is enabled it refreshes the buttons, clears both panels
 * and rebuilds them. The IsLogged setter copies the value into GameManager.GM and updates the
 * buttons at once. Refresh runs the disable and enable steps in turn to rebuild both panels.
 * ListViev holds a player name and id, plus team fields that its constructor leaves unset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ListViev {
	public string PlayerName;
	public int idPlayer;

	public string TeamName;
	public int Teamid;

	public bool flag = false;
	
	/// <summary>
	/// Sets only the player fields; TeamName, Teamid and flag keep their defaults.
	/// </summary>
	public ListViev(string playerName, int id){

        Debug.Log("=======Konstruktor wywłany===========");

	    PlayerName = playerName;
	    idPlayer = id;
	}

	

}
public class AccountPanel : MonoBehaviour
{
    [SerializeField]
    private AwesomeStatisticsScroll statsPanel;
    [SerializeField]
    private AchievementsHandler achievsPanel;
    [SerializeField]
    private Button loginButton;
    [SerializeField]
    private Button logoutButton;
    [SerializeField]
    private Button registerButton;
    [SerializeField]
    private Button changeButton;
    [SerializeField]
    private MasterServerClient masterServerClient;

    private bool isLogged;

    private void OnEnable()
    {
        Logger.LogWarning("[OnEnable] Is Logged: " + isLogged);
        SetLoginLogoutStatus();
        // Panels are cleared before they are filled, so enabling the panel again does not stack a
        // second set of rows on the first.
        statsPanel.DestroyStatistics();
        achievsPanel.DestroyAchievements();
        DisplayStats();
        DisplayAchievs();
    }

    private void OnDisable()
    {
        // Unity's overloaded null check is also true for destroyed components, so teardown order
        // cannot cause a call on a destroyed panel.
        if (statsPanel != null)
        {
            statsPanel.DestroyStatistics();
        }
        if (achievsPanel != null)
        {
            achievsPanel.DestroyAchievements();
        }
    }

    /// <summary>
    /// Write-only; isLogged starts false, so the buttons show the logged-out set until this is
    /// assigned.
    /// </summary>
    public bool IsLogged
    {
        set
        {
            isLogged = value;
            GameManager.GM.IsLogged = isLogged;
            SetLoginLogoutStatus();
            Logger.LogWarning("Is Logged: " + isLogged);
        }
    }

    /// <summary>
    /// Resets premium and payment state and switches the settings to a guest account before asking
    /// the server to log out; isLogged itself is left unchanged here.
    /// </summary>
    public void Logout()
    {
        GameManager.GM.isPremiumRespawn = false;
        GameManager.GM.useCoinsPayment = false;
        GameManager.GM.premiumMass = 0;
        GameManager.GM.playerSettings.SetGuestAccount();
        masterServerClient.Logout();
    }

    public void Refresh()
    {
        Logger.LogWarning("Refresh stats and achievs: " + isLogged);
        // The lifecycle methods are called directly as plain methods, so the GameObject's active
        // state does not change.
        OnDisable();
        OnEnable();
    }

    private void DisplayStats()
    {
        Statistic[] stats = ProfilesManager.statistics.GetAll();
        Dictionary<string, string> statsDictionary = new Dictionary<string, string>();

        for (int i = 0; i < stats.Length; ++i)
        {
            Statistic stat = stats[i];
            // EXP and LV are skipped and never reach the statistics panel.
            if (stat.name == "EXP" || stat.name == "LV")
            {
                continue;
            }

            string value;
            if (stat.name == "TimeAlive" || stat.name == "LeaderboardTime")
            {
                // Seconds are rounded first, then formatted as a time span: 3725.4 becomes 3725 s
                // and shows as "01:02:05".
                TimeSpan time = new TimeSpan(0, 0, 0, Mathf.RoundToInt(stat.value), 0);
                value = time.ToString();
            }
            else
            {
                // The "0" format rounds to a whole number, so 12.6 shows as "13".
                value = stat.value.ToString("0");
            }
            // Dictionary.Add throws if two statistics have the same display name.
            statsDictionary.Add(ProfilesManager.statistics.GetDisplayName(stat.name), value);
        }
        statsPanel.CreateStatistics(statsDictionary);
    }

    private void DisplayAchievs()
    {
        Achievement[] achievements = ProfilesManager.achievements.GetAll();
        List<AchievementData> achievsList = new List<AchievementData>();

        for (int i = 0; i < achievements.Length; ++i)
        {
            Achievement achiev = achievements[i];

            AchievementData data = new AchievementData(
                                        ProfilesManager.achievements.GetImage(achiev.name),
                                        ProfilesManager.achievements.GetName(achiev.name) + ": " + ProfilesManager.achievements.GetDescription(achiev.name),
                                        ProfilesManager.achievements.IsUnlocked(achiev.name));
            achievsList.Add(data);
        }
        achievsPanel.CreateAchievements(achievsList);
    }

    private void SetLoginLogoutStatus()
    {
        // A logged-in guest gets login and register; a registered account gets logout and change
        // details.
        if (isLogged)
        {
            bool isGuest = GameManager.GM.playerSettings.IsGuestAccount();
            loginButton.gameObject.SetActive(isGuest);
            logoutButton.gameObject.SetActive(!isGuest);
            registerButton.gameObject.SetActive(isGuest);
            changeButton.gameObject.SetActive(!isGuest);
        }
        else
        {
            loginButton.gameObject.SetActive(true);
            logoutButton.gameObject.SetActive(false);
            registerButton.gameObject.SetActive(true);
            changeButton.gameObject.SetActive(false);
        }
    }
}
