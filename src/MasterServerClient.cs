/*
 * Connects the main menu to the master server. It waits for internet, asks GameManager for the
 * server list, and lets the master client pick a server, then connects and polls every half second
 * until a room list arrives, retrying after ten seconds. Incoming master-server commands enter
 * through ExecuteCommand, which sends each id to a handler that updates rooms, account state,
 * stats, shop data or ping. The account flow registers either stored credentials or a device-based
 * guest account and turns a failed register into a login. Fields hold the room list, ping timers
 * and login flags, and OnDestroy cancels the repeats and event subscriptions.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class MasterServerClient : MonoBehaviour
{
    /// <summary>
    /// Delay in seconds before UpdateTransferItems logs in again after a successful account
    /// response that followed a guest registration carrying an old e-mail.
    /// </summary>
    private const float TRANSFER_ITEMS_TIME = 3f;

	[Header("Labels")]
	public Text errorText;
    public Text errorConnectingMessage;

    [Header("Panels")]
	public GameObject menuPanel;
	public GameObject roomListViewContent;
	public RoomPasswordWindow roomPasswordWindow;
    public RoomNickWindow roomNickWindow;
    public GameObject connectingMessage;
	public AccountPanel accountPanel;
    public BuyResponseWindow buyResponseWindow;
    public ShopCoinsElement shopCoinsElement;
    public AvatarPanel avatarPanel;
    public GameObject modeScreen;
    public PromotionPopup promotionPopup;

    [Header("InputFields")]
	public InputField roomNameField;	
	public InputField roomPasswordField;

    [Header("Scripts")]
    public EntryPoint entryPoint;

    public DropdownList roomTypeList;
    public DropdownList roomTypeListSettings;

    [SerializeField]
	[Header("Prefabs")]
	private GameObject roomButton;

	/// <summary>
	/// Backing field for ShowMessage; when true, AccountResponse closes the account windows and
	/// shows the server's result text.
	/// </summary>
	private bool showMessage;

	/// <summary>
	/// Name sent with the next room request; CreateRoom turns null into an empty string before
	/// sending.
	/// </summary>
	private string roomName;
	/// <summary>
	/// Last room list from the server, replaced whole by NewRoomList; while it is empty,
	/// UpdateButtonsPositions keeps the connecting screen up.
	/// </summary>
	private List<Room> roomList;
	/// <summary>
	/// Seconds counted by UpdateButtonsPositions in 0.5 steps since the last connect; at 10 it
	/// triggers a reconnect.
	/// </summary>
	private float updateButtonsTime;
    /// <summary>
    /// Counts reconnects made after a 10-second timeout; it is reset to zero when rooms arrive, on
    /// disconnect and when internet is lost.
    /// </summary>
    private int connectCounter;
    /// <summary>
    /// Timed items of the experience, food and mass categories, gathered in Stats and counted down
    /// once a second by CheckTimeToEndForPlayerItems; null until the first stats message.
    /// </summary>
    private List<StashItem> allBonuses;

	public MessageWindow messageWindow;
	public Navigation navigation;
	public ExperienceBar menuExpBar;
    public StatsExperienceBar statsExpBar;
	public UserInfo userInfo;
	public MoneyBar moneyBar;
	public ShopWindow shopWindow;
	public MessageFromServerWindow messageFromServerWindow;
    public CustomDotGUI customDotGui;
    public DotPanel dotPanel;

    /// <summary>
    /// Set before a Register call; if the server then answers with failure while it is set,
    /// AccountResponse tries a login instead.
    /// </summary>
    private bool tryLoginAfterRegister;
    /// <summary>
    /// Set when a guest registration carries an old e-mail; the next successful login, register or
    /// change response then schedules a fresh login after TRANSFER_ITEMS_TIME.
    /// </summary>
    private bool updateAfterTransferItems;

    /// <summary>
    /// Time.time at which each ping was sent, keyed by the ping's counter string, so ReceivePing
    /// can match a reply to its send time.
    /// </summary>
    private Dictionary<string, float> pingStartTime;
    private int pingIndex;
    /// <summary>
    /// Last measured one-way ping in milliseconds, sent along with each following ping command.
    /// </summary>
    private float lastPing;	

	/// <summary>
	/// Builds the ping state before Start begins the SendPing repeat, which writes into
	/// pingStartTime.
	/// </summary>
	void Awake()
	{
		pingStartTime = new Dictionary<string, float> ();
		pingIndex = 0;
		lastPing = 0f;
	}
    	        	
	/// <summary>
	/// Puts the menu in its connecting state and shows any reason stored for leaving the last game.
	/// It subscribes to the global events before calling OnInternetConnectionChange, so a server
	/// selection or disconnect raised during connection reaches this object. Ping begins at once
	/// and repeats every 0.5 seconds, and the stats and user info start from the current login
	/// state.
	/// </summary>
	void Start()
	{
		//настройка интерфейса
        errorConnectingMessage.gameObject.SetActive(false);
        connectingMessage.SetActive(true);
		menuPanel.SetActive(false);
        modeScreen.SetActive(false);

        //настройка ошибок
        errorText.text = string.Empty;
        errorText.gameObject.SetActive(false);
        // The leave reason is shown once and then cleared, so it does not appear again the next
        // time the menu loads.
        if (GameManager.GM.clientToServer.PlayerLeavedReason != string.Empty)
        {
            errorText.text = GameManager.GM.clientToServer.PlayerLeavedReason;
            errorText.gameObject.SetActive(true);
            GameManager.GM.clientToServer.PlayerLeavedReason = string.Empty;
        }

        //настройка коректного этапа ввода
        CorrectCaretPosition(roomNameField);
		CorrectCaretPosition(roomPasswordField);

		//прочие настройки
		roomName = string.Empty;
		GameManager.GM.RoomPassword = string.Empty;
		roomList = new List<Room>();
		updateButtonsTime = 0f;
		connectCounter = 0;
		ShowMessage = false;
        tryLoginAfterRegister = false;
        updateAfterTransferItems = false;

        //настройка событий
        GameManager.GM.events.Add(GameManager.COINS_CHANGE, OnCoinsChange);
        GameManager.GM.events.Add(GameManager.MASTER_SERVER_SELECTED, OnMasterServerSelected);
        GameManager.GM.events.Add(GameManager.DISCONNECT_MASTER_EVENT, OnMasterServerDisconnected);
        GameManager.GM.events.Add(GameManager.INTERNET_CONNECTION_CHANGE, OnInternetConnectionChange);
        GameManager.GM.events.Add(GameManager.DROPDOWN_CHANGE, OnDropDownListChange);

		//подключение
        OnInternetConnectionChange();

		// SendPing checks the connection itself, so it can start repeating before any server is
		// reached.
		InvokeRepeating("SendPing", 0f, 0.5f);

        roomTypeList.ShowTip();

        // A saved mode choice is pushed to both dropdowns only when one exists; with none, the
        // dropdowns keep their own values.
        if (!string.IsNullOrEmpty(GameManager.GM.playerSettings.globalDropdownValue))
        {
            OnDropDownListChange();
        }

        ProcessStatistics();
        ProcessUserInfo();       
	}

    /// <summary>
    /// Without internet, the room poll stops, windows close, the error text shows and the master
    /// client is closed with findMasterServerAgain set. With internet, a one-time GET_SERVER_LIST
    /// handler is added before the list is requested. The reply then leads to FindBestMasterServer
    /// and, through MASTER_SERVER_SELECTED, to MakeConnection.
    /// </summary>
    void OnInternetConnectionChange()
    {
        if (!GameManager.GM.IsInternetConnection)
        {
            CancelInvoke("UpdateButtonsPositions");
            errorConnectingMessage.text = GameManager.GM.language.GetLockit("#check_internet_connection");
            navigation.CloseAllWindows();
            connectingMessage.SetActive(true);
            errorConnectingMessage.gameObject.SetActive(true);
            connectCounter = 0;
            GameManager.GM.clientToMasterServer.findMasterServerAgain = true;
            GameManager.GM.clientToMasterServer.Close();
        }
        else
        {
            errorConnectingMessage.text = string.Empty;
            errorConnectingMessage.gameObject.SetActive(false);
            GameManager.GM.events.AddOnce(GameManager.GET_SERVER_LIST, OnServerListLoaded);
            GameManager.GM.GetServerList();
        }
    }

    void OnServerListLoaded()
    {
        GameManager.GM.clientToMasterServer.FindBestMasterServer();        
    }

    void OnMasterServerSelected()
    {
        Logger.LogWarning("OnMasterServerSelected Event Dispatch!");
        navigation.CloseAllWindows();
        connectingMessage.SetActive(true);
        MakeConnection(false);
    }

    /// <summary>
    /// Unlike a server selection, a disconnect also clears the reconnect counter before connecting
    /// again.
    /// </summary>
    void OnMasterServerDisconnected()
    {
        Logger.LogWarning("OnMasterServerDisconnect Event Dispatch!");
        navigation.CloseAllWindows();
        connectingMessage.SetActive(true);
        connectCounter = 0;
        MakeConnection(false);
    }

    /// <summary>
    /// Copies the saved global mode into the menu dropdown and the settings dropdown, so both show
    /// the same room type.
    /// </summary>
    void OnDropDownListChange()
    {
        string value = GameManager.GM.playerSettings.globalDropdownValue;
        ChangeMenuRoomType(value);
        ChangeSettingsRoomType(value);
    }

	/// <summary>
	/// Closes any current link before connecting, then restarts the room-list poll from zero.
	/// useSSL is passed straight to Connect, and every call here passes false.
	/// </summary>
	void MakeConnection(bool useSSL)
	{
		GameManager.GM.clientToMasterServer.Close();
		GameManager.GM.clientToMasterServer.Connect(this, useSSL);
        // Polls every half second until a room list arrives or the 10 second retry kicks in; a
        // poll already running is replaced, so its seconds are not counted twice.
        CancelInvoke("UpdateButtonsPositions");
        updateButtonsTime = 0f;
        InvokeRepeating("UpdateButtonsPositions", 0f, 0.5f);
	}

    /// <summary>
    /// Runs every 0.5 seconds after MakeConnection. Once the room list is non-empty, it stops,
    /// hides the connecting message and shows the mode screen, unless a pending login, shop or
    /// rating request or a promotion popup switches to the menu panel instead. If no rooms arrive,
    /// after 20 ticks it counts a reconnect and calls MakeConnection, which starts a new poll.
    /// </summary>
    void UpdateButtonsPositions()
	{			
		updateButtonsTime += 0.5f;

        if (!IsRoomListEmpty())
        {
            CancelInvoke("UpdateButtonsPositions");
			updateButtonsTime = 0f;
			connectingMessage.SetActive(false);
            menuPanel.SetActive(false);
            modeScreen.SetActive(true);

            // Each set flag takes its action in turn, in the order login, shop, rating, promotion,
            // so several can act on the same room list.
            if (GameManager.GM.goToLogin)
            {
                modeScreen.SetActive(false);
                menuPanel.SetActive(true);
                // goToLogin and goToShop are cleared once acted on, so each fires only on the
                // first room list after it is set.
                GameManager.GM.goToLogin = false;
                navigation.GoToPlayerAccount();
                navigation.OpenLoginWindow();
            }

            if (GameManager.GM.goToShop)
            {
                modeScreen.SetActive(false);
                menuPanel.SetActive(true);
                GameManager.GM.goToShop = false;
                navigation.GoToShop();
            }

            if (GameManager.GM.goToRating)
            {
                modeScreen.SetActive(false);
                menuPanel.SetActive(true);
                entryPoint.ShowMobileNativeRateUs();
            }

			connectCounter = 0;
			entryPoint.ShowRatePopup();

			if (promotionPopup.CheckIfCanBeShow())
			{
				modeScreen.SetActive(false);
			    menuPanel.SetActive(true);
				promotionPopup.ShowThisPopup();
			}
			
			return;
        }

		// For example, 20 ticks of 0.5 add up to 10, so the retry comes ten seconds after the
		// connect.
		if (updateButtonsTime >= 10f)
		{
			connectCounter++;

			CancelInvoke("UpdateButtonsPositions");
			updateButtonsTime = 0f;
							
			MakeConnection(false);
			return;
		}
	}

	/// <summary>
	/// Setting firstStart back to true lets the next menu instance run RegisterOrLogToPlayerAccount
	/// again. The four repeating invokes started in this class are cancelled, and every handler
	/// added in Start is removed, so GameManager stops calling into this destroyed object.
	/// </summary>
	void OnDestroy()
	{
        if (GameManager.GM != null)
        {
            GameManager.GM.firstStart = true;
        }

        CancelInvoke("UpdateButtonsPositions");
        CancelInvoke("CheckTimeToEndForPlayerItems");
        CancelInvoke("RegisterOrLog");
        CancelInvoke("SendPing");

        if (GameManager.GM != null && GameManager.GM.events != null)
        {
            GameManager.GM.events.Remove(GameManager.COINS_CHANGE, OnCoinsChange);
            GameManager.GM.events.Remove(GameManager.MASTER_SERVER_SELECTED, OnMasterServerSelected);
            GameManager.GM.events.Remove(GameManager.DISCONNECT_MASTER_EVENT, OnMasterServerDisconnected);
            GameManager.GM.events.Remove(GameManager.INTERNET_CONNECTION_CHANGE, OnInternetConnectionChange);
            GameManager.GM.events.Remove(GameManager.DROPDOWN_CHANGE, OnDropDownListChange);
        }

        Logger.Log("[OnDestroy] MasterServerClient");
	}

    public void SetRoomName(string name)
    {
        roomName = name;
    }

    public void SetRoomPassword(string password)
    {
        GameManager.GM.RoomPassword = password;
    }

    /// <summary>
    /// Sends a room request with the current name and password and the type chosen in the global
    /// dropdown. A null name or password becomes an empty string, and an undefined type falls back
    /// to FFA. The answer comes back through ExecuteCommand to RoomResponse, which opens the room.
    /// </summary>
    public void CreateRoom()
	{
        if (string.IsNullOrEmpty(roomName))
        {
            roomName = string.Empty;
        }

        if (string.IsNullOrEmpty(GameManager.GM.RoomPassword))
        {
            GameManager.GM.RoomPassword = string.Empty;
        }

		MasterServerCommand.RoomType roomType = GetRoomType(GameManager.GM.playerSettings.globalDropdownValue);
		Logger.Log("Room Type: " + roomType.ToString());

		if (roomType == MasterServerCommand.RoomType.UNDEFINED)
		{
			Logger.LogWarning("Room type is undefined!");
			roomType = MasterServerCommand.RoomType.FFA;
		}

        MasterServerCommand command = MasterServerCommand.RoomRequest(roomName, GameManager.GM.RoomPassword, (int)roomType);
		GameManager.GM.clientToMasterServer.SendCommand(command);
	}

    /// <summary>
    /// Clears the name and the password so that CreateRoom asks for an unnamed room without a
    /// password.
    /// </summary>
    public void CreateRandomNameRoom()
    {
        roomName = string.Empty;
        GameManager.GM.RoomPassword = string.Empty;
        CreateRoom();
    }

    /// <summary>
    /// Picks uniformly at random among rooms without a password, of any type. It returns null when
    /// the list has none.
    /// </summary>
    public Room GetRandomRoom()
    {
        List<Room> roomsWithoutPassword = new List<Room>();
        foreach (Room room in roomList)
        {
            if (!room.password)
            {
                roomsWithoutPassword.Add(room);
            }
        }

        if (roomsWithoutPassword.Count > 0)
        {
            int indexRandomRoom = Random.Range(0, roomsWithoutPassword.Count);
            return roomsWithoutPassword[indexRandomRoom];
        }
        else
        {
            return null;
        }
    }

	/// <summary>
	/// Finds a room to join for the selected mode. For FFA or TEAMS, the first small room of the
	/// matching mini type below its own limit is returned. Otherwise, it returns the room without a
	/// password of the exact type that has the most players below the type's limit, or null. For
	/// example, with FFA, a limit of 10 and FFA rooms holding 3, 9 and 10 players, the full room is
	/// skipped and the room with 9 is returned.
	/// </summary>
	public Room GetMaxPlayerRoom()
	{
		MasterServerCommand.RoomType roomType = GetRoomType(GameManager.GM.playerSettings.globalDropdownValue);
        if (roomType == MasterServerCommand.RoomType.UNDEFINED)
        {
            roomType = MasterServerCommand.RoomType.FFA;
        }

        // Default limit; among the listed types, only SOCCER and PAINT get their own limits, and
        // the others keep this value.
        int maxPlayers = Config.maxPlayersInRoom;
	    if (roomType == MasterServerCommand.RoomType.SOCCER)
		{
			maxPlayers = Config.maxPlayersInSoccerRoom;
		}
        else if (roomType == MasterServerCommand.RoomType.PAINT)
        {
            maxPlayers = Config.maxPlayersInDominationRoom;
        }
        else if (roomType == MasterServerCommand.RoomType.SLITHER)
        {
            maxPlayers = Config.maxPlayersInRoom;
        }
        else if (roomType == MasterServerCommand.RoomType.PAYLOAD)
        {
            maxPlayers = Config.maxPlayersInRoom;
        }
        else if (roomType == MasterServerCommand.RoomType.DIEP)
        {
            maxPlayers = Config.maxPlayersInRoom;
        }
        else if (roomType == MasterServerCommand.RoomType.CTF)
        {
            maxPlayers = Config.maxPlayersInRoom;
        }

        // Mini rooms are checked before the main list and without the password test, so a small
        // room wins even when a fuller regular room exists.
        foreach (var room in roomList)
        {
            if (room.type == MasterServerCommand.RoomType.MINI_FFA && roomType == MasterServerCommand.RoomType.FFA && room.players < Config.maxPlayersInSmallFFARoom)
            {
                return room;
            }
            else if (room.type == MasterServerCommand.RoomType.MINI_TEAMS && roomType == MasterServerCommand.RoomType.TEAMS && room.players < Config.maxPlayersInSmallTeamsRoom)
            {
                return room;
            }
        }

		List<Room> avaliableRooms = new List<Room>();
	    foreach (Room room in roomList)
		{
            // A room already at the limit is full and not available.
            if (!room.password && room.players < maxPlayers && room.type == roomType)
		    {
				avaliableRooms.Add(room);
			}
		}

		if (avaliableRooms.Count == 0)
		{
			return null;
		}

		// Ties keep the earlier room, because only a strictly larger count replaces the current
		// pick.
		Room roomMaxPlayers = avaliableRooms[0];
		for (int i = 1; i < avaliableRooms.Count; i++)
		{
			if (avaliableRooms[i].players > roomMaxPlayers.players)
			{
				roomMaxPlayers = avaliableRooms[i];
			}
		}

		return roomMaxPlayers;
	}

	/// <summary>
	/// Returns the first room whose IP equals the given string, or null when none matches.
	/// </summary>
	public Room GetRoomByIp(string roomIp)
    {
		foreach (Room room in roomList)
        {
			if (room.IP == roomIp)
            {
                return room;
            }
        }

		return null;
    }

    /// <summary>
    /// A list that has not been built yet also counts as empty, so callers get true before Start
    /// creates it.
    /// </summary>
    public bool IsRoomListEmpty()
    {
        if (roomList == null)
        {
            return true;            
        }

        return roomList.Count == 0;
    }

    public void ChangeSettingsRoomType(string value)
    {
        roomTypeListSettings.SetCurrentValue(value);
    }

    public void ChangeMenuRoomType(string value)
    {
        roomTypeList.SetCurrentValue(value);
    }

	/// <summary>
	/// Maps the dropdown text to a room type by exact, case-sensitive match. Any other text,
	/// including null or empty, gives UNDEFINED, which CreateRoom and GetMaxPlayerRoom turn into
	/// FFA.
	/// </summary>
	MasterServerCommand.RoomType GetRoomType(string roomType)
	{
		MasterServerCommand.RoomType type = MasterServerCommand.RoomType.UNDEFINED;

		if (roomType == "FFA")
		{
			type = MasterServerCommand.RoomType.FFA;
		}
		else if (roomType == "TEAMS")
		{
			type = MasterServerCommand.RoomType.TEAMS;
		}	    
		else if (roomType == "SOCCER")
		{
			type = MasterServerCommand.RoomType.SOCCER;
		}
        else if (roomType == "PAINT")
        {
            type = MasterServerCommand.RoomType.PAINT;
        }
		else if(roomType == "SLITHER")
		{
			type = MasterServerCommand.RoomType.SLITHER;
		}
        else if (roomType == "PAYLOAD")
        {
            type = MasterServerCommand.RoomType.PAYLOAD;
        }
        else if (roomType == "DIEP")
        {
            type = MasterServerCommand.RoomType.DIEP;
        }
        else if (roomType == "CTF")
        {
            type = MasterServerCommand.RoomType.CTF;
        }
            
		return type;
	}

    //функционал на аккаунт
    public void Register(string email, string password, string oldEmail)
    {
        // Sends the profile's cid with empty achievement and statistic arrays; oldEmail is passed
        // through unchanged. The reply arrives as an account response handled by AccountResponse.
        MasterServerCommand command = MasterServerCommand.Register(ProfilesManager.cid, email, password, new List<Achievement>().ToArray(), new List<Statistic>().ToArray(), oldEmail);
        GameManager.GM.clientToMasterServer.SendCommand(command);
    }

    public void Login(string email, string password)
    {
        MasterServerCommand command = MasterServerCommand.Login(ProfilesManager.cid, email, password);
        GameManager.GM.clientToMasterServer.SendCommand(command);
    }

    public void Logout()
    {
        MasterServerCommand command = MasterServerCommand.Logout(ProfilesManager.cid);
		GameManager.GM.clientToMasterServer.SendCommand(command);
    }

    /// <summary>
    /// Unlike the other account commands, this one carries no cid, only the old and new
    /// credentials.
    /// </summary>
    public void ChangeInfo(string oldEmail, string oldPassword, string newEmail, string newPassword)
    {
        MasterServerCommand command = MasterServerCommand.ChangeInfo(oldEmail, oldPassword, newEmail, newPassword);
		GameManager.GM.clientToMasterServer.SendCommand(command);        		
    }

    public void BuyItem(string itemId)
    {
        MasterServerCommand command = MasterServerCommand.BuyItem(itemId);
        GameManager.GM.clientToMasterServer.SendCommand(command);
    }

	//команды с серверов //
	public void ExecuteCommand(MasterServerCommand command)
	{		
		// Called with each command the master-server client receives. Each known id goes to its
		// handler, and any other id is only logged as unsupported. The handlers cast fields of the
		// command's data table directly.
		switch (command.Id)	    
		{
            case 17:
                NewRoomList(command.Data);
                break;
            case 2:
                RoomResponse(command.Data);
                break;
            case 3:
                Message(command.Data);
                break;
            case 8:
                AccountResponse(command.Data);
                break;
            case 9:
                Stats(command.Data);
                break;
            case 10:
                Shop(command.Data);
                break;
            case 12:
                BuyResponse(command.Data);
                break;
            case 18:
                ReceivePing(command.Data);
                break;
            default:
				Logger.LogWarning("Unsupported MasterServer command (ID = " + command.Id + ")!");
				break;
		}
	}

    /// <summary>
    /// Acts only while firstStart is set, and clears it first. A new player gets a blank avatar and
    /// a fresh guest registration. A returning player with a stored e-mail and password registers
    /// with them, with tryLoginAfterRegister set so that a failed register becomes a login. Without
    /// stored credentials, a guest registration is sent with the old e-mail from settings, which
    /// sets updateAfterTransferItems when that e-mail is non-empty.
    /// </summary>
    public void RegisterOrLogToPlayerAccount()
    {
        if (GameManager.GM.firstStart)
        {
            GameManager.GM.firstStart = false;

            if (ProfilesManager.isNewPlayer)
            {
                ProfilesManager.isNewPlayer = false;
                avatarPanel.SetEmptyAvatar();
                userInfo.SetEmptyPlayerImage();
                RegisterGuestAccount();
            }
            else
            {
                var email = GameManager.GM.playerSettings.accountEmail;
                var password = GameManager.GM.playerSettings.accountPassword;

                if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(password))
                {
                    tryLoginAfterRegister = true;
                    Register(email, password, string.Empty);
                    Logger.LogWarning("Login | E-mail: " + email);
                }
                else
                {
                    avatarPanel.SetEmptyAvatar();
                    userInfo.SetEmptyPlayerImage();
                    RegisterGuestAccount(GameManager.GM.playerSettings.GetOldEmailAccount());
                }
            }
        }
    }

    /// <summary>
    /// Starts the 3-second check only when it is not already running, so repeated calls do not
    /// stack repeats.
    /// </summary>
    public void CheckLoggingStatus()
    {        
        if (!IsInvoking("RegisterOrLog"))
        {
            InvokeRepeating("RegisterOrLog", 3f, 3f);
        }
    }

    /// <summary>
    /// While not logged in, every tick sets firstStart again and reruns the whole register-or-login
    /// flow. Once logged in, a tick only logs, and the repeat keeps running until OnDestroy.
    /// </summary>
    void RegisterOrLog()
    {
        Logger.LogWarning("Check Logging Status | Is logged: " + GameManager.GM.IsLogged);
        
        if (!GameManager.GM.IsLogged)
        {
            GameManager.GM.firstStart = true;
            RegisterOrLogToPlayerAccount();
        }
    }

	/// <summary>
	/// Replaces the room list with a copy of the server's array and rebuilds the room buttons. The
	/// next poll tick then sees a non-empty list and leaves the connecting screen.
	/// </summary>
	private void NewRoomList(Hashtable data)
	{
		Room[] rooms = (Room[])data["rooms"];
		roomList = new List<Room>(rooms);
        CreateRoomListView(rooms);

		Logger.Log("========================== ROOM LIST ========================================");
		for (int i = 0; i < rooms.Length; i++)
		{
			Room room = rooms[i];
			Logger.Log("Room " + i + " | Name: " + room.name + " | IP: " + room.IP + " | Players: " + room.players + " | Localization: " + room.localization + " | Password: " + room.password + " | Type: " + room.type.ToString () + " | SizeX: " + room.sizeX + " | SizeY: " + room.sizeY);
		}
		Logger.Log("=============================================================================");
	}
    
	/// <summary>
	/// Opens the room the server assigned, using the password kept in GameManager since the
	/// request.
	/// </summary>
	private void RoomResponse(Hashtable data)
	{
		Room room = (Room)data["room"];	
		GameManager.GM.OpenRoom(room, GameManager.GM.RoomPassword);

		Logger.Log("============================= ROOM RESPONSE ============================");
		Logger.Log("Player Room | Name: " + room.name + " | IP: " + room.IP + " | Players: " + room.players + " | Localization: " + room.localization + " | Password: " + room.password + " | Type: " + room.type.ToString() + " | SizeX: " + room.sizeX + " | SizeY: " + room.sizeY);
		Logger.Log("========================================================================");
	}

	/// <summary>
	/// Shows the server's reason text, with its type code, in the server message window.
	/// </summary>
	private void Message(Hashtable data)
	{
		string message = (string)data["reason"];
		int type = (int)data["type"];
		messageFromServerWindow.Show(message, type);

		Logger.Log("============================= PLAYER BANNED ============================");
		Logger.Log("Player Banned! (Reason: " + message + ")");
		Logger.Log("========================================================================");
	}

    /// <summary>
    /// Handles the result of a register, login, logout or change. The kind of request is read from
    /// substrings of the result text. On success, a login, register or change marks the account
    /// logged in, and a logout resets stats and registers a guest again. On failure, stats reset
    /// and a pending register becomes a login. A result containing password or username also
    /// triggers a guest login.
    /// </summary>
    private void AccountResponse(Hashtable data)
    {
        bool success = (bool)data["success"];
        string result = (string)data["result"];

        if (ShowMessage)
        {
            navigation.CloseChangeWindow();
            navigation.CloseLoginWindow();
            navigation.CloseRegisterWindow();
            messageWindow.Show(string.Empty, result);
        }

        if (success)
        {
            if (result.Contains("Login") || result.Contains("Register") || result.Contains("Change"))
            {
                accountPanel.IsLogged = true;
                tryLoginAfterRegister = false;

                // Clearing the flag before scheduling means only the first such success after a
                // guest registration schedules the extra login.
                if (updateAfterTransferItems)
                {
                    updateAfterTransferItems = false;
                    Invoke("UpdateTransferItems", TRANSFER_ITEMS_TIME);
                }
            }
            else if (result.Contains("Logout"))
            {
                accountPanel.IsLogged = false;
                ProcessDefaultStatistics();
                RegisterGuestAccount();
            }

            // Both kinds of success end here: the profile is saved to the device and any reward
            // from a notification is claimed.
            ProfilesManager.SaveProfileInDevice();
            CheckIfPlayerHasRewardFromNotification();
        }
        else
        {                        
            ProcessDefaultStatistics();
            if (tryLoginAfterRegister)
            {
                tryLoginAfterRegister = false;

                // For example, a returning player whose stored register fails, with settings that
                // are not a guest account, ends in UpdateTransferItems, a plain login with the
                // stored e-mail and password.
                if (GameManager.GM.playerSettings.IsGuestAccount())
                {
                    LoginGuestAccount();
                }
                else
                {
                    UpdateTransferItems();
                }
            }

            // This check runs apart from the one above, so a failure text containing password or
            // username can send a guest login right after the first fallback login.
            if (result.Contains("password") || result.Contains("username"))
            {
                LoginGuestAccount();
            }
        }

        Logger.Log("============================= ACCOUNT RESPONSE ============================");
        Logger.Log("Success: " + success + " | Result: " + result);
        Logger.Log("===========================================================================");
    }
    
    /// <summary>
    /// Loads achievements, statistics and owned items into ProfilesManager and refreshes the horn,
    /// account panel and open shop tabs. It stores the platform login flags on the shop window and
    /// restarts the one-second countdown for bonus items. Everything after ProcessStatistics only
    /// writes to the log.
    /// </summary>
    private void Stats(Hashtable data)
    {
        Achievement[] achievements = (Achievement[])data["achievements"];
        Statistic[] statistics = (Statistic[])data["statistics"];
        StashItem[] items = (StashItem[])data["items"];
        bool logWebGl = (bool)data["log_webgl"];
        bool logMobile = (bool)data["log_mobile"];
        
        ProfilesManager.achievements.SetData(achievements);
        ProfilesManager.statistics.SetData(statistics);
        ProfilesManager.items.SetPlayerItems(items);

        customDotGui.InitYourHorn(items);
        accountPanel.Refresh();

        shopWindow.loggedOnWeb = logWebGl;
        shopWindow.loggedOnMobile = logMobile;
        if (shopWindow.isOpen)
        {
            shopWindow.RefreshMyStuffTab();
            shopWindow.RefreshBeepsTab();
        }

        allBonuses = ProfilesManager.items.GetPlayerItems(ItemManager.EXP_CATEGORY);
        allBonuses.AddRange(ProfilesManager.items.GetPlayerItems(ItemManager.FOOD_CATEGORY));
        allBonuses.AddRange(ProfilesManager.items.GetPlayerItems(ItemManager.MASS_CATEGORY));
        // Cancelling first keeps a single countdown; without it, each stats message would add
        // another one-second repeat and bonus times would fall faster.
        CancelInvoke("CheckTimeToEndForPlayerItems");
        InvokeRepeating("CheckTimeToEndForPlayerItems", 0f, 1f);

        ProcessStatistics();

        Logger.Log("============================= STATS ============================");
        Logger.Log("Achievements: " + achievements.Length);
        for (int i = 0; i < achievements.Length; i++)
        {
            // The stored time is multiplied by 0.001 before ConvertUnixTimestamp turns it into a
            // date.
            Logger.Log((i + 1).ToString() + ". | Name: " + achievements[i].name + " | Timestamp: " + achievements[i].time + " | UnlockDate: " + ConvertUnixTimestamp.ToDate(achievements[i].time * 0.001f).ToString());
        }

        Logger.Log(string.Empty);
        Logger.Log("Statistics: " + statistics.Length);
        for (int i = 0; i < statistics.Length; i++)
        {
            Logger.Log((i + 1).ToString() + ". | Name: " + statistics[i].name + " | Value: " + statistics[i].value);
        }
        Logger.Log("================================================================");

        Logger.Log(string.Empty);
        Logger.Log("Player Items: " + items.Length);
        for (int i = 0; i < items.Length; i++)
        {
            string timeToEnd = string.Empty;

            // Times of items whose id contains skin_ are logged as dates, and other items' times
            // as seconds left; for example, 3661 logs as 01:01:01.
            if (items[i].id.Contains("skin_"))
            {
                timeToEnd = ConvertUnixTimestamp.ToDate(items[i].timeToEnd * 0.001f).ToString();
            }
            else
            {
                int ttl = Mathf.RoundToInt(items[i].timeToEnd);
                timeToEnd = new System.TimeSpan(0, 0, 0, ttl, 0).ToString();
            }

            Logger.Log((i + 1).ToString() + ". | Id: " + items[i].id + " | Time To End: " + timeToEnd + " | Category: " + items[i].category);
        }

        Logger.Log(string.Empty);
        Logger.Log("Platforms");
        Logger.Log("Logged In WebGL: " + logWebGl);
        Logger.Log("Logged In Mobile: " + logMobile);
        Logger.Log("================================================================");
    }

    /// <summary>
    /// Ignores a message that lacks coins or items. Shop items are stored first so that
    /// GetMostExpensiveItem can give the money bar its cap before the coin count is set.
    /// </summary>
    private void Shop(Hashtable data)
    {
        if (data == null || !data.ContainsKey("coins") || !data.ContainsKey("items"))
        {
            return;
        }

        int coins = (int)data["coins"];
        Item[] items = (Item[])data["items"];
            
        ProfilesManager.items.SetShopItems(items);
        Item itemWithMaxPrice = ProfilesManager.items.GetMostExpensiveItem();
        moneyBar.UpdateMaxDisplayCoins(itemWithMaxPrice.price);

        ProfilesManager.items.SetCoins(coins);
        customDotGui.Init();

        Logger.Log("============================= SHOP ============================");

        Logger.Log("Coins: " + coins);

        Logger.Log("====== ITEMS ======");
        for (int i = 0; i < items.Length; i++)
        {
            Logger.Log((i + 1).ToString() + ". | Id: " + items[i].id + " | Price: " + items[i].price + " | Category: " + items[i].category + " | Type: " + items[i].type);
        }

        Logger.Log("===========================================================================");
    }

    /// <summary>
    /// On success, the server's coin count replaces the local one and the buy event fires. Either
    /// outcome plays a sound unless muted and shows the result window with the item id.
    /// </summary>
    private void BuyResponse(Hashtable data)
    {
        bool success = (bool)data["success"];
        string result = (string)data["result"];
        int coins = (int)data["coins"];
        string itemId = (string)data["itemId"];

        if (success)
        {
            ProfilesManager.items.SetCoins(coins);
            ShopWindow.ExecuteBuyEvent();

            if (!GameManager.GM.playerSettings.muteSounds)
            {
                SoundManager.SM.PlaySound(SoundManager.Sound.CASH);
            }
        }
        else
        {
            if (!GameManager.GM.playerSettings.muteSounds)
            {
                SoundManager.SM.PlaySound(SoundManager.Sound.SELECT);
            }
        }

        buyResponseWindow.Show(result, success, itemId);

        Logger.Log("============================= BUY RESPONSE ============================");
        Logger.Log("Success: " + success + " | Result: " + result);
        Logger.Log("===========================================================================");
    }

    /// <summary>
    /// Builds guest credentials from the device's unique id, saves them to settings, then
    /// registers. tryLoginAfterRegister is set so that a rejected register falls back to a login,
    /// and a non-empty oldEmail sets updateAfterTransferItems.
    /// </summary>
    private void RegisterGuestAccount(string oldEmail = "")
    {
        string deviceId = SystemInfo.deviceUniqueIdentifier;
        string guestEmail = "Guest_" + deviceId + "@guests.example";
        string guestPassword = deviceId;
        GameManager.GM.playerSettings.accountEmail = guestEmail;
        GameManager.GM.playerSettings.accountPassword = guestPassword;
        GameManager.GM.playerSettings.Save();

        tryLoginAfterRegister = true;
        updateAfterTransferItems = !string.IsNullOrEmpty(oldEmail);
        Register(guestEmail, guestPassword, oldEmail);
    }

    /// <summary>
    /// Uses the same device-based credentials as RegisterGuestAccount and saves them before logging
    /// in with them.
    /// </summary>
    private void LoginGuestAccount()
    {
        string deviceId = SystemInfo.deviceUniqueIdentifier;
        string guestEmail = "Guest_" + deviceId + "@guests.example";
        string guestPassword = deviceId;
        GameManager.GM.playerSettings.accountEmail = guestEmail;
        GameManager.GM.playerSettings.accountPassword = guestPassword;
        GameManager.GM.playerSettings.Save();

        Login(guestEmail, guestPassword);
    }

    /// <summary>
    /// On COINS_CHANGE, pushes the coin count from ProfilesManager to the money bar, the shop coin
    /// element and the user info.
    /// </summary>
    private void OnCoinsChange()
    {
        int coins = ProfilesManager.items.GetCoins();
        moneyBar.UpdateCoins(coins);
        shopCoinsElement.SetCoins(coins);
        userInfo.SetCoinAmount(coins);
    }

    /// <summary>
    /// A player who is not logged in gets the level 1 defaults. Otherwise, a stored level of 0 is
    /// raised to 1 and read again, and experience is rounded down. For example, level 0 with 57.8
    /// experience shows as level 1 with 57 of GetMaxExp(1).
    /// </summary>
    private void ProcessStatistics()
    {
        if (!GameManager.GM.IsLogged)
        {
            ProcessDefaultStatistics();
            return;
        }

        float totalExp = ProfilesManager.statistics.GetTotalValue(StatisticsManager.Type.EXPERIENCE);
        float playerLevel = ProfilesManager.statistics.GetTotalValue(StatisticsManager.Type.LEVEL);

        if (playerLevel == 0)
        {
            ProfilesManager.statistics.Update(StatisticsManager.Type.LEVEL, 1, false);
            playerLevel = ProfilesManager.statistics.GetTotalValue(StatisticsManager.Type.LEVEL);
        }

        float nextLevelExp = Config.GetMaxExp(playerLevel);
        float playerExp = Mathf.Floor(totalExp);
        menuExpBar.SetLevelAndExp(playerLevel, playerExp, nextLevelExp);
        statsExpBar.SetLevel(playerLevel);
        statsExpBar.SetExp(playerExp, nextLevelExp);
    }

    /// <summary>
    /// Resets both bars to level 1 with no experience and clears coins, achievements and
    /// statistics, then refreshes the account panel.
    /// </summary>
    private void ProcessDefaultStatistics()
    {
        float nextLevelExp = Config.GetMaxExp(1);
        menuExpBar.SetLevelAndExp(1, 0f, nextLevelExp);
        statsExpBar.SetLevel(1);
        statsExpBar.SetExp(0f, nextLevelExp);
        ProfilesManager.items.SetCoins(0);
        ProfilesManager.achievements.Reset();
        ProfilesManager.statistics.Reset();
        accountPanel.Refresh();
    }

    /// <summary>
    /// The money bar is capped at int.MaxValue until Shop replaces the cap with the highest item
    /// price.
    /// </summary>
    private void ProcessUserInfo()
    {
        moneyBar.UpdateMaxDisplayCoins(int.MaxValue);
        moneyBar.UpdateCoins(0);

        userInfo.SetUsername(ProfilesManager.playerName);
    }

    /// <summary>
    /// Moves the pivot of the field's child Text to its top-left corner, (0, 1).
    /// </summary>
    private void CorrectCaretPosition(InputField inputField)
    {
        Text text = inputField.transform.FindChild("Text").GetComponent<Text>();
        text.rectTransform.pivot = new Vector2(0, 1f);
    }

    /// <summary>
    /// Destroys the old buttons, then creates one for each room whose type is active. SetColor is
    /// called on even indexes of the full array, so skipped rooms shift the stripe pattern. A room
    /// with a password opens the password window on click; others join directly.
    /// </summary>
    private void CreateRoomListView(Room[] rooms)
    {
        foreach (Transform child in roomListViewContent.transform)
        {
            Destroy(child.gameObject);
        }

        List<MasterServerCommand.RoomType> avaliableTypeForList = MasterServerCommand.GetActiveRoomTypes();

        for (int i = 0; i < rooms.Length; i++)
        {
            if (avaliableTypeForList.IndexOf(rooms[i].type) > -1)
            {
                GameObject buttonInstance = Instantiate<GameObject>(roomButton);
                RoomButtonBehaviour buttonBehaviour = buttonInstance.GetComponent<RoomButtonBehaviour>();
                buttonBehaviour.RoomData = rooms[i];

                if (i % 2 == 0)
                {
                    buttonBehaviour.SetColor();
                }

                if (buttonBehaviour.RoomData.password)
                {
                    // The lambda captures this iteration's buttonBehaviour and reads its RoomData
                    // when clicked.
                    UnityAction action = () =>
                    {
                        ShowRoomPasswordWindow(buttonBehaviour.RoomData);
                    };
                    buttonInstance.GetComponent<Button>().onClick.AddListener(action);
                }
                else
                {
                    buttonInstance.GetComponent<Button>().onClick.AddListener(buttonBehaviour.JoinRoom);
                }

                // SetParent keeps the world transform by default, so the scale is set back to one
                // afterwards.
                buttonInstance.transform.SetParent(roomListViewContent.transform);
                buttonInstance.transform.localScale = Vector3.one;
            }           
        }
    }

    public void ShowRoomPasswordWindow(Room room)
    {
        roomPasswordWindow.Show(room);
    }

    public void ShowRoomNickWindow(Room room)
    {
        roomNickWindow.Show(room);
    }

    /// <summary>
    /// Runs every second while the shop is closed. It lowers each bonus's time by one and writes
    /// back zero for any time at or below zero; for example, 5 becomes 4 and -2 becomes 0.
    /// </summary>
    private void CheckTimeToEndForPlayerItems()
    {
        if (allBonuses != null && !shopWindow.isOpen)
        {
            foreach (StashItem item in allBonuses)
            {
                float timeToEnd = item.timeToEnd > 0 ? item.timeToEnd : 0;

                if (timeToEnd > 0)
                {
                    timeToEnd = timeToEnd - 1;
                }

                ProfilesManager.items.SetTimeToEndInPlayerItem(item.id, timeToEnd);
            }
        }
    }

    /// <summary>
    /// Logs in again with the e-mail and password stored in settings.
    /// </summary>
    private void UpdateTransferItems()
    {
        Login(GameManager.GM.playerSettings.accountEmail, GameManager.GM.playerSettings.accountPassword);
    }
	
    //getters setters
    public bool ShowMessage
	{
		get
		{
			return showMessage;
		}

		set
		{
			showMessage = value;
		}
	}

	/// <summary>
	/// Every half second while connected, sends a numbered ping together with the last measured
	/// ping.
	/// </summary>
	void SendPing()
	{
		if (GameManager.GM.clientToMasterServer.IsConnected())
		{
			string msg = pingIndex.ToString();
			// Each ping gets a fresh key from the rising counter, so Add never meets a duplicate
			// key while pingIndex keeps rising; ReceivePing removes the entry of each reply.
			pingStartTime.Add(msg, Time.time);
			pingIndex++;
			MasterServerCommand command = MasterServerCommand.Ping(msg, lastPing);
			GameManager.GM.clientToMasterServer.SendCommand(command);
		}
	}

	/// <summary>
	/// Halves the round trip to get a one-way time and stores it in milliseconds. For example, a
	/// ping sent at 10.0 and answered at 10.12 gives 0.06 seconds, stored as 60. A reply whose key
	/// is unknown is ignored.
	/// </summary>
	void ReceivePing(Hashtable data)
	{
		string msg = (string)data["msg"];
		float startPingTime;
		if (pingStartTime.TryGetValue(msg, out startPingTime))
		{
			float ping = (Time.time - startPingTime) * 0.5f;
			lastPing = Mathf.Round(ping * 1000);
			pingStartTime.Remove(msg);
		}
	}

    /// <summary>
    /// When the notification manager holds a reward, picks one of three special event types at
    /// random, since Range's upper bound is exclusive for ints. It then sets goToRating, sends the
    /// event, marks the reward complete and reports its type.
    /// </summary>
    private void CheckIfPlayerHasRewardFromNotification()
    {
        if (NotificationManager.instance.reward)
        {
            int r = UnityEngine.Random.Range(0, 3);
            MasterServerCommand.SpecialEventType specialType = (MasterServerCommand.SpecialEventType)r;
            GameManager.GM.goToRating = true;
            MasterServerCommand command = MasterServerCommand.SpecialEvent(specialType);
            GameManager.GM.clientToMasterServer.SendCommand(command);

            NotificationManager.instance.OnRewardComplete();

            GUAInterface.SendNotificationReward(specialType.ToString());
        }
    }
}
