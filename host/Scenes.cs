/*
 * Builds the menu and game scenes in code and registers them with Engine by index, so loading
 * scene 0 runs BuildMenu and loading scene 1 runs BuildGame. Program.Main calls Register before it
 * loads scene 0. Each builder creates its root objects and puts one child per script under a
 * canvas or the manager through Child. It then wires the fields those scripts read, most of them
 * private and set through reflection in Set, using children from Child<T> and Many<T> or prefabs
 * from Prefab and DotPrefab. AdminBuild is read only in BuildMenu, where it decides whether
 * GameManager.AdminView is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// What Unity's saved scenes hold: the scene builders for scene 0 (menu), 1 (game) and 2, and the
/// prefabs the scripts instantiate. Everything else a script refers to is filled by the engine
/// stand-in as a loaded scene has it.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each type becomes a direct child of the menu canvas, in an object named after the type.
    /// BuildMenu then finds each one with In&lt;T&gt;, which returns the first match, including
    /// hidden objects, so each type is listed once.
    /// </summary>
    static readonly Type[] Menu =
    {
        typeof(MasterServerClient), typeof(Navigation), typeof(EntryPoint), typeof(ModeScreen), typeof(AccountPanel),
        typeof(LoginMenuScript), typeof(RegisterMenuScript), typeof(ChangeDetailsScript), typeof(ShopWindow),
        typeof(MoreSettingsPanel), typeof(HowToMenu), typeof(DotPanel), typeof(CustomDotGUI), typeof(JoinRoomByPort),
        typeof(GameVersion), typeof(DemoDotScript),
        typeof(PromotionPopup), typeof(RateUsPopup), typeof(RateQuestionPopup), typeof(RateQuestionDescription),
        typeof(MessageWindow), typeof(MessageFromServerWindow), typeof(BuyResponseWindow), typeof(DataRemote),
        typeof(AwesomeStatisticsScroll), typeof(AchievementsHandler),
    };

    /// <summary>
    /// Each type becomes a direct child of the game canvas. BuildGame looks these up with
    /// GetComponentInChildren, and it hides the settings panel and the progress bar only after
    /// their lookups are done.
    /// </summary>
    static readonly Type[] Game =
    {
        typeof(UIChat), typeof(MultiplayerController), typeof(PhysicsManager), typeof(InputController), typeof(UIPing),
        typeof(UIMenuInGame), typeof(MenuSettingsPanel), typeof(UISettings), typeof(UIDimmingEffect), typeof(PowerupManager),
        typeof(RadarObjectPool), typeof(ObjectAdminView), typeof(ObjectGrid), typeof(SnakesManager), typeof(Score),
        typeof(CustomTeam), typeof(YourTeam), typeof(CloadInv), typeof(GoalNotification), typeof(LevelUpNotification),
        typeof(SendAchievAndStatData), typeof(TabKey),
    };

    /// <summary>The components each script's object carries in the saved scenes, as the scripts look them up.</summary>
    static readonly Dictionary<Type, Type[]> Companions = new Dictionary<Type, Type[]>
    {
        { typeof(BallMaterialFitToScene), new[] { typeof(MeshRenderer) } },
        { typeof(CloneMaterialOnStart), new[] { typeof(MeshRenderer) } },
        { typeof(ColorQuad), new[] { typeof(MeshRenderer) } },
        { typeof(SnakeFood), new[] { typeof(MeshRenderer) } },
        { typeof(ObjectGrid), new[] { typeof(MeshRenderer) } },
        { typeof(DemoDotScript), new[] { typeof(MeshRenderer), typeof(BallMaterialFitToScene) } },
        { typeof(ObjectCamera), new[] { typeof(Camera), typeof(Fisheye), typeof(MotionBlur) } },
        { typeof(SoundPlayer), new[] { typeof(AudioSource) } },
        { typeof(Snake), new[] { typeof(LineRenderer) } },
        { typeof(ProgressBar), new[] { typeof(Scrollbar) } },
        { typeof(GameVersion), new[] { typeof(Text) } },
        { typeof(ShopTab), new[] { typeof(Image) } },
        { typeof(RadarBlipScript), new[] { typeof(Image) } },
        { typeof(RoomButtonBehaviour), new[] { typeof(Image), typeof(Button) } },
        { typeof(PlayerListButton), new[] { typeof(Image), typeof(Text) } },
        { typeof(ShopItem), new[] { typeof(Button) } },
        { typeof(BonusShopItem), new[] { typeof(Button) } },
        { typeof(SkinShopItem), new[] { typeof(Button) } },
        { typeof(GetSkinShopItem), new[] { typeof(Button) } },
        { typeof(LockedShopItem), new[] { typeof(Button) } },
        { typeof(LoginRewardItem), new[] { typeof(Button) } },
        { typeof(RewardAdItem), new[] { typeof(Button) } },
        { typeof(FollowAnotherObject), new[] { typeof(ObjectDot) } },
    };

    /// <summary>The admin's build keeps GameManager.AdminView as the scripts set it.</summary>
    public static bool AdminBuild;

    /// <summary>
    /// Copies each companion entry into Engine.Companions and sets builders at indexes 0, 1 and 2
    /// of Engine.SceneBuilders.
    /// </summary>
    public static void Register()
    {
        foreach (KeyValuePair<Type, Type[]> pair in Companions) Engine.Companions[pair.Key] = pair.Value;
        Engine.SceneBuilders[0] = BuildMenu;
        Engine.SceneBuilders[1] = BuildGame;
        // Scene 2 gets a builder that does nothing, so loading it creates no objects here.
        Engine.SceneBuilders[2] = () => { };
    }

    /// <summary>
    /// Order matters: the manager and its pools come first, with their prefabs set, then the UI
    /// kept across scenes, then the menu canvas. The canvas scripts are found through In&lt;T&gt;,
    /// which also finds hidden objects, so panels can be hidden before or after they are wired.
    /// </summary>
    static void BuildMenu()
    {
        // Kept across scenes by their own Awake: GameManager with its network parts and pools.
        GameObject manager = new GameObject("GameManager", typeof(GameManager), typeof(EventBack), typeof(IAPManager), typeof(SoundManager));
        // The player's build: the camera follows the local player, not the admin's board view.
        if (!AdminBuild) manager.GetComponent<GameManager>().AdminView = false;
        // The network parts and pools sit on child objects of the manager, so the lines below
        // reach them with GetComponentInChildren rather than GetComponent.
        Child(manager, typeof(ClientToServer), typeof(ClientToMasterServer), typeof(Commands), typeof(ObjectDotPool),
            typeof(NewFoodPool), typeof(ColorQuadPool), typeof(SnakeFoodPool));
        // Each pool receives a prefab that carries the components it instantiates, and the prefab
        // is named after what it holds.
        Set(manager.GetComponent<SoundManager>(), "soundPlayerPrefab", Prefab("SoundPlayer", typeof(AudioSource), typeof(SoundPlayer)));
        Set(manager.GetComponentInChildren<ObjectDotPool>(), "dotPrefab", DotPrefab());
        Set(manager.GetComponentInChildren<NewFoodPool>(), "foodPrefab", Prefab("Food", typeof(MeshRenderer), typeof(ObjectFood)));
        Set(manager.GetComponentInChildren<ColorQuadPool>(), "colorQuadPrefab", Prefab("ColorQuad", typeof(MeshRenderer), typeof(ColorQuad)));
        Set(manager.GetComponentInChildren<SnakeFoodPool>(), "snakeFoodPrefab", Prefab("SnakeFood", typeof(MeshRenderer), typeof(SnakeFood)));

        // The interface kept across scenes: popups, the game's summary with its respawn window, achievement notices.
        GameObject ui = new GameObject("UI", typeof(Canvas), typeof(UIDontDestroyOnLoad));
        Child(ui, typeof(UIPopup), typeof(UISummary), typeof(UIAchievementNotification), typeof(RespawnWindow));
        UISummary summary = In<UISummary>(ui);
        // SummaryContainer is a public field, so it is assigned directly; it is then hidden so
        // that the summary starts closed.
        summary.SummaryContainer = Child<RectTransform>(summary.gameObject, "SummaryContainer").gameObject;
        summary.SummaryContainer.SetActive(false);
        In<RespawnWindow>(ui).gameObject.SetActive(false);
        new GameObject("NotificationManager", typeof(NotificationManager));
        new GameObject("PushwooshNotification", typeof(PushwooshNotification));
        // The menu camera and the event system are root objects of their own, outside both
        // canvases.
        new GameObject("Main Camera", typeof(Camera), typeof(MenuCamera));
        new GameObject("EventSystem", typeof(EventSystem));
        GameObject canvas = new GameObject("Canvas", typeof(Canvas));
        // Every Menu script starts as a direct child of the canvas. Lines further down move two of
        // them under AccountPanel and hide most of the panels.
        Child(canvas, Menu);
        Set(In<MasterServerClient>(canvas), "roomButton",
            Prefab("RoomButton", typeof(Image), typeof(Button), typeof(RoomButtonBehaviour)));
        // Each list gets one blank clip per enum name, ordered by the enum's values, as
        // Enum.GetNames returns them.
        Set(manager.GetComponent<SoundManager>(), "sounds", Clips(typeof(SoundManager.Sound)));
        Set(manager.GetComponent<SoundManager>(), "musicTracks", Clips(typeof(SoundManager.Music)));
        // Many names these children after the type plus an index, from ShopTab0 to ShopTab5, and
        // each child is given an Image.
        List<ShopTab> tabs = Many<ShopTab>(In<ShopWindow>(canvas).gameObject, 6);
        tabs.ForEach(tab => tab.gameObject.AddComponent<Image>());
        Set(In<ShopWindow>(canvas), "tabs", tabs);
        // Each tab's list sits in a scroll view of its own, which the tab shows and hides.
        Set(In<ShopWindow>(canvas), "itemsScrollViews",
            Many<GameObject>(In<ShopWindow>(canvas).gameObject, 6).Select(view => Child<ShopItemScrollView>(view, "list").gameObject).ToList());
        // The three tutorial pages are Image children, handed over as an array because that is the
        // field's type.
        List<Image> pages = Many<Image>(In<HowToMenu>(canvas).gameObject, 3);
        Set(In<HowToMenu>(canvas), "tutorialImages", pages.ToArray());
        // HowToMenu shows the first page; the others start hidden.
        pages.Skip(1).ToList().ForEach(page => page.gameObject.SetActive(false));
        Set(In<AwesomeStatisticsScroll>(canvas), "statisticColumnPrefab", Prefab("StatisticColumn", typeof(StatisticColumn)));
        // The prefab is filled in by the callback: its root gets a SingleAchievementScript whose
        // achievementImage points at a child that carries an Image and a Button.
        Set(In<AchievementsHandler>(canvas), "singleAchievementPrefab", Engine.Prefab("SingleAchievement", root =>
        {
            GameObject image = new GameObject("achievementImage", typeof(Image), typeof(Button));
            image.transform.SetParent(root.transform);
            Set(root.AddComponent<SingleAchievementScript>(), "achievementImage", image.GetComponent<Image>());
        }));
        // Both lists move under AccountPanel, so hiding or showing the stats panel hides or shows
        // them with it.
        In<AwesomeStatisticsScroll>(canvas).transform.SetParent(In<AccountPanel>(canvas).transform);
        In<AchievementsHandler>(canvas).transform.SetParent(In<AccountPanel>(canvas).transform);
        // The menu's panels, which Navigation shows one at a time; each script sits on its panel.
        Navigation navigation = In<Navigation>(canvas);
        MasterServerClient menu = In<MasterServerClient>(canvas);
        // Because of the chained assignment, one "mainMenu" object serves as both Navigation's
        // main menu and MasterServerClient's menu panel.
        navigation.mainMenu = menu.menuPanel = Child<RectTransform>(canvas, "mainMenu").gameObject;
        navigation.shop = In<ShopWindow>(canvas).gameObject;
        navigation.stats = In<AccountPanel>(canvas).gameObject;
        navigation.moreSettings = In<MoreSettingsPanel>(canvas).gameObject;
        navigation.tutorial = In<HowToMenu>(canvas).gameObject;
        navigation.loginWindow = In<LoginMenuScript>(canvas).gameObject;
        navigation.registerWindow = In<RegisterMenuScript>(canvas).gameObject;
        navigation.changeWindow = In<ChangeDetailsScript>(canvas).gameObject;
        // Every panel except the main menu starts hidden.
        foreach (GameObject panel in new[] { navigation.shop, navigation.stats, navigation.moreSettings, navigation.tutorial,
            navigation.loginWindow, navigation.registerWindow, navigation.changeWindow })
            panel.SetActive(false);

        // Each list holds one element. The two button lists each create a child named Button0
        // under the same panel, so both buttons carry that name.
        DotPanel dots = In<DotPanel>(canvas);
        Set(dots, "dotPanel", Many<Text>(dots.gameObject, 1));
        Set(dots, "listButtonUse", Many<Button>(dots.gameObject, 1));
        Set(dots, "listButtonBuyIt", Many<Button>(dots.gameObject, 1));
        // namePremiumItem holds only the skin category.
        Set(dots, "namePremiumItem", new List<string> { ItemManager.SKIN_CATEGORY_PARAM });

        ShopWindow shop = In<ShopWindow>(canvas);
        // Each slot name builds both the field name and the prefab name. For example, "regular"
        // sets regularShopItemPrefab to a prefab named regularShopItem, and all six carry
        // ShopItem.
        foreach (string slot in new[] { "regular", "special", "skinRegular", "premiumSkin", "specialSkin", "randomSkin" })
            Set(shop, slot + "ShopItemPrefab", Prefab(slot + "ShopItem", typeof(ShopItem)));
        Set(shop, "lockedShopItemPrefab", Prefab("LockedShopItem", typeof(LockedShopItem)));
        Set(shop, "skinShopItemPrefab", Prefab("SkinShopItem", typeof(SkinShopItem)));
        Set(shop, "getSkinShopItemPrefab", Prefab("GetSkinShopItem", typeof(GetSkinShopItem)));
        Set(shop, "rewardAdShopItemPrefab", Prefab("RewardAdShopItem", typeof(RewardAdItem)));
        Set(shop, "bonusShopItemPrefab", Prefab("BonusShopItem", typeof(BonusShopItem)));
        Set(shop, "loginShopItemPrefab", Prefab("LoginShopItem", typeof(LoginRewardItem)));
        Set(shop, "premiumHornPrefab", Prefab("PremiumHorn", typeof(PremiumHorn)));
        PromotionPopup promotion = In<PromotionPopup>(canvas);
        // The chained assignment makes both text fields share one array holding a single empty
        // string, and the image list holds one blank sprite.
        promotion.descriptionTexts = promotion.headlineTexts = new[] { "" };
        promotion.imagesOfStuffWeAreWorkingOn = new[] { new Sprite() };
        // Windows and popups the scene keeps hidden until the code shows them.
        foreach (Type hidden in new[] { typeof(PromotionPopup), typeof(RateUsPopup), typeof(RateQuestionPopup), typeof(RateQuestionDescription),
            typeof(MessageWindow), typeof(MessageFromServerWindow), typeof(BuyResponseWindow), typeof(JoinRoomByPort) })
            canvas.GetComponentsInChildren<MonoBehaviour>().First(b => b.GetType() == hidden).gameObject.SetActive(false);
        // These are the two components that DemoDotScript's Companions entry also lists.
        In<DemoDotScript>(canvas).gameObject.AddComponent<MeshRenderer>();
        In<DemoDotScript>(canvas).gameObject.AddComponent<BallMaterialFitToScene>();
    }

    /// <summary>
    /// A list of n: blank assets, or children of the owner carrying the component (GameObjects for GameObject).
    /// </summary>
    static List<T> Many<T>(GameObject owner, int n) where T : UnityEngine.Object
    {
        // Two cases: a T that is neither a Component nor a GameObject is created directly, with no
        // object under the owner; any other T gets a child of the owner. For example,
        // Many<Text>(panel, 3) makes children Text0, Text1 and Text2.
        List<T> list = new List<T>();
        for (int i = 0; i < n; i++)
        {
            if (!typeof(Component).IsAssignableFrom(typeof(T)) && typeof(T) != typeof(GameObject))
            {
                // Passing true lets Activator use a non-public parameterless constructor.
                list.Add((T)Activator.CreateInstance(typeof(T), true));
                continue;
            }
            GameObject child = new GameObject(typeof(T).Name + i);
            child.transform.SetParent(owner.transform);
            // For GameObject the child itself is the item; for a component type the component is
            // added to the child and returned.
            list.Add(typeof(T) == typeof(GameObject) ? (T)(object)child : (T)(object)child.AddComponent(typeof(T)));
        }
        return list;
    }

    /// <summary>A cell: its shape child carries the material, and its name label is a prefab of its own.</summary>
    static GameObject DotPrefab()
    {
        // The label prefab is made once, outside the callback, and stored in the dot root's
        // FollowAnotherObject.textGameobjectForBall.
        GameObject label = Prefab("DotName", typeof(Text));
        return Engine.Prefab("ShapeObjectWithoutControllsIntegrated", root =>
        {
            root.AddComponent<FollowAnotherObject>().textGameobjectForBall = label;
            // The shape child holds BallMaterialFitToScene, and the root is left inactive.
            new GameObject("Shape", typeof(BallMaterialFitToScene)).transform.SetParent(root.transform);
            root.SetActive(false);
        });
    }

    /// <summary>
    /// Builds the camera, a separate PlayerNames canvas and the game canvas with the Game scripts.
    /// It then wires the chat, the prefabs, the leaderboards and the settings texts, and hides the
    /// settings panel and progress bar last.
    /// </summary>
    static void BuildGame()
    {
        // The Camera read on the next line is not among the types given here; ObjectCamera's
        // Companions entry lists Camera, Fisheye and MotionBlur.
        GameObject camera = new GameObject("Main Camera", typeof(ObjectCamera));
        // An orthographic size of 10 shows 10 world units from the centre of the view to its top
        // edge.
        camera.GetComponent<Camera>().orthographicSize = 10f;
        new GameObject("PlayerNames", typeof(Canvas));
        GameObject canvas = new GameObject("Canvas", typeof(Canvas));
        Child(canvas, Game);
        // The chat's field and log sit on the canvas; MultiplayerController hides the chat's own object.
        UIChat chat = canvas.GetComponentInChildren<UIChat>();
        // These three are new children of the canvas, not of UIChat's own object, and are assigned
        // directly because the fields are public.
        chat.textChat = Child<Text>(canvas, "textChat");
        chat.infoText = Child<Text>(canvas, "infoText");
        chat.inputChat = Child<InputField>(canvas, "inputChat");
        Set(canvas.GetComponentInChildren<SnakesManager>(), "snakePrefab", Prefab("Snake", typeof(Snake)));
        Set(canvas.GetComponentInChildren<RadarObjectPool>(), "radarDotPrefab", Prefab("RadarDot", typeof(RadarBlipScript)));
        MultiplayerController controller = canvas.GetComponentInChildren<MultiplayerController>();
        // For example, this call makes a panel named leaderboardPanel carrying Leaderboard, fills
        // each of its public List<Text> fields with 11 labels, Text0 to Text10, and puts the panel
        // or the script into the controller's leaderboardPanel field.
        Board(canvas, controller, "leaderboardPanel", typeof(Leaderboard), 11);
        Board(canvas, controller, "teamLeaderboardPanel", typeof(TeamLeaderboard), 3);
        Board(canvas, controller, "snakeLeaderboard", typeof(SnakeLeaderboard), 11);
        Board(canvas, controller, "soccerLeaderboard", typeof(SoccerLeaderboard), 5);
        Board(canvas, controller, "payloadLeaderboard", typeof(PayloadLeaderboard), 5);
        Board(canvas, controller, "ctfLeaderboard", typeof(CTFLeaderboard), 5);
        Board(canvas, controller, "dominationLeaderboard", typeof(DominationLeaderboard), 3);
        Board(canvas, controller, "diepLeaderboard", typeof(DiepLeaderboard), 11);
        // Six particle prefabs are created, named ParticleEffect0 to ParticleEffect5, each holding
        // only a ParticleSystem.
        canvas.GetComponentInChildren<PowerupManager>().particleEffects =
            Enumerable.Range(0, 6).Select(i => Prefab("ParticleEffect" + i, typeof(ParticleSystem))).ToArray();
        // The radar shows with the radar setting and item (UISettings).
        Set(canvas.GetComponentInChildren<UISettings>(), "radar", canvas.GetComponentInChildren<RadarObjectPool>().gameObject);
        CustomTeam parties = canvas.GetComponentInChildren<CustomTeam>();
        // CustomTeam's fields are public, so they are assigned directly, while YourTeam's is set
        // through reflection.
        parties.playerListButton = Prefab("PlayerListButton", typeof(PlayerListButton));
        parties.playerJoinTeamButton = Prefab("PlayerJoinTeamButton", typeof(PlayerJoinTeamButon));
        Set(canvas.GetComponentInChildren<YourTeam>(), "playerTeam", Prefab("PlayerInTeam", typeof(PlayerInTeam)));
        ObjectGrid grid = canvas.GetComponentInChildren<ObjectGrid>();
        foreach (string half in new[] { "leftGrid", "rightGrid" })
        {
            // Each half is a child named after the ObjectGrid field it fills; it is hidden after
            // it is set.
            GameObject part = Child<MeshRenderer>(grid.gameObject, half).gameObject;
            Set(grid, half, part);
            part.SetActive(false);
        }
        // The dimming's fade animation ends with its event.
        canvas.GetComponentInChildren<UIDimmingEffect>().gameObject.AddComponent<Animator>().eventFunction = "OnFadeComplete";
        // One ping text, which UIPing writes, and one FPS text, which FpsText writes; both settings panels show and hide them.
        Text ping = Child<Text>(canvas, "pingText"), fps = Child<Text>(canvas, "fpsText");
        // The same two Text objects are given to UIPing, to FpsText and to both settings panels,
        // so all of them point at one ping label and one FPS label.
        canvas.GetComponentInChildren<UIPing>().textPing = ping;
        fps.gameObject.AddComponent<FpsText>();
        foreach (MonoBehaviour settings in new MonoBehaviour[] { canvas.GetComponentInChildren<UISettings>(), canvas.GetComponentInChildren<MenuSettingsPanel>() })
        {
            Set(settings, "pingText", ping);
            Set(settings, "fpsText", fps);
        }
        // The in-game settings, shown from the in-game menu.
        canvas.GetComponentInChildren<MenuSettingsPanel>().gameObject.SetActive(false);
        // Shown only while a powerup's effect runs.
        Child(canvas, typeof(ProgressBar));
        // The bar is looked up on the canvas right after Child adds it, and only then hidden.
        canvas.GetComponentInChildren<ProgressBar>().gameObject.SetActive(false);
    }

    /// <summary>
    /// A mode's leaderboard on a panel of its own, each list of labels it has filled, handed to the controller's field
    /// of that name (the panel or the script, as the field holds).
    /// </summary>
    static void Board(GameObject canvas, MultiplayerController controller, string field, Type board, int labels)
    {
        // The panel is named after the controller field it fills and carries the board script.
        GameObject panel = new GameObject(field, board);
        panel.transform.SetParent(canvas.transform);
        Component script = panel.GetComponent(board);
        // Only public instance fields whose type is exactly List<Text> are filled, and each one
        // gets its own new set of labels under the panel.
        foreach (FieldInfo list in board.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => f.FieldType == typeof(List<Text>)))
            list.SetValue(script, Many<Text>(panel, labels));
        // The controller field must be a non-public instance field with the same name; if none
        // exists, GetField returns null and the next line throws.
        FieldInfo target = typeof(MultiplayerController).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
        // A GameObject field receives the panel; a field of any other type receives the board
        // script.
        target.SetValue(controller, target.FieldType == typeof(GameObject) ? (object)panel : script);
    }

    /// <summary>One child of the parent for each script, named after it.</summary>
    static void Child(GameObject parent, params Type[] scripts)
    {
        // Each type gets its own child, so passing the same type twice creates two objects with
        // the same name.
        foreach (Type script in scripts)
        {
            GameObject go = new GameObject(script.Name, script);
            go.transform.SetParent(parent.transform);
        }
    }

    /// <summary>A blank clip for each sound the game names, named after it.</summary>
    static List<AudioClip> Clips(Type names)
    {
        // Enum.GetNames returns the names ordered by their underlying values, and each name
        // becomes the clip's name.
        return Enum.GetNames(names).Select(n => new AudioClip { name = n }).ToList();
    }

    /// <summary>The script in the tree, hidden or not.</summary>
    static T In<T>(GameObject root) { return root.GetComponentsInChildren<T>(true)[0]; }

    /// <summary>
    /// Puts T on the new object through the constructor, parents it under the parent and returns T.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name, typeof(T));
        go.transform.SetParent(parent.transform);
        return go.GetComponent<T>();
    }

    static GameObject Prefab(string name, params Type[] components)
    {
        // The components are added to the prefab root in the order given.
        return Engine.Prefab(name, root =>
        {
            foreach (Type t in components) root.AddComponent(t);
        });
    }

    static void Set(object script, string field, object value)
    {
        // The field is looked up on the script's runtime type, public or not. A private field
        // declared on a base class is not found there; GetField then returns null, and SetValue
        // throws a NullReferenceException.
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
    }
}
