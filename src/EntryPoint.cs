using System;
using UnityEngine;

/// <summary>
/// The menu's starting points: play the chosen mode at once, and the rating prompts.
/// </summary>
public class EntryPoint : MonoBehaviour
{
    private const string RATE_COUNTER_KEY = "RATE_COUNTER";
    private const string ANDROID_APP_URL = "http://store.example/game";

    public AvatarPanel avatarPanel;
    public UserInfo userInfo;

    [SerializeField] private MasterServerClient masterServerClient;
    [SerializeField] private RateUsPopup rateUsPopup;
    [SerializeField] private RateQuestionPopup rateQuestionPopup;

    /// <summary>
    /// Joins the fullest open room of the chosen mode, or asks the master server for a new one
    /// when none has room. The saved name is used when none was typed.
    /// </summary>
    public void PlayGame()
    {
        if (string.IsNullOrEmpty(GameManager.GM.PlayerName))
        {
            GameManager.GM.SetPlayerName(ProfilesManager.playerName);
        }

        Room room = masterServerClient.GetMaxPlayerRoom();
        if (room != null)
        {
            GameManager.GM.OpenRoom(room, string.Empty);
        }
        else
        {
            masterServerClient.CreateRandomNameRoom();
        }
    }

    /// <summary>
    /// Every MAX_RATE_COUNTER-th time the menu connects, a player who has not rated is asked,
    /// unless they asked to be reminded less than a day ago.
    /// </summary>
    public void ShowRatePopup()
    {
        MyPlayerSettings settings = GameManager.GM.playerSettings;
        DateTime remindTime;
        if (settings.rateDone
            || (DateTime.TryParse(settings.remindRateTime, out remindTime) && DateTime.UtcNow - remindTime < TimeSpan.FromDays(1)))
        {
            return;
        }

        int counter = PlayerPrefs.GetInt(RATE_COUNTER_KEY) + 1;
        if (counter >= GameManager.MAX_RATE_COUNTER)
        {
            counter = 0;
            rateQuestionPopup.Init(GameManager.GM.language.GetLockit("#rate_question_title"), GameManager.GM.language.GetLockit("#rate_question_desc"),
                GameManager.GM.language.GetLockit("#yes"), GameManager.GM.language.GetLockit("#no"));
            rateQuestionPopup.Show();
        }
        PlayerPrefs.SetInt(RATE_COUNTER_KEY, counter);
        PlayerPrefs.Save();
    }

    public void ShowMobileNativeRateUs()
    {
        rateUsPopup.Init(GameManager.GM.language.GetLockit("#rate_popup_title"), string.Empty,
            GameManager.GM.language.GetLockit("#rate"), GameManager.GM.language.GetLockit("#remind"), GameManager.GM.language.GetLockit("#never"));
        rateUsPopup.SetAndroidAppUrl(ANDROID_APP_URL);
        rateUsPopup.Show();
    }
}
