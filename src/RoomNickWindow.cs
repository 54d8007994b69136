/*
 * Shows a dialog that asks for a nickname before joining a room. Show stores the room, pre-fills
 * the name and hooks both buttons. Join saves the name and opens the room with an empty password,
 * and both buttons end in Hide, which unhooks them.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomNickWindow : MonoBehaviour {

	public GameObject roomNickWindow;
	public GameObject blend;
	public Text roomNameLabel;
	public Text nickLabel;
	public InputField nickInputField;
	public Button join;
	public Button cancel;

	private Room roomData;

	public void Show(Room room) {

		roomData = room;

		roomNameLabel.text = "Room: " + room.name;
		
		// Prefers the name already set on GameManager and falls back to the profile name when it
		// is null or empty.
		nickInputField.text = string.IsNullOrEmpty(GameManager.GM.PlayerName) ? ProfilesManager.playerName : GameManager.GM.PlayerName;

		join.onClick.AddListener(OnClickJoin);
		cancel.onClick.AddListener(OnClickCancel);

		blend.SetActive(true);
		roomNickWindow.SetActive(true);

		CorrectCaretPosition(nickInputField);
	}

	public void Hide() {

		roomData = null;

		join.onClick.RemoveListener(OnClickJoin);
		cancel.onClick.RemoveListener(OnClickCancel);
		
		roomNickWindow.SetActive(false);
		blend.SetActive(false);
	}

	private void OnClickJoin() {
		
		GameManager.GM.SetPlayerName(nickInputField.text);
		GameManager.GM.OpenRoom(roomData, string.Empty);
		// Hide clears roomData, so it must run after OpenRoom has used it.
		Hide();
	}

	private void OnClickCancel() {
		
		Hide();
	}

    private void CorrectCaretPosition(InputField inputField)
    {
        // Requires a child named "Text". A pivot of (0,1) anchors the text rect at its top-left
        // corner.
        Text txt = inputField.transform.FindChild("Text").GetComponent<Text>();

        txt.rectTransform.pivot = new Vector2(0, 1);
    }
}
