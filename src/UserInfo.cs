/*
 * Shows the player's avatar, name and coin count, and on each account login change picks the
 * avatar. A logged-in player with a skin name has that skin requested from SkinManager with this
 * component passed along; otherwise the empty avatar is shown. MakeUnavailable shows the empty
 * avatar with the skin name and an unavailable note.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UserInfo : MonoBehaviour
{
	[SerializeField] private Image avatar;
	[SerializeField] private Text username;
	[SerializeField] private Text coinAmount;
    [SerializeField] private Text avatarUnavailable;
    [SerializeField] private Sprite emptyAvatar;

    void Awake()
	{
        this.avatarUnavailable.gameObject.SetActive(false);

        // Registers in Awake, so the GameManager must already exist when this object wakes.
        GameManager.GM.events.Add(GameManager.PLAYER_ACCOUNT_LOGGED_CHANGE, OnPlayerLoggedChange);
    }

    public void SetPlayerImage(Sprite playerImg)
    {
        this.avatar.sprite = playerImg;
    }


    public void SetEmptyPlayerImage()
    {
        this.avatar.sprite = this.emptyAvatar;
    }

    public void SetUsername(string playerName)
	{
		this.username.text = playerName;
	}

	public void SetCoinAmount(int playerCoinAmount)
	{
		this.coinAmount.text = playerCoinAmount.ToString();
	}
	
	public void MakeUnavailable()
    {
        this.avatar.sprite = this.emptyAvatar;
        this.avatarUnavailable.text = ProfilesManager.skin  + "\n Unavailable";
        this.avatarUnavailable.gameObject.SetActive(true);
    }

    #region Event methods
    private void OnPlayerLoggedChange()
    {
        if (GameManager.GM.IsLogged)
        {
            // A logged-in player without a skin name also falls back to the empty avatar.
            if (!string.IsNullOrEmpty(ProfilesManager.skin) )
            {

                SkinManager.GetPremiumSkin(ProfilesManager.skin, null ,null, this,null,null);

            }
            else
            {
                this.SetEmptyPlayerImage();
            }
            
        }
        else
        {
            this.SetEmptyPlayerImage();
        }
    }
    #endregion
}
