/*
 * Keeps one persistent game-wide object that holds the network clients, object pools, event bus,
 * ads, language and player settings. It moves the player between the menu scene (build index 0)
 * and the game scene (index 1). Whichever comes first, Awake or an access to GM, sets the
 * instance, keeps it across scene loads and wires its collaborators; later copies destroy
 * themselves. OpenRoom drops menu-side listeners, closes the master server client and stores the
 * room and its size before loading the game scene, and BackToMenu loads the menu. A once-a-second
 * reachability check dispatches INTERNET_CONNECTION_CHANGE when the state flips, and GetServerList
 * answers with GET_SERVER_LIST once the server database is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

using UnityEngine.UI;
using System.Linq;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Event keys used with events.Dispatch and events.RemoveAll; listeners must register with the
    /// same strings.
    /// </summary>
    public const string DISCONNECT_EVENT = "event_disconnect";
    public const string DISCONNECT_MASTER_EVENT = "event_master_disconnect";
    public const string INTERNET_CONNECTION_CHANGE = "event_internet_connection_change";
    public const string MASTER_SERVER_SELECTED = "event_master_server_selected";
    public const string PLAYER_ACCOUNT_LOGGED_CHANGE = "event_player_account_logged_change";
    public const string COINS_CHANGE = "event_coins_change";
    public const string DROPDOWN_CHANGE = "event_dropdown_change";
    public const string GET_SERVER_LIST = "event_get_server_list";

    public const int MAX_RATE_COUNTER = 3;
    public const float ADS_TIME = 600f;
    public const float CHECK_ADS_TIME = 600f;

    public const float TIME_AFTER_SNAKE_DEATH = 3f;

    /// <summary>
    /// Backing field for GM; set by Awake or by the GM getter, whichever runs first, and never
    /// cleared here.
    /// </summary>
    static GameManager instance;

    #region DATABASE

    const string SERVER_LIST_URL = "https://serverlist.example/IP_DB.json";
    const string SERVER_LIST_URL_WEBGL = "http://webgl-serverlist.example/IP_DB.json";

    [HideInInspector]
    public ClientToServer          clientToServer;
    [HideInInspector]
    public ClientToMasterServer    clientToMasterServer;
    [HideInInspector]
    public ObjectDotPool           dots;
    [HideInInspector]
    public NewFoodPool             food;
    [HideInInspector]
    public ColorQuadPool           colorQuads;
    [HideInInspector]
    public SnakeFoodPool           snakeFood;
    [HideInInspector]
    public Commands                commands;
    [HideInInspector]
    public EventManager            events;
    [HideInInspector]
    public AdsManager              ads;
    [HideInInspector]
    public MyPlayerSettings        playerSettings;
    [HideInInspector]
    public JSONIpDatabase          serverDatabase;
    [HideInInspector]
    public LanguageManager         language;

    private MultiplayerController multiplayerController;
    private AsyncOperation async;
    private float loadPercentage;
    private string playerName;
    private string roomPassword;
    private bool isInternetConnection;
    private Room currentRoom;

    public string gameVersion;
    public int protocolVersion;

    [HideInInspector]
    public bool gameOver = false;
    
    [HideInInspector]
    public bool useEncryptedConnection = true;

    private bool isLogged;
    [HideInInspector]
    public bool firstStart = true;

    private bool useMobileJoystick;
    private bool displayFPS;
    private bool displayPing;
    private bool displayRadar;

    private bool lastInternetConnection;

    [HideInInspector]
    public bool goToLogin = false;
    [HideInInspector]
    public bool goToShop = false;
    [HideInInspector]
    public bool goToRating = false;
    
    [HideInInspector]
    public bool isPremiumRespawn;
    [HideInInspector]
    public bool useCoinsPayment;
    [HideInInspector]
    public float premiumMass;

    [HideInInspector]
    public UIPopup instanceUIPopup;
    [HideInInspector]
    public UISummary instanceUISummary;

    [HideInInspector]
    public UIAchievementNotification instanceUIAchievementNotification;
    
    public static float lastOrthoSize = 0;
    public static Vector2 lastCenterOfMass = Vector2.zero;

    [HideInInspector]
    public int timeAlive;
    [HideInInspector]
    public float timeInGame;

    [HideInInspector]
    public bool loadFake = false;
    #endregion

    private PlayerDot localPlayer;
    private Snake localSnake;

    public bool testServer;
    public bool AdminView = true;
    public bool AdminRespawn = true;
    public static bool keepLastViewAfterDeath = false;

    /// <summary>
    /// Lazy accessor: when no instance is set yet, it finds a GameManager in the scene and does the
    /// same setup as Awake, but searches the whole scene for collaborators rather than only the
    /// children. Returns null if no GameManager exists. Once it has set the instance, Awake on that
    /// same object skips its setup branch, because instance already equals this.
    /// </summary>
    public static GameManager GM {
        get {
            if (instance == null) {
                instance = FindObjectOfType<GameManager>();
                if (instance != null) {
                    DontDestroyOnLoad(instance);

                    instance.clientToServer = FindObjectOfType<ClientToServer>();
                    instance.clientToMasterServer = FindObjectOfType<ClientToMasterServer>();
                    instance.commands = FindObjectOfType<Commands>();
                    instance.dots = FindObjectOfType<ObjectDotPool>();
                    instance.food = FindObjectOfType<NewFoodPool>();
                    instance.colorQuads = FindObjectOfType<ColorQuadPool>();
                    instance.snakeFood = FindObjectOfType<SnakeFoodPool>();
                    instance.events = new EventManager();
                    instance.ads = new AdsManager();
                    instance.language = new LanguageManager();

                    instance.playerName = string.Empty;
                    instance.isInternetConnection = false;
                    instance.roomPassword = string.Empty;
                    instance.lastInternetConnection = false;
                    // Must come after events is created, because the IsLogged setter dispatches
                    // PLAYER_ACCOUNT_LOGGED_CHANGE.
                    instance.IsLogged = false;

                    instance.ads.Init();
                    instance.language.Init();
                    ProfilesManager.Init();

                    instance.AddInternetConnectionChangeListener();

                    PromotionPopup.timeSinceLastShow = Time.time;
                }
            }
            return instance;
        }
    }

    void Awake() {
        // These steps run before the singleton check, so even a duplicate that is destroyed below
        // reads player settings and searches for the UI objects.
        serverDatabase = new JSONIpDatabase();
        Application.runInBackground = true; 
        playerSettings = new MyPlayerSettings();
        playerSettings.Init();

        instanceUIPopup = FindObjectOfType<UIPopup>();
        instanceUISummary = FindObjectOfType<UISummary>();
        instanceUIAchievementNotification = FindObjectOfType<UIAchievementNotification>();

        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(this);

            clientToServer = GetComponentInChildren<ClientToServer>();
            clientToMasterServer = GetComponentInChildren<ClientToMasterServer>();
            commands = GetComponentInChildren<Commands>();
            dots = GetComponentInChildren<ObjectDotPool>();
            food = GetComponentInChildren<NewFoodPool>();
            colorQuads = GetComponentInChildren<ColorQuadPool>();
            snakeFood = GetComponentInChildren<SnakeFoodPool>();
            events = new EventManager();
            ads = new AdsManager();
            language = new LanguageManager();

            playerName = string.Empty;
            isInternetConnection = false;
            roomPassword = string.Empty;
            lastInternetConnection = false;
            // Same ordering rule as in GM: events must exist before this setter runs.
            IsLogged = false;

            ads.Init();
            language.Init();
            ProfilesManager.Init();

            AddInternetConnectionChangeListener();

            PromotionPopup.timeSinceLastShow = Time.time;
        } else if (instance != this) {
            // A second GameManager removes its whole GameObject, so only the first instance stays.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Cached after the first successful lookup; while no MultiplayerController exists the property
    /// returns null and searches again on each access.
    /// </summary>
    public MultiplayerController MultiplayerController {
        get {
            if(multiplayerController == null) {
                multiplayerController = FindObjectOfType<MultiplayerController>();
            }
            return multiplayerController;
        }
    }

    /// <summary>
    /// Passing true keeps the timeInGame start recorded by an earlier load.
    /// </summary>
    public void PlayGame(bool dontResetTime = false) {
        GetUrlVar.SendIsPlaying(1);
        StartCoroutine(LoadGameScene(dontResetTime));
    }

    public void BackToMenu() {
        // A coroutine cannot be started on an inactive GameObject, so the call is ignored in that
        // state.
        if (!gameObject.activeSelf) {
            return;
        }
        GetUrlVar.SendIsPlaying(0);
        StartCoroutine(LoadMenuScene());
    }
    
    bool openingRoom = false;

    /// <summary>
    /// The controller's disconnect handler is detached first, then loadFake is set, then the game
    /// server client is closed, so the close happens with loadFake already true.
    /// </summary>
    public void LoadFakeScene() {
        Logger.LogWarning("Load Fake Scene!");
        if (MultiplayerController != null) {
            MultiplayerController.RemoveDisconnectEvent();
        } else {
            MultiplayerController controller = FindObjectOfType<MultiplayerController>();
            if (controller != null) {
                controller.RemoveDisconnectEvent();
            }
        }
        loadFake = true;
        GM.clientToServer.Close();
    }

    public void SetPlayerName(string name) {
        playerName = name;
    }

    /// <summary>
    /// openingRoom blocks a second OpenRoom until LoadMenuScene clears it, so double clicks load
    /// the game scene only once.
    /// </summary>
    public void OpenRoom(Room room, string password) {
        if (openingRoom) {
            return;
        }
        openingRoom = true;
        // The profile is written to the device only when the name actually changed.
        if (ProfilesManager.playerName != GM.PlayerName) {
            ProfilesManager.playerName = GM.PlayerName;
            ProfilesManager.SaveProfileInDevice();
        }
        GUAInterface.OpenRoom(room.name);
        // Menu-side listeners are removed and the master server client is closed before the scene
        // loads, so these events have no handlers left from the menu.
        events.RemoveAll(MASTER_SERVER_SELECTED);
        events.RemoveAll(DISCONNECT_MASTER_EVENT);
        events.RemoveAll(INTERNET_CONNECTION_CHANGE);
        clientToMasterServer.Close();
        roomPassword = password;
        currentRoom = room;
        // The room size goes into Config, where NewFoodPool reads it to place food and to bound
        // food ids.
        Config.sceneSizeX = room.sizeX;
        Config.sceneSizeY = room.sizeY;
        PlayGame(false);
    }

    public string PlayerName {
        get {
            return playerName;
        }
    }

    public bool IsInternetConnection {
        get {
            // Any reachability other than NotReachable, carrier data or local network, counts as
            // connected; the field caches the last answer.
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                isInternetConnection = false;
            } else {
                isInternetConnection = true;
            }
            return isInternetConnection;
        }
    }

    void CheckInternetConnection() {
        bool isConnection = IsInternetConnection;
        // lastInternetConnection starts false, so the first check on a connected device dispatches
        // one change event; after that, only real flips dispatch.
        if (lastInternetConnection != isConnection) {
            Logger.LogWarning("Internet connection change: " + isConnection);
            events.Dispatch(INTERNET_CONNECTION_CHANGE);
            lastInternetConnection = isConnection;
        }
    }

    public void AddInternetConnectionChangeListener() {
        // Runs CheckInternetConnection at once and then every second for the life of this object;
        // each further call adds another repeating call.
        InvokeRepeating("CheckInternetConnection", 0, 1);
    }

    public Room CurrentRoom {
        get {
            return currentRoom;
        }
        set {
            currentRoom = value;
        }
    }

    public string RoomPassword {
        get {
            return roomPassword;
        }
        set {
            roomPassword = value;
        }
    }

    IEnumerator LoadGameScene(bool dontResetTime = false) {
        // timeInGame holds the Time.time at which the game load began, unless the caller asked to
        // keep the old start.
        if (!dontResetTime) { timeInGame = Time.time; }
        async = SceneManager.LoadSceneAsync(1);
        while (!async.isDone) {
            // progress is a fraction, so the log shows it scaled, e.g. 0.45 prints as 45 %.
            loadPercentage = async.progress;
            Logger.Log("Loading Game: " + (loadPercentage * 100) + " %");
            yield return null;
        }
    }

    IEnumerator LoadMenuScene() {
        openingRoom = false;
        async = SceneManager.LoadSceneAsync(0);
        while (!async.isDone) {
            loadPercentage = async.progress;
            Logger.Log("Loading Menu: " + (loadPercentage * 100) + " %");
            yield return null;
        }
    }

    public bool IsLogged {
        get {
            return isLogged;
        }
        set {
            // Every assignment dispatches the change event, even when the value is unchanged.
            isLogged = value;
            events.Dispatch(PLAYER_ACCOUNT_LOGGED_CHANGE);
        }
    }

    public PlayerDot LocalPlayer {
        get {
            return localPlayer;
        }
        set {
            localPlayer = value;
        }
    }

    public Snake LocalSnake {
        get {
            return localSnake;
        }
        set {
            localSnake = value;
        }
    }

    public bool IsLocalPlayerReady() {
        // True only when a local player exists, its Leave and Respawned flags are both set and it
        // is not empty; null gives false.
        return localPlayer != null && localPlayer.Leave && localPlayer.Respawned && !localPlayer.IsEmpty();
    }

    public void GetServerList() {
        // A ready database answers at once; otherwise the list is downloaded first, and either way
        // listeners get GET_SERVER_LIST.
        if (serverDatabase.IsInitialized()) {
            events.Dispatch(GET_SERVER_LIST);
        } else {
            StartCoroutine(LoadServerList(SERVER_LIST_URL));
        }
    }

    IEnumerator LoadServerList(string url) {
        WWW www = new WWW(url);
        // Suspends the coroutine until the download finishes or fails.
        yield return www;
        // On error the previous serverDatabase is kept and the event is still dispatched, so
        // listeners can receive it while the database is not initialized.
        if (www.error != null) {
            Logger.LogError("Cannot load server list from " + url);
        } else {
            serverDatabase = JsonUtility.FromJson<JSONIpDatabase>(www.text);
        }
        events.Dispatch(GET_SERVER_LIST);
    }
}
