/*
 * Holds the WebSocket link to a game server and hands each decoded binary command to a
 * MultiplayerController. Connect stores the controller and opens a socket only if none is held;
 * once open, the controller sends its opening command. Close and ForceClose set closeRequest to
 * block traffic, and the close and error callbacks ignore any socket other than the one held, so a
 * socket dropped by ForceClose cannot tear down its successor. A disconnect either raises
 * DISCONNECT_EVENT or, when GameManager's loadFake flag is set, loads scene 2 instead.
 */
using System;
using BestHTTP;
using BestHTTP.WebSocket;
using UnityEngine;

public class ClientToServer : MonoBehaviour
{
    #region Private Fields

    private WebSocket webSocket;
    private string errorMessage;
    /// <summary>
    /// Stored and exposed through PlayerLeavedReason; nothing in this class reads it.
    /// </summary>
    private string playerLeavedReason;

    private MultiplayerController multiplayerControllerScript;
    /// <summary>
    /// True between a close request and the next close or error callback, Clear or new socket;
    /// blocks sending and incoming commands.
    /// </summary>
    private bool closeRequest;

    #endregion

    #region Basic Methods

    private void Awake()
    {
        errorMessage = string.Empty;
        playerLeavedReason = string.Empty;
        closeRequest = false;
    }

    private void OnDestroy()
    {
        Close();

        Logger.LogWarning("ClientToServer Destroyed!");
    }

    #endregion

    #region Public Client Methods
    
    public void Connect(MultiplayerController mc, string ip)
    {
        if (string.IsNullOrEmpty(ip))
        {
            Logger.LogError("IP is null or empty!");
            return;
        }

        // The controller is replaced even when a socket is already held, in which case
        // CreateWebSocket returns and the existing socket keeps running with the new controller.
        multiplayerControllerScript = mc;

        CreateWebSocket(ip);
    }

    public void Close()
    {
        if (webSocket != null)
        {
            // The reference is kept until OnWebSocketClosed, so Connect does nothing until then;
            // ForceClose avoids that wait.
            closeRequest = true;
            webSocket.Close();
            Logger.LogWarning("[Server] Web Socket Method Closed Invoked");
        }
    }

    /// <summary>
    /// Unlike Close, this drops the socket reference at once, so a new Connect can create a socket
    /// right away. closeRequest stays true until a close or error callback, Clear or a new socket
    /// resets it.
    /// </summary>
    public void ForceClose()
    {
        if (webSocket != null)
        {
            closeRequest = true;
            webSocket.Close();
            webSocket = null;
            Logger.LogWarning("[Server] Web Socket Force Close");
        }
    }

    public void Clear()
    {
        // Drops the reference without closing the socket; while no new socket is held, that
        // socket's close or error callbacks still pass the identity check and run.
        closeRequest = false;
        webSocket = null;
    }

    public void SendCommand(ClientCommand command)
    {
        byte[] message = command.ToBytes();

        // Commands are dropped, not queued, when the socket is not open or is closing.
        if (IsConnected() && !closeRequest)
        {
            webSocket.Send(message);
        }
    }

    #endregion

    #region Private Methods

    void CreateWebSocket(string ip)
    {
        // One socket at a time: a held socket, even one still opening or closing, makes this a
        // no-op.
        if (webSocket != null)
        {
            return;
        }

        webSocket = new WebSocket(new Uri(ip));
        // Each new socket starts with sending allowed, clearing any flag left by ForceClose.
        closeRequest = false;

        // The global BestHTTP proxy, if set, is copied onto this socket's request.
        if (HTTPManager.Proxy != null)
            webSocket.InternalRequest.Proxy = new HTTPProxy(HTTPManager.Proxy.Address, HTTPManager.Proxy.Credentials, false);

        webSocket.OnOpen += OnWebSocketOpen;
        webSocket.OnMessage += OnWebSocketMessageReceived;
        webSocket.OnBinary += OnWebSocketBinaryMessageReceived;
        webSocket.OnClosed += OnWebSocketClosed;
        webSocket.OnError += OnWebSocketError;
        webSocket.OnErrorDesc += OnWebSocketErrorDesc;

        // Opening is asynchronous; OnWebSocketOpen or OnWebSocketError follows.
        webSocket.Open();
    }

    #endregion

    #region WebSocket Events

    void OnWebSocketOpen(WebSocket ws)
    {
        if (multiplayerControllerScript != null)
        {
            // The controller sends its opening command before anything else happens on the link.
            multiplayerControllerScript.SendOpenConnectionCommand();
        }

        if (webSocket != null)
        {
            Logger.Log(string.Format("[Server] WebSocket Open | {0}", webSocket.IsOpen));
        }
    }

    void OnWebSocketMessageReceived(WebSocket ws, string message)
    {
        Logger.Log(string.Format("[Server] Message received | {0}", message));
    }

    void OnWebSocketBinaryMessageReceived(WebSocket ws, byte[] message)
    {
        // Frames from a socket other than the held one, or any after a close request, are dropped.
        if (closeRequest || ws != webSocket)
        {
            return;
        }

        ClientCommand commandReceived = ClientCommand.Empty();
        commandReceived.FromBytes(message);
        // Commands with no body are consumed here and never reach the controller.
        if (commandReceived.Id == (int)Net.Command.HANDSHAKE_OK
            || commandReceived.Id == (int)Net.Command.CLIENT_QUIT
            || commandReceived.Id == (int)Net.Command.RESPAWN)
        {
            return;
        }

        if (multiplayerControllerScript != null)
        {
            multiplayerControllerScript.ExecuteReceivedCommand(commandReceived);
        }
    }

    void OnWebSocketClosed(WebSocket ws, UInt16 code, string message)
    {
        // A socket dropped by ForceClose may report after a new one is held; that one is kept.
        if (webSocket != null && ws != webSocket)
        {
            return;
        }

        // Runs for the held socket or when none is held; the controller is dropped, so the next
        // Connect must supply one.
        closeRequest = false;
        webSocket = null;
        multiplayerControllerScript = null;

        Logger.LogError(string.Format("[Server] WebSocket Closed | Code: {0} Message: {1}", code, message));

        if (GameManager.GM.loadFake)
        {
            // The flag is consumed here, so only one disconnect loads build scene 2 and later ones
            // raise DISCONNECT_EVENT.
            GameManager.GM.loadFake = false;
            UnityEngine.SceneManagement.SceneManager.LoadScene(2);
        }
        else
        {
            GameManager.GM.events.Dispatch(GameManager.DISCONNECT_EVENT);
        }
    }

    void OnWebSocketError(WebSocket ws, Exception ex)
    {
        // Same guard as OnWebSocketClosed: errors from a replaced socket are ignored.
        if (webSocket != null && ws != webSocket)
        {
            return;
        }

        closeRequest = false;
        errorMessage = string.Empty;

        // ErrorMessage gets the server status only when an HTTP response exists, and is empty
        // otherwise.
        if (ws.InternalRequest.Response != null)
        {
            errorMessage = string.Format("[Server] WebSocket Error | Status Code from server: {0} and message: {1}",
                                            ws.InternalRequest.Response.StatusCode,
                                            ws.InternalRequest.Response.Message);

            Logger.LogError(errorMessage);
        }

        webSocket = null;
        multiplayerControllerScript = null;

        if (ex != null)
        {
            Logger.LogError(string.Format("[Server] WebSocket Error | An error occured: {0}", ex.Message));
        }

        // Unlike the close path, errors always raise DISCONNECT_EVENT, whatever loadFake holds.
        GameManager.GM.events.Dispatch(GameManager.DISCONNECT_EVENT);
    }

    void OnWebSocketErrorDesc(WebSocket ws, string error)
    {
        Logger.LogError(string.Format("[Server] WebSocket Error Desc | Error: {0}", error));
    }

    #endregion

    #region Getters/Setter

    public bool IsConnected()
    {
        // False while opening, closing or after the reference is dropped.
        return webSocket != null && webSocket.IsOpen;
    }

    public string ErrorMessage { get { return errorMessage; } }
    public string PlayerLeavedReason
    {
        get
        {
            return playerLeavedReason;
        }

        set
        {
            playerLeavedReason = value;
        }

    }
    #endregion
}
