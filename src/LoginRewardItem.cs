/*
 * Shows a shop slot for the reward earned by logging in on both web and mobile. Make fills the
 * localized labels, reads the web login flag from the first ShopWindow found in the scene, and
 * decides whether both the slot's own Button and the separate claim button can be used. Clicking
 * either one calls OnGetRewardClicked, which sends a special-event command to the master server
 * and then refreshes the shop. Awake must run before Make, because Make uses slotButton.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LoginRewardItem : MonoBehaviour {

    [SerializeField]
    Text descriptionText;
    [SerializeField]
    Text webAnswerText;
    [SerializeField]
    Text mobileAnswerText;
    [SerializeField]
    Button getRewardButton;
    [SerializeField]
    Text logOnWeb;
    [SerializeField]
    Text logOnMobile;
    [SerializeField]
    Text getReward;

    private Button slotButton;
    private ShopWindow shop;

    void Awake () {

        slotButton = this.gameObject.GetComponent<Button>();

        if (slotButton == null) {
            Logger.LogError("[Login Reward] Shop item button not found!");
        }
    }

    /// <summary>
    /// Removes the click listeners that Make adds to both buttons.
    /// </summary>
    void OnDestroy () {
        if (slotButton != null) {
            slotButton.onClick.RemoveAllListeners();
        }
        if(getRewardButton != null) {
            getRewardButton.onClick.RemoveAllListeners();
        }
    }
    public void Make (Item item) {
        logOnWeb.text = GameManager.GM.language.GetLockit("#logged_on_web");
        logOnMobile.text = GameManager.GM.language.GetLockit("#logged_on_mobile");
        getReward.text = GameManager.GM.language.GetLockit("#get_reward");
        // The item's price is shown as the reward amount through Mathf.Abs, so a price of -50
        // shows as 50.
        descriptionText.text = GameManager.GM.language.GetLockit("#log_on_web_and_mobile", Mathf.Abs(item.price).ToString());
        ShopWindow shopWindow = FindObjectOfType<ShopWindow>();
        
        // If no ShopWindow is found, both answers show "no" in red and the slot stays locked.
        if (shopWindow != null) {
            bool webAnswer = shopWindow.loggedOnWeb;
            bool mobileAnswer = true;
            webAnswerText.text = webAnswer ? GameManager.GM.language.GetLockit("#yes"): GameManager.GM.language.GetLockit("#no");
            webAnswerText.color = webAnswer ? Color.green : Color.red;
            mobileAnswerText.text = mobileAnswer ? GameManager.GM.language.GetLockit("#yes") : GameManager.GM.language.GetLockit("#no");
            mobileAnswerText.color = mobileAnswer ? Color.green : Color.red;
            // mobileAnswer is fixed to true, so the reward opens only when the shop reports a web
            // login and ProfilesManager.bothDevicesReward is false.
            if (webAnswer && mobileAnswer && !ProfilesManager.bothDevicesReward) {
                getRewardButton.interactable = true;
                getRewardButton.onClick.AddListener(() => OnGetRewardClicked());
                slotButton.enabled = true;
                slotButton.onClick.AddListener(() => OnGetRewardClicked());
            }
            else {
                getRewardButton.interactable = false;
                slotButton.enabled = false;
            }
        } else {
            webAnswerText.text = GameManager.GM.language.GetLockit("#no");
            webAnswerText.color = Color.red;
            mobileAnswerText.text = GameManager.GM.language.GetLockit("#no");
            mobileAnswerText.color = Color.red;
            getRewardButton.interactable = false;
            slotButton.enabled = false;
            Logger.LogWarning("[Login Reward] Cannot find shop!");
        }
    }

    private void OnGetRewardClicked() {
        // Both buttons are turned off before the command is sent, so further clicks on this slot
        // are ignored.
        getRewardButton.interactable = false;
        slotButton.enabled = false;
        MasterServerCommand command = MasterServerCommand.SpecialEvent(MasterServerCommand.SpecialEventType.PREMIUM_LOGGING);
        GameManager.GM.clientToMasterServer.SendCommand(command);
        ShopWindow shopWindow = FindObjectOfType<ShopWindow>();
        if (shopWindow != null) {
            // Rebuilds the beeps tab so it shows the state after the claim.
            shopWindow.RefreshBeepsTab();
        }
    }
}
