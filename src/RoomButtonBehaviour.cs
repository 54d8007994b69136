/*
 * Shows one room in a list: assigning RoomData fills the name, player count and type texts and
 * shows the padlock when the room's password flag is set, while JoinRoom opens that room with an
 * empty password.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomButtonBehaviour : MonoBehaviour
{
    public Text title;
    public Text members;
    public Text type;
    public Image padlock;
    private Room roomData;

    public Room RoomData
    {
        get { return roomData; }
        set
        {
            roomData = value;
            title.text = roomData.name;
            members.text = roomData.players.ToString();
            type.text = roomData.type.ToString();
            padlock.gameObject.SetActive(roomData.password);
        }
    }

    public void JoinRoom()
    {
        Logger.Log("Joined To " + roomData.name + "!");
        GameManager.GM.OpenRoom(roomData, string.Empty);
    }

    public void SetColor()
    {
        // Needs an Image on this GameObject; the three-argument Color leaves alpha at 1.
        this.gameObject.GetComponent<Image>().color = new Color(0.55f, 0.89f, 0.97f);
    }
}
