/*
 * Holds one premium skin's name, item type and sprite, as built by DotPanel.DownloadAllSkins and
 * shown while browsing skins.
 */
using UnityEngine;

    public class SkinPremiumCustom
    {
    public Sprite sprite;
    public string name;
    public string type;

    public SkinPremiumCustom()
    {
        name = "DUPA";
        type = "dupa";
        sprite = null;
    }

    public SkinPremiumCustom(string name, string type, Sprite sprite)
    {
        this.name = name;
        this.type = type;
        this.sprite = sprite;
    }
    
    }
