using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message the master server sends (a notice or a ban, whatever its type), shown until the
/// player closes it.
/// </summary>
public class MessageFromServerWindow : MonoBehaviour
{
    [SerializeField] private Text messageLabel;

    public void Show(string message, int type)
    {
        messageLabel.text = message;
        EventBack.BackBehaviour = () => { this.Close(); };
        gameObject.SetActive(true);
    }

    public void Close()
    {
        EventBack.BackBehaviour = null;
        gameObject.SetActive(false);
    }
}
