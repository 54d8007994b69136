/*
 * Shows a titled message and makes the back action close it. Closing hides the window and points
 * the back action at the navigation's move from stats to settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageWindow : MonoBehaviour
{
    [SerializeField] private Text titleLabel;
    [SerializeField] private Text descLabel;
    [SerializeField] private AccountPanel accountPanel;
    [SerializeField] private Navigation navigation;

    public void Show(string title, string description)
    {
        EventBack.BackBehaviour = () => { this.Close(); };
        titleLabel.text = title;
        descLabel.text = description;
        this.gameObject.SetActive(true);
    }

    public void Close()
    {
        EventBack.BackBehaviour = () => { navigation.GoToSettingsFromStats(); };
        this.gameObject.SetActive(false);
    }

}
