/*
 * Holds one achievement's sprite, text and unlocked flag; AccountPanel builds it and
 * AchievementsHandler reads it through the getters.
 */
using UnityEngine;

public class AchievementData
{
    private Sprite achievImg;
    /// <summary>
    /// AccountPanel fills this with the name and the description joined by ": ".
    /// </summary>
    private string achievInf;
    private bool isUnlocked;

    public AchievementData(Sprite img, string inf, bool unlocked)
    {
        achievImg = img;
        achievInf = inf;
        isUnlocked = unlocked;
    }

    public Sprite GetImage()
    {
        return achievImg;
    }

    public string GetInfo()
    {
        return achievInf;
    }

    public bool GetUnlocked()
    {
        return isUnlocked;
    }
}
