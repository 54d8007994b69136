/*
 * Drives the statistics panel shown during play, after death and from the main menu. SetSummary
 * first hides every optional element, then shows the title, buttons and rows for the chosen mode,
 * writes the six statistics, and adds a login prompt plus a rating or shop prompt. While the panel
 * is open the back key and the Continue button both run OnRespawnClick, which hides the panel and
 * asks the respawn window for a respawn whose mass is scaled from the largest mass reported by the
 * leaderboard component for the current room type. HideSummary clears the back-key handler again.
 * The GoTo methods set a GameManager flag, fade the music and close the server connection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UISummary : MonoBehaviour
{
	public GameObject SummaryContainer;
	public Image BackgroundImageBG;
	public Image PanelImageBG;
	public Button ButtonBackToMenu;
	public Button ButtonBack;
	public Button ButtonContinue;
	public Text LabelMatchResults;
	public Text TextFoodEatenValue;
	public Text TextTimeAliveValue;
	public Text TextCellsEatenValue;
	public Text TextHighestMassValue;
	public Text TextLeaderboardTimeValue;
	public Text TextTopPositionValue;
	public Text timeAliveLabel;
	public Text leaderboardTimeLabel;
	public Button googlePlay;
	public Text playerLoggingMessage;
	public Text guestLoggingMessage;
	public Button goToLogin;
	public Text howAboutSomeStuff;
	public Button goToShop;
	public Text rateText;
	public Button goToRating;
	public RespawnWindow respawnWindow;
	/// <summary>
	/// White at alpha 0.5, used for the panel in PLAY_TIME mode, so the panel is half transparent
	/// during play.
	/// </summary>
	private Color colorInGame = new Color(1f, 1f, 1f, 0.5f);
	/// <summary>
	/// The Google Play button is hidden here, and SetSummary never shows it again.
	/// </summary>
	private void Start()
	{
		googlePlay.gameObject.SetActive(false);
	}
	/// <summary>
	/// func must be non-null for GAME_OVER and MAIN_MENU, because the back buttons call it with
	/// "BackToMenu". PLAY_TIME never calls it.
	/// </summary>
	public void SetSummary(UISummary.SummaryMode mode, int foodEatenValue = 0, int timeAliveValue = 0, int cellsEatenValue = 0, int highestMassValue = 0, int leaderboardTimeValue = 0, int topPositionValue = 0, Action<string> func = null)
	{
		// While the panel is open, the back key respawns the player. HideSummary sets this handler
		// back to null.
		EventBack.BackBehaviour = delegate
		{
			this.OnRespawnClick();
		};
		this.SummaryContainer.gameObject.SetActive(true);
		if (!GameManager.GM.playerSettings.muteSounds)
		{
			SoundManager.SM.StopMusicSmoothly();
			SoundManager.SM.PlayMusic(SoundManager.RandomGameMusic());
		}
		// The panel is reused across modes, so everything optional is hidden first and nothing
		// enabled by an earlier call is left on screen.
		this.LabelMatchResults.gameObject.SetActive(false);
		this.ButtonBackToMenu.gameObject.SetActive(false);
		this.ButtonBack.gameObject.SetActive(false);
		this.ButtonContinue.gameObject.SetActive(false);
		this.howAboutSomeStuff.gameObject.SetActive(false);
		this.goToShop.gameObject.SetActive(false);
		this.rateText.gameObject.SetActive(false);
		this.goToRating.gameObject.SetActive(false);
		this.TextTimeAliveValue.gameObject.SetActive(true);
		this.TextLeaderboardTimeValue.gameObject.SetActive(true);
		this.timeAliveLabel.gameObject.SetActive(true);
		this.leaderboardTimeLabel.gameObject.SetActive(true);
		// PLAY_TIME shows no buttons and hides both time rows, leaving only the counters.
		if (mode == SummaryMode.PLAY_TIME)
		{
			this.PanelImageBG.color = this.colorInGame;
			this.TextTimeAliveValue.gameObject.SetActive(false);
			this.TextLeaderboardTimeValue.gameObject.SetActive(false);
			this.timeAliveLabel.gameObject.SetActive(false);
			this.leaderboardTimeLabel.gameObject.SetActive(false);
		}
		else if (mode == SummaryMode.GAME_OVER)
		{
			this.PanelImageBG.color = Color.white;
			this.LabelMatchResults.gameObject.SetActive(true);
			this.LabelMatchResults.text = GameManager.GM.language.GetLockit("#match_result");
			this.ButtonBackToMenu.gameObject.SetActive(true);
			// Old listeners are removed first, so repeated SetSummary calls do not stack handlers
			// that would fire several times on one click.
			this.ButtonBackToMenu.onClick.RemoveAllListeners();
			this.ButtonBackToMenu.onClick.AddListener(delegate
			{
				// This hides the container directly rather than through HideSummary, so
				// EventBack.BackBehaviour is left as it was.
				func("BackToMenu");
				this.SummaryContainer.gameObject.SetActive(false);
			});
			this.ButtonContinue.gameObject.SetActive(true);
			this.ButtonContinue.onClick.RemoveAllListeners();
			// Continue shares its handler with the back key set above.
			this.ButtonContinue.onClick.AddListener(this.OnRespawnClick);
		}
		else if (mode == SummaryMode.MAIN_MENU)
		{
			this.PanelImageBG.color = Color.white;
			this.LabelMatchResults.gameObject.SetActive(true);
			// MAIN_MENU shows only the Back button and no Continue, since there is no match to
			// return to.
			this.LabelMatchResults.text = GameManager.GM.language.GetLockit("#total_statistics");
			this.ButtonBack.gameObject.SetActive(true);
			this.ButtonBack.onClick.RemoveAllListeners();
			this.ButtonBack.onClick.AddListener(delegate
			{
				func("BackToMenu");
				this.SummaryContainer.gameObject.SetActive(false);
			});
		}
		this.TextFoodEatenValue.text = foodEatenValue.ToString();
		// The ints are seconds turned into TimeSpan text: 3725 becomes "01:02:05", and 90061
		// becomes "1.01:01:01" with a day part.
		this.TextTimeAliveValue.text = new TimeSpan(0, 0, 0, timeAliveValue, 0).ToString();
		this.TextCellsEatenValue.text = cellsEatenValue.ToString();
		this.TextHighestMassValue.text = highestMassValue.ToString();
		this.TextLeaderboardTimeValue.text = new TimeSpan(0, 0, 0, leaderboardTimeValue, 0).ToString();
		this.TextTopPositionValue.text = topPositionValue.ToString();
		// Only a logged-in, non-guest account gets the message with its email. Guests and
		// logged-out players get the guest message and the login button.
		if (GameManager.GM.IsLogged && !GameManager.GM.playerSettings.IsGuestAccount())
		{
			this.goToLogin.gameObject.SetActive(false);
			this.guestLoggingMessage.gameObject.SetActive(false);
			this.playerLoggingMessage.gameObject.SetActive(true);
			this.playerLoggingMessage.text = GameManager.GM.language.GetLockit("#you_are", GameManager.GM.playerSettings.accountEmail);
		}
		else
		{
			this.playerLoggingMessage.gameObject.SetActive(false);
			this.goToLogin.gameObject.SetActive(true);
			this.guestLoggingMessage.gameObject.SetActive(true);
			this.guestLoggingMessage.text = GameManager.GM.language.GetLockit("#you_are_quest");
		}
		// The rating prompt takes priority. The shop prompt appears only once rating is done and
		// ads are not removed.
		if (!GameManager.GM.playerSettings.rateDone)
		{
			// The template holds a single "0", which the Replace below swaps for the reward
			// amount.
			string originalString = "Like this game? Rate it and get 0 coins";
			Item shopSpecialItem = ProfilesManager.items.GetShopSpecialItem(ItemManager.SPECIAL_EVENT_RATING);
			// The reward comes from the special rating item's price made positive, so a price of
			// -50 gives 50. Without that item, RateUsPopup.FAKE_PRICE is used.
			int reward = (shopSpecialItem != null) ? Mathf.Abs(shopSpecialItem.price) : RateUsPopup.FAKE_PRICE;
			// Replace changes every "0" character, so with reward 50 the text ends "get 50 coins".
			this.rateText.text = originalString.Replace("0", reward.ToString());
			this.rateText.gameObject.SetActive(true);
			this.goToRating.gameObject.SetActive(true);
		}
		else if (!IAPManager.iap.RemoveAds)
		{
			this.howAboutSomeStuff.gameObject.SetActive(true);
			this.goToShop.gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// Resets the camera if it has an ObjectCamera, clears gameOver and hides the panel. It then
	/// picks the leaderboard component that matches the room type and calls respawnWindow.Show with
	/// RESPAWN_MASS_FACTOR times the largest player mass. It falls back to DefaultRespawn when that
	/// component is not in the scene or the room type is not listed.
	/// </summary>
	private void OnRespawnClick()
	{
		ObjectCamera objectCamera = Camera.main.GetComponent<ObjectCamera>();
		if (objectCamera != null)
		{
			objectCamera.Reset();
		}
		GameManager.GM.gameOver = false;
		// The panel is hidden before the respawn window opens. HideSummary is also passed as that
		// window's callback, which runs it again.
		this.HideSummary();
		// FFA and MINI_FFA take the largest mass from Score.GetMaxScore; the team-based modes
		// below use a MaxPlayerMass property instead.
		if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.FFA || GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.MINI_FFA)
		{
			Score score = FindObjectOfType<Score>();
			if (score != null)
			{
				float mass = RespawnWindow.RESPAWN_MASS_FACTOR * score.GetMaxScore();
				this.respawnWindow.Show(mass, this.HideSummary);
			}
			else
			{
				this.respawnWindow.DefaultRespawn();
			}
		}
		else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.TEAMS || GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.MINI_TEAMS)
		{
			// TEAMS and MINI_TEAMS read the team leaderboard's largest player mass.
			TeamLeaderboard teamLeaderboard = FindObjectOfType<TeamLeaderboard>();
			if (teamLeaderboard != null)
			{
				float mass = RespawnWindow.RESPAWN_MASS_FACTOR * teamLeaderboard.MaxPlayerMass;
				this.respawnWindow.Show(mass, this.HideSummary);
			}
			else
			{
				this.respawnWindow.DefaultRespawn();
			}
		}
		else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SOCCER)
		{
			SoccerLeaderboard soccerLeaderboard = FindObjectOfType<SoccerLeaderboard>();
			if (soccerLeaderboard != null)
			{
				float mass = RespawnWindow.RESPAWN_MASS_FACTOR * soccerLeaderboard.MaxPlayerMass;
				this.respawnWindow.Show(mass, this.HideSummary);
			}
			else
			{
				this.respawnWindow.DefaultRespawn();
			}
		}
		else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAINT)
		{
			DominationLeaderboard dominationLeaderboard = FindObjectOfType<DominationLeaderboard>();
			if (dominationLeaderboard != null)
			{
				float mass = RespawnWindow.RESPAWN_MASS_FACTOR * dominationLeaderboard.MaxPlayerMass;
				this.respawnWindow.Show(mass, this.HideSummary);
			}
			else
			{
				this.respawnWindow.DefaultRespawn();
			}
		}
		else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SLITHER)
		{
			// SLITHER uses the same Score lookup as FFA.
			Score score = FindObjectOfType<Score>();
			if (score != null)
			{
				float mass = RespawnWindow.RESPAWN_MASS_FACTOR * score.GetMaxScore();
				this.respawnWindow.Show(mass, this.HideSummary);
			}
			else
			{
				this.respawnWindow.DefaultRespawn();
			}
		}
		else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAYLOAD)
		{
			PayloadLeaderboard payloadLeaderboard = FindObjectOfType<PayloadLeaderboard>();
			if (payloadLeaderboard != null)
			{
				float mass = RespawnWindow.RESPAWN_MASS_FACTOR * payloadLeaderboard.MaxPlayerMass;
				this.respawnWindow.Show(mass, this.HideSummary);
			}
			else
			{
				this.respawnWindow.DefaultRespawn();
			}
		}
		else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.DIEP)
		{
			DiepLeaderboard diepLeaderboard = FindObjectOfType<DiepLeaderboard>();
			if (diepLeaderboard != null)
			{
				float mass = RespawnWindow.RESPAWN_MASS_FACTOR * diepLeaderboard.MaxPlayerMass;
				this.respawnWindow.Show(mass, this.HideSummary);
			}
			else
			{
				this.respawnWindow.DefaultRespawn();
			}
		}
		else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF)
		{
			CTFLeaderboard ctfLeaderboard = FindObjectOfType<CTFLeaderboard>();
			if (ctfLeaderboard != null)
			{
				float mass = RespawnWindow.RESPAWN_MASS_FACTOR * ctfLeaderboard.MaxPlayerMass;
				this.respawnWindow.Show(mass, this.HideSummary);
			}
			else
			{
				this.respawnWindow.DefaultRespawn();
			}
		}
		else
		{
			// Room types without a matching branch always use the default respawn.
			this.respawnWindow.DefaultRespawn();
		}
	}
	/// <summary>
	/// Clears the back-key handler as well, so the back key stops triggering a respawn once the
	/// panel is gone.
	/// </summary>
	public void HideSummary()
	{
		EventBack.BackBehaviour = null;
		this.SummaryContainer.gameObject.SetActive(false);
	}
	/// <summary>
	/// Logs the call and opens the fixed store address through GetUrlVar.OpenWindowFromUrl.
	/// </summary>
	public void OpenGooglePlayStore()
	{
		Logger.Log("Open Google Play Store!");
		string url = "http://store.example/game";
		GetUrlVar.OpenWindowFromUrl(url);
	}
	/// <summary>
	/// The flag is set before the connection is closed, so it is already in place when the close
	/// happens. The music is stopped here without the mute check that SetSummary uses.
	/// </summary>
	public void GoToLoginWindow()
	{
		GameManager.GM.goToLogin = true;
		SoundManager.SM.StopMusicSmoothly();
		GameManager.GM.clientToServer.Close();
	}
	public void GoToShopWindow()
	{
		GameManager.GM.goToShop = true;
		SoundManager.SM.StopMusicSmoothly();
		GameManager.GM.clientToServer.Close();
	}
	public void GoToRateWindow()
	{
		GameManager.GM.goToRating = true;
		SoundManager.SM.StopMusicSmoothly();
		GameManager.GM.clientToServer.Close();
	}
	/// <summary>
	/// GAME_OVER shows Back to menu and Continue, PLAY_TIME shows only counters, and MAIN_MENU
	/// shows total statistics with Back.
	/// </summary>
	public enum SummaryMode
	{
		GAME_OVER,
		PLAY_TIME,
		MAIN_MENU
	}
}
