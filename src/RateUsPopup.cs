/*
 * Shows a rate-us prompt with three outcomes. Rate asks the master server for the rating reward,
 * opens the URL set by SetAndroidAppUrl and marks rating done. Remind stores the current UTC time
 * in remindRateTime, and Never marks rating done without a reward. Each one hides the popup and
 * reports the pressed label to GUAInterface.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RateUsPopup : MonoBehaviour
{
	public const int FAKE_PRICE = 50;
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text description;
	[SerializeField]
	private Text rateButtonTitle;
	[SerializeField]
	private Text remindButtonTitle;
	[SerializeField]
	private Text neverButtonTitle;

	private string androidAppUrl = string.Empty;

	public void Show()
	{
		gameObject.SetActive (true);
	}
	
	public void Hide()
	{
		gameObject.SetActive (false);	
	}
	
	public void Init(string popupTitle, string popupDesc, string rate, string remind, string never)
	{
		title.text = popupTitle;
		Item item = ProfilesManager.items.GetShopSpecialItem (ItemManager.SPECIAL_EVENT_RATING);
		// The reward in the description is the absolute shop price of the rating special item, so
		// a price of -50 shows as 50; without that item, FAKE_PRICE is shown.
		int price = item != null ? Mathf.Abs (item.price) : FAKE_PRICE;
		description.text = GameManager.GM.language.GetLockit ("#rate_popup_desc", price.ToString());
	
		rateButtonTitle.text = rate;
		remindButtonTitle.text = remind;
		neverButtonTitle.text = never;
	}

	public void SetAndroidAppUrl(string url)
	{
		androidAppUrl = url;
	}
	
	public void Rate()
	{
		//give a reward			
		MasterServerCommand command = MasterServerCommand.SpecialEvent(MasterServerCommand.SpecialEventType.RATING);		
		GameManager.GM.clientToMasterServer.SendCommand (command);
		Application.OpenURL (androidAppUrl);
		GameManager.GM.playerSettings.rateDone = true;
		GameManager.GM.playerSettings.Save();
		Logger.LogWarning ("Rated!");
		Hide ();
		GUAInterface.SendRateButton (rateButtonTitle.text);
	}
	
	public void Remind()
	{
		// Stored as text from DateTime.ToString, so whatever reads it must parse it back in the
		// same format.
		GameManager.GM.playerSettings.remindRateTime = DateTime.UtcNow.ToString();
		GameManager.GM.playerSettings.Save();
		Logger.LogWarning ("Remind!");	
		Hide ();
		GameManager.GM.goToRating = false;
		GUAInterface.SendRateButton (remindButtonTitle.text);
	}

	public void Never()
	{
		GameManager.GM.playerSettings.rateDone = true;
		GameManager.GM.playerSettings.Save();
		Logger.LogWarning ("Declined!");	
		Hide ();
		GameManager.GM.goToRating = false;
		GUAInterface.SendRateButton (neverButtonTitle.text);
	}
}
