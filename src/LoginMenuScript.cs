/*
 * Collects an e-mail and password through setter calls and, on Login, stores both in the player
 * settings and passes them to the master server client. If either value is empty, an error window
 * opens instead.
 */
using UnityEngine;

public class LoginMenuScript : MonoBehaviour
{
    [SerializeField] private MasterServerClient masterServerClient;
    [SerializeField] private MessageWindow messageWindow;

    private string email;
    private string password;

    /// <summary>
    /// Starts both fields empty so Login fails its check until both setters have been called with
    /// text.
    /// </summary>
    void Awake()
    {
        email = string.Empty;
        password = string.Empty;
    }

    public void SetEmail(string value)
    {
        this.email = value;
    }

    public void SetPassword(string value)
    {
        this.password = value;
    }

    public void Login()
    {
        if (!string.IsNullOrEmpty(this.email) && !string.IsNullOrEmpty(this.password))
        {
            Logger.LogWarning("Login | E-mail: " + email);
            GameManager.GM.playerSettings.accountEmail = this.email;
            GameManager.GM.playerSettings.accountPassword = this.password;
            GameManager.GM.playerSettings.Save();
            masterServerClient.Login(this.email, this.password);
        }
        else
        {
            messageWindow.Show(string.Empty, "Error");
        }
    }

}
