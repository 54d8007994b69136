/*
 * Shows the player's level title, an experience text with a fill bar, and icons for active bonus
 * items. Bonus icons start hidden and SetPlayerBonuses shows them again. Sprites loaded from
 * Resources for the icons are recorded, and OnDestroy unloads them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExperienceBar : MonoBehaviour
{
	[SerializeField]
	private Text backgroundTitle;
	[SerializeField]
	private Image fillImage;
	[SerializeField]
	private Text progressTitle;

	[SerializeField]
	private List<Image> bonuses;

	/// <summary>
	/// Every asset GetBonusSprite loads is kept here until OnDestroy unloads it, including one that
	/// is neither a Sprite nor a Texture2D.
	/// </summary>
	private List<Object> bonusSpriteObjects;



	private void Awake()
	{
		bonusSpriteObjects = new List<Object> ();

		foreach(Image image in bonuses)
		{
			image.gameObject.SetActive (false);
		}
	}

	private void OnDestroy()
	{
		foreach(Object bonusSpriteObject in bonusSpriteObjects)
		{
			Resources.UnloadAsset (bonusSpriteObject);
		}
		bonusSpriteObjects.Clear ();
	}

	public void SetBackgroundTitle(string title)
	{
		backgroundTitle.text = title;
	}

	public void SetLevelAndExp(float level, float exp, float maxExp)
	{
		// The level label text comes from the "#level:" language key.
		progressTitle.text = GameManager.GM.language.GetLockit("#level:") + level.ToString() + "   Exp: " + exp.ToString() + "/" + maxExp.ToString();
		// For example 150 / 200 gives a fill of 0.75; positive exp over a maxExp of 0 gives
		// infinity, which SetFillAmount caps at 1.
		float value = exp / maxExp;
		SetFillAmount(value);
	}

	public void SetLevel(float level)
	{
		SetBackgroundTitle (GameManager.GM.language.GetLockit("#level:") + level.ToString());
	}

	public void SetExp(float exp, float maxExp)
	{
		progressTitle.text = "Exp: " + exp.ToString() + "/" + maxExp.ToString();
		float value = exp / maxExp;
		SetFillAmount(value);
	}

	public void HideProgressTitle()
	{
		progressTitle.gameObject.SetActive (false);
	}

	public void SetPlayerBonuses()
	{
		// Bonuses fill icon slots in order exp, food, mass; extra bonuses beyond the slot count
		// are dropped. Every slot is hidden first, so one left from an earlier call is not kept.
		foreach(Image image in bonuses)
		{
			image.gameObject.SetActive (false);
		}
		// Experience items come first, then food, then mass, matching the slot order in the
		// comment above.
		List<StashItem> playerBonuses = ProfilesManager.items.GetPlayerItems (ItemManager.EXP_CATEGORY);
		playerBonuses.AddRange (ProfilesManager.items.GetPlayerItems (ItemManager.FOOD_CATEGORY));
		playerBonuses.AddRange (ProfilesManager.items.GetPlayerItems (ItemManager.MASS_CATEGORY));
		for (int i = 0; i < playerBonuses.Count; ++i) 
		{
			if (i >= bonuses.Count)
				break;

			// Expired bonuses leave their slot hidden.
			if (playerBonuses [i].timeToEnd > 0) 
			{
				bonuses [i].sprite = GetBonusSprite (playerBonuses[i]);
				bonuses [i].gameObject.SetActive (true);
			}
		}
	}

	private void SetFillAmount(float value)
	{
		// Values at or above 1 are capped, so a bar with overflowing exp shows as full.
		if(value >= 1.0f)
		{
			fillImage.fillAmount = 1.0f;
		}
		else
		{
			fillImage.fillAmount = value;
		}
	}

	private Sprite GetBonusSprite(StashItem bonusItem)
	{
		// The asset path is ShopItem.ITEM_IMG_PATH followed by the item id.
		Object bonusObject = Resources.Load (ShopItem.ITEM_IMG_PATH + bonusItem.id);
		if (bonusObject != null) 
		{
			bonusSpriteObjects.Add (bonusObject);

			Sprite bonusSprite = bonusObject as Sprite;
			if (bonusSprite != null)
			{
				return bonusSprite;
			}

			Texture2D bonusTexture = bonusObject as Texture2D;
			if (bonusTexture != null)
			{
				// A texture is wrapped into a sprite that covers the whole texture, with a centred
				// pivot.
				return Sprite.Create(bonusTexture, new Rect(0, 0, bonusTexture.width, bonusTexture.height), new Vector2(0.5f, 0.5f));
			}
		}
		// If there is no asset, or it is neither type, the slot is shown with a null sprite.
		return null;
	}
}
