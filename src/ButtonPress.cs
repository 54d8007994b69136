/*
 * Keeps pressed true while the on-screen button is held, playing a tick on press unless sounds are
 * muted.
 */
using UnityEngine;

public class ButtonPress : UltimateButtonReceiver
{
	public bool pressed;
	public override void UltimateButtonDown()
	{
		this.pressed = true;
		if (!GameManager.GM.playerSettings.muteSounds)
		{
			SoundManager.SM.PlaySound(SoundManager.Sound.TICK);
		}
	}
	public override void UltimateButtonUp()
	{
		this.pressed = false;
	}
}
