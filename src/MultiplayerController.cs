/*
 * Runs the client side of one multiplayer match in a Unity scene. It connects to the room server
 * over a WebSocket, turns local input into cursor, split, feed and powerup commands, and applies
 * the server's commands to the shared game state. After the game level loads, MakeConnection opens
 * the connection and SendOpenConnectionCommand sends the handshake and respawn. From then on,
 * ExecuteReceivedCommand routes each incoming command by id to a handler that updates players,
 * dots, food, teams, statistics and leaderboards, most of which live on the GameManager.GM
 * singleton and ProfilesManager. A disconnect either retries the connection a few times or returns
 * to the menu, and OnDestroy stops the scheduled calls and clears the shared collections.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerController : MonoBehaviour {
	/// <summary>
	/// Even when the cursor has not moved, its position is sent again once frameTimeAcc reaches 0.5
	/// s.
	/// </summary>
	public const float MAX_PLAYER_POS_SYNC_TIME = 0.5f;
	/// <summary>
	/// This is the minimum gap between cursor updates while the cursor moves. Together with the
	/// limit above, a moving cursor sends about ten updates a second and a still one about two.
	/// </summary>
	public const float PLAYER_POS_SYNC_TIME = 0.1f;
	/// <summary>
	/// This is the highest connectCounter value at which OnDisconnect still retries. The counter
	/// starts at 1 after the level loads, so values 1, 2 and 3 allow three retries before the
	/// client returns to the menu.
	/// </summary>
	public const int MAX_CONNECTIONS = 3;
	public const int MAX_PROCESSED_PACKAGES = 20;

	/// <summary>
	/// Seconds allowed between two dot sync packets before NewSynchronizeDots shows the connection
	/// problem popup.
	/// </summary>
	public const float PACKAGE_RESPONSE_TIMEOUT = 2f;
	/// <summary>
	/// Time.time of the last dot sync packet. Zero means none has arrived yet, which keeps the lag
	/// check from running on the first packet.
	/// </summary>
	private float packageTime;

	// INSPECTOR VARIABLES
	[HideInInspector]
	public UIPing instanceUIPing;
	[HideInInspector]
	public UIChat instanceUIChat;
	[HideInInspector]
	public InputController inputController;
	[HideInInspector]
	public PhysicsManager physicsManager;
	
	/// <summary>
	/// These scene references are set in the inspector, and most of their uses below do not check
	/// for null.
	/// </summary>
	[SerializeField]
	private Powerup powerupIcon;
	[SerializeField]
	private ProgressBar progressBar;
	[SerializeField]
	private GameObject leaderboardPanel;
	[SerializeField]
	private GameObject teamLeaderboardPanel;
	[SerializeField]
	private SoccerLeaderboard soccerLeaderboard;
	[SerializeField]
	private DominationLeaderboard dominationLeaderboard;
	[SerializeField]
	private GameObject snakeLeaderboard;
	[SerializeField]
	private PayloadLeaderboard payloadLeaderboard;
	[SerializeField]
	private DiepLeaderboard diepLeaderboard;
	[SerializeField]
	private CTFLeaderboard ctfLeaderboard;
	[SerializeField]
	private SoccerArrow soccerArrow;
	[SerializeField]
	private PayloadArrows payloadArrow;
	[SerializeField]
	private ExperienceBar gameExpBar;
	[SerializeField]
	private UIDimmingEffect blend;
	[SerializeField]
	private CustomTeam customTeam;
	[SerializeField]
	private CloadInv cloudInv;

	[SerializeField]
	private YourTeam yourTeam;

	// PRIVATE
	private string secretKey;
	/// <summary>
	/// Every player this client knows, by id, including the two placeholder entries made in Awake.
	/// Players who leave stay in it with Leave set to false.
	/// </summary>
	private Dictionary<int, PlayerDot> playerList;

	/// <summary>
	/// The last target point seen by Update, compared each frame to detect movement.
	/// </summary>
	private Vector2 currentGameControllerPosition;

	/// <summary>
	/// Seconds since the last cursor update was sent; it is reset to zero on each send.
	/// </summary>
	private float frameTimeAcc;

	/// <summary>
	/// True from level load until the first received command. While it is true, a disconnect
	/// triggers another connection attempt instead of a return to the menu.
	/// </summary>
	private bool tryConnectOneMoreTime;
	private int connectCounter;

	/// <summary>
	/// Highest sync packet uid applied so far; packets with a lower uid are dropped.
	/// </summary>
	private int lastUid;

	[SerializeField]
	private SnakesManager snakesManager;
	/// <summary>
	/// Teams by team id. It is filled from team list, create and join messages and loses a team
	/// when its last member is kicked.
	/// </summary>
	public Dictionary<int, TeamPlayer> partyList = new Dictionary<int, TeamPlayer>();

	/// <summary>
	/// The dot the local player steers toward on touch input. It is cleared once that dot becomes
	/// inactive in the hierarchy.
	/// </summary>
	private ObjectDot tracked;
	[HideInInspector]
	public bool ifTrackedIsActive = false;
	private Vector2 trackedDirection = Vector2.zero;

	/// <summary>
	/// Player items in the experience, food and mass categories. Start loads them for logged-in
	/// players and CheckTimeToEndForPlayerItems counts them down.
	/// </summary>
	private List<StashItem> allBonuses;
	/// <summary>
	/// Awake instance variables.
	/// </summary>
	private void Awake() {
		// These scene objects are found by type. instanceUIChat is dereferenced at once, so a
		// scene without a UIChat throws here.
		physicsManager = FindObjectOfType<PhysicsManager>();
		instanceUIPing = FindObjectOfType<UIPing>();
		inputController = FindObjectOfType<InputController>();
		instanceUIChat = FindObjectOfType<UIChat>();
		instanceUIChat.gameObject.SetActive(false);

		playerList = new Dictionary<int, PlayerDot>();
		
		// Placeholder players for the virus id and the other team's ball id, so lookups of these
		// ids in playerList find an entry with an empty name and skin.
		PlayerDot virus = new PlayerDot();
		virus.Id = Config.virusPlayerId;
		virus.Name = string.Empty;
		virus.Skin = string.Empty;
		playerList[Config.virusPlayerId] = virus;
		PlayerDot otherTeamBall = new PlayerDot();
		otherTeamBall.Id = Config.otherTeamBallId;
		otherTeamBall.Name = string.Empty;
		otherTeamBall.Skin = string.Empty;
		playerList[Config.otherTeamBallId] = otherTeamBall;

		currentGameControllerPosition = Vector3.zero;

		frameTimeAcc = 0f;

		tryConnectOneMoreTime = false;
		connectCounter = 0;
		lastUid = 0;

		// OnDestroy removes this handler again, so the shared event hub does not keep calling a
		// destroyed controller.
		AddDisconnectEvent();
		GameManager.GM.clientToServer.PlayerLeavedReason = string.Empty;
		
		// These are scheduled by method name. Renaming CheckInternetConnection or
		// CheckTimedAchievements silently stops them, and the CancelInvoke names in OnDestroy must
		// match.
		InvokeRepeating("CheckInternetConnection", 1f, 3f);
		InvokeRepeating("CheckTimedAchievements", 1f, 0.5f);

		// These per-match flags are reset so that values left on the shared GameManager or this
		// component do not carry into the new match.
		GameManager.GM.gameOver = false;
		trackedDirection = Vector2.zero;
		ifTrackedIsActive = false;
		forceBackToMenu = false;
	}

	/// <summary>
	/// Id of the local snake's dead head, kept so ReturnLocalPlayerSnake can hand it back three
	/// seconds after the death.
	/// </summary>
	private int localSnakeHeadId = -1;

	/// <summary>
	/// Start call by unity at instance initalize.
	/// </summary>
	private void Start() {
		// Only logged-in players get the experience bar and the item countdown. For guests
		// allBonuses stays null, and CheckTimeToEndForPlayerItems is scheduled only in this
		// branch.
		if (GameManager.GM.IsLogged) {
			allBonuses = ProfilesManager.items.GetPlayerItems(ItemManager.EXP_CATEGORY);
			allBonuses.AddRange(ProfilesManager.items.GetPlayerItems(ItemManager.FOOD_CATEGORY));
			allBonuses.AddRange(ProfilesManager.items.GetPlayerItems(ItemManager.MASS_CATEGORY));
			InvokeRepeating("CheckTimeToEndForPlayerItems", 0f, 1f);

			gameExpBar.gameObject.SetActive(true);
			float totalExp = ProfilesManager.statistics.GetTotalValue(StatisticsManager.Type.EXPERIENCE);
			// The shown experience is rounded down, e.g. a total of 123.8 shows as 123 out of the
			// maximum for the current level.
			float exp = Mathf.Floor(totalExp);
			float level = ProfilesManager.statistics.GetTotalValue(StatisticsManager.Type.LEVEL);
			gameExpBar.SetLevel(level);
			gameExpBar.SetExp(exp, Config.GetMaxExp(level));
			gameExpBar.SetPlayerBonuses();
		}
		else {
			gameExpBar.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Call by Unity every frame.
	/// </summary>
	private void Update() {
		if (GameManager.GM.IsLocalPlayerReady()) {
			// On mobile with the joystick setting on, the target comes from the joystick;
			// otherwise it is the pointer's world position.
			Vector2 mousePosition = inputController.IsMobileInput && GameManager.GM.playerSettings.useMobileJoystick ? ComputeMobileCursorPosition() : inputController.WorldPosition;

			PlayerDot p = GameManager.GM.LocalPlayer;
			// A player that must not move sends its own center of mass as the target.
			if (p.StopMoving) {
				mousePosition = p.CenterOfMass();
			}
			
			// When tracking is on and the joystick is off, each frame with a touch picks the dot
			// under that touch as the new target.
			if (Input.touchCount > 0 && ifTrackedIsActive && !GameManager.GM.playerSettings.useMobileJoystick) {
				FindTracked(mousePosition);
			}

			// A tracked dot overrides the cursor. In the frame its dot is found inactive, the
			// cursor target is used and tracking is dropped.
			if (tracked != null && ifTrackedIsActive) {
				if (!tracked.gameObject.activeInHierarchy) {
					tracked = null;
				}
				else {
					trackedDirection.x = tracked.LocalPos.x;
					trackedDirection.y = tracked.LocalPos.y;
					mousePosition = trackedDirection;
				}
			}

			// Example with a moving cursor at 60 fps: the accumulator passes 0.1 s after six
			// frames, one update goes out and the count restarts. A change seen before 0.1 s only
			// updates the stored position, so if the cursor then stays still, that position goes
			// out with the 0.5 s resend.
			frameTimeAcc += Time.deltaTime;
			if (mousePosition != currentGameControllerPosition) {
				currentGameControllerPosition = mousePosition;
				
				if (frameTimeAcc >= PLAYER_POS_SYNC_TIME) {
					SendUpdatePlayerDots(mousePosition);
					frameTimeAcc = 0f;
				}
			}
			else if (frameTimeAcc >= MAX_PLAYER_POS_SYNC_TIME) {
				SendUpdatePlayerDots(mousePosition);
				frameTimeAcc = 0f;
			}

			// With the chat input open, S only hides the summary, because the summary branch below
			// runs only with chat closed.
			if (instanceUIChat.InputChatVisible && Input.GetKey(KeyCode.S)) {
				GameManager.GM.instanceUISummary.HideSummary();
			}

			// Gameplay keys are ignored while chat input is open or the player is stopped. Split,
			// feed and powerup are also ignored while customTeam is taking typed text.
			if (!instanceUIChat.InputChatVisible && !p.StopMoving) {
				// SPLIT PLAYER
				if (inputController.IsButtonSplitDown && !customTeam.WriteText) {
					SendPlayerSplit();
				}
				// FEED PLAYER
				if (inputController.IsButtonEjectDown && !customTeam.WriteText) {
					SendPlayerFeed();
				}
				// POWERUP
				if (inputController.IsPowerupDown && !customTeam.WriteText) {
					PowerupManager.ActivatePowerup(powerupIcon);
				}
				// SUMMARY
				if (Input.GetKey(KeyCode.S)) {
					p.ShowSummary(UISummary.SummaryMode.PLAY_TIME, false);
				}
				if (Input.GetKeyUp(KeyCode.S)) {
					GameManager.GM.instanceUISummary.HideSummary();
				}
			}
		}
	}

	/// <summary>
	/// Teardown clears the local player and snake on GameManager and stops all three repeating
	/// calls. It also closes the connection and empties the shared dot, food, quad and snake food
	/// pools.
	/// </summary>
	private void OnDestroy() {
		if (GameManager.GM != null) {
			GameManager.GM.LocalPlayer = null;
			GameManager.GM.LocalSnake = null;
		}

		if (Snake.deadSnakes != null) {
			Snake.deadSnakes.Clear();
		}

		CancelInvoke("CheckInternetConnection");
		CancelInvoke("CheckTimedAchievements");
		CancelInvoke("CheckTimeToEndForPlayerItems");

		if (GameManager.GM != null) {
			GameManager.GM.clientToServer.Close();
			RemoveDisconnectEvent();
			GameManager.GM.dots.Clear();
			GameManager.GM.food.Clear();
			GameManager.GM.colorQuads.Clear();
			GameManager.GM.snakeFood.Clear();
		}

		PowerupManager.Clear();
		if (playerList != null) {
			playerList.Clear();
		}
		tryConnectOneMoreTime = false;
		connectCounter = 0;
	}

	/// <summary>
	/// Loading level 1 marks the scene as in game, arms the retry logic at attempt 1 and starts the
	/// first connection.
	/// </summary>
	private void OnLevelWasLoaded(int level) {
		if (level == 1) {
			EventBack.CurrentScene = EventBack.Scenes.IN_GAME;
			tryConnectOneMoreTime = true;
			connectCounter = 1;
			MakeConnection();
		}
	}

	private void CheckTimedAchievements() {
		ProfilesManager.achievements.CheckTimedAchievements();
	}

	// PUBLICS
	/// <summary>
	/// Removes the disconnect event.
	/// </summary>
	public void RemoveDisconnectEvent() {
		GameManager.GM.events.Remove(GameManager.DISCONNECT_EVENT, OnDisconnect);
	}

	/// <summary>
	/// Adds the disconnect event.
	/// </summary>
	public void AddDisconnectEvent() {
		GameManager.GM.events.Add(GameManager.DISCONNECT_EVENT, OnDisconnect);
	}

	/// <summary>
	/// Closes the connection to the server.
	/// </summary>
	public void BackToMenu() {
		GameManager.GM.clientToServer.Close();
	}

	/// <summary>
	/// Set this before a disconnect to make OnDisconnect skip any retry, force-close the connection
	/// and go to the menu. OnDisconnect clears the flag again.
	/// </summary>
	[HideInInspector]
	public bool forceBackToMenu;

	/// <summary>
	/// Gets the player list.
	/// </summary>
	/// <returns>The player list.</returns>
	public Dictionary<int, PlayerDot> GetActivePlayerList() {
		// Active players are those whose Leave flag is still true: AddNewPlayer sets it and
		// PlayerLeaved clears it. The virus placeholder is excluded by id, and a new dictionary is
		// returned, so callers can change it without touching playerList.
		Dictionary<int, PlayerDot> activeP = new Dictionary<int, PlayerDot>();
		foreach (KeyValuePair<int, PlayerDot> pl in playerList) {
			if (pl.Value.Id != Config.virusPlayerId && pl.Value.Leave) {
				activeP.Add(pl.Key, pl.Value);
			}
		}
		return activeP;
	}

	public List<PlayerDot> GetPlayerListSortByMass()
	{
		List<PlayerDot> activePlayers = new List<PlayerDot>();
		foreach (PlayerDot player in playerList.Values)
		{
			if (player.Id != Config.virusPlayerId && player.Leave)
				activePlayers.Add(player);
		}
		// Uses the same filter as GetActivePlayerList, ordered heaviest first. OrderByDescending
		// is stable, so equal masses keep the dictionary's enumeration order.
		return activePlayers.OrderByDescending(p => p.GetMass()).ToList();
	}

	/// <summary>
	/// Gets the player by identifier.
	/// </summary>
	/// <returns>The player by identifier.</returns>
	/// <param name="playerId">Player identifier.</param>
	public PlayerDot GetPlayerById(int playerId) {
		PlayerDot playerDot;
		// An unknown id logs an error and returns null, so callers must handle null.
		if (playerList.TryGetValue(playerId, out playerDot)) {
			return playerDot;
		}
		else {
			Logger.LogError("[GetPlayerById] Player " + playerId + " not found!");
		}
		return null;
	}

	/// <summary>
	/// Gets the progress bar.
	/// </summary>
	/// <returns>The progress bar.</returns>
	public ProgressBar GetProgressBar() {
		return progressBar;
	}

	/// <summary>
	/// Exposes the live dictionary, not a copy.
	/// </summary>
	public Dictionary<int, PlayerDot> PlayerList {
		get { return playerList; }
	}

	/// <summary>
	/// Here, we check if the player has an Internet connection.
	/// </summary>
	private void CheckInternetConnection() {
		// The method cancels its own repeating call before showing the popup, so the popup appears
		// once. Pressing Ok closes the connection.
		if (!GameManager.GM.IsInternetConnection) {
			CancelInvoke("CheckInternetConnection");
			GameManager.GM.instanceUIPopup.SetPopup(GameManager.GM.language.GetLockit("#disconnect"), string.Empty, "Ok", string.Empty, 
			                                        (string str) => {
				GameManager.GM.clientToServer.Close();
			});
		}
	}

	/// <summary>
	/// Finds the tracked.
	/// </summary>
	/// <param name="mousePosition">Mouse position.</param>
	public void FindTracked(Vector2 mousePosition) {
		// Picks the first pooled dot, in pool order, whose radius contains the point. For example,
		// a touch 3 units from the center of a dot with radius 5 selects it. With no hit the
		// target is cleared, so touching empty space stops tracking.
		Vector2 vec = Vector2.zero;
		for (int i = 0; i < GameManager.GM.dots.DotsPool.Count; ++i) {
			vec.x = mousePosition.x - GameManager.GM.dots.DotsPool[i].LocalPos.x;
			vec.y = mousePosition.y - GameManager.GM.dots.DotsPool[i].LocalPos.y;
			float dist = vec.magnitude;
			if (dist <= ObjectDotUtils.GetRadius(GameManager.GM.dots.DotsPool[i])) {
				tracked = GameManager.GM.dots.DotsPool[i];
				return;
			}
		}
		tracked = null;
	}

	/// <summary>
	/// Disables the tracked.
	/// </summary>
	public void DisableTracked() {
		tracked = null;
		trackedDirection = Vector2.zero;
	}

	/// <summary>
	/// Shows the leaderboard of the current room type and connects to the room server.
	/// </summary>
	private void MakeConnection() {
		// Each panel is shown only for its room type. FFA and MINI_FFA share the plain
		// leaderboard, and TEAMS and MINI_TEAMS share the team one.
		leaderboardPanel.SetActive(GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.FFA || GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.MINI_FFA);
		teamLeaderboardPanel.SetActive(GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.TEAMS || GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.MINI_TEAMS);
		soccerLeaderboard.gameObject.SetActive(GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SOCCER);
		dominationLeaderboard.gameObject.SetActive(GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAINT);
		snakeLeaderboard.SetActive(GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SLITHER);
		payloadLeaderboard.gameObject.SetActive(GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAYLOAD);
		diepLeaderboard.gameObject.SetActive(GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.DIEP);
		ctfLeaderboard.gameObject.SetActive(GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF);

		string scheme = GameManager.GM.useEncryptedConnection ? "wss://" : "ws://";
		string connection = scheme + GameManager.GM.CurrentRoom.IP;
		GameManager.GM.clientToServer.Connect(this, connection);
	}

	/// <summary>
	/// Sends the handshake, respawns the player when allowed and starts the ping to the server.
	/// </summary>
	public void SendOpenConnectionCommand() {
		// The handshake goes first, then the respawn request. Admin viewers send no respawn unless
		// admin respawn is allowed.
		SendHandshake();

		if (!GameManager.GM.AdminView || GameManager.GM.AdminRespawn) {
			SendPlayerRespawn();
		}

		instanceUIPing.StartPing();
	}

	/// <summary>
	/// This function sends information about the player to the server.
	/// </summary>
	private void SendHandshake() {
		// The cid is kept in secretKey so PlayerJoined can recognise this client's own join
		// message by comparing the secret it carries. Guests send an empty skin.
		secretKey = ProfilesManager.cid;

		ClientCommand command = GameManager.GM.commands.Handshake(GameManager.GM.PlayerName, secretKey, GameManager.GM.RoomPassword, GameManager.GM.IsLogged ? ProfilesManager.skin : string.Empty, GameManager.GM.protocolVersion
, GameManager.GM.playerSettings.horn);
		GameManager.GM.clientToServer.SendCommand(command);
	}

	/// <summary>
	/// This function tells the server that the player has started the game.
	/// </summary>
	public void SendPlayerRespawn() {
		// The premium flags are reset right after sending, so they apply to this one respawn, and
		// timed achievement data restarts with the new life.
		ClientCommand command = GameManager.GM.commands.PlayerRespawn(GameManager.GM.isPremiumRespawn, GameManager.GM.useCoinsPayment, GameManager.GM.premiumMass);
		GameManager.GM.clientToServer.SendCommand(command);
		GameManager.GM.isPremiumRespawn = false;
		GameManager.GM.useCoinsPayment = false;
		GameManager.GM.premiumMass = 0f;
		ProfilesManager.achievements.ResetTimedAchievementsData();
	}
	/// <summary>
	/// This function sends information to the server about the position of the player's balls.
	/// </summary>
	/// <param name="cursorWorldPosition">Cursor world position.</param>
	private void SendUpdatePlayerDots(Vector2 cursorWorldPosition) {
		ClientCommand command = GameManager.GM.commands.UpdatePlayerDots(cursorWorldPosition);
		GameManager.GM.clientToServer.SendCommand(command);
	}

	/// <summary>
	/// The function is responsible for the separation of the player's balls.
	/// </summary>
	private void SendPlayerSplit() {
		if (GameManager.GM.IsLocalPlayerReady()) {
			// Split and feed aim at the pointer or joystick point, not at a tracked dot that
			// Update may be steering toward.
			Vector2 position = inputController.IsMobileInput && GameManager.GM.playerSettings.useMobileJoystick ? ComputeMobileCursorPosition() : inputController.WorldPosition;
			
			ClientCommand command = GameManager.GM.commands.SplitPlayer(position);
			GameManager.GM.clientToServer.SendCommand(command);
		}
	}

	/// <summary>
	/// This function tells the server that the player ejects food.
	/// </summary>
	private void SendPlayerFeed() {
		if (GameManager.GM.IsLocalPlayerReady()) {
			Vector2 position = inputController.IsMobileInput && GameManager.GM.playerSettings.useMobileJoystick ? ComputeMobileCursorPosition() : inputController.WorldPosition;
			ClientCommand command = GameManager.GM.commands.PlayerFeed(position);
			GameManager.GM.clientToServer.SendCommand(command);
		}
	}

	public void SendAdvertStart() {
		ClientCommand command = GameManager.GM.commands.AdvertStart();
		GameManager.GM.clientToServer.SendCommand(command);
	}

	/// <summary>
	/// These team methods only send requests. The resulting changes arrive as TEAM_CREATE,
	/// TEAM_INVITE, JOIN_REQUESTED, JOIN_ACCEPTED and PLAYER_KICK commands and are applied by the
	/// handlers below.
	/// </summary>
	public void TeamCreate(string team) {
		Logger.Log ("======Wysłano rządanie CreteTeam==========");
		ClientCommand command = GameManager.GM.commands.CreateTeam(team);
		GameManager.GM.clientToServer.SendCommand(command);
	}

	public void TeamInvite(int playerId) {
		Logger.Log ("==============Wysłaie Inv==================");
		ClientCommand command = GameManager.GM.commands.TeamInvite(playerId);
		GameManager.GM.clientToServer.SendCommand(command);
	}

	public void TeamRequest(int idTeam) {
		Logger.Log ("==============Wysłaie Reqest==================");
		ClientCommand command = GameManager.GM.commands.TeamRequest(idTeam);
		GameManager.GM.clientToServer.SendCommand(command);
	}

	public void LeaveTeam(int id) {
		Logger.Log ("===========Wysyłąnie Leave=============");
		ClientCommand command = GameManager.GM.commands.PlayerLeaveParty(id);
		GameManager.GM.clientToServer.SendCommand(command);
	}

	/// <summary>
	/// The function calculates the virtual joystick pointer for the player.
	/// </summary>
	/// <returns>The player's center of mass moved along the joystick direction.</returns>
	public Vector2 ComputeMobileCursorPosition() {
		// The input's WorldPosition is treated as a direction, and the offset grows with the
		// square of its length times 100. A vector (0.5, 0) has magnitude 0.5 and gives an offset
		// of (25, 0) from the center of mass; (1, 0) gives (100, 0).
		Vector2 direction = inputController.WorldPosition;
		return GameManager.GM.LocalPlayer.CenterOfMass() + direction * direction.magnitude * 100f;
	}

	public void MakeBlend(System.Action completeCallback) {
		blend.Fade(completeCallback);
	}

	/// <summary>
	/// Passes a received server command to its handler.
	/// </summary>
	/// <param name="command">Command.</param>
	private void ExecuteCommand(ClientCommand command) {
		// Unknown command ids only log a warning and change nothing.
		switch (command.Id) {
			case (int)Net.Command.SYNC_DOTS_NEW: {
				NewSynchronizeDots(command.Data);
				break;
			}
			case (int)Net.Command.ADD_FOOD_NEW: {
				NewFoodEaten(command.Data);
				break;
			}
			case (int)Net.Command.PLAYER_LIST_NEW: {
				NewSetPlayerList(command.Data);
				break;
			}
			case (int)Net.Command.GOAL: {
				Goal(command.Data);
				break;
			}
			case (int)Net.Command.TEAM_LIST: {
				TeamList(command.Data);
				break;
			}
			case (int)Net.Command.TEAM_CREATE:
				CreateTeam(command.data);
				break;
			case (int)Net.Command.TEAM_INVITE:
				Invited(command.data);
				break; 
			case (int)Net.Command.JOIN_REQUESTED:
				TeamRequested(command.data);
				break;
			case (int)Net.Command.JOIN_ACCEPTED:
				TeamJoined(command.data);
				break;
			case (int)Net.Command.PLAYER_KICK:
				PlayerKick(command.data);
				break;
			case (int)Net.Command.PLAYER_JOINED: {
				PlayerJoined(command.Data);
				break;
			}
			case (int)Net.Command.PLAYER_LEAVED: {
				PlayerLeaved(command.Data);
				break;
			}
			case (int)Net.Command.UPDATE_FOOD: {
				UpdateFoods(command.Data);
				break;
			}
			case (int)Net.Command.RECEIVE_CHAT_MESSAGE: {
				instanceUIChat.ReceiveMessage(command.Data);
				break;
			}
			case (int)Net.Command.RECEIVE_PING: {
				instanceUIPing.ReceivePong(command.Data);
				break;
			}
			case (int)Net.Command.DOT_EATEN: {
				DotEaten(command.Data);
				break;
			}
			case (int)Net.Command.POWERUP: {
				Powerup(command.Data);
				break;
			}
			case (int)Net.Command.ACTIVATE_EFFECT: {
				PowerupEffect(command.Data);
				break;
			}
			case (int)Net.Command.ACTIVATE_DOT_EFFECT: {
				PowerupDotEffect(command.Data);
				break;
			}
			case (int)Net.Command.GET_STAT: {
				GetStat(command.Data);
				break;
			}
			case (int)Net.Command.PAINT_ZONES: {
				PaintZones(command.Data);
				break;
			}
			case (int)Net.Command.SNAKES: {
				Snakes(command.Data);
				break;
			}
			default: {
				Logger.LogWarning("Unsupported command (ID = " + command.Id + ")!");
			}
			break;
		}
	}

	/// <summary>
	/// Executes a command received from the server.
	/// </summary>
	/// <param name="command">Command.</param>
	public void ExecuteReceivedCommand(ClientCommand command) {
		// Commands are dropped until Awake has created playerList. Any received command ends the
		// retry window, so a later disconnect returns to the menu instead of reconnecting.
		if (playerList == null) {
			return;
		}
		tryConnectOneMoreTime = false;
		ExecuteCommand(command);
	}

	/// <summary>
	/// This feature adds the players received from the server to the player list.
	/// </summary>
	/// <param name="data">Data.</param>
	private void NewSetPlayerList(Hashtable data) {
		// AddNewPlayer skips the local player once LocalPlayer is set. Only other players are
		// added to customTeam.
		NewClientPlayer[] newPlayerList = (NewClientPlayer[])data["players"];
		foreach (NewClientPlayer newClientPlayer in newPlayerList) {
			AddNewPlayer(newClientPlayer.id, newClientPlayer.name, newClientPlayer.color, newClientPlayer.team, newClientPlayer.avatar, newClientPlayer.level, newClientPlayer.horn);
			if ((GameManager.GM.LocalPlayer == null || GameManager.GM.LocalPlayer.Id != newClientPlayer.id) && customTeam != null)
				customTeam.AddPlayer(newClientPlayer.id, newClientPlayer.name);
		}
		Logger.Log("PlayerList: " + newPlayerList.Length);
	}
	/// <summary>
	/// This function creates a lista of Team
	/// </summary>
	/// <param name="data">Data.</param>
	private void TeamList(Hashtable data) {
		// Each member's name is filled from playerList, so every member id must already be there
		// or the indexer throws KeyNotFoundException. partyList.Add also throws on a team id that
		// is already present. Each team's leader is taken to be its first listed member.
		TeamPlayer[] parties = (TeamPlayer[])data["Teams"];
		foreach (TeamPlayer t in parties) {
			for(int i=0; i<t.PlayerList.Count; i++){
				PlayerDot playerDot = playerList [t.PlayerList[i].playerId];
				t.PlayerList[i].playerName = playerDot.Name;
				TeamPlayer.TeamByPlayerId.Add(t.PlayerList[i].playerId,t.id);
			}
			t.playerLeaderId = t.PlayerList [0].playerId;
			partyList.Add (t.id, t);
			customTeam.AddTeam(t.id, t.name, t);
		}
		Logger.Log("Party list: " + partyList.Count);
		// After the received teams, the local player's own party is added under its id.
		partyList.Add (yourTeam.party.id, yourTeam.party);
	}

	/// <summary>
	/// Creates the team.
	/// </summary>
	/// <param name="data">Data.</param>
	private void CreateTeam(Hashtable data)
	{
		// The leader is appended as a member. The team and the leader's team mapping are inserted
		// or replaced, so a repeated TEAM_CREATE overwrites the entry instead of failing.
		TeamPlayer team = (TeamPlayer)data["team"];
		TeamPlayer.PlayerByTeam player = new TeamPlayer.PlayerByTeam (playerList [team.playerLeaderId].Id, playerList[team.playerLeaderId].Name);
		team.PlayerList.Add(player);
		Logger.Log (string.Format ("Id ledera part: {0} Nazwa: {1}", player.playerId, player.playerName));
		if (partyList.ContainsKey (team.id)) {
			Logger.Log ("============słownik party list=================");
			partyList [team.id] = team;
		}
		else
			partyList.Add (team.id, team);
		if (TeamPlayer.TeamByPlayerId.ContainsKey (player.playerId)) {
			Logger.Log ("============słownik TeamByPlayerId=================");
			TeamPlayer.TeamByPlayerId [player.playerId] = team.id;
		} else
			TeamPlayer.TeamByPlayerId.Add (player.playerId, team.id);
		// yourTeam takes the team only when its first member is the local player.
		if (GameManager.GM.LocalPlayer.Id == (team.PlayerList [0].playerId))
			yourTeam.TeamCreate (team);
		customTeam.AddTeam (team.id, team.name, team);
	}
	/// <summary>
	/// Invited the specified data.
	/// </summary>
	/// <param name="data">Data.</param>
	private void Invited(Hashtable data)
	{
		int id = (int)data ["Team_id"];
		int playerId = (int)data ["Player_Id"];
		// Only the invited player sees the invite, and the team id must already be in partyList.
		if (playerId == GameManager.GM.LocalPlayer.Id)
			cloudInv.InvitePlayer (id, partyList [id].name);


	}
	/// <summary>
	/// Teams the requested.
	/// </summary>
	/// <param name="data">Data.</param>
	private void TeamRequested(Hashtable data)
	{
		int teamId = (int)data ["Team_id"];
		int playerId = (int)data ["Player_id"];
		// A join request is shown only to members of the requested team, and never to the player
		// who sent it.
		if (GameManager.GM.LocalPlayer.Id != playerId &&
		   teamId == yourTeam.party.id){
			PlayerDot p = playerList [playerId];
			cloudInv.InvitedTeam(p, teamId);	
		}
	}
	/// <summary>
	/// Teams the joined.
	/// </summary>
	/// <param name="data">Data.</param>
	private void TeamJoined( Hashtable data)
	{
		int teamId = (int)data ["Team_id"];
		int playerId = (int)data ["Player_id"];
		// Every client records the new member, and teamId must be in partyList. yourTeam changes
		// only when the local player is the one joining or already has that team, and only then
		// does TeamByPlayerId get an entry, if the player has none.
		PlayerDot p = playerList [playerId];
		TeamPlayer.PlayerByTeam player = new TeamPlayer.PlayerByTeam (playerId, p.Name);
		// teamId must already be in partyList.
		partyList [teamId].PlayerList.Add (player);
		if (yourTeam.party.id == teamId ||
		   GameManager.GM.LocalPlayer.Id == playerId) {
			if (playerId == GameManager.GM.LocalPlayer.Id) {
				yourTeam.party = partyList [teamId];
				if(!TeamPlayer.TeamByPlayerId.ContainsKey(playerId))
					TeamPlayer.TeamByPlayerId.Add(playerId, teamId);
				yourTeam.PlayerJoin (player);
			} else {
				if(!TeamPlayer.TeamByPlayerId.ContainsKey(playerId))
					TeamPlayer.TeamByPlayerId.Add(playerId, teamId);
				yourTeam.AddPlayer (playerId, p.Name);
				yourTeam.party = partyList [teamId];
			}
		}
	}

	/// <summary>
	/// Players the kick.
	/// </summary>
	/// <param name="data">Data.</param>
	private void PlayerKick(Hashtable data)
	{
		int playerId = (int)data ["Player_id"];
		Logger.Log ("===========ID wyrzucanego gracza: " + playerId);
		TeamPlayer team;
		// Players without a team mapping are ignored. If the kicked player is in the local
		// player's team, yourTeam handles the removal; otherwise the member is removed from the
		// team here.
		if (TeamPlayer.TeamByPlayerId.ContainsKey (playerId))
			team = partyList [TeamPlayer.TeamByPlayerId [playerId]];
		else {
			Logger.Log ("=====Powrót z kick abrka klucza=========");
			return;		
		}
		if (yourTeam.party.id == team.id) {
			yourTeam.PlayerKick (playerId);
			return;
		} else {
			// Example: members [7, 9, 12], leader 12 at index 2, size 3. Leadership passes to
			// index (2 + 1) % 3 = 0, player 7, before 12 is removed.
			int size = team.PlayerList.Count;
			for (int i = 0; i < size; i++) {
				Logger.Log("Size: " + size);
				if (team.PlayerList [i].playerId == playerId) {
					// When the leader leaves, leadership passes to the next listed member (the
					// first after the last).
					if (team.playerLeaderId == playerId && size > 1) {
						team.playerLeaderId = team.PlayerList [(i + 1) % size].playerId;
					}
					team.PlayerList.RemoveAt (i);
					size--;
					Logger.Log ("Size po zmieniejszeniu: " + size);
					// A team left empty is removed from partyList and from customTeam. In either
					// case the kicked player's team mapping is dropped.
					if (size == 0) {
						Logger.Log (string.Format ("Usuwanie Teamu o id: {0}",team.id));
							partyList.Remove (team.id);
						if(TeamPlayer.TeamByPlayerId.ContainsKey(playerId)){
							TeamPlayer.TeamByPlayerId.Remove (playerId);
						}
						customTeam.DeleteTeam (team.id);
					} else {
						if (TeamPlayer.TeamByPlayerId.ContainsKey (playerId))
							TeamPlayer.TeamByPlayerId.Remove (playerId);
					}
					break;
				}
			}
		}
	}

		/// <summary>
		/// This function is responsible for eating food by the player.
		/// </summary>
		/// <param name="data">Data.</param>
	private void NewFoodEaten(Hashtable data) {
		// oldFoods, newFoods and dotsIds are read as parallel arrays: entry i pairs an eating dot
		// with an eaten food. For the local player, each entry plays a sound at a random pitch
		// from 0 to 3 and adds one to the session counter.
		int[] oldFoods = (int[])data["oldFoods"];
		int[] newFoods = (int[])data["newFoods"];
		int[] dotsIds = (int[])data["dotsIds"];

		float totalFoodEatenCount = ProfilesManager.statistics.GetTotalValue(StatisticsManager.Type.FOOD_EATEN);

		PlayerDot localPlayer = GameManager.GM.LocalPlayer;
		for (int i = 0; i < dotsIds.Length; ++i) {
			PlayerDot pd = GameManager.GM.dots.GetPlayerDot(dotsIds[i]);
			if (oldFoods != null && dotsIds != null) {
				GameManager.GM.food.MoveFoodToPosition(dotsIds[i], oldFoods[i]);
			}
			if (pd == localPlayer) {
				if (!GameManager.GM.playerSettings.muteSounds) {
					SoundManager.SM.PlaySoundSetPitch(SoundManager.Sound.FOOD_EATEN, Random.Range(0, 3f));
				}

				ProfilesManager.statistics.UpdateSession(StatisticsManager.Type.FOOD_EATEN, 1f);

				// The lifetime total read before the loop is added to the session count. For
				// example, 999,990 stored plus 10 this session reaches 1,000,000.
				if (totalFoodEatenCount + ProfilesManager.statistics.GetSessionValue(StatisticsManager.Type.FOOD_EATEN) >= 1000000f) {
					ProfilesManager.achievements.Unlock(AchievementManager.Type.MOTHER_OF_GOD);
				}
			}
		}

		// New foods are placed for every room. Paint rooms also swap color quads, and slither
		// rooms add new snake food before removing the old.
		GameManager.GM.food.SetNewFoods(newFoods);
		
		if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAINT) {
			GameManager.GM.colorQuads.RemoveColorQuads(oldFoods);
			GameManager.GM.colorQuads.SetColorQuads(newFoods);
		}

		if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SLITHER) {
			GameManager.GM.snakeFood.SetSnakeFoods(newFoods);
			GameManager.GM.snakeFood.RemoveSnakeFoods(oldFoods);
		}
	}

	private bool showLagPopupAgain = true;
	/// <summary>
	/// This function synchronizes the dots, dots.
	/// </summary>
	/// <param name="data">Data.</param>
	private void NewSynchronizeDots(Hashtable data) {

		// The gap between two consecutive sync packets is checked. Packets at 10.0 s and 12.5 s
		// give 2.5 s, above the 2 s limit, and the popup shows; it is shown at most once per
		// controller.
		if (showLagPopupAgain && packageTime != 0f) {
			float responseTime = Time.time - packageTime;
			if (responseTime > PACKAGE_RESPONSE_TIMEOUT) {
				GameManager.GM.instanceUIPopup.SetPopup(GameManager.GM.language.GetLockit("#problem_with_internet_connection"), string.Empty, "Ok", string.Empty, 
				                                        (string str) => {
				});
				showLagPopupAgain = false;
			}
		}
		
		packageTime = Time.time;

		int uid = (int)data["uid"];
		// A uid equal to lastUid is still applied. After 40, a packet with 39 is dropped and
		// another with 40 is applied.
		if (uid < lastUid) {
			Logger.LogWarning("Package Ignored! [uid: " + uid + ", last uid: " + lastUid + "]");
			return;
		}
		lastUid = uid;

		// save player size and center of mass to restore it after new dots positions syncronization
		if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SLITHER) {
			if (GameManager.GM.IsLocalPlayerReady()) {
				GameManager.lastOrthoSize = GameManager.GM.LocalPlayer.GetOrthoSize();
				GameManager.lastCenterOfMass = GameManager.GM.LocalPlayer.CenterOfMass();
			}
		}

		// The dots are processed in two passes. The first applies every position in the packet and
		// the second checks deaths, so each death check sees the whole packet applied.
		NewDotData[] dataArray = (NewDotData[])data["dots"];
		int length = dataArray.Length;
		for (int i = 0; i < length; i++) {
			NewDotData dotData = dataArray[i];
			ObjectDot dot = GameManager.GM.dots.GetDot(dotData.id);
			dot.NewUpdateData(dotData, physicsManager, this);

			// Send player snake piece to controller to check where local snake is
			if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SLITHER &&
				GameManager.GM.LocalPlayer.Id == dot.Parent.Id)
				snakesManager.UpdateLocalSnake (dot.Id);
		}

		for (int i = 0; i < length; i++) {
			NewDotData dotData = dataArray[i];
			ObjectDot dot = GameManager.GM.dots.GetDot(dotData.id);
			dot.CheckIfPlayerIsDead();

			if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SLITHER) {
				// In slither, a dead snake's dot id goes to deadSnakes. The local snake plays its
				// death animation, LocalSnake is cleared at once and its head is returned after 3
				// s; other snakes are returned immediately.
				if (!dot.Parent.Respawned) {
					Snake.deadSnakes.Add(dot.Id);
					// Hide dead snake head that was alive only if you are in slither game
					if (GameManager.GM.LocalPlayer.Id == dot.Parent.Id)
					{
						localSnakeHeadId = dot.Id;
						GameManager.GM.LocalSnake.Render = true;
						GameManager.GM.LocalSnake.StartDieAnimation ();
						GameManager.GM.LocalSnake = null;
						Invoke("ReturnLocalPlayerSnake", 3f);
					}
					else
						snakesManager.ReturnSnake (dot.Id);
				}
			}			
		}
		// The soccer arrow searches for its dot on each packet until it finds one, and it is
		// activated only after a hit.
		if (!soccerArrow.HasSoccerDot() && GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SOCCER) {
			soccerArrow.FindSoccerDot();
			if (soccerArrow.HasSoccerDot()) {
				soccerArrow.Activate();
			}
		}

		// For payload and CTF, both arrows search, are recolored blue and red and are activated on
		// each packet while soccerArrow has no dot.
		if (!soccerArrow.HasSoccerDot() && GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAYLOAD) {
			soccerArrow.FindSoccerDot();

			soccerArrow.SetColorToArrow(Color.blue);
			soccerArrow.Activate();

			payloadArrow.FindSoccerDot();
			payloadArrow.SetColorToArrow(Color.red);
			payloadArrow.Activate();
		}
		if (!soccerArrow.HasSoccerDot() && GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF) {
			soccerArrow.FindSoccerDot ();
			soccerArrow.SetColorToArrow (Color.blue);
			soccerArrow.Activate ();
			payloadArrow.FindSoccerDot ();
			payloadArrow.SetColorToArrow (Color.red);
			payloadArrow.Activate ();
		}
	}

	private void ReturnLocalPlayerSnake() {
		snakesManager.ReturnSnake(localSnakeHeadId);
	}

	/// <summary>
	/// This function handles a scored goal in the soccer, payload and capture the flag rooms.
	/// </summary>
	/// <param name="data">Data.</param>
	private void Goal(Hashtable data) {
		// The shooter counts as team A when its TeamId equals the team in the message. An unknown
		// player id skips the leaderboard and notification but still logs.
		int playerId = (int)data["playerId"];
		int team = (int) data["team"];

		if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SOCCER) {
			if (!GameManager.GM.playerSettings.muteSounds) {
				SoundManager.SM.PlaySound(SoundManager.Sound.EXPLOSION);
				SoundManager.SM.PlaySound(SoundManager.Sound.LEVEL_UP);
			}

			PlayerDot shooter;
			if (playerList.TryGetValue(playerId, out shooter)) {
				bool teamA = shooter.TeamId == team;
				soccerLeaderboard.AddShooter(shooter, teamA);
				
				GoalNotification.instance.ShowGoal(shooter, teamA);
			}
			Logger.Log("Goal | playerId: " + playerId + " | team: " + team);
		} else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAYLOAD) {
			if (!GameManager.GM.playerSettings.muteSounds) {
				SoundManager.SM.PlaySound(SoundManager.Sound.EXPLOSION);
			}

			PlayerDot shooter;
			if (playerList.TryGetValue(playerId, out shooter)) {
				bool isBluePlayer = shooter.TeamId == team;
				payloadLeaderboard.AddShooter(team, isBluePlayer);

				GoalNotification.instance.ShowGoal(team, isBluePlayer);
			}
			Logger.Log("BOOM | playerId: " + playerId + " | team: " + team);
		}
		else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF) {
			if (!GameManager.GM.playerSettings.muteSounds) {
				SoundManager.SM.PlaySound(SoundManager.Sound.EXPLOSION);
			}

			PlayerDot shooter;
			if (playerList.TryGetValue(playerId, out shooter)) {
				bool isBluePlayer = shooter.TeamId == team;
				ctfLeaderboard.AddShooter(team, isBluePlayer);

				GoalNotification.instance.ShowGoal(team, isBluePlayer);
			}
			Logger.Log("BOOM | playerId: " + playerId + " | team: " + team);
		}
	}
	/// <summary>
	/// This function is responsible for adding a new player to the game.
	/// </summary>
	/// <param name="data">Data.</param>
	private void PlayerJoined(Hashtable data) {
		int playerId = (int)data["playerID"];
		string playerName = (string)data["name"];
		string secret = (string)data["secret"];
		int color = (int)data["color"];
		int teamId = (int)data["team"];
		string skin = (string)data["avatar"];
		int level = (int)data["level"];
		string horn = (string)data["horn"];
		
		// A join message whose secret matches the handshake cid is this client's own: the player
		// becomes LocalPlayer, session statistics are reset and time alive restarts from now.
		if (secret.Equals(secretKey)) {
			GameManager.GM.LocalPlayer = AddNewPlayer(playerId, playerName, color, teamId, skin, level, horn);
			ProfilesManager.ResetSessionStatistics();
			GameManager.GM.timeAlive = (int)Time.time;
		}
		else {
			AddNewPlayer(playerId, playerName, color, teamId, skin, level, horn);
		}

		// customTeam lists every player except the local one.
		if (GameManager.GM.LocalPlayer == null || GameManager.GM.LocalPlayer.Id != playerId)
			customTeam.AddPlayer (playerId, playerName);
		Logger.Log("[PlayerJoined] Player " + playerId + " (" + playerName + ")");
	}

	/// <summary>
	/// This function is responsible for the disconnection of another user.
	/// </summary>
	/// <param name="data">Data.</param>
	private void PlayerLeaved(Hashtable data) {
		int playerId = (int)data["playerID"];
		string reason = (string)data["reason"];

		// The local player's leave reason is stored on the connection before it is closed below.
		if (GameManager.GM.LocalPlayer != null && playerId == GameManager.GM.LocalPlayer.Id) {
			GameManager.GM.clientToServer.PlayerLeavedReason = "Player " + playerId + " leaved! | Reason: " + reason;
		}

		PlayerDot playerDot;
		// Leaving players stay in playerList with Leave false, so GetActivePlayerList drops them
		// while GetPlayerById still finds them. Team membership is cleared by passing a built
		// message to PlayerKick. If the local player left, it is marked not respawned and the
		// connection closes.
		if (playerList.TryGetValue(playerId, out playerDot)) {
			playerDot.Leave = false;
			customTeam.DeletePlayer (playerId);
			if (TeamPlayer.TeamByPlayerId.ContainsKey (playerId)) {
				Hashtable hash = new Hashtable ();
				hash ["Player_id"] = playerId;
				PlayerKick (hash);
			}
			if (GameManager.GM.LocalPlayer != null && playerDot.Id == GameManager.GM.LocalPlayer.Id) {
				GameManager.GM.LocalPlayer.Respawned = false;
				GameManager.GM.clientToServer.Close();
			}
			Logger.Log("[PlayerLeaved] Player " + playerId + " (Reason: " + reason + ")");
		}
		else {
			Logger.LogWarning("[PlayerLeaved] Player " + playerId + " not found! (Reason: " + reason + ")");
		}
	}

	/// <summary>
	/// This function is responsible for regenerating food during the game.
	/// </summary>
	/// <param name="data">Data.</param>
	private void UpdateFoods(Hashtable data) {
		byte[] foods = (byte[])data["foods"];
		// The food count depends on the room type. A 40-byte array gives 10 foods in paint rooms,
		// 20 in slither rooms and 40 elsewhere.
		if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAINT) {
			int foodsLength = foods.Length / 4;
			GameManager.GM.food.UpdateFoods(foods, foodsLength);
			GameManager.GM.colorQuads.UpdateAreas(foods, foodsLength);
		}
		else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SLITHER) {
			int foodsLength = foods.Length / 2;
			GameManager.GM.food.UpdateFoods(foods, foodsLength);
			GameManager.GM.snakeFood.UpdateSnakeFoods(foods, foodsLength);
		}
		else {
			GameManager.GM.food.UpdateFoods(foods, foods.Length);
		}
	}

	/// <summary>
	/// This function is responsible for scoring achievements. Sound. Displaying the player points.
	/// </summary>
	/// <param name="data">Data.</param>
	private void DotEaten(Hashtable data) {
		// Statistics change only once both profile managers exist. Each eaten cell adds one, and
		// 100 in a session unlocks EPIC_MEAL.
		if (ProfilesManager.statistics != null && ProfilesManager.achievements != null) {
			
			if (!GameManager.GM.playerSettings.muteSounds) {
				SoundManager.SM.PlaySound(SoundManager.Sound.DOT_EATEN);
			}

			ProfilesManager.statistics.UpdateSession(StatisticsManager.Type.CELLS_EATEN, 1);
			if (ProfilesManager.statistics.GetSessionValue(StatisticsManager.Type.CELLS_EATEN) >= 100) {
				ProfilesManager.achievements.Unlock(AchievementManager.Type.EPIC_MEAL);
			}

			// A missing mass counts as 0. The mass is truncated to an int before the check, so
			// 1000.9 does not unlock but 1001 does.
			float massFromData = data != null && data.ContainsKey("mass") ? (float)data["mass"] : 0f;
			if ((int)massFromData > 1000)
			{
				ProfilesManager.achievements.Unlock(AchievementManager.Type.EAT_LIKE_A_SIR);
			}

			if (massFromData > 0f && GameManager.GM.LocalPlayer != null) {
				GameManager.GM.LocalPlayer.ShowPoints(massFromData);				
			}
		}
	}

	/// <summary>
	/// This function adds a collected powerup to the player.
	/// </summary>
	/// <param name="data">Data.</param>
	private void Powerup(Hashtable data) {
		int type = (int)data["type"];
		PowerupManager.AddPowerup(type, powerupIcon);
	}

	/// <summary>
	/// This function applies a powerup effect to a player.
	/// </summary>
	/// <param name="data">Data.</param>
	private void PowerupEffect(Hashtable data) {
		int playerId = (int)data["playerID"];
		int powerupId = (int)data["powerupID"];
		float powerupTime = (float)data["powerupTime"];
		PowerupManager.PowerupEffect(playerId, powerupId, powerupTime);
	}

	/// <summary>
	/// This function applies a powerup effect to a dot.
	/// </summary>
	/// <param name="data">Data.</param>
	private void PowerupDotEffect(Hashtable data) {
		int dotId = (int)data["dotID"];
		int powerupId = (int)data["powerupID"];
		float powerupTime = (float)data["powerupTime"];
		Logger.LogWarning("Dot Effect: " + dotId + " | Powerup ID: " + powerupId + " | Powerup Time: " + powerupTime);
		PowerupManager.PowerupDotEffect(dotId, powerupId, powerupTime);
	}

	/// <summary>
	/// Gets the stat.
	/// </summary>
	/// <param name="data">Data.</param>
	private void GetStat(Hashtable data) {
		string name = (string)data["name"];
		float value = (float)data["value"];

		// Each message carries one statistic by name; names other than EXP, LV and COINS are
		// ignored.
		if (name == "EXP") {
			ProfilesManager.statistics.Update(StatisticsManager.Type.EXPERIENCE, value, false);
			float level = ProfilesManager.statistics.GetTotalValue(StatisticsManager.Type.LEVEL);
			float exp = Mathf.Floor(value);
			// When the value floors to 0, the maximum is taken for the next level. A value of 0.6
			// at level 4 shows 0 of GetMaxExp(5), while 37.2 shows 37 of GetMaxExp(4).
			gameExpBar.SetExp(exp, Config.GetMaxExp(exp == 0f ? level + 1f : level));
		}
		else if (name == "LV") {
			ProfilesManager.statistics.Update(StatisticsManager.Type.LEVEL, value, false);
			gameExpBar.SetLevel(value);

			int level = (int)value;
			// The dots and the level-up sound change only when the new level differs from the
			// local player's current level.
			if (GameManager.GM.LocalPlayer != null
				&& GameManager.GM.LocalPlayer.Level != level) {
				GameManager.GM.LocalPlayer.Level = level;
				GameManager.GM.LocalPlayer.ChangeLevelOnDots();
				if (!GameManager.GM.playerSettings.muteSounds) {
					SoundManager.SM.PlaySound(SoundManager.Sound.LEVEL_UP);
				}
			}
		}
		else if (name == "COINS") {
			int newCoinsValue = (int)value;
			// Only gains are announced: a stored 100 and a new 150 show a reward of 50. A drop is
			// stored silently.
			int delta = newCoinsValue - ProfilesManager.items.GetCoins();
			if (delta > 0) {
				LevelUpNotification.instance.ShowLevelUp(delta);
				Logger.LogWarning("[Reward] " + delta + " coins");
			}
			
			ProfilesManager.items.SetCoins(newCoinsValue);
		}
	}

	/// <summary>
	/// This function sets the paint zones of the paint map, or creates the bomb zones of the payload map.
	/// </summary>
	/// <param name="data">Data.</param>
	private void PaintZones(Hashtable data) {
		PaintZone[] zones = (PaintZone[])data["paintZones"];
		if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAINT) {
			// Zone i is assigned to color area i; indexes without an area are skipped.
			for (int i = 0; i < zones.Length; ++i) {
				AreaInfo area = GameManager.GM.colorQuads.GetArea(i);
				if (area != null) {
					area.paintZone = zones[i];
					Logger.Log(area.paintZone.ToString());
				}
			}
		}
		else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAYLOAD) {
			// Each payload zone becomes a translucent cube centered on the zone, in blue for zone
			// 0, red for zone 1 and black for the rest. A zone from x 10 to 30 and y 0 to 20 gets
			// scale (20, 20, 5) and position (20, 10, 0), with the zone's y placed on the world y
			// axis.
			for(int i = 0; i < zones.Length; ++i) {
				GameObject goBomb = GameObject.CreatePrimitive(PrimitiveType.Cube);
				Renderer bombRenderer = goBomb.GetComponent<Renderer>();
				goBomb.name = "bombQuad" + i;
				float diffX = zones[i].x2 - zones[i].x1;
				float diffY = zones[i].y2 - zones[i].y1;
				bombRenderer.material = Resources.Load("Material/circleMat") as Material;
				if (i == 0){
					bombRenderer.material.color = new Color(0, 0, 1, 0.4f);
				}
				else if (i == 1){
					bombRenderer.material.color = new Color(1, 0, 0, 0.4f);
				}
				else 
					bombRenderer.material.color = new Color(0, 0, 0, 0.4f);
				
				float x = diffX / 2;
				x += zones[i].x1;
				float z = diffY / 2;
				z += zones[i].y1;
				
				goBomb.transform.localScale = new Vector3(diffX, diffY, 5);
				goBomb.transform.position = new Vector3(x , z , 0 );
			}
		}
	}

	/// <summary>
	/// This function receives information about the snakes and updates them.
	/// </summary>
	/// <param name="data">Data.</param>
	private void Snakes(Hashtable data) {
		SnakeData[] snakeDataArray = (SnakeData[])data["snakes"];
		int length = snakeDataArray.Length;
		for (int i = 0; i < length; i++) {
			SnakeData snakeData = snakeDataArray[i];
			Logger.Log(snakeData.ToString());
			snakesManager.UpdateSnake(snakeData);
		}
	}

	/// <summary>
	/// This function is responsible for creating a new player.
	/// </summary>
	/// <returns>The new player.</returns>
	/// <param name="playerId">Player identifier.</param>
	/// <param name="playerName">Player name.</param>
	/// <param name="color">Color.</param>
	/// <param name="teamId">Team identifier.</param>
	/// <param name="skin">Skin.</param>
	/// <param name="level">Level.</param>
	/// <param name="horn">Horn.</param>
	private PlayerDot AddNewPlayer(int playerId, string playerName, int color, int teamId, string skin, int level, string horn) {
		// The local player is never re-added once set, and the call returns null in that case. The
		// color arrives packed as r + g·256 + b·65536. For example, 1056832 gives r = 64, g = 32
		// and b = 16, each divided by 255.
		if (GameManager.GM.LocalPlayer != null && playerId == GameManager.GM.LocalPlayer.Id) {
			return null;
		}
		
		Color playerColor = new Color ();
		playerColor.r = (color % 256) / 255f;
		playerColor.g = ((int)Mathf.Floor(color / 256f) % 256) / 255f;
		playerColor.b = ((int)Mathf.Floor(color / 65536f) % 256) / 255f;
		
		playerColor.a = 1;
		PlayerDot player = new PlayerDot();
		player.Id = playerId;
		player.Name = playerName;
		player.DotColor = playerColor;
		player.Leave = true;
		player.TeamId = teamId;
		player.Skin = skin;
		player.Level = level;
		player.Horn = horn;
		Logger.LogWarning("Player: " + playerId + " Color: " + playerColor + " Team: " + teamId + " Skin: " + skin + " Level: " + level + " Horn: " + horn);
		// An existing entry with the same id is replaced, so a rejoining player gets a fresh
		// PlayerDot.
		if (playerList.ContainsKey (player.Id))
			playerList.Remove (player.Id);
		playerList.Add(player.Id, player);
		return player;
	}

	/// <summary>
	/// Trace: after the level loads, the counter is 1. With no command received, failures at
	/// counters 1, 2 and 3 each schedule MakeConnection one second later. A failure at counter 4,
	/// or any failure after a command arrived, returns to the menu.
	/// </summary>
	private void OnDisconnect() {
		if (forceBackToMenu) {
			forceBackToMenu = false;
			GameManager.GM.clientToServer.ForceClose();
			GameManager.GM.BackToMenu();
		} else if (tryConnectOneMoreTime && connectCounter <= MAX_CONNECTIONS) {
			Logger.LogWarning("Try connect one more time: " + connectCounter + "!");
			connectCounter += 1;
			Invoke("MakeConnection", 1f);
		}
		else {
			GameManager.GM.BackToMenu();
		}
	}

	private void CheckTimeToEndForPlayerItems() {
		// Every second, each item's remaining time is clamped at zero and lowered by one: 3
		// becomes 2, while 0 and −1 both become 0.
		foreach (StashItem item in allBonuses) {
			float timeToEnd = item.timeToEnd <= 0f ? 0f : item.timeToEnd;
			if (timeToEnd > 0f) {
				timeToEnd--;
			}

			ProfilesManager.items.SetTimeToEndInPlayerItem(item.id, timeToEnd);
		}
	}
}
