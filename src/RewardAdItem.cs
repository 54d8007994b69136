/*
 * Shows a shop slot that offers coins for watching a rewarded ad. Make sets the description and
 * sends clicks on both the slot's Button and the watch button to OnWatchAdClicked. That method
 * shows an ad when the ads manager reports one is ready, and otherwise shows a notice in the
 * master server client's response window.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RewardAdItem : MonoBehaviour {

    [SerializeField]
    Text description;
    [SerializeField]
    Button watchAdButton;

    Button slotButton;

    void Awake () {
        slotButton = this.gameObject.GetComponent<Button>();

        if (slotButton == null) {
            Logger.LogError("[Watch Reward Ad] Shop item button not found!");
        }
    }

    void OnDestroy () {
        if (watchAdButton != null) {
            watchAdButton.onClick.RemoveAllListeners();
        }
        if (slotButton != null) {
            slotButton.onClick.RemoveAllListeners();
        }
    }
    public void Make (Item item) {
        // The price is shown as its absolute value, so a price of -100 reads "free 100 coins".
        description.text = "Watch the ad\nto get free " + Mathf.Abs(item.price) + " coins!";
        watchAdButton.onClick.AddListener(() => OnWatchAdClicked());
        slotButton.onClick.AddListener(() => OnWatchAdClicked());
    }

    public void OnWatchAdClicked () {
        Logger.Log("[Watch Reward Ad]");
       
        if (GameManager.GM.ads.IsAnyReadyAd(true)) {
            Debug.Log("KURWAJAPIERDOLEtr");
            GameManager.GM.ads.ShowRewardedAd();
        }
        else {
            // If no MasterServerClient is in the scene, the click does nothing visible.
            MasterServerClient masterServerClient = FindObjectOfType<MasterServerClient>();
            if (masterServerClient != null) {
                Debug.Log("KURWAJAPIERDOLEna");
                masterServerClient.buyResponseWindow.Show("We don't have for you any ad at this moment!", false, string.Empty);
            }
        }
    }
}
