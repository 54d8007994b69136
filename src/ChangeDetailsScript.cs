/*
 * A form that changes the account e-mail or password. Awake fills the old-value fields from
 * GameManager.GM.playerSettings, and the setter methods store what the user types. Each change
 * method checks that its old and new values are not empty, sends a ChangeInfo request with the old
 * and new credentials, then writes the new value into the player settings and saves them. It saves
 * right after sending, without waiting for the server's reply.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeDetailsScript : MonoBehaviour
{
    [SerializeField]
    private MasterServerClient masterServerClient;
    [SerializeField]
    private MessageWindow messageWindow;
    [SerializeField]
    private InputField ifOldEmail;
    [SerializeField]
    private InputField ifOldPassword;
    [SerializeField]
    private InputField ifNewEmail;
    [SerializeField]
    private InputField ifNewPassword;

    private string oldEmail;
    private string newEmail;
    private string oldPassword;
    private string newPassword;

    /// <summary>
    /// The new-value fields start empty, so a change method will not send until the user enters a
    /// new value.
    /// </summary>
    private void Awake()
    {
        oldEmail = GameManager.GM.playerSettings.accountEmail;
        newEmail = string.Empty;

        oldPassword = GameManager.GM.playerSettings.accountPassword;
        newPassword = string.Empty;

        ifOldEmail.text = oldEmail;
        ifOldPassword.text = oldPassword;
        ifNewEmail.text = string.Empty;
        ifNewPassword.text = string.Empty;
    }

    public void SetOldEmail(string value)
    {
        oldEmail = value;
    }

    public void SetNewEmail(string value)
    {
        newEmail = value;
    }

    public void SetOldPassword(string value)
    {
        oldPassword = value;
    }

    public void SetNewPassword(string value)
    {
        newPassword = value;
    }

    public void ChangeEmail()
    {
        if (string.IsNullOrEmpty(oldEmail) || string.IsNullOrEmpty(newEmail))
        {
            // An empty old or new e-mail shows "Error" and sends nothing.
            messageWindow.Show(string.Empty, "Error");
            return;
        }
        Logger.LogWarning("[Change E-mail] Old E-mail: " + oldEmail + " | New E-mail: " + newEmail);
        // The stored password goes in as both old and new password, so only the e-mail is changed.
        masterServerClient.ChangeInfo(
            oldEmail,
            GameManager.GM.playerSettings.accountPassword,
            newEmail,
            GameManager.GM.playerSettings.accountPassword);
        GameManager.GM.playerSettings.accountEmail = newEmail;
        GameManager.GM.playerSettings.Save();
    }

    public void ChangePassword()
    {
        if (string.IsNullOrEmpty(oldPassword) || string.IsNullOrEmpty(newPassword))
        {
            messageWindow.Show(string.Empty, "Error");
            return;
        }
        Logger.LogWarning("[Change Password] Password change requested");
        // The stored e-mail goes in as both old and new e-mail, so only the password is changed.
        masterServerClient.ChangeInfo(
            GameManager.GM.playerSettings.accountEmail,
            oldPassword,
            GameManager.GM.playerSettings.accountEmail,
            newPassword);
        // The new password is stored and saved right after the request is sent, whatever the
        // server replies.
        GameManager.GM.playerSettings.accountPassword = newPassword;
        GameManager.GM.playerSettings.Save();
    }
}
