/*
 * Collects an e-mail, a password and a repeated password from setter calls. On Register it
 * requires all three to be non-empty and both passwords to match. A valid entry is saved in the
 * player settings and sent to the master server client as a change of account details from the
 * device's guest account; any failed check shows an error window.
 */
using UnityEngine;


public class RegisterMenuScript : MonoBehaviour
{

    [SerializeField] private MasterServerClient masterServerClient;
    [SerializeField] private MessageWindow messageWindow;

    private string email;
    private string password;
    private string repeatPassword;

    /// <summary>
    /// All fields start empty, so Register shows the error until each setter has received text.
    /// </summary>
    void Awake()
    {
        email = string.Empty;
        password = string.Empty;
        repeatPassword = string.Empty;
    }

    public void SetEmail(string value)
    {
        this.email = value;
    }

    public void SetPassword(string value)
    {
        this.password = value;
    }

    public void SetRepeatPassword(string value)
    {
        this.repeatPassword = value;
    }

    public void Register()
    {
        if (!string.IsNullOrEmpty(this.email) && !string.IsNullOrEmpty(this.password) &&
            !string.IsNullOrEmpty(this.repeatPassword))
        {
            if(password == repeatPassword)
            {
                GameManager.GM.playerSettings.accountEmail = this.email;
                GameManager.GM.playerSettings.accountPassword = this.password;
                GameManager.GM.playerSettings.Save();

                // The guest credentials come from SystemInfo.deviceUniqueIdentifier, which is used
                // as the password and inside the e-mail.
                string oldPassword = SystemInfo.deviceUniqueIdentifier;
                string oldEmail = "Guest_"+oldPassword+"@guests.example";
                masterServerClient.ChangeInfo(oldEmail, oldPassword, email, password);
                Logger.LogWarning("Register | E-mail: " + email);
            }
            else
            {
                messageWindow.Show(string.Empty, "Error");
            }
        }
        else
        {
            messageWindow.Show(string.Empty, "Error");
        }
    }
}
