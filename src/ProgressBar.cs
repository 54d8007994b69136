/*
 * Runs a countdown bar. StartAnimate sets the duration and label, and Update shrinks the scrollbar
 * size by 1/time per second while showing the remaining seconds. When time runs out, Update hides
 * the bar and resets it. Update also hides it whenever the local player's powerup effect is
 * CLEARFLAG.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    private Scrollbar scrollBar;
    [SerializeField]
    private Text label;
    private bool animate;
    private string progressBarText;
    private float animTime;
    private float sizePerSecond;

    private void Awake()
    {
        scrollBar = GetComponent<Scrollbar>();
    }

    private void Start()
    {
        label.text = string.Empty;
        scrollBar.size = 1;
    }

    private void Update()
    {
        if(animate && GameManager.GM.IsLocalPlayerReady())
        {
            scrollBar.size -= sizePerSecond * Time.deltaTime;
            animTime -= Time.deltaTime;
            SetLabelText(animTime);

            // Resetting size to 1 lets the next StartAnimate start from a full bar.
            if(animTime <= 0)
            {
                animate = false;
                this.gameObject.SetActive(false);
                label.text = string.Empty;
                scrollBar.size = 1;
            }
        }
        if(GameManager.GM.LocalPlayer.ActivePowerupEffect == PowerupManager.PowerupType.CLEARFLAG)
        {
            this.gameObject.SetActive(false);
        }
        
    }

    public void StartAnimate(float time, string label)
    {
        // A time of 4 gives 0.25 per second, so the size falls from 1 to 0 over 4 seconds.
        sizePerSecond = 1.0f / time;
        animTime = time;
        progressBarText = label;
        SetLabelText(animTime);
        animate = true;
        
    }

    private void SetLabelText(float time)
    {
        // Label "Capture" with 1.5 remaining shows "Capture: 1.50 s".
        label.text = string.Format(progressBarText + ": {0:F2} s", time);
    }
}
