/*
 * A singleton that lives across scenes and schedules one Android notification 24 hours ahead each
 * time the app loses focus, then cancels it when focus returns. Each focus loss and each
 * OnRewardComplete call also stores the current UTC time in PlayerPrefs. When the first instance
 * wakes, CheckReward sets reward if at least a day has passed since that stored time.
 */
using UnityEngine;
using Area730.Notifications;
using System;

public class NotificationManager : MonoBehaviour {

	private const int DAILY_NOTIFICATION_ID = 1;
	private const string NOTIFICATION_REWARD_TIME = "notification_reward_time";
	/// <summary>
	/// One day in seconds (86400), compared with TotalSeconds in CheckReward.
	/// </summary>
	private const int REWARD_TIME = 60 * 60 * 24;

	public static NotificationManager instance;
	public bool reward;

	/// <summary>
	/// Only the first instance is kept and runs CheckReward; later copies destroy their own
	/// GameObject.
	/// </summary>
	void Awake() {
		if( instance == null ) {
			instance = this;
			DontDestroyOnLoad( this );
			CheckReward();
		} else if( instance != this ) {
			Destroy( gameObject );
		}
	}

	private void OnApplicationFocus( bool focusStatus ) {
        Logger.Log( "Notification Status: " + !focusStatus );
		if( focusStatus ) {
			Cancel();
		} else {
			Make();
			// Storing the time on every focus loss makes the one-day wait count from the last time
			// the app was left.
			SetRewardTime();
		}
	}
	
	public void OnRewardComplete() {
		reward = false;
		SetRewardTime();
	}
	
	private void CheckReward() {
		if( PlayerPrefs.HasKey( NOTIFICATION_REWARD_TIME ) ) {
			
			var time = PlayerPrefs.GetString( NOTIFICATION_REWARD_TIME );
			DateTime dt;
			if( DateTime.TryParse( time, out dt ) ) {
				var difference = DateTime.UtcNow.Subtract( dt );
				// For example, a time stored 25 hours ago gives 90000 s, which is at least 86400,
				// so reward becomes true.
				reward = ( difference.TotalSeconds >= REWARD_TIME );
			} else {
				// A stored time that can't be parsed counts as a fresh start: reward is false and
				// the clock restarts from now.
				OnRewardComplete();
			}
			
		} else {
			OnRewardComplete();
		}
		
	}
	
	private void SetRewardTime() {
		// Written with DateTime.ToString under the current culture, and read back by
		// DateTime.TryParse under the same culture.
		PlayerPrefs.SetString( NOTIFICATION_REWARD_TIME, DateTime.UtcNow.ToString() );
		PlayerPrefs.Save();
	}

	private static void Make() {
		Make24HoursNotification();
	}
	
	private static void Cancel() {
		CancelNotification( DAILY_NOTIFICATION_ID );
	}

	private static void CancelNotification( int id ) {
		AndroidNotifications.cancelNotification( id );
	}
	
	private static void CancelAll() {
		AndroidNotifications.cancelAll();
	}
	
	private static void Clear( int id ) {
		AndroidNotifications.clear( id );
	}	
	private static void ClearAll() {
		AndroidNotifications.clearAll();
	}

	private static void ShowToast( string message ) {
		AndroidNotifications.showToast( message );
	}
	
	private static void Make24HoursNotification() {
		var title = "Doge got a suprise for you!";
		var message = "Press here, doge has something special!";
		var ticker = "Doge got a suprise for you!";
        // Delay in milliseconds: 86400000 ms is 24 hours, the same span as REWARD_TIME.
        int delay = 86400000;
		// Scheduled under id DAILY_NOTIFICATION_ID, the same id Cancel uses, so rescheduling and
		// cancelling act on one notification.
		var builder = new NotificationBuilder( DAILY_NOTIFICATION_ID, title, message );
		builder.setTicker( ticker ).setDefaults( -1 ).setAlertOnlyOnce( true )
			.setAutoCancel( true ).setSmallIcon( "small_icon" )
				.setLargeIcon( "large_icon" ).setDelay( delay );
		AndroidNotifications.scheduleNotification( builder.build() );
	}
	
}
