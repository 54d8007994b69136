/*
 * Shows a join dialog with a nickname and a password. The password is kept on
 * GameManager.GM.RoomPassword through SetRoomPassword and handed to OpenRoom when Join is clicked;
 * the room, listeners and name handling otherwise follow the nickname-only dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomPasswordWindow : MonoBehaviour {

	public GameObject roomPasswordWindow;
	public GameObject blend;
	public Text roomNameLabel;
	public Text nickLabel;
	public InputField nickInputField;
	public Text passwordLabel;
	public InputField passwordInputField;
	public Button join;
	public Button cancel;

	private Room roomData;

	public void Show(Room room) {

		roomData = room;

		roomNameLabel.text = "Room: " + room.name;

		nickInputField.text = string.IsNullOrEmpty(GameManager.GM.PlayerName) ? ProfilesManager.playerName : GameManager.GM.PlayerName;

		// Show adds these listeners and Hide removes them. A second Show without a Hide in between
		// would register each handler twice.
		join.onClick.AddListener(OnClickJoin);
		cancel.onClick.AddListener(OnClickCancel);

		blend.SetActive(true);
		roomPasswordWindow.SetActive(true);

        CorrectCaretPosition(passwordInputField);
        CorrectCaretPosition(nickInputField);
    }

	public void Hide() {

		roomData = null;

		join.onClick.RemoveListener(OnClickJoin);
		cancel.onClick.RemoveListener(OnClickCancel);
		
		roomPasswordWindow.SetActive(false);
		blend.SetActive(false);
	}

	public void SetRoomPassword(string password) {
		
		// The password is stored on GameManager, and neither Show nor Hide clears it. A value from
		// an earlier dialog is therefore used again unless it is set anew.
		GameManager.GM.RoomPassword = password;
	}

	private void OnClickJoin() {
	
		GameManager.GM.SetPlayerName(nickInputField.text);
		// The name is saved before the room opens, and Hide comes last because it nulls roomData.
		GameManager.GM.OpenRoom(roomData, GameManager.GM.RoomPassword);
		Hide();
	}

	private void OnClickCancel() {
		
		Hide();
	}

    private void CorrectCaretPosition(InputField inputField)
    {
        Text txt = inputField.transform.FindChild("Text").GetComponent<Text>();

        txt.rectTransform.pivot = new Vector2(0, 1);
    }
}
