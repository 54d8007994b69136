/*
 * Drives one owned-skin slot in the my stuff tab, toggling between applying the skin to the
 * player's avatar and clearing it. The static lastSkinShopItem marks the slot whose skin is in
 * use, so applying a new skin first cancels the previous one. Make fills the slot from a stash
 * item and picks the starting mode by comparing with ProfilesManager.skin; clicks then go to
 * UseAvatar or CancelAvatar depending on useMode.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinShopItem : MonoBehaviour {
    #region Fields
    public static SkinShopItem lastSkinShopItem = null;
    #region Serialized
    [SerializeField]
    private Text skinNameText;
    [SerializeField]
    private Image skinImage;
    [SerializeField]
    private Button useButton;
    [SerializeField]
    private Button cancelButton;
    [SerializeField]
    private Text skinUnavailable = null;
    #endregion


    private AvatarPanel avatarPanel;
    private UserInfo userInfo;

    #region For Inventory mode
    /// <summary>
    /// One-shot guards set by Make: the next SwitchToCancel or SetPlayerAvatar call only clears its
    /// flag and returns.
    /// </summary>
    private bool dontSwitchToCancel;
    private bool dontSetPlayerAvatar;

    #endregion
    #region For Shop Mode
    /// <summary>
    /// True when a click should apply this skin, false when it should remove it.
    /// </summary>
    private bool useMode = false;
    private Button slotButton = null;
    #endregion

    #endregion

    private void Awake() {
        EntryPoint entryPoint = FindObjectOfType<EntryPoint>();
        if (entryPoint != null) {
            avatarPanel = entryPoint.avatarPanel;
            userInfo = entryPoint.userInfo;
        }

        slotButton = gameObject.GetComponent<Button>();
        if (slotButton == null) {
            Logger.LogError("Skin shop item button not found!");
        }

        skinUnavailable.gameObject.SetActive(false);
    }

    private void OnDestroy() {
        lastSkinShopItem = null;

        if (slotButton != null) {
            slotButton.onClick.RemoveAllListeners();
        }
    }

    public void UseAvatar() {
        // When no slot is recorded, the slot for the current profile skin is looked up in the my
        // stuff tab so it can be switched back first.
        if (lastSkinShopItem == null) {
            ShopWindow shopWindow = FindObjectOfType<ShopWindow>();
            if (shopWindow != null) {
                ShopTab shopTab = shopWindow.GetShopTabByName(ShopTab.MY_STUFF_TAB);
                if (shopTab != null) {
                    lastSkinShopItem = shopTab.GetItemSlot(ProfilesManager.skin);
                }
            }
        }

        if (lastSkinShopItem != null) {
            lastSkinShopItem.CancelAvatar();
        }
        
        SkinManager.GetPremiumSkin(skinNameText.text, this, avatarPanel, userInfo);
        lastSkinShopItem = this;

        useMode = false;
    }

    public void CancelAvatar() {
        avatarPanel.SetEmptyAvatar();
        SwitchToUse();
        // The profile skin is cleared after the avatar panel, leaving the player with no skin
        // until another is applied.
        ProfilesManager.skin = string.Empty;

        useMode = true;
    }

    //This one is for input field
    public void SetPlayerAvatar() {
        if (dontSetPlayerAvatar) {
            dontSetPlayerAvatar = false;
            return;
        }

        ProfilesManager.skin = skinNameText.text;
    }

    /// <summary>
    /// Sets name + texture for premium skin shop item
    /// </summary>
    public void Make(StashItem skinItem) {
        dontSwitchToCancel = true;
        dontSetPlayerAvatar = true;

        // An id such as "skin_x" becomes the name "x"; every occurrence of the prefix is removed.
        string skinName = skinItem.id.Replace("skin_", string.Empty);
        skinNameText.text = skinName;
        if (ProfilesManager.skin == skinName) {
            lastSkinShopItem = this;
            useMode = false;
            SwitchToCancel();
        } else {
            useMode = true;
            SwitchToUse();
        }

        // Each call adds another listener, so Make should run once per slot.
        slotButton.onClick.AddListener(OnShopItemClick);
        SkinManager.GetPremiumSkin(skinName, this);
    }

    public void MakeUnavailable() {
        skinNameText.gameObject.SetActive(false);
        skinImage.gameObject.SetActive(false);
        useButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);

        // The click is both unhooked and disabled, so the slot no longer toggles.
        slotButton.onClick.RemoveAllListeners();
        slotButton.enabled = false;

        skinUnavailable.text = skinNameText.text + "\n Unavailable";
        skinUnavailable.gameObject.SetActive(true);
    }

    public void SetImage(Sprite skinSprite) {
        skinImage.sprite = skinSprite;
    }

    public void SwitchToUse() {
        cancelButton.gameObject.SetActive(false);
        useButton.gameObject.SetActive(true);
    }

    public void SwitchToCancel() {
        if (dontSwitchToCancel) {
            dontSwitchToCancel = false;
            return;
        }
        
        useButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(true);
    }

    public string GetShopItemName() {
        return skinNameText.text;
    }

    private void OnShopItemClick() {
        if (useMode) {
            UseAvatar();
        } else {
            CancelAvatar();
        }
    }

    public string SkinName {
        get { return skinNameText.text; }
    }
}
