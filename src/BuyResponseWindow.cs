/*
 * Fills the title from a lockit key chosen by success and fills the message, adding the item's
 * name on a second line when an itemId is given. It then shows the window and makes the back
 * action close it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player how a purchase went, in the master server's words.
/// </summary>
public class BuyResponseWindow : MonoBehaviour
{
    [SerializeField] private Text titleLabel;
    [SerializeField] private Text messageLabel;

    public void Show(string message, bool success, string itemId)
    {
        titleLabel.text = GameManager.GM.language.GetLockit(success ? "#purchase_success" : "#purchase_failed");
        messageLabel.text = string.IsNullOrEmpty(itemId) ? message : message + "\n" + ProfilesManager.items.GetName(itemId);
        EventBack.BackBehaviour = () => { this.Close(); };
        gameObject.SetActive(true);
    }

    public void Close()
    {
        // Clears the back action that Show set before hiding the window.
        EventBack.BackBehaviour = null;
        gameObject.SetActive(false);
    }
}
