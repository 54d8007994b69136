using System.Collections.Generic;
using UnityEngine;
public class VungleAds {
	public VungleAds () {

	}
	public void Init () {
		// Init with app id
		Vungle.init("YOUR_ANDROID_APP_ID", "YOUR_IOS_APP_ID", "YOUR_WINDOWS_APP_ID");

		// Get events
		Vungle.adPlayableEvent += OnAdPlayable;
		Vungle.onAdStartedEvent += OnAdStarted;
		Vungle.onAdFinishedEvent += OnAdFinished;
	}

	public bool IsReady () {
		#if UNITY_ANDROID && !UNITY_EDITOR
		bool value = Vungle.isAdvertAvailable();
		#else
		bool value = false;
		#endif
		return value;
	}

	public void ShowAd () {
		// Advert
		#if UNITY_ANDROID && !UNITY_EDITOR
		Dictionary<string, object> options = new Dictionary<string, object>();
		options.Add("incentivized", false );
		options.Add("orientation", VungleAdOrientation.MatchVideo);
		Vungle.playAdWithOptions( options );
		#endif
	}

	public void ShowRewardedAd () {
		// Advert
		#if UNITY_ANDROID && !UNITY_EDITOR
		Dictionary<string, object> options = new Dictionary<string, object>();
		options.Add("incentivized", true);
		options.Add("orientation", VungleAdOrientation.MatchVideo);
		Vungle.playAdWithOptions(options);
		#endif
	}

	// Pause and resume Vungle on app pause.
	public void OnAppPause (bool pauseStatus) {
		#if UNITY_ANDROID && !UNITY_EDITOR
		if(pauseStatus) {
			Vungle.onPause();
		} else {
			Vungle.onResume();
		}
		#endif
	}


	// Ad's playable event, Called after caching finished.
	private void OnAdPlayable ( bool adPlayable) {
		Logger.Log("[Vungle Ads] Ad's playable state has been changed! Now: " + adPlayable);
	}

	// Ad Start event, called while an ad started playing.
    // pause your game, animation or sound in this event
    private void OnAdStarted () {
    	Logger.Log("[Vungle Ads] Ad event is starting! Pause your game, animation or sound here.");
    }

    // Ad End event, called while closed current ad view.
    // AdFinishedEventArgs in argument contains
    // some information about the last display ad.
    private void OnAdFinished (AdFinishedEventArgs args) {
		if(args.IsCompletedView) {
			GameManager.GM.ads.VerifyRewardedAd();
		}
		EventBack.OnQuitAfterAd();
		Logger.Log("[Vungle Ads] Ad finished"
					+ " - watched time:"
					+ args.TimeWatched
					+ ", total duration:"
					+ args.TotalDuration
					+ ", was call to action clicked:"
					+ args.WasCallToActionClicked
					+ ", is completed view:"
					+ args.IsCompletedView);
	}

	// log event
    private void OnLog (string log) {
        Logger.Log("[Vungle Ads] Log: " + log);
    }
}
