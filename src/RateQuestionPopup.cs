/*
 * Asks the player a yes-or-no rating question. Yes opens the native rate prompt through
 * EntryPoint, and No shows the RateQuestionDescription on the referenced object. Either answer
 * goes through Hide first, so the answer is saved before the next screen appears.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RateQuestionPopup : MonoBehaviour
{
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text description;
	[SerializeField]
	private Text yesButtonTitle;
	[SerializeField]
	private Text noButtonTitle;
	[SerializeField]
	private GameObject rateQuestionDescription;

	public void Show()
	{
		EventBack.BackBehaviour = () => { Logger.Log(string.Empty); };
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		// Every way of closing this popup, including both buttons, sets rateDone and saves, so
		// dismissing it also counts as an answer.
		GameManager.GM.playerSettings.rateDone = true;
		GameManager.GM.playerSettings.Save();
		EventBack.BackBehaviour = null;
		gameObject.SetActive(false);
	}

	public void Init(string popupTitle, string popupDesc, string yes, string no)
	{
		title.text = popupTitle;
		description.text = popupDesc;
		yesButtonTitle.text = yes;
		noButtonTitle.text = no;
	}

	public void YesButton()
	{
		Hide();
		var entryPoint = GameObject.FindObjectOfType<EntryPoint>();
		if (entryPoint != null) {
			entryPoint.ShowMobileNativeRateUs();
		}
		Logger.LogWarning("Said Yes!");
	}

	public void NoButton()
	{
		Hide();
		var rateQuestionDescription = this.rateQuestionDescription.GetComponent<RateQuestionDescription>();
		if (rateQuestionDescription != null) {
			rateQuestionDescription.Show();
		}
		Logger.LogWarning("Said No!");
	}
}
