/*
 * Shows a coin reward message and plays the level-up sound unless sounds are muted. The panel
 * hides three seconds after the latest call.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short notice of coins won, hidden again after a few seconds.
/// </summary>
public class LevelUpNotification : MonoBehaviour
{
    private const float SHOW_TIME = 3f;

    public static LevelUpNotification instance;

    [SerializeField] private GameObject panel;
    [SerializeField] private Text messageLabel;

    private void Awake()
    {
        instance = this;
        panel.SetActive(false);
    }

    public void ShowLevelUp(int coins)
    {
        messageLabel.text = GameManager.GM.language.GetLockit("#coins_reward", coins.ToString());
        panel.SetActive(true);
        if (!GameManager.GM.playerSettings.muteSounds)
        {
            SoundManager.SM.PlaySound(SoundManager.Sound.LEVEL_UP);
        }
        // Cancelling first makes a repeated call restart the timer, so a Hide still pending from
        // an earlier call cannot close the new message early.
        CancelInvoke("Hide");
        Invoke("Hide", SHOW_TIME);
    }

    private void Hide()
    {
        panel.SetActive(false);
    }
}
