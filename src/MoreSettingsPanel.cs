/*
 * Settings panel that loads the player settings into its toggles on Awake and writes each toggle
 * change back to GameManager.GM.playerSettings, saving at once. Unlike MenuSettingsPanel, it
 * changes only the stored values and the toggles, not the joystick, FPS, ping or radar objects. It
 * can also start a purchase restore.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreSettingsPanel : MonoBehaviour
{
    [SerializeField] private Button restoreTransaction;
    [SerializeField] private Toggle joystickToogle;
    [SerializeField] private Toggle fpsToogle;
    [SerializeField] private Toggle pingToogle;
    [SerializeField] private Toggle radarToogle;
    [SerializeField] private Toggle joystickSide;
    [SerializeField] private Toggle muteSoundsToggle;
    [SerializeField] private MessageFromServerWindow restoreWindow;
    void Awake()
    {
        //after we add registration there is no need to have restore transaction always
        this.restoreTransaction.gameObject.SetActive(false);

        //mobile items
        this.joystickToogle.gameObject.SetActive(true);
        // Setting isOn here fills the toggles from the stored settings, so the game manager must
        // already exist.
        this.joystickToogle.isOn = GameManager.GM.playerSettings.useMobileJoystick;
        this.joystickSide.gameObject.SetActive(true);
        this.joystickSide.isOn = GameManager.GM.playerSettings.useRightHand;
        

        this.fpsToogle.isOn = GameManager.GM.playerSettings.displayFps;
        this.pingToogle.isOn = GameManager.GM.playerSettings.displayPing;
        this.radarToogle.isOn = GameManager.GM.playerSettings.displayRadar;
        this.muteSoundsToggle.isOn = GameManager.GM.playerSettings.muteSounds;
    }

    public void RestoreTransaction()
    {
        // Without an internet connection only a warning is logged and no restore is attempted.
        if (!GameManager.GM.IsInternetConnection)
        {
            Logger.LogWarning("Connection to the internet has failed...");
            return;
        }
        IAPManager.iap.RestorePurchases();
        
    }

    public void SetJoystickToggle(bool value)
    {
        // Only the stored value and the toggle change here; nothing in this panel shows or hides
        // the joystick.
        GameManager.GM.playerSettings.useMobileJoystick = value;
        GameManager.GM.playerSettings.Save();
        this.joystickToogle.isOn = value;

    }

    public void SetFPSToogle(bool value)
    {
        GameManager.GM.playerSettings.displayFps = value;
        GameManager.GM.playerSettings.Save();
        this.fpsToogle.isOn = value;
    }

    public void SetPingToogle(bool value)
    {
        GameManager.GM.playerSettings.displayPing = value;
        GameManager.GM.playerSettings.Save();
        this.pingToogle.isOn = value;
    }

    public void SetRadarToogle(bool value)
    {
        GameManager.GM.playerSettings.displayRadar = value;
        GameManager.GM.playerSettings.Save();
        this.radarToogle.isOn = value;
    }

    public void SetMuteSounds(bool value)
    {
        GameManager.GM.playerSettings.muteSounds = value;
        GameManager.GM.playerSettings.Save();
        this.muteSoundsToggle.isOn = value;
    }
    /// <summary>
    /// Stores the joystick side without calling any input controller, so the side in play is not
    /// switched here.
    /// </summary>
    public void SetRightHand(bool value)
    {
        GameManager.GM.playerSettings.useRightHand = value;
        GameManager.GM.playerSettings.Save();
        this.joystickSide.isOn = value;

    }

}
