using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game mode list. A choice is saved as the global mode and announced with
/// event_dropdown_change, which sets every list to it.
/// </summary>
public class DropdownList : MonoBehaviour
{
    private const float TIP_TIME = 5f;

    [SerializeField] private Text valueLabel;
    [SerializeField] private GameObject tip;

    public void Choose(string mode)
    {
        GameManager.GM.playerSettings.globalDropdownValue = mode;
        GameManager.GM.playerSettings.Save();
        GameManager.GM.events.Dispatch(GameManager.DROPDOWN_CHANGE);
    }

    public void SetCurrentValue(string mode)
    {
        valueLabel.text = mode;
    }

    public void ShowTip()
    {
        tip.SetActive(true);
        Invoke("HideTip", TIP_TIME);
    }

    private void HideTip()
    {
        tip.SetActive(false);
    }
}
