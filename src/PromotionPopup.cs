/*
 * Shows a promotion popup with a randomly picked headline, description and image, and offers the
 * coins_pack_01 purchase through IAPManager. The static fields hold the time of the last show and
 * a growing multiplier, shared by every instance. Callers check CheckIfCanBeShow before
 * ShowThisPopup, which stamps the time and lengthens the next wait. While the popup is enabled,
 * the back action closes it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class PromotionPopup : MonoBehaviour {

	private const int SHOW_TIME = 900; // 15 Minuten

    public static float timeSinceLastShow = 0;
    public static bool showed = false;
    private static int showTimeFactor = 1;

    public Text promotionDescription;
    public Text promotionHeadline;
    public Image stuffWeAreWorkingOnImage;

    public string[] descriptionTexts; 
    public Sprite[] imagesOfStuffWeAreWorkingOn;
    public string[] headlineTexts;

    public Text coinsPackName;
    public Text coinsPackPrice;

    void OnEnable() {
        // Random.Range with int arguments excludes the upper bound, so each index is valid, but
        // all three arrays must be non-empty.
        promotionDescription.text = descriptionTexts[UnityEngine.Random.Range(0, descriptionTexts.Length)];
        stuffWeAreWorkingOnImage.sprite = imagesOfStuffWeAreWorkingOn[UnityEngine.Random.Range(0, imagesOfStuffWeAreWorkingOn.Length)];
        promotionHeadline.text = headlineTexts[UnityEngine.Random.Range(0, headlineTexts.Length)];

        var coinsPack = IAPManager.iap.GetProduct("coins_pack_01");
        // Before the store has loaded, the coins pack is not there yet.
        string name = coinsPack != null ? coinsPack.metadata.localizedTitle.Split(new char[] {'('})[0] : string.Empty;

        EventBack.BackBehaviour += DisableThisPopup;
    }

    void OnDisable() {
        EventBack.BackBehaviour = null;
    }

    public void BuyCoins() {
        var coinsPack = IAPManager.iap.GetProduct("coins_pack_01");

        if (coinsPack != null) {
            IAPManager.iap.BuyProduct(coinsPack.definition.id);
            GUAInterface.SendPromotionPopupPayment();
        }
    }

    public bool CheckIfCanBeShow() {
        // timeSinceLastShow holds the Time.time of the last show, or 0 before any show. The factor
        // starts at 1, so the first show needs 900 s of play. After that show, the next needs 1800
        // s, then 2700 s.
        return Time.time - timeSinceLastShow >= SHOW_TIME * showTimeFactor;
    }

    public void ShowThisPopup() {
        gameObject.SetActive(true);
        showed = true;
        timeSinceLastShow = Time.time;
        showTimeFactor++;

        GUAInterface.SendShowPromotionPopup();
    }

    public void DisableThisPopup() {
        showed = false;
        gameObject.SetActive(false);
    }
}
