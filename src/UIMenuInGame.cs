/*
 * In-game menu. Start sets the mobile layout and polls every 0.5 s, starting after 1 s, for the
 * current room. The room name is written once, then the polling stops. OnShowPanel opens or closes
 * the menu, stops the local player's movement while it is open, and points the back action at
 * closing it; nothing opens after game over.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMenuInGame : MonoBehaviour
{
	public GameObject MenuContainer;
	public Button ButtonMenuMobile;
	public Button ButtonMenuWebGL;
	public Button ButtonBackToMenu;
	public Button ButtonContinue;
	public Text RoomName;

	//WEB GL
	public Button ButtonCopyRoomUrlToClipboard;

	public MenuSettingsPanel settingsPanel;
	public Image fakeImageOnMobile;

	void Start()
	{
		ButtonCopyRoomUrlToClipboard.gameObject.SetActive(false);
		fakeImageOnMobile.gameObject.SetActive(true);
		ButtonMenuMobile.gameObject.SetActive(true);
		ButtonMenuWebGL.gameObject.SetActive(false);
		InvokeRepeating("AddRoomName", 1, 0.5f);
	}

	private void OnApplicationFocus(bool focusStatus)
	{
		Logger.LogWarning("Focus Status: " + focusStatus);
	}



	void AddRoomName()
	{
		if (GameManager.GM.CurrentRoom != null) {
			// The poll is cancelled only once a room exists, so until then it keeps retrying.
			CancelInvoke("AddRoomName");
			RoomName.text = GameManager.GM.CurrentRoom.name;
		}
	}

	public void OnButtonBackToMenu()
	{
		EventBack.BackBehaviour = null;
		ProfilesManager.UpdateTotalStatistics();
		GameManager.GM.MultiplayerController.BackToMenu();
	}

	public void OnShowPanel(bool state)
	{
		if (GameManager.GM.gameOver)
			return;

		if (state) {
			// While the menu is open, back closes it. Closing the menu clears the back action.
			EventBack.BackBehaviour = delegate () {
				OnShowPanel(false);
			};
		} else {
			EventBack.BackBehaviour = null;
		}

		GUAInterface.ChangeScreen("MenuInGame");

		if (GameManager.GM.LocalPlayer != null) {
			GameManager.GM.LocalPlayer.StopMoving = state;
		}
		MenuContainer.gameObject.SetActive(state);
		if (!state) {
			// Closing the menu also hides the settings panel.
			settingsPanel.Hide(false);
		}
	}

	public void OnShowSettings()
	{
		if (GameManager.GM.gameOver)
			return;
		EventBack.BackBehaviour = delegate () {
			settingsPanel.Hide(true);
		};

		settingsPanel.Show();

	}

	//WEB GL
	public void CopyRoomUrlToClipboard()
	{
		Logger.Log("WebGL: Print room url - " + GameManager.GM.CurrentRoom.IP);
		GetUrlVar.DisplayRoomURL(GameManager.GM.CurrentRoom.IP);
	}
}
