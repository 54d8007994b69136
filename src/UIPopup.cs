/*
 * Reusable popup with up to three buttons. SetPopup clears old listeners and shows the container
 * and text. Each button with a non-empty label is shown, labelled, and bound to a click that
 * passes that label to func and closes the popup; buttons with empty labels are hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIPopup : MonoBehaviour
{
	public GameObject PopupContainer;
	public Button ButtonLeft;
	public Button ButtonCenter;
	public Button ButtonRight;
	public Text TextPopup;

	public void SetPopup(string textPopup, string textButtonLeft = "", string textButtonCenter = "", string textButtonRight = "", Action<string> func = null)
	{
		// remove old listeners
		this.ButtonLeft.onClick.RemoveAllListeners();
		this.ButtonCenter.onClick.RemoveAllListeners();
		this.ButtonRight.onClick.RemoveAllListeners();

		// set active
		this.PopupContainer.SetActive(true);

		// set text
		this.TextPopup.text = textPopup;
		
		// configure button
		if(textButtonLeft.Length > 0) {			

			this.ButtonLeft.gameObject.SetActive(true);
			this.ButtonLeft.GetComponentInChildren<Text>().text = textButtonLeft;
			this.ButtonLeft.onClick.AddListener(	() => { 
														// func receives the button's label, so callers tell
														// the buttons apart by their text. When func is
														// null, a click only closes the popup.
														if (func != null) func(textButtonLeft); 
														this.PopupContainer.SetActive(false);
													}
												);
		}
		else {
			this.ButtonLeft.gameObject.SetActive(false);
		}

		if(textButtonCenter.Length > 0) {			

			this.ButtonCenter.gameObject.SetActive(true);
			this.ButtonCenter.GetComponentInChildren<Text>().text = textButtonCenter;
			this.ButtonCenter.onClick.AddListener(	() => { 
														if (func != null) func(textButtonCenter); 
														this.PopupContainer.SetActive(false);
													}
												);
		}
		else {
			this.ButtonCenter.gameObject.SetActive(false);
		}

		if(textButtonRight.Length > 0) {			

			this.ButtonRight.gameObject.SetActive(true);
			this.ButtonRight.GetComponentInChildren<Text>().text = textButtonRight;
			this.ButtonRight.onClick.AddListener(	() => { 
														if (func != null) func(textButtonRight); 
														this.PopupContainer.SetActive(false);
													}
												);
		}
		else {
			this.ButtonRight.gameObject.SetActive(false);
		}
	}

	public void HidePopup()
	{
		// Hiding also clears the back action and all button listeners.
		EventBack.BackBehaviour = null;
		this.ButtonLeft.onClick.RemoveAllListeners();
		this.ButtonCenter.onClick.RemoveAllListeners();
		this.ButtonRight.onClick.RemoveAllListeners();
		this.PopupContainer.SetActive(false);
	}
}
