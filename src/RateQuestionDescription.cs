/*
 * Shows a follow-up popup that collects a written opinion. Init fills the labels and SetOpinion
 * stores the text. Send posts that text through GUAInterface, while Cancel only logs; both then
 * hide the popup and release the back handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RateQuestionDescription : MonoBehaviour
{
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text description;
	[SerializeField]
	private Text sendButtonTitle;
	[SerializeField]
	private Text cancelButtonTitle;
	[SerializeField]
	private GameObject rateQuestionDescription;

	private string opinionDescription;

	public void Show()
	{
		// While the popup is shown, the back handler is replaced by one that only logs, and Hide
		// sets it back to null.
		EventBack.BackBehaviour = () => { Logger.Log(string.Empty); };
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		EventBack.BackBehaviour = null;
		gameObject.SetActive(false);
	}
	
	public void Init(string popupTitle, string popupDesc, string send, string cancel)
	{
		title.text = popupTitle;
		description.text = popupDesc;
		sendButtonTitle.text = send;
		cancelButtonTitle.text = cancel;
	}

	public void SendButton()
	{
		GUAInterface.OpinionPost(opinionDescription);
		Hide();
	}

	public void CancelButton()
	{
		Logger.LogWarning("User Don't wanna comment on this");
		Hide();
	}

	public void SetOpinion(string opinion)
	{
		opinionDescription = opinion;
	}
}
