/*
 * Shows one bonus item owned by the player and counts its remaining time down once per second.
 * Make fills the name, description, image and starting time, and turns the countdown on only for
 * items that ProfilesManager reports as a bonus. FixedUpdate gathers physics-step time and calls
 * CheckTimeSpan after each full second. CheckTimeSpan lowers the stored seconds, updates the label
 * and writes the new value back to the player's item. Before Make is called the countdown flag is
 * false, so ticks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusShopItem : MonoBehaviour {
    
    [SerializeField]
    Text bonusNameText;
    [SerializeField]
    Text bonusDescText;
    [SerializeField]
    Image bonusImage;
    [SerializeField]
    Text bonusTimeToEnd;
    [SerializeField]
    Image timeToEndImage;

    Object bonusSpriteObject;
    System.TimeSpan timeSpan;
    /// <summary>
    /// Seconds gathered since the last countdown tick. It is reset to 0 after each tick, so any
    /// fraction beyond one second is dropped.
    /// </summary>
    float timeAcc;

    string bonusItemId;
    int bonusTimeToEndValue;
    bool checkTimeSpan;

    void Awake()
    {
        var bonusButton = gameObject.GetComponent<Button>();
        if(bonusButton == null)
        {
            Logger.LogError("Bonus shop item button not found!");
        }
        else
        {
            // The bonus slot is display only, so its button is turned off and the slot cannot be
            // clicked.
            bonusButton.enabled = false;    //Disable button component
        }
        timeAcc = 0f;
        checkTimeSpan = false;
    }

    void FixedUpdate()
    {
        timeAcc += Time.fixedDeltaTime;
        if(timeAcc >= 1f)       //Check, bonus time is out
        {
            CheckTimeSpan();
            timeAcc = 0f;
        }

    }

    void OnDestroy()
    {
        if(bonusSpriteObject != null)
        {
            // Frees the asset that Make loaded from Resources.
            Resources.UnloadAsset(bonusSpriteObject);
        }
    }

    public void Make(StashItem bonusItem)
    {
        bonusItemId = bonusItem.id;
        // Remaining time is kept in whole seconds. For example, 90.4 rounds to 90, which the
        // TimeSpan below shows as "00:01:30". 90000 seconds would show as "1.01:00:00".
        bonusTimeToEndValue = Mathf.RoundToInt(bonusItem.timeToEnd);
        bonusNameText.text = ProfilesManager.items.GetName(bonusItem.id);
        bonusDescText.text = ProfilesManager.items.GetDescription(bonusItem.id);
        timeSpan = new System.TimeSpan(0, 0, 0, bonusTimeToEndValue, 0);
        bonusTimeToEnd.text = timeSpan.ToString();
        // The asset may be a Sprite or a Texture2D. A texture is wrapped in a sprite that covers
        // the whole image with its pivot at the centre. If neither type matches, the image keeps
        // its current sprite.
        bonusSpriteObject = Resources.Load(ShopItem.ITEM_IMG_PATH + bonusItem.id);
        if(bonusSpriteObject != null)
        {
            Sprite itemSprite = bonusSpriteObject as Sprite;
            if(itemSprite != null)
            {
                bonusImage.sprite = itemSprite;
            }
            else
            {
                Texture2D itemTexture = bonusSpriteObject as Texture2D;
                if (itemTexture != null)
                {
                    bonusImage.sprite = Sprite.Create(itemTexture, new Rect(0.0f, 0.0f, itemTexture.width, itemTexture.height), new Vector2(0.5f, 0.5f));
                }
            }
        }
        checkTimeSpan = ProfilesManager.items.IsBonus(bonusItem);   //Is timer active?
        // The timer icon is visible only while the countdown runs.
        timeToEndImage.gameObject.SetActive(checkTimeSpan);
    }

    void CheckTimeSpan()
    {
        if(checkTimeSpan)
        {
            // Each tick takes one second off and saves the new value to the profile. The saved
            // time therefore follows the display at one-second steps.
            bonusTimeToEndValue--;
            if(bonusTimeToEndValue <= 0)
            {
                bonusTimeToEnd.text = "00:00:00";
                ProfilesManager.items.SetTimeToEndInPlayerItem(bonusItemId, 0);
                ShopWindow shopWindow = FindObjectOfType<ShopWindow>();
                // The shop window is looked up by type. My Stuff is refreshed only if the window
                // exists and is open, so an expired bonus drops off the visible list.
                if (shopWindow != null && shopWindow.isOpen)
                {
                    shopWindow.RefreshMyStuffTab();
                }
            }
            else
            {
                timeSpan = new System.TimeSpan(0, 0, 0, bonusTimeToEndValue, 0);
                bonusTimeToEnd.text = timeSpan.ToString();
                ProfilesManager.items.SetTimeToEndInPlayerItem(bonusItemId, bonusTimeToEndValue);
            }
        }
    }
}
