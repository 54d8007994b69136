/*
 * Wraps Unity IAP for the game. One persistent instance registers the coin, horn, skin and
 * remove-ads products with the store and starts purchases by cross-store id. Each completed
 * purchase becomes either a local ad-removal flag or a master server command. Start reads the
 * saved ad flag, then begins asynchronous store initialization; until OnInitialized stores the
 * controller and extension provider, the calls that need the store do nothing or return empty
 * results. UI code learns of outcomes through three events, whose object and button arguments come
 * from the static tempSold and tempButton rather than from the purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set by the first Awake; later instances destroy their GameObject, so this stays the one live
    /// manager across scene loads.
    /// </summary>
    public static IAPManager iap;
    /// <summary>
    /// Both stay null until OnInitialized runs; IsInitialized needs both set, and being static they
    /// are shared by every instance.
    /// </summary>
    private static IStoreController iapStoreController;
    private static IExtensionProvider iapStoreExtensionProvider;

    private bool removeAds;
    private bool canMakePayments;

    /// <summary>
    /// Passed as the arguments of OnDisableAdsEvent and OnPurchasedSkinEvent; nothing in this class
    /// assigns them, so handlers get whatever a caller last stored.
    /// </summary>
    public static GameObject tempSold;
    public static Button tempButton;
    /// <summary>
    /// ProcessPurchase sends this name to the server for either skin product, so it must hold the
    /// chosen skin before the purchase completes.
    /// </summary>
    public static string tempPurchasedSkin;

    public event Action<GameObject, Button> OnDisableAdsEvent;
    public event Action<GameObject, Button> OnPurchasedSkinEvent;
    /// <summary>
    /// Carries the bool result handed back by the Apple restore callback.
    /// </summary>
    public event Action<bool> OnRestoreTransaction;

    public bool RemoveAds
    {
        get { return removeAds; }
    }

    private void Awake()
    {
        if (iap == null)
        {
            iap = this;
            DontDestroyOnLoad(this);
        }
        else if (iap != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // Runs before store setup, so a saved ad-removal flag raises OnDisableAdsEvent at once;
        // only handlers already subscribed by then receive it.
        CheckAds();
        InitializePurchasing();
    }

    private void InitializePurchasing()
    {
        // Makes a repeat call a no-op once OnInitialized has stored the controller; after a failed
        // initialization a new call would try again.
        if (IsInitialized())
        {
            return;
        }

        // In each AddProduct below, the first argument is the cross-store id that WithID,
        // definition.id and ProcessPurchase compare against. The IDs map gives each store its own
        // id; Apple ids carry a _1 suffix, e.g. coins_pack_01 becomes coins_pack_01_1 there.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //Android option
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

        canMakePayments = true;

        //product definitions
        var coins_01 = new IDs{
            {"coins_pack_01", GooglePlay.Name},
            {"coins_pack_01_1", AppleAppStore.Name},
            {"coins_pack_01", WinRT.Name }
        };

        builder.AddProduct("coins_pack_01", ProductType.Consumable, coins_01);

        var coins_02 = new IDs{
            {"coins_pack_02", GooglePlay.Name},
            {"coins_pack_02_1", AppleAppStore.Name},
            {"coins_pack_02", WinRT.Name }
        };

        builder.AddProduct("coins_pack_02", ProductType.Consumable, coins_02);

        var coins_03 = new IDs{
            {"coins_pack_03", GooglePlay.Name},
            {"coins_pack_03_1", AppleAppStore.Name},
            {"coins_pack_03", WinRT.Name }
        };

        builder.AddProduct("coins_pack_03", ProductType.Consumable, coins_03);

        var coins_04 = new IDs{
            {"coins_pack_04", GooglePlay.Name},
            {"coins_pack_04_1", AppleAppStore.Name},
            {"coins_pack_04", WinRT.Name }
        };

        builder.AddProduct("coins_pack_04", ProductType.Consumable, coins_04);

        var coins_05 = new IDs{
            {"coins_pack_05", GooglePlay.Name},
            {"coins_pack_05_1", AppleAppStore.Name},
            {"coins_pack_05", WinRT.Name }
        };

        builder.AddProduct("coins_pack_05", ProductType.Consumable, coins_05);

        var coins_06 = new IDs{
            {"coins_pack_06", GooglePlay.Name},
            {"coins_pack_06_1", AppleAppStore.Name},
            {"coins_pack_06", WinRT.Name }
        };

        builder.AddProduct("coins_pack_06", ProductType.Consumable, coins_06);

        var remove_ads = new IDs{
            {"remove_ads", GooglePlay.Name},
            {"removeads_1", AppleAppStore.Name},
            {"remove_ads", WinRT.Name }
        };

        // The only non-consumable; every other product is registered as consumable and can be
        // bought again.
        builder.AddProduct("remove_ads", ProductType.NonConsumable, remove_ads);

        var special_skin = new IDs{
            {"premium_skin", GooglePlay.Name},
            {"premium_skin1_1", AppleAppStore.Name},
            {"premium_skin", WinRT.Name }
        };

        builder.AddProduct("premium_skin", ProductType.Consumable, special_skin);

        var premium_skin = new IDs{
            {"special_skin", GooglePlay.Name},
            {"special_skin1_1", AppleAppStore.Name},
            {"special_skin", WinRT.Name }
        };

        builder.AddProduct("special_skin", ProductType.Consumable, premium_skin);

        var horn_money_0 = new IDs
        {
            { "horn_money_0", GooglePlay.Name },
            { "horn_money_0_1", AppleAppStore.Name },
            { "horn_money_0", WinRT.Name }
        };

        builder.AddProduct("horn_money_0", ProductType.Consumable, horn_money_0);

        var horn_money_1 = new IDs
        {
            { "horn_money_1", GooglePlay.Name },
            { "horn_money_1_1", AppleAppStore.Name },
            { "horn_money_1", WinRT.Name }
        };

        builder.AddProduct("horn_money_1", ProductType.Consumable, horn_money_1);

        // Asynchronous: the store later calls OnInitialized or OnInitializeFailed on this object.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return iapStoreController != null && iapStoreExtensionProvider != null;
    }

    public void BuyProduct(string productId)
    {
        // Before initialization the request is dropped without any log.
        if (IsInitialized())
        {
            // Looks up by cross-store id, e.g. coins_pack_03 on every store.
            Product product = iapStoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                if (canMakePayments)
                {
                    // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
                    iapStoreController.InitiatePurchase(product);
                }
                else
                {
                    Logger.LogWarning("[iOS] In App Purchases may be restricted in a device´s settings");
                }
            }
            else
            {
                Logger.LogWarning("Unity IAP Buy Product Failed | Not purchasing product, either is not found or is not available for purchase");
            }
        }
    }

    public void RestorePurchases()
    {
        if (IsInitialized())
        {
            // The result bool is logged and forwarded to OnRestoreTransaction subscribers.
            iapStoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(OnRestoreTransactionListener);
        }
    }

    private void OnRestoreTransactionListener(bool result)
    {
        Logger.Log(string.Format("Unity IAP On Restore Transaction | Reason: '{0}'", result));
        ExecuteRestoreTransaction(result);
    }

    private void ConfirmPendingPurchase(Product product)
    {
        if (IsInitialized())
        {
            iapStoreController.ConfirmPendingPurchase(product);
        }
    }

    private void RefreshAppReceipt()
    {
        if (IsInitialized())
        {
            iapStoreExtensionProvider.GetExtension<IAppleExtensions>().RefreshAppReceipt(OnAppReceiptRefreshSuccess, OnAppReceiptRefreshFailed);
        }
    }

    private void OnAppReceiptRefreshSuccess(string receipt)
    {
        Logger.Log(string.Format("Unity IAP iOS App Receipt: '{0}'", receipt));
    }

    private void OnAppReceiptRefreshFailed()
    {
        Logger.Log("Unity IAP iOS App Receipt Failed");
    }

    private void AskToBuy()
    {
        if (IsInitialized())
        {
            // Deferred purchases are only logged by OnAskToBuyListener.
            iapStoreExtensionProvider.GetExtension<IAppleExtensions>().RegisterPurchaseDeferredListener(OnAskToBuyListener);
        }
    }

    private void OnAskToBuyListener(Product product)
    {
        Logger.Log(string.Format("Unity IAP iOS Ask To Buy: '{0}'", product.definition.id));
    }

    public bool IsPurchased(Product product)
    {
        // All three must be present; a product with a transaction id but no receipt counts as not
        // purchased.
        return product.transactionID != null && product.hasReceipt && product.receipt != null;
    }

    public List<Product> GetAllProducts()
    {
        // Copies the controller's products into a new list; before initialization it is empty,
        // never null.
        List<Product> products = IsInitialized() ? new List<Product>(iapStoreController.products.all) : new List<Product>();
        return products;
    }

    public Product GetProduct(string productId)
    {
        List<Product> products = GetAllProducts();

        // Linear search by cross-store id; returns null when nothing matches, including before
        // initialization.
        foreach (Product product in products)
        {
            if (product.definition.id == productId)
            {
                return product;
            }
        }

        return null;
    }

    private void CheckAds()
    {
        if (PlayerPrefs.HasKey("REMOVE_ADS"))
        {
            // Only a stored 1 means ads are removed; any other value counts as not removed.
            removeAds = PlayerPrefs.GetInt("REMOVE_ADS") == 1;
        }
        else
        {
            removeAds = false;
            // First run writes 0 so the key exists from then on.
            PlayerPrefs.SetInt("REMOVE_ADS", 0);
            PlayerPrefs.Save();
        }

        if (removeAds)
        {
            ExecuteDisableAdsEvent();
        }
    }

    private void DisableAds()
    {
        PlayerPrefs.SetInt("REMOVE_ADS", 1);
        // Saved before the event is raised, so the flag is already stored when handlers run and a
        // restart keeps ads off.
        PlayerPrefs.Save();

        removeAds = true;

        ExecuteDisableAdsEvent();
    }

    public void ExecuteDisableAdsEvent()
    {
        // Skipped when nothing is subscribed; the other two Execute methods guard their events the
        // same way.
        if (OnDisableAdsEvent != null)
        {
            OnDisableAdsEvent(IAPManager.tempSold, IAPManager.tempButton);
        }
    }

    public void ExecutePurchasedSkinEvent()
    {
        if (OnPurchasedSkinEvent != null)
        {
            OnPurchasedSkinEvent(IAPManager.tempSold, IAPManager.tempButton);
        }
    }

    private void ExecuteRestoreTransaction(bool result)
    {
        if (OnRestoreTransaction != null)
        {
            OnRestoreTransaction(result);
        }
    }

    public bool IsCoinsPack(string productId)
    {
        // Ordinal, case-sensitive matches; these lists must match the ids registered in
        // InitializePurchasing, or ProcessPurchase logs the product as unrecognized.
        return productId == "coins_pack_01" ||
            productId == "coins_pack_02" ||
            productId == "coins_pack_03" ||
            productId == "coins_pack_04" ||
            productId == "coins_pack_05" ||
            productId == "coins_pack_06";
    }

    public bool IsSkinPack(string productId)
    {
        return productId == "premium_skin" || productId == "special_skin";
    }

    public bool IsHornPack(string productId)
    {
        return productId == "horn_money_0" ||
               productId == "horn_money_1";
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Storing both makes IsInitialized true and enables every store call.
        iapStoreController = controller;
        iapStoreExtensionProvider = extensions;

        Logger.Log("Unity IAP Initialized");
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Only logs; InitializePurchasing runs once from Start, so store calls stay inactive for
        // the rest of the run.
        Logger.Log(string.Format("Unity IAP On Restore Transaction | Error: '{0}'", error.ToString()));
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // PurchasingUnavailable gets its own message; other reasons log the store-specific id,
        // e.g. coins_pack_02_1 on Apple.
        if(failureReason == PurchaseFailureReason.PurchasingUnavailable)
        {
            Logger.LogError("Unity IAP may be disabled in device settings.");
        }
        else
        {
            Logger.LogError(string.Format("Unity IAP Purchase Failed | Product: '{0}' | PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason.ToString()));
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Product product = e.purchasedProduct;

        // Ad removal is granted locally; coins, skins and horns are granted through commands to
        // the master server.
        if (string.Equals(product.definition.id, "remove_ads", StringComparison.Ordinal))
        {
            DisableAds();
            Logger.Log(string.Format("Unity IAP Purchase Complete | Product: '{0}'", product.definition.id));
        }
        else if (IsCoinsPack(product.definition.id))
        {
            // Sent right after it is built because the factory returns the shared
            // MasterServerCommand instance, which the next factory call resets.
            MasterServerCommand command = MasterServerCommand.PaymentAuthorization(product.definition.id);
            GameManager.GM.clientToMasterServer.SendCommand(command);
        }
        else if (IsSkinPack(product.definition.id))
        {
            // Uses tempPurchasedSkin rather than the product id, so premium_skin and special_skin
            // both send whichever skin was chosen before buying.
            MasterServerCommand buySkinCommand = MasterServerCommand.BuyRealMoneySkin(IAPManager.tempPurchasedSkin);
            GameManager.GM.clientToMasterServer.SendCommand(buySkinCommand);
            ExecutePurchasedSkinEvent();
        }
        else if (IsHornPack(product.definition.id))
        {
            // Item id joins the pending horn name with its sound Type, e.g. buyHorn "bell" with
            // Type 2 gives "horn_bell_2"; buyHorn must be a valid index into soundList.
            MasterServerCommand buyHorn = MasterServerCommand.BuyItem("horn_" + PremiumHorn.buyHorn + "_" + CustomDotGUI.soundList[PremiumHorn.buyHorn].Type);
            GameManager.GM.clientToMasterServer.SendCommand(buyHorn);
            // Cleared only after the item id has been built and sent.
            PremiumHorn.buyHorn = string.Empty;
        }
        else
        {
            // Unrecognized ids are logged but still reach the Complete result below.
            Logger.LogError(string.Format("Unity IAP Purchase Failed | Unrecognized product: '{0}'", product.definition.id));
        }

        // Complete tells Unity IAP the transaction is finished, so it is not delivered again and
        // consumables can be bought again.
        return PurchaseProcessingResult.Complete;
    }
}
