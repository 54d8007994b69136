/*
 * Builds and tears down the in-game shop's six tabs, filling each tab's scroll view with item
 * slots instantiated from prefabs and made from IAP products or from the profile's item lists.
 * Tabs are addressed by fixed index: 0 premium, 1 bonuses, 2 skins, 3 stuff, 4 beeps, 5 my stuff,
 * so the serialized tabs and itemsScrollViews lists need at least six entries in that order. Start
 * names the tabs and fills them once; after that each enable refills the slots and each disable
 * empties and hides all six tabs. Purchases are relayed through static fields read by
 * ExecuteBuyEvent, and openTabWhenEnable lets other code pick the tab shown after the next fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class ShopWindow : MonoBehaviour {
	#region Fields
	
	/// <summary>
	/// Shared by all instances; whatever sets these before ExecuteBuyEvent decides what the buy
	/// event's subscribers receive.
	/// </summary>
	public static GameObject tempSold = null;
	public static Button tempButton = null;
	public static event Action<GameObject, Button> OnBuyEvent;

    #region Serialized
    [SerializeField]
    private CustomDotGUI customDotGui;
    
    [SerializeField, Header("Shop Item Prefabs")]
    private GameObject regularShopItemPrefab;
    [SerializeField]
    private GameObject specialShopItemPrefab;
    [SerializeField]
    private GameObject skinRegularShopItemPrefab;
    [SerializeField]
    private GameObject lockedShopItemPrefab;
    [SerializeField]
    private GameObject skinShopItemPrefab;
    [SerializeField]
    private GameObject getSkinShopItemPrefab;
    [SerializeField]
    private GameObject rewardAdShopItemPrefab;
    [SerializeField]
    private GameObject bonusShopItemPrefab;
    [SerializeField]
    private GameObject loginShopItemPrefab;
    [SerializeField]
    private GameObject premiumSkinShopItemPrefab;
    [SerializeField]
    private GameObject specialSkinShopItemPrefab;
    [SerializeField]
    private GameObject randomSkinShopItemPrefab;
    [SerializeField]
    private GameObject premiumHornPrefab;

    [SerializeField, Header("Shop Elements")]
    private List<ShopTab> tabs;
    [SerializeField]
    private List<GameObject> itemsScrollViews;
    #endregion

    #region Hidden
    [HideInInspector]
	public bool isOpen = false;
	
	[HideInInspector]
	public bool loggedOnWeb = false;
	
	[HideInInspector]
	public bool loggedOnMobile = false;

    [HideInInspector]
    public string openTabWhenEnable = String.Empty;

    /// <summary>
    /// Starts true because Unity calls OnEnable before Start on first activation; without it the
    /// first opening would create every slot twice.
    /// </summary>
    private bool dontCreateSlots = true;
    #endregion
    #endregion
    // Use this for initialization
    private void Start() {
        CreateTabs();
        CreateSlots();
        // Cleared only after the first fill, so from here on OnEnable rebuilds the slots that
        // OnDisable removed.
        dontCreateSlots = false;
    }

    public static void ExecuteBuyEvent() {
        // Does nothing when no handler is subscribed.
        if (OnBuyEvent != null) {
            OnBuyEvent.Invoke(tempSold, tempButton);
        }
    }

    /// <summary>
    /// Returns shop tab by name
    /// </summary>
    /// <param name="tabName">The name of the tab you want to find</param>
    /// <returns></returns>
    public ShopTab GetShopTabByName(string tabName) {
        // Linear scan returning the first tab whose name matches exactly, or null when none does.
        foreach (ShopTab tab in tabs) {
            if (tab.GetTabName() == tabName) {
                return tab;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets last created tab of the shop window (Or null if there's no tabs)
    /// </summary>
    /// <returns></returns>
    public ShopTab GetLastTab() {
        if (tabs.Count > 0) {
            return tabs[tabs.Count - 1];
        }
        return null;
    }

    /// <summary>
    /// Remove all child each time
    /// </summary>
    public void RefreshMyStuffTab() {
        // Empties tab 5 first so repeated refreshes do not stack duplicates.
        tabs[5].RemoveAllElementsFromScrollView();
        List<StashItem> myStuffList = ProfilesManager.items.GetPlayerItems();
        for (int i = 0; i < myStuffList.Count; i++) {
            GameObject go;

            // Ids are routed by substring: anything containing "skin_" is a skin even if it also
            // contains "horn"; other ids containing "horn" become horn slots, and the rest become
            // bonus slots.
            if (!myStuffList[i].id.Contains("skin_")) {
                if (!myStuffList[i].id.Contains("horn")) {
                    go = Instantiate(bonusShopItemPrefab);
                    BonusShopItem shopItem = go.GetComponent<BonusShopItem>();
                    shopItem.Make(myStuffList[i]);
                }
                else {
                    go = YourHorn(myStuffList[i].id);
                }
            } else {
                // Skins whose time has run out are skipped, so no slot is made for them.
                if (myStuffList[i].timeToEnd <= 0) {
                    continue;
                }
                go = Instantiate(skinShopItemPrefab);
                SkinShopItem shopItem = go.GetComponent<SkinShopItem>();
                shopItem.Make(myStuffList[i]);
            }

            tabs[5].AddItemToScrollView(go);
        }

        // Appended after the owned items, so it ends up last in the list.
        AddGetSkinItemShop();
    }

    public void RefreshBeepsTab() {
        tabs[4].RemoveAllElementsFromScrollView();
        
        List<Item> item = ProfilesManager.items.GetAllHorn();
        AddPremiumHorn(item);
    }

    public void RefreshSkinsTab() {
        tabs[2].RemoveAllElementsFromScrollView();
        CreateSkinItems();
    }

    private void OnEnable() {
        isOpen = true;

        if (ShopTab.lastSwitchedTab != null) {
            ShopTab.lastSwitchedTab.SetCategoryVisibility(true);
            ShopTab.lastSwitchedTab.SetScrollBarVisibility(true);
        }
        
        if (dontCreateSlots) {
            return;
        }
        
        CreateSlots();
    }

    private void OnDisable() {
        // Every tab is emptied and hidden here, which is why the next OnEnable must call
        // CreateSlots to rebuild them all.
        tabs[0].RemoveAllElementsFromScrollView();
        tabs[0].SetCategoryVisibility(false);
        tabs[0].SetScrollBarVisibility(false);
        tabs[1].RemoveAllElementsFromScrollView();
        tabs[1].SetCategoryVisibility(false);
        tabs[1].SetScrollBarVisibility(false);
        tabs[2].RemoveAllElementsFromScrollView();
        tabs[2].SetCategoryVisibility(false);
        tabs[2].SetScrollBarVisibility(false);
        tabs[3].RemoveAllElementsFromScrollView();
        tabs[3].SetCategoryVisibility(false);
        tabs[3].SetScrollBarVisibility(false);
        tabs[4].RemoveAllElementsFromScrollView();
        tabs[4].SetCategoryVisibility(false);
        tabs[4].SetScrollBarVisibility(false);
        tabs[5].RemoveAllElementsFromScrollView();
        tabs[5].SetCategoryVisibility(false);
        tabs[5].SetScrollBarVisibility(false);

        isOpen = false;
    }

    /// <summary>
    /// Creates tabs and needed info for them to function properly
    /// </summary>
    private void CreateTabs() {
        //Premium Tab
        tabs[0].SetTabName(GameManager.GM.language.GetLockit("#premium"));
        tabs[0].CategoryScrollView = itemsScrollViews[0];
        // The premium tab is the only one switched to during setup.
        tabs[0].SwitchTab();

        //Bonuses Tab
        tabs[1].SetTabName(GameManager.GM.language.GetLockit("#bonuses"));
        tabs[1].CategoryScrollView = itemsScrollViews[1];

        //Skins Tab
        tabs[2].SetTabName(GameManager.GM.language.GetLockit("#skins"));
        tabs[2].CategoryScrollView = itemsScrollViews[2];

        //Stuff Tab
        tabs[3].SetTabName(GameManager.GM.language.GetLockit("#stuff"));
        tabs[3].CategoryScrollView = itemsScrollViews[3];

        //Beeps Tab
        tabs[4].SetTabName(GameManager.GM.language.GetLockit("#beeps"));
        tabs[4].CategoryScrollView = itemsScrollViews[4];

        //My Stuff Tab
        tabs[5].SetTabName(GameManager.GM.language.GetLockit("#my_stuff"));
        tabs[5].CategoryScrollView = itemsScrollViews[5];
    }

    private void CreateSlots() {
        AddRewardedAdItemShop();

        // Tab 0 receives every product except the two paid-skin products, which CreateSkinItems
        // turns into one slot per skin, and any product whose id contains "horn"; remove_ads uses
        // the regular prefab and the rest the special one.
        List<UnityEngine.Purchasing.Product> products = IAPManager.iap.GetAllProducts();
        for (int i = 0; i < products.Count; i++) {
            string productName = products[i].definition.id;
            if (productName.Equals("premium_skin") || productName.Equals("special_skin")) {
                continue;
            }

            GameObject go;
            if (productName.Equals("remove_ads")) {
                go = Instantiate(regularShopItemPrefab);
            }
            else {
                if (productName.Contains("horn")) {
                    continue;
                }

                go = Instantiate(specialShopItemPrefab);
            }

            ShopItem itemSlot = go.GetComponent<ShopItem>();
            itemSlot.MakeFromProduct(products[i], true);
            tabs[0].AddItemToScrollView(go);
        }

		// Bonus items arrive already grouped by category and sorted by price, and keep that order
		// in tab 1.
		var fullBonusList = GetBonusItemsList();
		for (int i = 0; i < fullBonusList.Count; i++) {
			var go = Instantiate(regularShopItemPrefab);
			var itemSlot = go.GetComponent<ShopItem>();
			itemSlot.MakeFromItem(fullBonusList[i], true);
			tabs[1].AddItemToScrollView(go);
		}

        CreateSkinItems();
        AddLoggingItemShop();
        RefreshMyStuffTab();

        List<Item> item = ProfilesManager.items.GetAllHorn();
        AddPremiumHorn(item);

        // The requested tab is consumed once: it is cleared even when no tab of that name exists,
        // so a wrong name is not retried on the next opening.
        if (!string.IsNullOrEmpty(openTabWhenEnable)) {
            ShopTab shopTab = GetShopTabByName(openTabWhenEnable);
            if (shopTab != null) {
                shopTab.SwitchTab();
            }
            openTabWhenEnable = string.Empty;
        }
    }

    /// <summary>
    /// From all items selects only the ones that needed for shop
    /// </summary>
    /// <returns></returns>
    private List<Item> GetBonusItemsList() {
		// Category order here is the display order in the bonus tab: exp, food, mass, then radar.
		var bonusNames = new List<string>();
		bonusNames.Add(ItemManager.EXP_CATEGORY);
		bonusNames.Add(ItemManager.FOOD_CATEGORY);
		bonusNames.Add(ItemManager.MASS_CATEGORY);
		bonusNames.Add(ItemManager.RADAR_CATEGORY);
		var list = new List<Item>();

        foreach (var bonusName in bonusNames) {
            var items = ProfilesManager.items.GetShopItems(bonusName);
            // Sorts each category on its own, ascending by price; OrderBy is stable, so items of
            // equal price keep their list order. For prices 50, 10, 30 the slots appear as 10, 30,
            // 50 before the next category starts.
            items = items.OrderBy(bonus => bonus.price).ToList();
            for (int i = 0; i < items.Count; i++) {
                list.Add(items[i]);
            }
        }

        return list;
    }

    /// <summary>
    /// Always instantiated, and added to tab 5 when the prefab carries its GetSkinShopItem.
    /// </summary>
    private void AddGetSkinItemShop() {
        GameObject go = Instantiate(getSkinShopItemPrefab);
		GetSkinShopItem itemSlot = go.GetComponent<GetSkinShopItem>();

        if (itemSlot != null) {
            tabs[5].AddItemToScrollView(go);
        }
    }

    private void AddRewardedAdItemShop() {
        GameObject go = Instantiate(rewardAdShopItemPrefab);
		RewardAdItem itemSlot = go.GetComponent<RewardAdItem>();
        // The slot is kept only when the profile offers the advert special item; otherwise the
        // instance is destroyed so no blank slot is left.
        Item rewarded = ProfilesManager.items.GetShopSpecialItem(ItemManager.SPECIAL_EVENT_ADVERT);

        if (rewarded != null) {
            itemSlot.Make(rewarded);
            tabs[0].AddItemToScrollView(go);
        } else {
            Destroy(go);
        }
    }

    private void AddLoggingItemShop() {
        GameObject go = Instantiate(loginShopItemPrefab);
		LoginRewardItem itemSlot = go.GetComponent<LoginRewardItem>();
        // Same keep-or-destroy rule as the rewarded-ad slot, keyed on the both-devices special
        // item.
        Item loginReward = ProfilesManager.items.GetShopSpecialItem(ItemManager.SPECIAL_EVENT_BOTH_DEVICES);

        if (loginReward != null) {
            itemSlot.Make(loginReward);
            tabs[0].AddItemToScrollView(go);
        } else {
            Destroy(go);
        }
    }

    private void AddPremiumHorn(List<Item> item) {
		// horn is indexed in step with item, so the split result is expected to hold at least
		// item.Count entries.
		var horn = CustomDotGUI.Split(item);
		// Prices are fetched once and cached in the static list; later refreshes reuse them.
		if (PremiumHorn.price.Count == 0) {
			PremiumHorn.price = PremiumHorn.GetPrice();
		}
		for (int i = 0; i < item.Count; i++) {
			GameObject go = Instantiate(premiumHornPrefab);
			var itemSlot = go.GetComponent<PremiumHorn>();
			Item loginReward = ProfilesManager.items.GetShopSpecialItem(ItemManager.SPECIAL_EVENT_BOTH_DEVICES);

			// Each horn slot is kept only when the both-devices special item exists; if it is
			// absent every slot is destroyed and the beeps tab stays empty.
			if (loginReward != null) {
				var hornSource = customDotGui.GetComponent<AudioSource>();

				// The horn name must be a key of CustomDotGUI.soundList, or the dictionary lookup
				// throws.
				itemSlot.SetPremiumHorn(horn[i], item[i].price, CustomDotGUI.soundList[horn[i]].sound, hornSource, CustomDotGUI.ownedHorns, go);
				tabs[4].AddItemToScrollView(go);
			} else {
				Destroy(go);
			}
		}
	}

    /// <summary>
    /// For buying already have item slot
    /// </summary>
    /// <param name="name">String name of item in server (checks all items in players horns)</param>
    /// <returns></returns>
    private GameObject YourHorn(string name) {
        GameObject go = Instantiate(premiumHornPrefab);
		var itemSlot = go.GetComponent<PremiumHorn>();
		// Takes the second underscore-separated part as the horn name, so "horn_x" gives "x"; the
		// id must contain an underscore for horn[1] to exist.
		string[] horn = name.Split(new[] { "_" }, StringSplitOptions.None);

        if (itemSlot != null) {
			var hornSource = customDotGui.GetComponent<AudioSource>();

			// Unlike AddPremiumHorn, no price is passed here.
			itemSlot.SetPremiumHorn(horn[1], CustomDotGUI.soundList[horn[1]].sound, hornSource, CustomDotGUI.ownedHorns, go);
        }
        return go;
    }

    private void CreateSkinItems() {
        GameObject randSkinPremiumSlot = Instantiate(randomSkinShopItemPrefab);
		var randPremItemSlot = randSkinPremiumSlot.GetComponent<ShopItem>();
		var randomizerPremium = ProfilesManager.items.GetShopItemsWithCategoryParam(ItemManager.PREMIUM_SKIN_CATEGORY);
        // Only the first item of each random-skin category feeds its slot; an empty category means
        // the slot is destroyed.
        Item randomItemPremium = randomizerPremium.Count > 0 ? randomizerPremium[0] : null;

        if (randomItemPremium != null) {
            randPremItemSlot.MakeRandomSkinFromItem(randomItemPremium, MasterServerCommand.SpecialEventType.RANDOM_PREMIUM_SKIN);
            tabs[2].AddItemToScrollView(randSkinPremiumSlot);
        } else {
            Destroy(randSkinPremiumSlot);
        }
        
        GameObject randSkinSpecialSlot = Instantiate(randomSkinShopItemPrefab);
		var randSpecItemSlot = randSkinSpecialSlot.GetComponent<ShopItem>();
        var randomizerSpecial = ProfilesManager.items.GetShopItemsWithCategoryParam(ItemManager.SPECIAL_SKIN_CATEGORY);
		Item randomItemSpecial = randomizerSpecial.Count > 0 ? randomizerSpecial[0] : null;

        if (randomItemSpecial != null) {
            randSpecItemSlot.MakeRandomSkinFromItem(randomItemSpecial, MasterServerCommand.SpecialEventType.RANDOM_SPECIAL_SKIN);
            tabs[2].AddItemToScrollView(randSkinSpecialSlot);
        } else {
            Destroy(randSkinSpecialSlot);
        }

        // Every premium skin shares this one IAP product; if the store did not return it, each
        // slot made for those skins is destroyed.
        UnityEngine.Purchasing.Product premiumSkinProduct = IAPManager.iap.GetProduct("premium_skin");
        List<Item> premiumSkinsItems = ProfilesManager.items.GetShopItemsByType(ItemManager.TYPE_PREMIUM_SKIN);
        for (int i = 0; i < premiumSkinsItems.Count; i++) {
            GameObject go = Instantiate(premiumSkinShopItemPrefab);
            ShopItem itemSlot = go.GetComponent<ShopItem>();

            if (premiumSkinProduct != null) {
                itemSlot.MakePaidSkinFromProduct(premiumSkinProduct, premiumSkinsItems[i]);
                tabs[2].AddItemToScrollView(go);
            } else {
                Destroy(go);
            }
        }

        // Special skins follow the same rule with their own product.
        UnityEngine.Purchasing.Product specialSkinProduct = IAPManager.iap.GetProduct("special_skin");
        List<Item> specialSkinsItems = ProfilesManager.items.GetShopItemsByType(ItemManager.TYPE_SPECIAL_SKIN);
        for (int i = 0; i < specialSkinsItems.Count; i++) {
            GameObject go = Instantiate(specialSkinShopItemPrefab);
            ShopItem itemSlot = go.GetComponent<ShopItem>();

            if (specialSkinProduct != null) {
                itemSlot.MakePaidSkinFromProduct(specialSkinProduct, specialSkinsItems[i]);
                tabs[2].AddItemToScrollView(go);
            } else {
                Destroy(go);
            }
        }
    }

}
