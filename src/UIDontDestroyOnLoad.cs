/*
 * Keeps the first instance's GameObject across scene loads and destroys any later duplicates. It
 * also offers UI feedback sounds, which play only when the player has not muted sounds.
 */
using UnityEngine;

public class UIDontDestroyOnLoad : MonoBehaviour
{
	public static UIDontDestroyOnLoad instance;

	void Awake()
	{

		// The object is marked persistent before the duplicate check, so a duplicate is marked and
		// then destroyed in the same Awake.
		DontDestroyOnLoad(transform.gameObject);
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this);
		}
		else if (instance != this)
		{
			GameObject.Destroy(this.gameObject);
		}
	}

	public void PlayPostiveFeedBackSound()
	{
		if (!GameManager.GM.playerSettings.muteSounds) {
			SoundManager.SM.PlaySound(SoundManager.Sound.SELECT);
		}
	}

	public void PlayBackFeedBackSound()
	{
		if (!GameManager.GM.playerSettings.muteSounds) {
			SoundManager.SM.PlaySound(SoundManager.Sound.BACK);
		}
	}

	public void PlayMoneyFeedBackSound()
	{
		if (!GameManager.GM.playerSettings.muteSounds) {
			SoundManager.SM.PlaySound(SoundManager.Sound.CASH);
		}
	}
}
