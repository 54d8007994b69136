/*
 * Shows a locked shop slot: Start turns off its button so it cannot be clicked, and
 * SetLockedItemInfo sets the explanation text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockedShopItem : MonoBehaviour {

    [SerializeField]
    Text lockedInfo;

    void Start()
    {
        var lockedButton = gameObject.GetComponent<Button>();
        if(lockedButton != null)
        {
            lockedButton.enabled = false;
        }
    }

    public void SetLockedItemInfo(string itemInfo)
    {
        lockedInfo.text = itemInfo;
    }

}
