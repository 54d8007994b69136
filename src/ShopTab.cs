using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShopTab : MonoBehaviour
{ 
	// Associated UI Text component
	[SerializeField]
	private Text tabName;

	// The shop scroll view that is displayed when the tab is current
	[SerializeField]
	private GameObject shopScrollBar;

	// the category scroll view shown by this tab
	private GameObject categoryScrollView;

	// point to the actual script
	private ShopItemScrollView categoryScript;

	// The UI Image attached to the tab bg
	private Image tabImage;

	// whether this tab is selected/highlighted
	private bool isActive;

	// colour of the tab when not selected
	private Color nonActiveTabColor = new Color(0.78f, 0.78f, 0.78f);

	// scale applied to the active tab and tab name
	private Vector3 activeTabScale = new Vector3(1, 1.2f, 1);
	/// <summary>
	/// The name's scale multiplies with the tab's, so its height ends at 1.2 × 0.8 = 0.96 of
	/// normal, which keeps the text close to its original size.
	/// </summary>
	private Vector3 activeTabNameScale = new Vector3(1, 0.8f, 1);

	public const string PREMIUM_TAB = "Premium";
	public const string BONUSES_TAB = "Bonuses";
	public const string PREMIUM_SKINS_TAB = "Skins";
	public const string BEEPS_TAB = "Bip";
	public const string MY_STUFF_TAB = "My Stuff";
	public const string STUFF_TAB = "Stuff";

	/// <summary>
	/// Shared by every tab, so that only one tab is shown as active at a time.
	/// </summary>
	public static ShopTab lastSwitchedTab = null;

	void Awake ()
	{
		isActive = false;
		
		tabImage = GetComponent<Image> ();
		tabImage.color = nonActiveTabColor;
	}

	void OnDestroy()
	{
		// Only the active tab being destroyed resets the shared reference, so the next SwitchTab
		// still deactivates the active one.
		if (lastSwitchedTab == this) {
			lastSwitchedTab = null;
		}
	}

	public void SetTabName(string shopTabName)
	{
		this.tabName.text = shopTabName;
	}

	public string GetTabName()
	{
		return this.tabName.text;
	}

	// activate shop tab if not already active, and deactivates the shop tab that was current before
	public void SwitchTab()
	{
		if (isActive)
		{
			// no need to do anything if tab is already active
			return;
		}

		if (lastSwitchedTab != null)
		{
			// has to deactivate the tab that was current before
			lastSwitchedTab.DeactivateTab ();
			lastSwitchedTab.SetCategoryVisibility (false);
			// Clearing the flag lets that tab be selected again, since SwitchTab returns early
			// while it is set.
			lastSwitchedTab.IsActive = false;
		}

		// enable this tab
		shopScrollBar.SetActive (true);
		ActivateTab();
		SetCategoryVisibility (true);

		isActive = true;
		lastSwitchedTab = this;
	}

	public void DeactivateTab()
	{
		// deselect tab
		tabImage.color = nonActiveTabColor;

		// repose tab and tab name
		gameObject.transform.localScale = Vector3.one;
		tabName.gameObject.transform.localScale = Vector3.one;
	}

	public void SetCategoryVisibility(bool visible)
	{
		if (categoryScrollView != null)
		{
			categoryScrollView.SetActive(visible);

			if (categoryScrollView.transform.parent.gameObject != null)
			{
				categoryScrollView.transform.parent.gameObject.SetActive(visible);
			}
		}
	}

	public void SetScrollBarVisibility(bool visible)
	{
		if (shopScrollBar != null)
		{
			shopScrollBar.SetActive(visible);
		}
	}

	// this add an item to the tab, the correct tab scroll bar is targeted
	public void AddItemToScrollView(GameObject itemSlot)
	{
		if (GetCategoryScript() != null)
		{
			GetCategoryScript().AddItem(itemSlot);
		}
	}

	// destroy slots in scroll
	public void RemoveAllElementsFromScrollView()
	{
		if (GetCategoryScript() != null && GetCategoryScript().content != null)
		{
			// clean before can be populated again
			foreach (Transform child in GetCategoryScript ().content.transform)
			{
				if (child != null)
				{
					// Destroy takes effect at the end of the frame, so HasSlots still counts these
					// children until then.
					GameObject.Destroy (child.gameObject);
				}
			}

			GetCategoryScript().RemoveAll();
		}
	}

	public bool HasSlots()
	{
		// Requires a category scroll view that holds a ShopItemScrollView.
		return GetCategoryScript().content.transform.childCount > 0;
	}

	public bool IsActive
	{
		get {
			return isActive;
		}
		set {
			isActive = value;
		}
	}

	public GameObject CategoryScrollView
	{
		get {
			return categoryScrollView;
		}
		set {
			categoryScrollView = value;
			// The script of the old view is found again on the new one.
			categoryScript = null;
			// A newly assigned view stays hidden until this tab is switched to.
			SetCategoryVisibility(false);
		}
	}

	// returns a particular slot based on its name, used to update any changes on every tick of the
	// items behaviours
	public SkinShopItem GetItemSlot(string itemSlotName)
	{
		List<GameObject> slots = GetCategoryScript().slotList;

		foreach (var slot in slots) {
			SkinShopItem shopItemSlot = slot.GetComponent<SkinShopItem>();

			if (shopItemSlot != null && shopItemSlot.GetShopItemName() == itemSlotName)
			{
				return shopItemSlot;
			}
		}

		// Null when no slot has a SkinShopItem with that name.
		return null;
	}

	private void ActivateTab()
	{
		// highlight tab by setting its color to white
		tabImage.color = Color.white;

		// scale the tab and the tab name a bit
		gameObject.transform.localScale = activeTabScale;
		this.tabName.gameObject.transform.localScale = activeTabNameScale;
	}

	private ShopItemScrollView GetCategoryScript()
	{
		// if could not find script before, try again
		// maybe the scroll view has not been set yet, or has just been instantiated
		if (categoryScript == null)
		{
			// make sure category scroll view is valid
			if (categoryScrollView == null)
			{
				return null;
			}

			// Once found, the script is kept and not looked up again.
			categoryScript = categoryScrollView.GetComponent<ShopItemScrollView>();
			
			if (categoryScript == null)
			{
				Logger.LogError("Cannot find ShopItemScrollView script in category scroll view");
			}
		}

		return categoryScript;
	}
}
