/*
 * Runs the client end to end against local game and master servers, one flow per test. Each test
 * starts the client afresh with Client.Start, acts through typed lines, UI presses or extra
 * RawPlayer sockets, then polls the engine with Client.Until until the client or the servers' own
 * records show the expected result. Server-side setup such as extra rooms, kicks and drops goes
 * through Client.Servers.Command. The servers are built once and shared by every test, so tests
 * that empty the room list or remove an address mapping put it back in a finally block.
 */
using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

/// <summary>
/// The main flow from the start against the stand-in servers: menu, master server, room, game, back.
/// </summary>
public class GameFlowTests
{
    /// <summary>
    /// Picks the first listed room of the given numeric type with an empty password; First throws
    /// when none exists, so a test using it fails outright in that case.
    /// </summary>
    static RoomInfo RoomOf(int type) { return Client.Servers.Master.Rooms.First(r => r.Type == type && r.Password.Length == 0); }

    [Fact]
    public void StartingFindsTheMasterServerThroughTheServerListAndRegistersTheGuest()
    {
        // With its defaults, Start returns only once room buttons exist and the client is logged
        // in, so the checks below see a finished start.
        Client.Start();

        Assert.True(GameManager.GM.serverDatabase.IsInitialized());
        // The server-list address is mapped to the local HTTP server, so the master address the
        // client settles on is the loopback address.
        Assert.Equal("127.0.0.1", ProfilesManager.ip);
        Assert.StartsWith("Guest_", GameManager.GM.playerSettings.accountEmail);
        // Client.Account looks up the server's account under the client's saved email, so this
        // ties the locally stored cid to the one the server issued.
        Assert.Equal(ProfilesManager.cid, Client.Account().Cid);
    }

    [Fact]
    public void TheRoomListShowsAButtonForEveryPlayableRoomAndTheModeScreen()
    {
        Client.Start();

        RoomButtonBehaviour[] buttons = Object.FindObjectsOfType<RoomButtonBehaviour>();
        // Only rooms whose type is among the active room types get a button, so the expected count
        // filters the server's list the same way rather than using its full length.
        Assert.Equal(Client.Servers.Master.Rooms.Count(r => MasterServerCommand.GetActiveRoomTypes().Contains((MasterServerCommand.RoomType)r.Type)), buttons.Length);
        // A type 2 room must show up with SOCCER as its type label.
        Assert.Contains(buttons, b => b.title.text == RoomOf(2).Name && b.type.text == "SOCCER");
        // The mode screen can appear after the list, so this polls rather than checking once.
        Assert.True(Client.Until(() => Client.Find<MasterServerClient>().modeScreen.activeSelf));
    }

    [Fact]
    public void AModeButtonOpensARoomOfThatModeAndEntersTheGame()
    {
        Client.Start();

        // Play sets the nickname to Ann, presses the soccer mode button and waits until the local
        // player is ready.
        Client.Play("StartSoccerMode");

        // Scene 1 is the game; the menu is scene 0, as the later tests that return to the menu
        // check.
        Assert.Equal(1, Engine.CurrentScene);
        Assert.Equal(MasterServerCommand.RoomType.SOCCER, GameManager.GM.CurrentRoom.type);
        Assert.Equal("Ann", GameManager.GM.LocalPlayer.Name);
    }

    [Fact]
    public void AModeButtonPassesOverARoomAlreadyAtItsPlayerLimit()
    {
        // Adds a type 2 room named full to the server, which is expected to be appended, so Last
        // picks it.
        Client.Servers.Command("room full 2");
        RoomInfo full = Client.Servers.Master.Rooms.Last();
        // Fills the room to the soccer player limit with sockets that connect straight to its game
        // path, without going through the client.
        RawPlayer[] players = Enumerable.Range(0, Config.maxPlayersInSoccerRoom)
            .Select(i => new RawPlayer("127.0.0.1:" + Client.GamePort + "/room/" + full.Number, "P" + i, 15f)).ToArray();
        try
        {
            // This wait is not asserted; if the room never fills, the failure shows up instead at
            // the name check below.
            Client.Until(() => full.Game.PlayerCount == Config.maxPlayersInSoccerRoom);
            Client.Start();
            Client.Play("StartSoccerMode");

            Assert.Equal(MasterServerCommand.RoomType.SOCCER, GameManager.GM.CurrentRoom.type);
            // The mode button must have chosen some other soccer room than the full one.
            Assert.NotEqual("full", GameManager.GM.CurrentRoom.name);
        }
        finally
        {
            // Aborts every extra socket even when an assertion fails, so none of them stays open
            // after the test.
            foreach (RawPlayer p in players) p.Dispose();
        }
    }

    [Fact]
    public void ARoomWithAPasswordIsJoinedWithItAndAWrongOneEndsInTheMenu()
    {
        Client.Start();
        // The room is added after the start, so its button only appears on a later refresh of the
        // list, which the next line polls for.
        Client.Servers.Command("room locked 0 pw");
        Assert.True(Client.Until(() => Object.FindObjectsOfType<RoomButtonBehaviour>().Any(b => b.title.text == "locked")));

        Client.Do("press locked");
        Client.Do("RoomPasswordWindow.SetRoomPassword wrong");
        Client.Do("press roomPasswordWindow/join");
        // With the wrong password the client still enters the game scene first, and only then
        // drops back to the menu, for which up to 15 seconds are allowed.
        Assert.True(Client.Until(() => Engine.CurrentScene == 1));
        Assert.True(Client.Until(() => Engine.CurrentScene == 0 && Client.Find<MasterServerClient>() != null, 15f));
        Assert.Equal(4, Client.Servers.Master.Rooms.First(r => r.Name == "locked").Game.Refused);

        Assert.True(Client.Until(() => Object.FindObjectsOfType<RoomButtonBehaviour>().Any(b => b.title.text == "locked")));
        Client.Do("press locked");
        Client.Do("RoomPasswordWindow.SetRoomPassword pw");
        // The typed nickname replaces any earlier name, so the player in the room must be named
        // Zed.
        Client.Do("type nickInputField Zed");
        Client.Do("press roomPasswordWindow/join");
        Assert.True(Client.Until(() => GameManager.GM.IsLocalPlayerReady()));
        Assert.Equal("locked", GameManager.GM.CurrentRoom.name);
        Assert.Equal("Zed", GameManager.GM.LocalPlayer.Name);
    }

    [Fact]
    public void AnEmptyRoomListKeepsConnectingAndReconnectsWithinTenSecondsOfTheEnginesClock()
    {
        MasterServer master = Client.Servers.Master;
        System.Collections.Generic.List<RoomInfo> rooms;
        // The list is copied and cleared under the server's own lock, the same lock the harness
        // takes when it reads server data.
        lock (master.Sync)
        {
            rooms = master.Rooms.ToList();
            master.Rooms.Clear();
        }
        try
        {
            // Start(false) does not wait for room buttons, which never appear while the list is
            // empty.
            Client.Start(false);
            Assert.True(Client.Until(() => GameManager.GM.IsLogged));
            // The number of connections made so far is the baseline for the retry checks.
            int connected = master.Connections;

            // A connect at the start replaces the poll of the one before, so the retry comes ten
            // seconds after the last of them.
            Engine.RunFor(1f);
            // After one second there must still be no new connection.
            Assert.Equal(connected, master.Connections);
            Engine.RunFor(9f);
            // One plus nine seconds of engine time reaches the retry, and up to five more seconds
            // are allowed for the new connection to land.
            Assert.True(Client.Until(() => master.Connections > connected, 5f));
            Assert.True(Client.Find<MasterServerClient>().connectingMessage.activeSelf);
        }
        finally
        {
            // Puts the rooms back under the lock so later tests see the usual list.
            lock (master.Sync) master.Rooms.AddRange(rooms);
        }
    }

    [Fact]
    public void ACreatedRoomIsOpenedWithItsNameAndType()
    {
        Client.Start();
        // The room type is chosen in the dropdown before the name is set and the room is created.
        Client.Do("DropdownList.Choose PAINT");

        Client.Do("MasterServerClient.SetRoomName my room");
        Client.Do("MasterServerClient.CreateRoom");

        Assert.True(Client.Until(() => GameManager.GM.IsLocalPlayerReady()));
        Assert.Equal("my room", GameManager.GM.CurrentRoom.name);
        Assert.Equal(MasterServerCommand.RoomType.PAINT, GameManager.GM.CurrentRoom.type);
    }

    [Fact]
    public void AMasterServerTypedByAddressIsJoined()
    {
        Client.Start();
        int before = Client.Servers.Master.Connections;
        // Keeps the mapping of the default master address and removes it, so the master can be
        // reached only through the typed address.
        string mapped = StubSettings.Addresses["ws://master.gameserver.example:8010"];
        StubSettings.Addresses.Remove("ws://master.gameserver.example:8010");
        try
        {
            // The typed address is host and port of the master server on loopback.
            Client.Do("JoinRoomByPort.SetIp 127.0.0.1:" + Client.MasterPort);
            Client.Do("JoinRoomByPort.JoinRoomFromPort");

            Assert.True(Client.Until(() => Client.Servers.Master.Connections > before && GameManager.GM.IsLogged));
        }
        finally
        {
            // The mapping is only set when the servers are first built, so it must be put back
            // here for the tests that follow.
            StubSettings.Addresses["ws://master.gameserver.example:8010"] = mapped;
        }
    }

    [Fact]
    public void EnteringTheGameShowsTheCellsWhereTheServerPutsThemWithNamesAndTheCameraOnThem()
    {
        Client.Start();
        Client.Play("StartFFAMode");
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bea", 20f))
        {
            // Waits until the other player has one cell and the client lists both players.
            Assert.True(Client.Until(() => bob.Cells.Length == 1 && GameManager.GM.MultiplayerController.GetActivePlayerList().Count == 2));
            Client.Wait(0.3f);
            // A cell under 10 units from the server's place eases there at up to 7 units a second.
            ObjectDot bobsCell = Object.FindObjectsOfType<ObjectDot>().First(d => d.Parent != null && d.Parent.Name == "Bea");
            // Compares the drawn cell with the position the other player last got from the server,
            // x and y from Cells, allowing two units and two seconds.
            Assert.True(Client.Until(() => Vector2.Distance(bobsCell.transform.position, new Vector2(bob.Cells[0][0], bob.Cells[0][1])) < 2f, 2f));
            Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.text == "Bea (Lv 1)");
            Vector2 local = GameManager.GM.LocalPlayer.CenterOfMass();
            // The camera must sit within one unit of the local cells' centre of mass.
            Assert.InRange(Vector2.Distance(Camera.main.transform.position, local), 0f, 1f);
        }
    }

    [Fact]
    public void TheJoystickSteersTheCellWhichEatsFoodAndSplitsAndEjects()
    {
        Client.Start();
        // Premium respawn and its mass are set before Play, so they are already in place for the
        // spawn that Play waits for.
        GameManager.GM.isPremiumRespawn = true;
        GameManager.GM.premiumMass = 100f;
        Client.Play("StartFFAMode");
        Vector2 start = GameManager.GM.LocalPlayer.CenterOfMass();
        // Baseline of the session food count, compared after the cell has moved.
        float foodEaten = ProfilesManager.statistics.GetSessionValue(StatisticsManager.Type.FOOD_EATEN);

        // Steers right when the cell's x is below 64 and left otherwise; a cell at x 20 gets
        // "joystick 1 0".
        Client.Do(start.x < 64 ? "joystick 1 0" : "joystick -1 0");
        Client.Wait(2f);
        // Two seconds of steering must move the cell more than five units along x.
        Assert.True(Mathf.Abs(GameManager.GM.LocalPlayer.CenterOfMass().x - start.x) > 5f);
        Assert.True(Client.Until(() => ProfilesManager.statistics.GetSessionValue(StatisticsManager.Type.FOOD_EATEN) > foodEaten));

        Client.Do("press splitButtonHandler");
        // Splitting must leave the local player with exactly two cells.
        Assert.True(Client.Until(() => GameManager.GM.LocalPlayer.Dots.Count == 2));
        Client.Do("press ejectButtonHandler");
        // The ejected mass must show up as a food dot.
        Assert.True(Client.Until(() => Object.FindObjectsOfType<ObjectDot>().Any(d => d.IsFood)));
    }

    [Fact]
    public void ACellEatsAnotherPlayersSmallerCellAndCountsIt()
    {
        Client.Start();
        GameManager.GM.isPremiumRespawn = true;
        // The local cell starts at 200 mass against the other player's 15, so the local cell is
        // the one that can eat.
        GameManager.GM.premiumMass = 200f;
        Client.Play("StartFFAMode");
        float cellsEaten = ProfilesManager.statistics.GetSessionValue(StatisticsManager.Type.CELLS_EATEN);
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 15f))
        {
            Assert.True(Client.Until(() => bob.Cells.Length == 1));
            // Each poll steers the other player onto the local centre of mass again, for up to 15
            // seconds, until the cells-eaten count rises.
            Assert.True(Client.Until(() =>
            {
                Vector2 me = GameManager.GM.LocalPlayer.CenterOfMass();
                bob.Steer(me.x, me.y);
                return ProfilesManager.statistics.GetSessionValue(StatisticsManager.Type.CELLS_EATEN) > cellsEaten;
            }, 15f));
            // The other player's only cell is gone from the updates it receives.
            Assert.True(Client.Until(() => bob.Cells.Length == 0));
        }
    }

    [Fact]
    public void ChatReachesEveryPlayerAndThePingIsShown()
    {
        Client.Start();
        Client.Play("StartFFAMode");
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 15f))
        {
            // The other player's Id is set once the server's join reply carries its secret; this
            // wait is not asserted.
            Client.Until(() => bob.Id != -1);
            // Opens the chat input through its property setter before text is typed into it.
            Client.Do("UIChat.set_InputChatVisible true");
            Client.Do("type inputChat hello all");

            // The other socket must receive the message as sender name, colon, text.
            Assert.True(Client.Until(() => bob.Chat.Contains("Ann: hello all")));
            // After sending, the chat input is gone and the message is shown in some Text.
            Assert.True(Client.Until(() => Client.Find<UIChat>() == null && Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text.Contains("Ann: hello all"))));

            // Two messages arriving in one frame are both shown.
            bob.Say("one");
            bob.Say("two");
            // Sleeping the thread instead of stepping the engine lets both messages reach the
            // client's socket before its next frame runs.
            System.Threading.Thread.Sleep(300);
            Assert.True(Client.Until(() => Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text.Contains("Bob: one") && t.text.Contains("Bob: two"))));
            // The ping label is any text ending in " ms".
            Assert.True(Client.Until(() => Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text.EndsWith(" ms"))));
        }
    }

    [Fact]
    public void TheFfaLeaderboardListsThePlayersByMass()
    {
        Client.Start();
        GameManager.GM.isPremiumRespawn = true;
        GameManager.GM.premiumMass = 200f;
        Client.Play("StartFFAMode");
        // Neither cell is 1.25 times the other, so neither eats the other where they meet.
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 230f))
        {
            Leaderboard board = Client.Find<Leaderboard>();
            // Ann at 200 is below Bob at 230, so Ann must be listed second.
            Assert.True(Client.Until(() => board.playerLabel[1].text.StartsWith("2. Ann")));
            // Bob's line starts with his rank, name and a mass beginning with 2.
            Assert.StartsWith("1. Bob: 2", board.playerLabel[0].text);
        }
    }

    [Fact]
    public void DeathShowsTheSummaryThenRespawnsOnTheSameLinkAndBackGoesToTheMenu()
    {
        Client.Start();
        Client.Play("StartFFAMode");
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 400f))
        {
            // Chased keeps steering the 400 mass cell at the local cells for up to 20 seconds
            // until the summary shows.
            Assert.True(Client.Chased(bob, Client.SummaryShown));
            int localId = GameManager.GM.LocalPlayer.Id;

            Client.Do("press ButtonContinue");
            Client.Do("press defaultRespawnButton");
            Assert.True(Client.Until(() => GameManager.GM.IsLocalPlayerReady()));
            // The same player id after the respawn shows the same link was used, not a new join.
            Assert.Equal(localId, GameManager.GM.LocalPlayer.Id);

            Client.Do("UIMenuInGame.OnButtonBackToMenu");
            Assert.True(Client.Until(() => Engine.CurrentScene == 0 && Client.Find<MasterServerClient>() != null));
        }
    }

    [Fact]
    public void AKickReturnsToTheMenuWithItsReasonAndADroppedLinkToo()
    {
        Client.Start();
        Client.Play("StartFFAMode");
        // The room is found by the player named Ann, since the kick command needs its room number.
        RoomInfo room = Client.Servers.Master.Rooms.First(r => r.Game.Players.Any(p => p.Name == "Ann"));
        int id = GameManager.GM.LocalPlayer.Id;

        // The words after the id are the kick reason, which the menu must then show.
        Client.Servers.Command("kick " + room.Number + " " + id + " too fast");

        Assert.True(Client.Until(() => Engine.CurrentScene == 0 && Client.Find<MasterServerClient>() != null));
        Assert.True(Client.Until(() => Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text.Contains("too fast"))));

        // The mode screen has to be shown before Play can press a mode button; this wait is not
        // asserted.
        Client.Until(() => Client.Find<MasterServerClient>().modeScreen.activeSelf);
        Client.Play("StartFFAMode");
        // The id is read again because the rejoin may have given the local player a new one.
        Client.Servers.Command("drop " + room.Number + " " + GameManager.GM.LocalPlayer.Id);
        Assert.True(Client.Until(() => Engine.CurrentScene == 0 && Client.Find<MasterServerClient>() != null));
    }

    [Fact]
    public void ALinkOpenedRightAfterAForcedCloseIsKeptWhenTheOldOneReportsItsClose()
    {
        Client.Start();
        Client.Play("StartFFAMode");
        ClientToServer link = GameManager.GM.clientToServer;

        // Closes the link by force and at once connects the same object to the same room again.
        link.ForceClose();
        link.Connect(GameManager.GM.MultiplayerController, "ws://" + GameManager.GM.CurrentRoom.IP);
        // One second gives the old socket time to report its close before the checks run.
        Client.Wait(1f);

        Assert.Equal(1, Engine.CurrentScene);
        Assert.True(link.IsConnected());
    }
}
