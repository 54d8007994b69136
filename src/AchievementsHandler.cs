/*
 * Builds a horizontal strip of achievement tiles, one 300-unit column per entry, and sizes the
 * container to fit them. Each tile's button writes its text to outputText, scales that tile up to
 * 1.3 and returns the previously clicked tile to normal size. After a tile is built, if it is the
 * first unlocked one (or index 0 when none is unlocked), its click is triggered so it starts
 * selected. DestroyAchievements removes every child tile so the strip can be rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsHandler : MonoBehaviour {
	public Text outputText;

	[SerializeField]
	private GameObject singleAchievementPrefab;

    /// <summary>
    /// CreateAchievements overwrites this starting value: 5 achievements give 5 × 300 = 1500, and
    /// an empty list gives 0.
    /// </summary>
    private int totalWidth = 2000;
    private int achievementColumnWidth = 300;
    private int statsValue;
    private GameObject lastClickedAchievement;

    public void CreateAchievements(List<AchievementData> achievementsList)
    {
        CreateScrollbar(achievementsList); 

        totalWidth = achievementsList.Count * achievementColumnWidth;
        ((RectTransform)gameObject.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalWidth);
    }

    public void DestroyAchievements()
    {
        if (gameObject != null && gameObject.transform != null)
        {
            if (gameObject.transform.childCount > 0)
            {
                // Children are walked from the last index down to 0.
                for (int i = gameObject.transform.childCount - 1; i >= 0; --i)
                {
                    Transform child = gameObject.transform.GetChild(i);
                    if (child != null && child.gameObject != null)
                    {
                        Destroy(child.gameObject);
                    }
                }
            }
        }
    }

    private void CreateScrollbar(List<AchievementData> achievs) // often apears as "achievements"
    {
        int firstUnlocked = FindFirstUnlocked(achievs);
        
        for (int currentAchievement = 0; currentAchievement < achievs.Count; currentAchievement++)
        {
			GameObject singleAchievement = Instantiate(singleAchievementPrefab);
			singleAchievement.transform.SetParent (transform);
			// Each tile sits in the middle of its column: x is 150 for tile 0 and 750 for tile 2.
			singleAchievement.transform.localPosition = new Vector3 (achievementColumnWidth * currentAchievement + 150, 0, 0);
			singleAchievement.transform.localScale = Vector3.one; 

            SingleAchievementScript achievementScript = singleAchievement.GetComponent<SingleAchievementScript>();
            achievementScript.SetImage(achievs[currentAchievement].GetImage(), achievs[currentAchievement].GetUnlocked());

            // A for-loop counter is one variable shared by all iterations, so the listener would
            // see its final value; this local, like singleAchievement, gets a fresh copy each
            // time.
            string tempDesc = achievs[currentAchievement].GetInfo(); // to avoid lambda expression conflict
			
			Button button = achievementScript.GetButton ();

			button.onClick.AddListener (delegate {
                PrintDescription(tempDesc);
                if (lastClickedAchievement != null)
                {
                    // After a rebuild the old tile may be destroyed; Unity's null check then skips
                    // it.
                    lastClickedAchievement.transform.localScale = Vector3.one;
                }
                singleAchievement.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                lastClickedAchievement = singleAchievement;
            });

            if (currentAchievement == firstUnlocked)
            {
                // This runs the listener above, so the first unlocked tile starts highlighted and
                // its text is shown.
                button.onClick.Invoke();
            }
        }
    }

    private void PrintDescription(string desc)
    {
        outputText.text = desc;
    }

    // returns index
    private int FindFirstUnlocked(List<AchievementData> achievs)
    {
        for(int i = 0; i < achievs.Count; i++)
        {
            if (achievs[i].GetUnlocked())
                return i;
        }

        // Also returned for an empty list, where no tile is built and the index is never used.
        return 0;
    }
}
