/*
 * Shows level and experience text and fills an image by the ratio of experience to its maximum.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsExperienceBar : MonoBehaviour
{

    [SerializeField] private Image fillImage;
    [SerializeField] private Text expText;
    [SerializeField] private Text levelText;
	

    public void SetLevel(float level)
    {
        this.levelText.text = "Level: " + level.ToString();
    }

    public void SetExp(float exp, float maxExp)
    {
        this.expText.text = "Exp: " + exp.ToString() + "/" + maxExp.ToString();
        // For example, 30 of 120 gives 0.25; values of 1 or more are capped at 1 below.
        float fillAmount = exp / maxExp;
        this.SetFillAmount(fillAmount);
    }


    private void SetFillAmount(float value)
    {
        if (value >= 1)
        {
            this.fillImage.fillAmount = 1;
        }
        else
        {
            this.fillImage.fillAmount = value;
        }
    }

}
