/*
 * Switches the master-server connection to a typed address. Enter, or a call to JoinRoomFromPort,
 * closes the current connection and hides the panel. The disconnect event that follows triggers a
 * reconnect to the address stored by SetIp.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoinRoomByPort : MonoBehaviour
{
	public InputField masterServerIP;

	private string ip = string.Empty;

	private void Update()
	{
		if (Input.GetKeyDown (KeyCode.Return) || Input.GetKeyDown (KeyCode.KeypadEnter)) {
			JoinRoomFromPort();
		}
	}

	public void Show()
	{
		gameObject.SetActive (true);
		masterServerIP.Select();
		masterServerIP.ActivateInputField();
	}
	
	public void Hide()
	{
		gameObject.SetActive (false);	
	}

	public void SetIp(string value)
	{
		ip = value;
	}

	public void JoinRoomFromPort()
	{
		// Clears every handler for the disconnect event first, so only this reconnect runs when
		// that event fires.
		GameManager.GM.events.RemoveAll(GameManager.DISCONNECT_MASTER_EVENT);
		GameManager.GM.events.Add(GameManager.DISCONNECT_MASTER_EVENT, OnDisconnectMasterServer);
		GameManager.GM.clientToMasterServer.Close ();
		Hide ();
	}

	private void OnDisconnectMasterServer()
	{
		if (!string.IsNullOrEmpty (ip)) {
			MasterServerClient masterClient = FindObjectOfType<MasterServerClient>();
			if(masterClient != null) {
				GameManager.GM.firstStart = true;
				GameManager.GM.clientToMasterServer.ConnectToURL(masterClient, ip);
			}
		} else {
			Logger.LogError("Ip is null or empty !");
		}
	}
}
