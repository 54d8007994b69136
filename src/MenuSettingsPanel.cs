/*
 * Settings panel that copies the player settings into its toggles on Awake. Each Set method writes
 * its change back to GameManager.GM.playerSettings, saves, resyncs the toggle and applies the
 * change to the matching scene object. Show and Hide also swap EventBack.BackBehaviour, so the
 * back action closes this panel while it is open and afterwards calls the in-game menu's
 * OnShowPanel(false).
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuSettingsPanel : MonoBehaviour
{
    [SerializeField] private Toggle joystickToogle;
    [SerializeField] private GameObject joystick;
    [SerializeField] private Toggle fpsToogle;
    [SerializeField] private Text fpsText;
    [SerializeField] private Toggle pingToogle;
    [SerializeField] private Text pingText;
    [SerializeField] private Toggle radarToogle;
    [SerializeField] private Toggle muteSoundsToggle;
    [SerializeField] private GameObject radar;
    [SerializeField] private Toggle joystickSide;
    [SerializeField] private InputController inputController;

    /// <summary>
    /// Reads the settings through GameManager.GM, so the game manager and its playerSettings must
    /// exist before this panel wakes.
    /// </summary>
    void Awake()
    {
        //mobile items
        this.joystickToogle.gameObject.SetActive(true);
        this.joystickToogle.isOn = GameManager.GM.playerSettings.useMobileJoystick;
        this.joystickSide.gameObject.SetActive(true);
        this.joystickSide.isOn = GameManager.GM.playerSettings.useRightHand;
        

        this.fpsToogle.isOn = GameManager.GM.playerSettings.displayFps;
        this.pingToogle.isOn = GameManager.GM.playerSettings.displayPing;
        this.radarToogle.isOn = GameManager.GM.playerSettings.displayRadar;
        this.muteSoundsToggle.isOn = GameManager.GM.playerSettings.muteSounds;
    }

    public void Show()
    {
        // While the panel is open the back action hides it, and that hide in turn installs the
        // in-game menu's back action.
        EventBack.BackBehaviour = () => { this.Hide(true); };
        this.gameObject.SetActive(true);
        
    }

    public void Hide(bool useBackBehaviour = true)
    {
        // With false, the back action set by Show stays in place after hiding.
        if (useBackBehaviour)
        {
            // If no UIMenuInGame is in the scene, the back action is left as it was.
            var menuInGame = FindObjectOfType<UIMenuInGame>();
            if(menuInGame != null)
                EventBack.BackBehaviour = () => { menuInGame.OnShowPanel(false); };
        }

        this.gameObject.SetActive(false);
    }

    public void ForceHide()
    {
        this.Hide(true);
    }
    
    public void SetJoystickToggle(bool value)
    {
        GameManager.GM.playerSettings.useMobileJoystick = value;
        // Each setter saves right after the change, so every toggle click writes the settings out.
        GameManager.GM.playerSettings.Save();
        this.joystickToogle.isOn = value;
        this.joystick.SetActive(value);
    }

    public void SetFPSToogle(bool value)
    {
        GameManager.GM.playerSettings.displayFps = value;
        GameManager.GM.playerSettings.Save();
        this.fpsToogle.isOn = value;
        this.fpsText.gameObject.SetActive(value);
    }

    public void SetPingToogle(bool value)
    {
        GameManager.GM.playerSettings.displayPing = value;
        GameManager.GM.playerSettings.Save();
        this.pingToogle.isOn = value;
        this.pingText.gameObject.SetActive(value);
    }

    public void SetRadarToogle(bool value)
    {
        GameManager.GM.playerSettings.displayRadar = value;
        GameManager.GM.playerSettings.Save();
        this.radarToogle.isOn = value;

        //check, if radar is excisting
        bool hasRadar = value && ProfilesManager.items.GetPlayerItem(ItemManager.STUFF_ITEM_RADAR) != null;
        this.radar.SetActive(hasRadar);

    }

    public void SetMuteSounds(bool value)
    {
        GameManager.GM.playerSettings.muteSounds = value;
        GameManager.GM.playerSettings.Save();
        this.muteSoundsToggle.isOn = value;
    }

    public void SetRightHand(bool value)
    {
        GameManager.GM.playerSettings.useRightHand = value;
        GameManager.GM.playerSettings.Save();
        this.joystickSide.isOn = value;
        inputController.SwitchInputHand();
    }

}
