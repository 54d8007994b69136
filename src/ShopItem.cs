/*
 * Fills one shop slot's UI from either a store product or a game item. It loads the slot's picture
 * from Resources and wires both the buy button and the slot's own Button to one purchase path.
 * Real-money purchases go through IAPManager.iap, coin purchases send a BuyItem command to the
 * master server, and random-skin slots send a SpecialEvent command. A pending purchase parks this
 * slot's sold marker and slot button in static temp fields on IAPManager or ShopWindow and
 * subscribes MakeSold or MakePaidSold to an event. That handler shows the marker, disables the
 * button, clears the temps and unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class ShopItem : MonoBehaviour
{
    /// <summary>
    /// Both paths are Resources folder prefixes; the product id, item id or skin name is appended
    /// to form the load path.
    /// </summary>
    public const string ITEM_IMG_PATH = "Shop/";
    public const string PREMIUM_SKIN_ITEM_IMG_PATH = "Skins/PremiumSkins/";

    [SerializeField] Text itemName;
    [SerializeField] Text description;
    [SerializeField] Image image;
    [SerializeField] Button buyButton;
    [SerializeField] Image priceWithCoinsImage;
    [SerializeField] Text priceWithCoinsText;
    [SerializeField] Text onlyPrice;
    [SerializeField] GameObject sold;
    [SerializeField] GameObject discount;

    /// <summary>
    /// Kept so OnDestroy can release the loaded asset with Resources.UnloadAsset.
    /// </summary>
    UnityEngine.Object itemSpriteObject;
    /// <summary>
    /// The Button on this slot itself, so a click anywhere on the slot buys the same way as
    /// buyButton; every Make method depends on it being found here.
    /// </summary>
    Button slotButton;

    void Awake()
    {
        //Take button from item slot (used to handle item purchase)
        slotButton = gameObject.GetComponent<Button>();

        if (slotButton == null)
        {
            Logger.LogError("Shop item button not found!");
        }
    }

    /// <summary>
    /// Drops listeners whose lambdas capture a product or item, then unloads the image asset if one
    /// was loaded.
    /// </summary>
    void OnDestroy()
    {
        //Remove delegates
        if (buyButton != null)
        {
            buyButton.onClick.RemoveAllListeners();
        }
        if (slotButton != null)
        {
            slotButton.onClick.RemoveAllListeners();
        }

        if (itemSpriteObject != null)
        {
            Resources.UnloadAsset(itemSpriteObject);
        }
    }

    public void MakeFromProduct(Product product, bool showDescription = true)
    {
        // Keeps only the text before the first '(', so a title like "Gold Pack (Some Game)"
        // becomes "Gold Pack " and TrimEnd removes the trailing space; a title without '(' is kept
        // whole.
        string nameWithPlatformInformation = product.metadata.localizedTitle.Split('(')[0];
        itemName.text = nameWithPlatformInformation.TrimEnd();

        // When showDescription is false the text is still set, only hidden.
        description.gameObject.SetActive(showDescription);
        description.text = product.metadata.localizedDescription;
        priceWithCoinsImage.gameObject.SetActive(false);
        priceWithCoinsText.gameObject.SetActive(false);
        onlyPrice.gameObject.SetActive(true);
        onlyPrice.text = product.metadata.localizedPriceString;
        discount.SetActive(false);

        //Load image resource
        itemSpriteObject = Resources.Load(ITEM_IMG_PATH + product.definition.id);

        if (itemSpriteObject != null)
        {
            Sprite sprite = itemSpriteObject as Sprite;

            if (sprite != null)
            {
                image.sprite = sprite;
            }
            else
            {
                // A plain texture asset is wrapped in a new sprite covering the whole texture with
                // a centred pivot.
                Texture2D texture = itemSpriteObject as Texture2D;

                if (texture != null)
                {
                    image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(.5f, .5f));
                }
            }
        }

        //Check if product is already purchased
        if (IAPManager.iap.IsPurchased(product) &&  !IAPManager.iap.IsCoinsPack(product.definition.id))
        {
            MakeSold(sold, slotButton);
        }
        else
        {
            MakeUnsold();

            buyButton.onClick.AddListener(() => {
                IAPManager.iap.BuyProduct(product.definition.id);
            });

            slotButton.onClick.AddListener(() => { 
                IAPManager.iap.BuyProduct(product.definition.id);
            });

            // Only remove_ads listens for OnDisableAdsEvent; MakeSold receives a GameObject and a
            // Button, and these statics are where this slot parks its own for that call.
            if (product.definition.id == "remove_ads")
            {
                IAPManager.tempSold = sold;
                IAPManager.tempButton = slotButton;

                IAPManager.iap.OnDisableAdsEvent += MakeSold;
            }
        }
    }

    public void MakeFromItem(Item item, bool loadFromResource)
    {
        // Both buttons are wired below only if the item is not already owned.
        itemName.text = ProfilesManager.items.GetName(item.id);
        description.text = ProfilesManager.items.GetDescription(item.id);
        description.gameObject.SetActive(true);
        onlyPrice.gameObject.SetActive(false);
        priceWithCoinsImage.gameObject.SetActive(true);
        priceWithCoinsText.text = item.price.ToString();
        priceWithCoinsText.gameObject.SetActive(true);
        discount.SetActive(false);

        // With loadFromResource false the image comes from SkinManager.GetPremiumSkin, which is
        // handed this slot so it can set the sprite through SetSlotImage or HideSlotImage.
        if (loadFromResource)
        {
            //Load image resource
            itemSpriteObject = Resources.Load(ITEM_IMG_PATH + item.id);

            if (itemSpriteObject != null)
            {
                Sprite sprite = itemSpriteObject as Sprite;

                if (sprite != null)
                {
                    image.sprite = sprite;
                }
                else
                {
                    Texture2D texture = itemSpriteObject as Texture2D;

                    if (texture != null)
                    {
                        image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(.5f, .5f));
                    }
                }
            }
        }
        else
        {
            // For example "skin_ninja" becomes the skin id "ninja".
            string skinId = item.id.Replace("skin_", string.Empty);
            SkinManager.GetPremiumSkin(skinId, null, null, null, this, null);
        }        

        StashItem playerItem = ProfilesManager.items.GetPlayerItem(item.id);

        // Shown as sold only when the player holds the item and the profile also marks it
        // purchased.
        if (playerItem != null && ProfilesManager.items.IsPurchased(item.id))
        {
            MakeSold(sold, slotButton);
        }
        else
        {
            MakeUnsold();

            buyButton.onClick.AddListener(() => {
                BuyWithCoins(item);
            });

            slotButton.onClick.AddListener(() => { 
                BuyWithCoins(item);
            });
        }
    }

    public void MakePaidSkinFromProduct(Product product, Item item)
    {
        // The item id without "skin_" is both the displayed name and the file name under
        // PREMIUM_SKIN_ITEM_IMG_PATH.
        string nameWithPlatformInformation = item.id.Replace("skin_", string.Empty);
        itemName.text = nameWithPlatformInformation;

        description.gameObject.SetActive(true);
        description.text = ProfilesManager.items.GetDescription(item.id);
        priceWithCoinsImage.gameObject.SetActive(false);
        priceWithCoinsText.gameObject.SetActive(false);
        onlyPrice.gameObject.SetActive(true);
        onlyPrice.text = product.metadata.localizedPriceString;
        discount.SetActive(false);

        //Load image resource
        itemSpriteObject = Resources.Load(PREMIUM_SKIN_ITEM_IMG_PATH + nameWithPlatformInformation);

        if (itemSpriteObject != null)
        {
            Sprite sprite = itemSpriteObject as Sprite;

            if (sprite != null)
            {
                image.sprite = sprite;
            }
            else
            {
                Texture2D texture = itemSpriteObject as Texture2D;

                if (texture != null)
                {
                    image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(.5f, .5f));
                }
            }
        }

        // Ownership here comes from the player profile, not from the store's purchase state as in
        // MakeFromProduct.
        if (ProfilesManager.items.IsPurchased(item.id))
        {
            MakePaidSold(sold, slotButton);
        }
        else
        {
            MakeUnsold();

            buyButton.onClick.AddListener(() => {
                BuySkin(product, item);
            });

            slotButton.onClick.AddListener(() => {
                BuySkin(product, item);
            });
        }
    }

    /// <summary>
    /// The slot is always left buyable; every click sends another SpecialEvent command.
    /// </summary>
    public void MakeRandomSkinFromItem(Item item, MasterServerCommand.SpecialEventType specialEventType)
    {
        itemName.text = ProfilesManager.items.GetName(item.id);
        description.text = ProfilesManager.items.GetDescription(item.id);
        description.gameObject.SetActive(true);
        onlyPrice.gameObject.SetActive(false);
        priceWithCoinsImage.gameObject.SetActive(true);
        priceWithCoinsText.text = item.price.ToString();
        priceWithCoinsText.gameObject.SetActive(true);
        discount.SetActive(false);

        MakeUnsold();

        buyButton.onClick.AddListener(() => {
            GetRandomSkin(item, specialEventType);
        });

        slotButton.onClick.AddListener(() => { 
            GetRandomSkin(item, specialEventType);
        });
    }

    /// <summary>
    /// Records the pending skin and this slot's marker and button in IAPManager statics, then
    /// subscribes MakePaidSold before BuyProduct, so the handler is in place whenever the purchase
    /// reports back.
    /// </summary>
    void BuySkin(Product product, Item item)
    {
        IAPManager.tempPurchasedSkin = item.id;
        IAPManager.tempSold = sold;
        IAPManager.tempButton = slotButton;
        IAPManager.iap.OnPurchasedSkinEvent += MakePaidSold;

        IAPManager.iap.BuyProduct(product.definition.id);
    }

    public void SetSlotImage(Sprite skinSprite)
    {
        image.sprite = skinSprite;
    }

    public void HideSlotImage()
    {
        image.gameObject.SetActive(false);
    }

    /// <summary>
    /// MakeUnsold later re-enables slotButton but does not reactivate the hidden buy button or
    /// image.
    /// </summary>
    public void MakeUnavailable()
    {
        slotButton.enabled = false;
        buyButton.gameObject.SetActive(false);
        description.text = itemName.text + " Unavailable";
        description.gameObject.SetActive(true);
        image.gameObject.SetActive(false);
    }

    #region PRIVATE METHODS

    /// <summary>
    /// The marker and button go into ShopWindow statics, and MakeSold is subscribed to OnBuyEvent
    /// before the BuyItem command is sent, so the handler is ready for the reply.
    /// </summary>
    void BuyWithCoins(Item item)
    {
        Logger.LogWarning("[Buy] | Item: " + item.id + " | Coins: " + item.price);

        ShopWindow.tempSold = sold;
        ShopWindow.tempButton = slotButton;

        ShopWindow.OnBuyEvent += MakeSold;

        MasterServerCommand msBuyCommand = MasterServerCommand.BuyItem(item.id);
        GameManager.GM.clientToMasterServer.SendCommand(msBuyCommand);

    }

    void GetRandomSkin(Item item, MasterServerCommand.SpecialEventType specialEventType)
    {
        MasterServerCommand msSpecialEventCommand = MasterServerCommand.SpecialEvent(specialEventType);
        GameManager.GM.clientToMasterServer.SendCommand(msSpecialEventCommand);
    }

    /// <summary>
    /// Acts on the passed marker and button rather than this slot's fields. It clears the temps and
    /// unsubscribes from both IAPManager and ShopWindow events because the remove_ads and coin
    /// paths share this handler. The null checks let it run when nothing was parked.
    /// </summary>
    void MakeSold(GameObject goSold, Button goButton)
    {
        if (goSold != null)
        {
            goSold.SetActive(true);
        }

        if (goButton != null)
        {
            goButton.enabled = false;
        }

        //Remove delegates
        IAPManager.tempSold = null;
        IAPManager.tempButton = null;
        IAPManager.iap.OnDisableAdsEvent -= MakeSold;

        ShopWindow.tempSold = null;
        ShopWindow.tempButton = null;
        ShopWindow.OnBuyEvent -= MakeSold;
    }

    /// <summary>
    /// Counterpart for paid skins: it also resets tempPurchasedSkin to empty and unsubscribes only
    /// from OnPurchasedSkinEvent.
    /// </summary>
    void MakePaidSold(GameObject goSold, Button goButton)
    {
        if (goSold != null)
        {
            goSold.SetActive(true);
        }
        if (goButton != null)
        {
            goButton.enabled = false;
        }

        //Remove delegates
        IAPManager.tempPurchasedSkin = string.Empty;
        IAPManager.tempSold = null;
        IAPManager.tempButton = null;

        IAPManager.iap.OnPurchasedSkinEvent -= MakePaidSold;
    }

    void MakeUnsold()
    {
        // Resets state that a previous MakeSold or MakeUnavailable may have left on this reused
        // slot, and the listeners of an earlier Make, so one click buys once.
        sold.SetActive(false);
        buyButton.onClick.RemoveAllListeners();
        slotButton.onClick.RemoveAllListeners();
        //Buy button reference attached the component of this object
        slotButton.enabled = true;
    }

    #endregion PRIVATE METHODS
}
