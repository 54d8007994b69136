/*
 * Fade shows the dimming object and stores one callback. OnFadeComplete runs that callback once,
 * clears it and hides the object; a second Fade before completion replaces the earlier callback.
 */
using UnityEngine;

using System;

public class UIDimmingEffect : MonoBehaviour
{
	Action fadeCompleteCallback;

	public void Fade(Action completeCallback)
	{
		fadeCompleteCallback = completeCallback;

		gameObject.SetActive(true);
	}

	public void OnFadeComplete()
	{
		if(fadeCompleteCallback != null)
		{
			fadeCompleteCallback();

			fadeCompleteCallback = null;
		}

		gameObject.SetActive(false);
	}
}
