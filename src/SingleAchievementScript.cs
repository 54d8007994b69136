/*
 * Shows an achievement icon and exposes the Button on that icon. Locked achievements get a
 * half-transparent black tint, while unlocked ones keep the image's current colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleAchievementScript : MonoBehaviour
{

    [SerializeField] private Image achievementImage;

    public Button GetButton()
    {
        return this.achievementImage.GetComponent<Button>();
    }

    public void SetImage(Sprite sourceImage, bool isUnlocked)
    {
        if (!isUnlocked)
            this.achievementImage.color = new Color(0, 0, 0, 0.5f);

        this.achievementImage.sprite = sourceImage;
    }

}
