using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's avatar in the menu: the premium skin in use, or the empty avatar.
/// </summary>
public class AvatarPanel : MonoBehaviour
{
    [SerializeField] private Image avatar;
    [SerializeField] private Sprite emptyAvatar;

    public void SetAvatar(Sprite skin)
    {
        avatar.sprite = skin;
    }

    public void SetEmptyAvatar()
    {
        avatar.sprite = emptyAvatar;
    }
}
