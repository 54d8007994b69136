/*
 * Shop slot that, when clicked, switches the shop window to the premium tab. Awake attaches the
 * click handler and sets the localized label, and OnDestroy removes every listener from the button
 * again. The tab is found by its localized display name, so it is only found if its name equals
 * the "#premium" lockit text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetSkinShopItem : MonoBehaviour
{

    Button slotButton;
    [SerializeField]
    Text getMoreSkins;

    void Awake()
    {
        slotButton = gameObject.GetComponent<Button>();

        if (slotButton != null)
        {
            slotButton.onClick.AddListener(GoToPremiumSkins);
        }
        else
        {
            Logger.LogError("Get skin shop item button not found!");
        }
        getMoreSkins.text = GameManager.GM.language.GetLockit("#get_more_skins");
    }

    void OnDestroy()
    {
        if(slotButton != null)
        {
            slotButton.onClick.RemoveAllListeners();
        }
    }

    void GoToPremiumSkins()
    {
        ShopWindow shopWindow = FindObjectOfType<ShopWindow>();
        if(shopWindow != null)
        {
            ShopTab tab = shopWindow.GetShopTabByName(GameManager.GM.language.GetLockit("#premium"));
            if(tab != null)
            {
                tab.SwitchTab();
            }
        }
    }
}
