/*
 * Resolves skin names to textures from Resources. Free skins load from Skins/ by lower-cased name
 * straight onto a dot's ball material. IsSkinAvailable checks a name against a free skin list read
 * once from FreeSkinData. Premium skins load from Skins/Premium/ by exact name, are wrapped as
 * centred sprites and cached. GetPremiumSkin then applies one to whichever of its optional targets
 * are non-null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads cell skins: free skins, which a player gets by taking the skin's name as nick, and
/// premium skins, which are cached and handed to whichever of the callers was given.
/// </summary>
public static class SkinManager
{
    private const string SKINS_PATH = "Skins/";
    private const string PREMIUM_SKINS_PATH = "Skins/Premium/";
    private const string FREE_SKIN_DATA_PATH = "Skins/FreeSkinData";

    private static FreeSkinData freeSkinData;
    private static Dictionary<string, Sprite> premiumSkins = new Dictionary<string, Sprite>();

    public static void GetSkin(string skinName, ObjectDot dot)
    {
        // The name is lower-cased before lookup. If the texture or the ball component is missing,
        // the dot is left unchanged.
        Texture texture = Resources.Load<Texture2D>(SKINS_PATH + skinName.ToLower());
        BallMaterialFitToScene ball = dot.GetComponentInChildren<BallMaterialFitToScene>();
        if (texture != null && ball != null)
        {
            ball.ChangeTexture(texture);
        }
    }

    public static bool IsSkinAvailable(string skinName)
    {
        // The list is read on first use only. A missing asset yields an empty FreeSkinData, which
        // is kept, so the asset is not looked for again.
        if (freeSkinData == null)
        {
            TextAsset data = Resources.Load<TextAsset>(FREE_SKIN_DATA_PATH);
            freeSkinData = data != null ? JsonUtility.FromJson<FreeSkinData>(data.text) : new FreeSkinData();
            if (freeSkinData.skins != null)
            {
                freeSkinData.MakeList();
            }
        }
        return freeSkinData.IsAvailable(skinName.ToLower());
    }

    /// <summary>
    /// A skin that cannot be loaded makes the given slot, avatar or cell show it as unavailable.
    /// </summary>
    public static void GetPremiumSkin(string skinName, SkinShopItem skinShopItem = null, AvatarPanel avatarPanel = null, UserInfo userInfo = null, ShopItem shopItem = null, ObjectDot dot = null)
    {
        Sprite sprite = GetPremiumSkinFromCache(skinName);

        if (sprite == null)
        {
            Logger.LogWarning("Premium skin not found: " + skinName);
            if (skinShopItem != null) skinShopItem.MakeUnavailable();
            if (userInfo != null) userInfo.MakeUnavailable();
            if (shopItem != null) shopItem.MakeUnavailable();
            // The dot falls back to the free skin named default instead of keeping no skin.
            if (dot != null) GetSkin("default", dot);
            return;
        }

        if (skinShopItem != null)
        {
            skinShopItem.SetImage(sprite);
            skinShopItem.SwitchToCancel();
            skinShopItem.SetPlayerAvatar();
        }
        if (avatarPanel != null)
        {
            avatarPanel.SetAvatar(sprite);
        }
        if (userInfo != null)
        {
            userInfo.SetPlayerImage(sprite);
        }
        if (shopItem != null)
        {
            shopItem.SetSlotImage(sprite);
        }
        if (dot != null)
        {
            BallMaterialFitToScene ball = dot.GetComponentInChildren<BallMaterialFitToScene>();
            if (ball != null)
            {
                ball.ChangeTexture(sprite.texture);
            }
        }
    }

    public static Sprite GetPremiumSkinFromCache(string skinName)
    {
        // A null or empty name returns null, which GetPremiumSkin treats as an unavailable skin.
        if (string.IsNullOrEmpty(skinName))
        {
            return null;
        }

        Sprite sprite;
        // The cache is keyed by the exact name, so it is case-sensitive, unlike free skins. A
        // failed load is not cached, so later calls try Resources.Load again.
        if (!premiumSkins.TryGetValue(skinName, out sprite))
        {
            Texture2D texture = Resources.Load<Texture2D>(PREMIUM_SKINS_PATH + skinName);
            if (texture == null)
            {
                return null;
            }
            // The rect covers the whole texture and the pivot sits at its centre.
            sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            premiumSkins.Add(skinName, sprite);
        }
        return sprite;
    }
}
