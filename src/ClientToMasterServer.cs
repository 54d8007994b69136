/*
 * Manages the client's WebSocket link to the master server, from choosing its address to relaying
 * its binary commands. FindBestMasterServer first sets default ws and wss addresses, then looks
 * the player's IP up in the shard database, querying an HTTP service for the IP when none is held;
 * the query path ends by raising MASTER_SERVER_SELECTED. Connect or ConnectToURL then opens a
 * BestHTTP socket whose callbacks send the version command, start the account login and pass each
 * decoded command to the MasterServerClient. Close only sets closeRequest, which blocks sending
 * and incoming commands; the close or error callback later drops the socket and client and raises
 * DISCONNECT_MASTER_EVENT.
 */
using System;
using System.Collections;
using BestHTTP;
using BestHTTP.WebSocket;
using UnityEngine;

public class ClientToMasterServer : MonoBehaviour
{
    #region Constants

    //Default Master Server
    private const string DEFAULT_SERVER_ADRESS = "master.gameserver.example";
    private const int DEFAULT_PORT = 8010;
    private const int DEFAULT_ENCRYPTED_PORT = 8011;

    #endregion

    #region Private Fields

    /// <summary>
    /// Gate for FindBestMasterServer: Awake sets it true and the first lookup sets it false, so
    /// later lookups are refused until other code sets it true again.
    /// </summary>
    [HideInInspector]
    public bool findMasterServerAgain;

    /// <summary>
    /// Secure (wss) and plain (ws) forms of the chosen address; both stay null until
    /// FindBestMasterServer or ConnectToURL builds them, so one of those must run before Connect.
    /// </summary>
    private string masterServerAdressEncrypted;
    private string masterServerAdress;

    private WebSocket webSocket;
    private string errorMessage;

    /// <summary>
    /// True from Connect or ConnectToURL until the close or error callback clears it; read through
    /// ConnectInUse.
    /// </summary>
    private bool connectInUse;

    /// <summary>
    /// Set once an address choice is final, after which FindBestMasterServer only repeats the
    /// selection event.
    /// </summary>
    private bool masterServerSelected = false;

    private MasterServerClient masterServerScript;
    /// <summary>
    /// Set by Close while the socket shuts down; SendCommand and the binary handler ignore traffic
    /// until a close or error callback resets it.
    /// </summary>
    private bool closeRequest;

    /// <summary>
    /// Empty until the IP query answers; a non-empty value lets FindBestMasterServer skip the
    /// query.
    /// </summary>
    private string playerIp;

    #endregion

    #region Basic Methods

    private void Awake()
    {
        errorMessage = string.Empty;
        connectInUse = false;
        closeRequest = false;

        masterServerSelected = false;
        findMasterServerAgain = true;

        playerIp = string.Empty;
    }

    private void OnDestroy()
    {
        // Cancels any calls this component scheduled with Invoke before the socket is closed.
        CancelInvoke();
        Close();

        Logger.LogWarning("ClientToMasterServer Destroyed!");
    }

    #endregion

    #region Public Client Methods

    public void Connect(MasterServerClient msc, bool useEncryptedConnection = true)
    {
        masterServerScript = msc;
        connectInUse = true;

        GameManager.GM.useEncryptedConnection = useEncryptedConnection;
        Logger.LogWarning("Use encrypted connection: " + GameManager.GM.useEncryptedConnection);

        // The encryption flag is stored globally first, so the rest of the game sees the same
        // choice used here.
        string adress = GameManager.GM.useEncryptedConnection ? masterServerAdressEncrypted : masterServerAdress;

        //Testowy serwer masterowy z bazy shardow.
        if (masterServerAdressEncrypted == "test")
        {
            // The secure address holds the marker set by ConnectToURL, so encryption is turned off
            // and the plain ws URL is used whatever the caller asked for.
            GameManager.GM.useEncryptedConnection = false;
            adress = masterServerAdress;
        }

        CreateWebSocket(adress);

        // The chosen address is reported to analytics even though the socket has only begun to
        // open.
        GUAInterface.SendServerIP(adress);
        Logger.Log("[Analytics] Server IP: " + adress);
    }

    //Connect from shard server database.
    public void ConnectToURL(MasterServerClient msc, string url)
    {
        masterServerScript = msc;
        connectInUse = true;

        // This marker makes later Connect calls fall back to the plain URL until
        // BuildDefaultMasterServerAdress overwrites it.
        this.masterServerAdressEncrypted = "test";
        this.masterServerAdress = "ws://" + url;
        GameManager.GM.useEncryptedConnection = false;

        CreateWebSocket(masterServerAdress);
    }

    public void Close()
    {
        if (webSocket != null)
        {
            // Teardown is left to OnWebSocketClosed; until then this flag stops sends and incoming
            // commands.
            closeRequest = true;
            GameManager.GM.firstStart = true;
            webSocket.Close();
            Logger.LogWarning("[MasterServer] Web Socket Method Closed Invoked");
        }
    }

    public void SendCommand(MasterServerCommand command)
    {
        // The command is serialized even when it is then dropped; nothing is queued for a closed
        // or closing socket.
        byte[] message = command.ToBytes();

        if (IsConnected() && !closeRequest)
        {
            webSocket.Send(message);
        }
    }

    public void FindBestMasterServer()
    {
        // Once an address is selected, repeated calls only raise the event again, without a new
        // lookup.
        if (!masterServerSelected)
        {
            if (!findMasterServerAgain)
            {
                Logger.LogWarning("Blocked second usage of FindBestMasterServer method!");
                return;
            }
            findMasterServerAgain = false;

            // Defaults are set before any lookup, so they remain whenever the query fails or the
            // database has no match.
            BuildDefaultMasterServerAdress();

            if (string.IsNullOrEmpty(playerIp))
            {
                StartCoroutine(FindMasterServerFromQuery("https://gateway.gameserver.example/db/gateway.php?e=ip"));
            }
            else
            {
                BuildMasterServerIp();
            }
        }
        else
        {
            GameManager.GM.events.Dispatch(GameManager.MASTER_SERVER_SELECTED);
        }
    }

    private IEnumerator FindMasterServerFromQuery(string urlQuery)
    {
        WWW www = new WWW(urlQuery);
        // Waits for the HTTP request without blocking the frame; the coroutine resumes when the
        // response or error is in.
        yield return www;

        if (www.error != null)
        {
            // On failure the defaults from BuildDefaultMasterServerAdress are kept and the
            // selection is still treated as final.
            Logger.LogWarning("Error from query! | Used default MasterServer adress: " + masterServerAdress);

            masterServerSelected = true;
            GameManager.GM.events.Dispatch(GameManager.MASTER_SERVER_SELECTED);
        }
        else
        {
            // The raw response body is taken as the player's IP and shared with ProfilesManager
            // before the database lookup uses it.
            playerIp = www.text;
            ProfilesManager.ip = playerIp;

            BuildMasterServerIp();

            Logger.LogWarning("Response from query: " + playerIp);

            //Only test server
            if (GameManager.GM.testServer)
            {
                // This override runs after the database lookup, so it wins over any matched
                // record.
                masterServerAdressEncrypted = "wss://master.gameserver.example:9011";
                masterServerAdress = "ws://master.gameserver.example:9010";
            }

            masterServerSelected = true;
            GameManager.GM.events.Dispatch(GameManager.MASTER_SERVER_SELECTED);
        }
    }

    #endregion

    #region Private Methods

    private void BuildDefaultMasterServerAdress()
    {
        masterServerAdressEncrypted = "wss://" + DEFAULT_SERVER_ADRESS + ":" + DEFAULT_ENCRYPTED_PORT;
        masterServerAdress = "ws://" + DEFAULT_SERVER_ADRESS + ":" + DEFAULT_PORT;

        Logger.LogWarning("Used Default Master Server Adress");
    }

    private void BuildMasterServerAdressFromRecord(IpRecord record, IpServerName serverName)
    {
        // Both ports and the domain come from the server name entry.
        masterServerAdressEncrypted = "wss://" + serverName.domain + ":" + serverName.encryptedPort;
        masterServerAdress = "ws://" + serverName.domain + ":" + serverName.port;

        Logger.Log("Used Master Server Adress From Record: " + masterServerAdress + " | " + masterServerAdressEncrypted);
    }

    private void BuildMasterServerIp()
    {
        // Each step can stop the lookup: an uninitialized database, no record for the IP or no
        // server name entry leaves the current addresses unchanged.
        if (GameManager.GM.serverDatabase.IsInitialized())
        {
            IpRecord record = GameManager.GM.serverDatabase.GetIpRecord(playerIp);

            if (record != null)
            {
                // The record's master server field is a key into the server name table, which
                // supplies domain and ports.
                IpServerName serverName = GameManager.GM.serverDatabase.GetServerNameRecord(record.masterServerAdress);

                if (serverName != null)
                {
                    BuildMasterServerAdressFromRecord(record, serverName);
                }
            }
        }
    }

    private void CreateWebSocket(string ip)
    {
        // new Uri throws on a null or malformed address, so the address must be built first.
        webSocket = new WebSocket(new Uri(ip));

        // The global BestHTTP proxy, if one is set, is copied onto this socket's request.
        if (HTTPManager.Proxy != null)
            webSocket.InternalRequest.Proxy = new HTTPProxy(HTTPManager.Proxy.Address, HTTPManager.Proxy.Credentials, false);

        webSocket.OnOpen += OnWebSocketOpen;
        webSocket.OnMessage += OnWebSocketMessageReceived;
        webSocket.OnBinary += OnWebSocketBinaryMessageReceived;
        webSocket.OnClosed += OnWebSocketClosed;
        webSocket.OnError += OnWebSocketError;
        webSocket.OnErrorDesc += OnWebSocketErrorDesc;

        // Handlers are attached before Open so no early callback is missed; opening completes
        // asynchronously through OnWebSocketOpen or OnWebSocketError.
        webSocket.Open();
    }

    #endregion

    #region WebSocket Events

    void OnWebSocketOpen(WebSocket ws)
    {
        // The version command goes out first; SendCommand sends it only if the socket already
        // reports IsOpen here.
        MasterServerCommand version = MasterServerCommand.Version();
        SendCommand(version);

        if (masterServerScript != null)
        {
            masterServerScript.CheckLoggingStatus();
        }

        if (webSocket != null)
        {
            Logger.Log(string.Format("[MasterServer] WebSocket Open | {0}", webSocket.IsOpen));

            if (webSocket.IsOpen && masterServerScript != null)
            {
                // Account registration or login starts only when the socket is open and a client
                // is still attached.
                masterServerScript.RegisterOrLogToPlayerAccount();
            }
        }
    }

    void OnWebSocketMessageReceived(WebSocket ws, string message)
    {
        // Text frames are only logged; commands arrive as binary frames.
        Logger.Log(string.Format("[MasterServer] Message received | {0}", message));
    }

    void OnWebSocketBinaryMessageReceived(WebSocket ws, byte[] message)
    {
        // Frames arriving after Close was called are dropped.
        if (closeRequest)
        {
            return;
        }

        MasterServerCommand commandReceived = MasterServerCommand.Empty();
        commandReceived.FromBytes(message);

        // A command whose Id is still 0 after parsing is skipped rather than passed to the client.
        if (commandReceived.Id == 0)
        {
            return;
        }

        if (masterServerScript != null)
        {
            masterServerScript.ExecuteCommand(commandReceived);
        }
    }

    void OnWebSocketClosed(WebSocket ws, UInt16 code, string message)
    {
        // All connection state is reset, so a new Connect with a client is needed before commands
        // are handled again.
        closeRequest = false;
        connectInUse = false;
        webSocket = null;
        masterServerScript = null;

        Logger.LogError(string.Format("[MasterServer] WebSocket Closed | Code: {0} Message: {1}", code, message));

        GameManager.GM.firstStart = true;
        // DISCONNECT_MASTER_EVENT is raised on every close, requested or not.
        GameManager.GM.events.Dispatch(GameManager.DISCONNECT_MASTER_EVENT);
    }

    void OnWebSocketError(WebSocket ws, Exception ex)
    {
        closeRequest = false;
        errorMessage = string.Empty;

        // Server status code and message are kept in ErrorMessage only when the handshake got an
        // HTTP response; otherwise it stays empty.
        if (ws.InternalRequest.Response != null)
        {
            errorMessage = string.Format("[MasterServer] WebSocket Error | Status Code from server: {0} and message: {1}",
                                            ws.InternalRequest.Response.StatusCode,
                                            ws.InternalRequest.Response.Message);

            Logger.LogError(errorMessage);
        }

        connectInUse = false;
        webSocket = null;
        masterServerScript = null;

        if (ex != null)
        {
            Logger.LogError(string.Format("[MasterServer] WebSocket Error | An error occured: {0}", ex.Message));

            //Don't change default masterServerAdress setted from url
            if (!ex.Message.Contains("timed out"))
            {
                // Any other failure restores the default addresses, which also removes the
                // ConnectToURL marker, so the next Connect follows the encryption flag again;
                // after a timeout the shard URL is kept, after any other error it is not.
                BuildDefaultMasterServerAdress();
            }
        }

        GameManager.GM.events.Dispatch(GameManager.DISCONNECT_MASTER_EVENT);
    }

    void OnWebSocketErrorDesc(WebSocket ws, string error)
    {
        // Only logs; connection state is left to OnWebSocketError and OnWebSocketClosed.
        Logger.LogError(string.Format("[MasterServer] WebSocket Error Desc | Error: {0}", error));
    }

    #endregion

    #region Getters

    public bool IsConnected()
    {
        // True only while a socket exists and BestHTTP reports it open, so it is false while the
        // socket is still opening.
        return webSocket != null && webSocket.IsOpen;
    }

    public bool ConnectInUse
    {
        get
        {
            return connectInUse;
        }
    }

    public string ErrorMessage { get { return errorMessage; } }

    public bool MasterServerSelected { get { return masterServerSelected; } }

    #endregion
}
