/*
 * On start, shows the FPS and ping texts according to player settings. The radar is shown only
 * when its setting is on and the player owns the radar item.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISettings : MonoBehaviour
{
    [SerializeField] private Text fpsText;
    [SerializeField] private Text pingText;
    [SerializeField] private GameObject radar;


    // Use this for initialization
    void Start()
    {
        this.fpsText.gameObject.SetActive(GameManager.GM.playerSettings.displayFps);
        this.pingText.gameObject.SetActive(GameManager.GM.playerSettings.displayPing);
        bool display = (GameManager.GM.playerSettings.displayRadar && ProfilesManager.items.GetPlayerItem(ItemManager.STUFF_ITEM_RADAR) != null);  
		radar.SetActive(display);  
    }
}
