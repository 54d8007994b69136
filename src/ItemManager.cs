/*
 * Holds the client's item state: the coin balance, the items the player owns (keyed by id), and
 * the shop catalogue grouped by category. It also keeps localized names and descriptions for bonus
 * and skin-draw ids. Init must run first, since it creates every dictionary and fills the text
 * tables from GameManager.GM.language. Server data arrives through SetCoins, SetPlayerItems and
 * SetShopItems, each replacing what was held before. The getters then filter, search or sort that
 * data for callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ItemManager
{
	/// <summary>
	/// Substring that marks a skin id; GetName and GetDescription test it with Contains, so it can
	/// match anywhere inside an id.
	/// </summary>
	public const string SKIN_CATEGORY_PARAM = "skin_";

	public const string FREE_COINS_CATEGORY = "free_coins";
	public const string EXP_CATEGORY = "exp"; 
	public const string FOOD_CATEGORY = "food"; 
	public const string MASS_CATEGORY = "mass";
	public const string RADAR_CATEGORY = "radar";
	public const string PREMIUM_SKIN_CATEGORY = "draw_premium_skin";
	public const string SPECIAL_SKIN_CATEGORY = "draw_special_skin";
	public const string PREMIUM_HORNS_CATEGORY = "horn_coin";

	public const string TYPE_PREMIUM_SKIN = "skin_premium";
	public const string TYPE_SPECIAL_SKIN = "skin_special"; 

	public const string SPECIAL_EVENT_RATING = "rating";
	public const string SPECIAL_EVENT_ADVERT = "advert";
	public const string SPECIAL_EVENT_RESPAWN = "respawn";
	public const string SPECIAL_EVENT_BOTH_DEVICES = "both_devices";

	public const string STUFF_ITEM_RADAR = "radar";

	private int coins;
	/// <summary>
	/// Owned items keyed by StashItem.id, holding one entry per id.
	/// </summary>
	private Dictionary<string, StashItem> playerItems;
	/// <summary>
	/// Shop catalogue: each category key maps to its items in the order SetShopItems received them.
	/// </summary>
	private Dictionary<string, List<Item>> categoryListItems;
	private Dictionary<string, string> itemsNames;
	private Dictionary<string, string> itemsDescriptions;

	public ItemManager()
	{
	}
	
	/// <summary>
	/// Must run before any other member, because the dictionaries stay null until here; calling it
	/// again starts over with empty state and coins at 0.
	/// </summary>
	public void Init()
	{
		playerItems = new Dictionary<string, StashItem>();
		categoryListItems = new Dictionary<string, List<Item>>();
		itemsDescriptions = new Dictionary<string, string>();
		itemsNames = new Dictionary<string, string>();
		coins = 0;

		// The dictionaries must exist before these fill them, and Dictionary.Add throws on a
		// repeated key, so each id may appear only once per table.
		MakeNames ();
		MakeDescriptions ();
	}

	private void MakeNames()
	{
		itemsNames.Add("2xfood", GameManager.GM.language.GetLockit("#bonus_2xfood"));
		itemsNames.Add("2xfood24", GameManager.GM.language.GetLockit("#bonus_2xfood24"));
		itemsNames.Add("3xfood", GameManager.GM.language.GetLockit("#bonus_3xfood"));
		itemsNames.Add("3xfood24", GameManager.GM.language.GetLockit("#bonus_3xfood24"));
		
		itemsNames.Add("2xexp", GameManager.GM.language.GetLockit("#bonus_2xexp"));
		itemsNames.Add("2xexp24", GameManager.GM.language.GetLockit("#bonus_2xexp24"));
		itemsNames.Add("3xexp", GameManager.GM.language.GetLockit("#bonus_3xexp"));
		itemsNames.Add("3xexp24", GameManager.GM.language.GetLockit("#bonus_3xexp24"));
		
		itemsNames.Add("2xmass", GameManager.GM.language.GetLockit("#bonus_2xmass"));
		itemsNames.Add("2xmass24", GameManager.GM.language.GetLockit("#bonus_2xmass24"));
		itemsNames.Add("3xmass", GameManager.GM.language.GetLockit("#bonus_3xmass"));
		itemsNames.Add("3xmass24", GameManager.GM.language.GetLockit("#bonus_3xmass24"));
		
		itemsNames.Add(PREMIUM_SKIN_CATEGORY, GameManager.GM.language.GetLockit("#draw_premium_skin"));
		
		itemsNames.Add(SPECIAL_SKIN_CATEGORY, GameManager.GM.language.GetLockit("#draw_special_skin"));
	}

	private void MakeDescriptions()
	{
		itemsDescriptions.Add("2xfood", GameManager.GM.language.GetLockit("#bonus_desc_2xfood"));
		itemsDescriptions.Add("2xfood24", GameManager.GM.language.GetLockit("#bonus_desc_2xfood24"));
		itemsDescriptions.Add("3xfood", GameManager.GM.language.GetLockit("#bonus_desc_3xfood"));
		itemsDescriptions.Add("3xfood24", GameManager.GM.language.GetLockit("#bonus_desc_3xfood24"));
		
		itemsDescriptions.Add("2xexp", GameManager.GM.language.GetLockit("#bonus_desc_2xexp"));
		itemsDescriptions.Add("2xexp24", GameManager.GM.language.GetLockit("#bonus_desc_2xexp24"));
		itemsDescriptions.Add("3xexp", GameManager.GM.language.GetLockit("#bonus_desc_3xexp"));
		itemsDescriptions.Add("3xexp24", GameManager.GM.language.GetLockit("#bonus_desc_3xexp24"));
		
		itemsDescriptions.Add("2xmass", GameManager.GM.language.GetLockit("#bonus_desc_2xmass"));
		itemsDescriptions.Add("2xmass24", GameManager.GM.language.GetLockit("#bonus_desc_2xmass24"));
		itemsDescriptions.Add("3xmass", GameManager.GM.language.GetLockit("#bonus_desc_3xmass"));
		itemsDescriptions.Add("3xmass24", GameManager.GM.language.GetLockit("#bonus_desc_3xmass24"));
		
		itemsDescriptions.Add(PREMIUM_SKIN_CATEGORY, GameManager.GM.language.GetLockit("#draw_premium_skin_desc"));
		
		itemsDescriptions.Add(SPECIAL_SKIN_CATEGORY, GameManager.GM.language.GetLockit("#draw_special_skin_desc"));
	}

	/// <summary>
	/// Checks run in a fixed order: skin marker first, then the localized table, then any id
	/// containing 'x'. For example, 'skin_ninja' gets the fixed skin text, '2xfood' gets its
	/// localized text, and '4xfood' becomes 'Bonus 4xfood'; an id matching none of these comes back
	/// unchanged.
	/// </summary>
	public string GetDescription(string itemId)
	{
		if (itemId.Contains (SKIN_CATEGORY_PARAM))
			return "Special skin\nfor your special need!";
		else if (itemsDescriptions.ContainsKey(itemId))
			return itemsDescriptions[itemId];
		else if(itemId.Contains("x"))
			return "Bonus " + itemId;
		return itemId;
	}

	/// <summary>
	/// Skin ids lose every occurrence of 'skin_', so 'skin_ninja' shows as 'ninja'; known ids use
	/// the localized name and others are returned as given.
	/// </summary>
	public string GetName(string itemId)
	{
		if (itemId.Contains (SKIN_CATEGORY_PARAM))
			return itemId.Replace (SKIN_CATEGORY_PARAM, string.Empty);
		else if (itemsNames.ContainsKey(itemId))
			return itemsNames[itemId];
		return itemId;
	}

	/// <summary>
	/// Stores the value before dispatching, so listeners that call GetCoins see the new balance.
	/// </summary>
	public void SetCoins(int value)
	{
		coins = value;
		GameManager.GM.events.Dispatch(GameManager.COINS_CHANGE);
	}
	
	/// <summary>
	/// Replaces the whole owned set; if ids repeat, the later entry wins because the indexer
	/// overwrites.
	/// </summary>
	public void SetPlayerItems(StashItem[] data)
    {
		playerItems.Clear();
		for (int i=0; i<data.Length; i++)
        {
			playerItems[data[i].id] = data[i];
		}
		
	}
	
	/// <summary>
	/// Rebuilds the catalogue, creating a list the first time each category appears; items keep
	/// their input order within a category.
	/// </summary>
	public void SetShopItems(Item[] data)
    {
		categoryListItems.Clear();
		for (int i=0; i<data.Length; i++) 
		{
			string category = data [i].category;
			if(!categoryListItems.ContainsKey(category))
				categoryListItems[category] = new List<Item>();
			categoryListItems[category].Add(data[i]);			
		}
	}

	/// <summary>
	/// Does nothing when the player owns no item with that id.
	/// </summary>
	public void SetTimeToEndInPlayerItem(string itemId, float newTimeToEnd)
	{
		StashItem item = GetPlayerItem (itemId);
		if (item != null)
			item.timeToEnd = newTimeToEnd;
	}

	public int GetCoins()
	{
		return coins;
	}	

	/// <summary>
	/// An owned item counts only while timeToEnd is above zero, so an entry with 0 reads as not
	/// purchased.
	/// </summary>
	public bool IsPurchased(string itemId)
    {
		StashItem item = GetPlayerItem (itemId);
		if (item != null)
			return item.timeToEnd > 0;
		return false;
	}

	public bool IsBonus(StashItem item)
	{
		return item.category == ItemManager.EXP_CATEGORY || item.category == ItemManager.FOOD_CATEGORY || item.category == ItemManager.MASS_CATEGORY;
	}

	/// <summary>
	/// Returns a new list on each call; with sort on, items are ordered by category and ties keep
	/// the dictionary's order.
	/// </summary>
	public List<StashItem> GetPlayerItems(bool sort = false)
	{
		List<StashItem> items = playerItems.Values.ToList ();
		if (sort)
			items = items.OrderBy (item => item.category).ToList ();
		return items;
	}

	public List<StashItem> GetPlayerItems(string category)
	{
		List<StashItem> items = new List<StashItem> ();
		foreach(StashItem item in playerItems.Values)
		{
			if (item.category == category)
			items.Add(item);
		}
		return items;
	}

	public StashItem GetPlayerItem(string itemId){
		if (!playerItems.ContainsKey (itemId))
			return null;
		return playerItems[itemId];
	}

	/// <summary>
	/// Gathers items from every category whose key contains 'horn' anywhere, not only a key equal
	/// to horn_coin.
	/// </summary>
	public List<Item> GetAllHorn()
	{
		List<Item> items = new List<Item> ();
		foreach (KeyValuePair<string, List<Item>> category in categoryListItems)
		{
			bool isContains = category.Key.Contains ("horn");
			if (isContains)
			{
				foreach (Item item in category.Value)
				{
					items.Add (item);
				}
			}
		}
		return items;
	}

    public List<StashItem> GetAllHornPlayer()
    {
        return new List<StashItem>();
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, so a caller that changes it changes the
    /// catalogue; an unknown category gives a fresh empty list.
    /// </summary>
    public List<Item> GetShopItems(string category)
	{
		if(!categoryListItems.ContainsKey(category))
			return new List<Item>();
		return categoryListItems [category];
	}

	/// <summary>
	/// Searches only the free_coins category and returns null when no item there has the id.
	/// </summary>
	public Item GetShopSpecialItem(string itemId)
	{
		List<Item> list = GetShopItems (ItemManager.FREE_COINS_CATEGORY);
		foreach(Item item in list)
		{
			if(item.id == itemId)
				return item;
		}
		return null;
	}

	/// <summary>
	/// Matches categories by substring, then sorts ascending by price; equal prices keep the order
	/// in which they were gathered.
	/// </summary>
	public List<Item> GetShopItemsWithCategoryParam(string categoryParam)
	{
		List<Item> items = new List<Item> ();
		foreach(KeyValuePair<string, List<Item>> item in categoryListItems)
		{
			bool isContains = item.Key.Contains (categoryParam);
			if (isContains)
				items.AddRange (item.Value);
		}
		items = items.OrderBy (item => item.price).ToList ();
		return items;
	}

	/// <summary>
	/// Scans every category for items whose type equals the argument, for example
	/// TYPE_PREMIUM_SKIN, then sorts them ascending by price.
	/// </summary>
	public List<Item> GetShopItemsByType(string type)
	{
		List<Item> items = new List<Item> ();
		foreach(List<Item> value in categoryListItems.Values)
		{
			foreach(Item item in value)
			{
				if(item.type == type)
					items.Add(item);
			}
		}

		items = items.OrderBy (item => item.price).ToList ();
		return items;
	}

	/// <summary>
	/// Starts from the first item of the first list visited and replaces it only on a strictly
	/// higher price, so among equal top prices the earliest one found is kept; with no categories
	/// it returns null.
	/// </summary>
	public Item GetMostExpensiveItem()
	{
		Item mostExpensive = null;
		foreach (List<Item> list in categoryListItems.Values)
		{
			if(mostExpensive == null)
				mostExpensive = list[0];

			foreach(Item item in list)
			{
				if (item.price > mostExpensive.price)
					mostExpensive = item;
			}
		}
		return mostExpensive;
	}
}
