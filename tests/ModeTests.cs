/*
 * Checks each game mode's screens, and the in-game features layered on them, from a fresh client
 * start. A test enters a mode with Client.Play or the room dropdown, then drives the game server
 * with commands such as goal, effect, doteffect and powerup, aimed at the room holding the local
 * player and at its player or cell id. Extra RawPlayer sockets act as other players for team,
 * party, ban and death flows. The frames they receive, read through Of, confirm what the server
 * relayed. Shows and MyRoom are small lookups used across the tests.
 */
using System.Linq;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Game modes, parties, powerups, radar and the admin view, from the start against the stand-in servers.
/// </summary>
public class ModeTests
{
    /// <summary>
    /// Scans every active Text for the given substring.
    /// </summary>
    static bool Shows(string text) { return Object.FindObjectsOfType<Text>().Any(t => t.text.Contains(text)); }

    /// <summary>
    /// Matches server-side players by their secret against the client's cid; RawPlayer sockets join
    /// with their own random secrets, so only the local client's room matches, and First throws if
    /// it is not listed.
    /// </summary>
    static RoomInfo MyRoom() { return Client.Servers.Master.Rooms.First(r => r.Game.Players.Any(p => p.Secret == ProfilesManager.cid)); }

    [Fact]
    public void TeamRoomsShowTheTeamsOnTheirLeaderboard()
    {
        Client.Start();
        Client.Play("StartTeamMode");

        Assert.Equal(MasterServerCommand.RoomType.MINI_TEAMS, GameManager.GM.CurrentRoom.type);
        Assert.True(Client.Until(() => Client.Find<TeamLeaderboard>() != null && Shows("Red team")));
        // A team whose only player leaves is no longer shown.
        TeamLeaderboard board = Client.Find<TeamLeaderboard>();
        // The using block covers only the next assertion, so Bob's socket is aborted as soon as he
        // is shown.
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 15f))
            Assert.True(Client.Until(() => board.teamsPlayersTexts.Any(t => t.text.Contains("Bob"))));
        // Once Bob's socket is gone, his name must disappear from the team texts.
        Assert.True(Client.Until(() => !board.teamsPlayersTexts.Any(t => t.text.Contains("Bob"))));
        // FindObjectsOfTypeAll also finds inactive objects, which is needed to check that the
        // ordinary leaderboard panel is switched off.
        Assert.False(Resources.FindObjectsOfTypeAll<Leaderboard>().First(l => l.gameObject.name == "leaderboardPanel").gameObject.activeSelf);
    }

    [Fact]
    public void APartyIsCreatedJoinedByInvitationAndByRequestAndLeft()
    {
        Client.Start();
        Client.Play("StartFFAMode");
        MultiplayerController controller = GameManager.GM.MultiplayerController;
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 15f))
        using (RawPlayer cid = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Cid", 15f))
        {
            // Waits until both extra players have ids and the client knows the second one; this
            // wait is not asserted.
            Client.Until(() => bob.Id != -1 && cid.Id != -1 && controller.PlayerList.ContainsKey(cid.Id));
            controller.TeamCreate("reds");
            Assert.True(Client.Until(() => bob.Of(28).Length == 1));
            // Each Of call builds new Message objects, so Int reads the first body field, here the
            // new team's id.
            int team = bob.Of(28)[0].Int();

            controller.TeamInvite(bob.Id);
            Assert.True(Client.Until(() => bob.Of(29).Length == 1));
            // Bob answers the invitation with frame 30 carrying the team id.
            bob.Send(new Frame(30).Int(team));
            Assert.True(Client.Until(() => controller.partyList[team].PlayerList.Any(p => p.playerId == bob.Id)));

            // Cid sends the same frame without an invitation, which reaches the client as a join
            // request to accept.
            cid.Send(new Frame(30).Int(team));
            Assert.True(Client.Until(() => Shows("Team join request Cid")));
            Client.Do("CloadInv.Accept");
            Assert.True(Client.Until(() => controller.partyList[team].PlayerList.Any(p => p.playerId == cid.Id)));

            controller.LeaveTeam(GameManager.GM.LocalPlayer.Id);
            int me = GameManager.GM.LocalPlayer.Id;
            // Bob must get a message 32 whose first field is the local id; the failure text lists
            // what Bob did receive.
            Assert.True(Client.Until(() => bob.Of(32).Any(m => m.Int() == me)), "kicks " + string.Join(",", bob.Of(32).Select(m => m.Int())) + " me " + me + " frames " + string.Join(",", bob.Frames.Select(f => new Message(f).Id).Distinct()));
        }
    }

    [Fact]
    public void SoccerShowsTheBallWithItsArrowAndAGoalForEachTeam()
    {
        Client.Start();
        Client.Play("StartSoccerMode");
        // Soccer needs two COLUMN dots, one goal per team, and a BALL dot.
        Assert.True(Client.Until(() => Object.FindObjectsOfType<ObjectDot>().Count(d => d.Type == NewDotData.DotType.COLUMN) == 2
            && Object.FindObjectsOfType<ObjectDot>().Any(d => d.Type == NewDotData.DotType.BALL)));
        // The arrow is looked up including inactive objects and must have picked up the ball.
        Assert.True(Client.Until(() => Resources.FindObjectsOfTypeAll<SoccerArrow>()[0].HasSoccerDot()));
        int me = GameManager.GM.LocalPlayer.Id, team = GameManager.GM.LocalPlayer.TeamId;

        Client.Servers.Command("goal " + MyRoom().Number + " " + me + " " + team);
        Assert.True(Client.Until(() => Shows("Goal Ann")));
        // Team ids are 0 and 1 here, so 1 - team names the other side and the goal counts as an
        // own goal.
        Client.Servers.Command("goal " + MyRoom().Number + " " + me + " " + (1 - team));
        Assert.True(Client.Until(() => Shows("Own goal Ann")));
        // Both the goal and the own goal list Ann among the shooters.
        Assert.Equal(2, Client.Find<SoccerLeaderboard>().shooters.Count(t => t.text.Contains("Ann")));
    }

    [Fact]
    public void PayloadShowsItsZonesAndBombsAndCountsAGoal()
    {
        Client.Start();
        Client.Play("StartPayloadMode");
        Assert.True(Client.Until(() => GameObject.Find("bombQuad0") != null && GameObject.Find("bombQuad1") != null));
        // Payload shows two BALL dots, the bombs.
        Assert.True(Client.Until(() => Object.FindObjectsOfType<ObjectDot>().Count(d => d.Type == NewDotData.DotType.BALL) == 2));

        // A goal credited to team 1 is expected to be announced for the red team.
        Client.Servers.Command("goal " + MyRoom().Number + " " + GameManager.GM.LocalPlayer.Id + " 1");

        Assert.True(Client.Until(() => Client.Find<PayloadLeaderboard>().shooters[0].text == "RED TEAM BOOM" && Shows("Red team scores")));
    }

    [Fact]
    public void PaintColoursTheTilesAndCountsThemByZone()
    {
        Client.Start();
        Client.Play("StartPaintMode");

        Assert.True(Client.Until(() => Object.FindObjectsOfType<ColorQuad>().Length > 0));
        // Area 0 must already count at least one coloured tile of either side.
        Assert.True(GameManager.GM.colorQuads.GetArea(0).blueQuads + GameManager.GM.colorQuads.GetArea(0).redQuads > 0);
        Assert.True(Client.Until(() => Shows("Zone 1:")));
    }

    [Fact]
    public void SlitherDrawsTheSnakesAndTheirFoodAndRanksThem()
    {
        Client.Start();
        Client.Play("StartSlitherMode");

        Assert.True(Client.Until(() => GameManager.GM.LocalSnake != null));
        Assert.True(Object.FindObjectsOfType<SnakeFood>().Length > 0);
        // The mass the server sends, not the 0 of a snake just built.
        Assert.True(Client.Until(() => Object.FindObjectsOfType<Text>().Any(t => System.Text.RegularExpressions.Regex.IsMatch(t.text, @"^1\. Ann: [1-9]"))));
    }

    [Fact]
    public void CaptureTheFlagShowsTheFlagsTheTakenNoticeAndCountsACapture()
    {
        Client.Start();
        Client.Play("StartCTFMode");
        // The two flags are drawn as BALL dots.
        Assert.True(Client.Until(() => Object.FindObjectsOfType<ObjectDot>().Count(d => d.Type == NewDotData.DotType.BALL) == 2));
        int me = GameManager.GM.LocalPlayer.Id;

        Client.Servers.Command("effect " + MyRoom().Number + " " + me + " 7 30");
        Assert.True(Client.Until(() => GameManager.GM.LocalPlayer.ActivePowerupEffect == PowerupManager.PowerupType.FLAG && Shows("flag taken")));
        // A goal for team 0 is expected to be announced for the blue team.
        Client.Servers.Command("goal " + MyRoom().Number + " " + me + " 0");
        Assert.True(Client.Until(() => Client.Find<CTFLeaderboard>().shooters[0].text == "BLUE TEAM BOOM"));
    }

    [Fact]
    public void DiepRoomsHaveTheirLeaderboard()
    {
        Client.Start();
        // Adds a type 6 room named arena, then enters it through the dropdown and PlayGame instead
        // of the mode screen.
        Client.Servers.Command("room arena 6");
        Client.Do("GameManager.SetPlayerName Ann");
        Client.Do("DropdownList.Choose DIEP");
        Client.Do("EntryPoint.PlayGame");
        Assert.True(Client.Until(() => GameManager.GM.IsLocalPlayerReady()));

        Assert.Equal(MasterServerCommand.RoomType.DIEP, GameManager.GM.CurrentRoom.type);
        Assert.NotNull(Client.Find<DiepLeaderboard>());
        Assert.True(Client.Until(() => Client.Find<DiepLeaderboard>().playerLabel[0].text.StartsWith("1. Ann")));
    }

    [Fact]
    public void APowerupIsShownUsedAndTheHornIsLimited()
    {
        Client.Start();
        Client.Play("StartFFAMode");
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 15f))
        {
            Client.Until(() => bob.Id != -1);
            // Gives the local player a powerup that must show up as the shield.
            Client.Servers.Command("powerup " + MyRoom().Number + " " + GameManager.GM.LocalPlayer.Id + " 3");
            Assert.True(Client.Until(() => Client.Find<Powerup>() != null && Client.Find<Powerup>().powerupName.text == "Powerup shield"));

            Client.Do("press powerupButtonHandler");
            Assert.True(Client.Until(() => GameManager.GM.LocalPlayer.ActivePowerupEffect == PowerupManager.PowerupType.SHIELD));
            // A sound plays only on a free sound player: the button's tick and the shield's sound end first.
            Client.Wait(1f);

            // Four presses, each followed by an extra 0.02 second step.
            for (int i = 0; i < 4; i++)
            {
                Client.Do("press powerupButtonHandler");
                Engine.Step(0.02f);
            }
            // The shield and two horns reach Bob; no third horn follows.
            Assert.True(Client.Until(() => bob.Of(17).Length >= 3));
            Client.Wait(0.5f);
            // Half a second later the count must still be three, so the last presses sent nothing
            // more.
            Assert.Equal(3, bob.Of(17).Length);
            // The sound log must include the one named default.
            Assert.Contains("default", AudioSource.Played);
        }
    }

    [Fact]
    public void TheRadarShowsNearbyPlayersWhenItsItemIsOwnedAndItIsOn()
    {
        Client.Start();
        Client.Play("StartFFAMode");
        Assert.Null(Client.Find<RadarObjectPool>());

        Account guest = Client.Account();
        // Grants the radar item on the server account with the latest possible expiry.
        guest.Items["radar"] = System.DateTime.MaxValue;
        Client.Do("UIMenuInGame.OnButtonBackToMenu");
        // Back in the menu, the client must have reloaded its items and see the radar as bought;
        // this wait is not asserted.
        Client.Until(() => Engine.CurrentScene == 0 && ProfilesManager.items.IsPurchased("radar"));
        Client.Play("StartFFAMode");
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 15f))
            Assert.True(Client.Until(() => Object.FindObjectsOfType<RadarBlipScript>().Length > 0));
    }

    [Fact]
    public void TheAdminViewFollowsAChosenPlayerAndItsBanFormBansHim()
    {
        Client.Start();
        // Admin view is switched on before Play so it applies to this game.
        GameManager.GM.AdminView = true;
        Client.Play("StartFFAMode");
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 15f))
        using (RawPlayer carl = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Carl", 15f))
        {
            Client.Until(() => bob.Cells.Length == 1 && GameManager.GM.MultiplayerController.GetActivePlayerList().Count == 3);
            Client.Wait(0.6f);
            // Choosing Bob in the admin view moves the camera to within two units of his cell.
            Client.Do("gui Bob");
            Client.Wait(0.5f);
            Assert.InRange(Vector2.Distance(Camera.main.transform.position, new Vector2(bob.Cells[0][0], bob.Cells[0][1])), 0f, 2f);

            // Opens the ban form and fills its first three fields before the target is picked.
            Client.Do("gui ban");
            Client.Do("guitype 0 spam");
            Client.Do("guitype 1 admin");
            Client.Do("guitype 2 magic");
            // The form bans the player chosen last.
            Client.Do("gui Carl");
            Client.Do("guitype 3 0");
            Client.Do("gui submit");

            // Carl must get a message 2 whose string after its first int is the ban reason.
            Assert.True(Client.Until(() => carl.Of(2).Any(m => { m.Int(); return m.Str() == "Banned: spam"; })));
            // Bob, chosen earlier, must get no such message.
            Assert.Empty(bob.Of(2));
        }
    }

    [Fact]
    public void EffectsReachTheirPlayerWithItsProgressBarAndTheirCellWithParticles()
    {
        Client.Start();
        Client.Play("StartFFAMode");
        int me = GameManager.GM.LocalPlayer.Id;

        Client.Servers.Command("effect " + MyRoom().Number + " " + me + " 0 5");
        Assert.True(Client.Until(() => GameManager.GM.LocalPlayer.ActivePowerupEffect == PowerupManager.PowerupType.BOOST));
        // The progress bar is found including inactive objects and must now be active.
        Assert.True(Resources.FindObjectsOfTypeAll<ProgressBar>()[0].gameObject.activeSelf);

        ObjectDot cell = GameManager.GM.LocalPlayer.Dots.First();
        // The dot effect is aimed at one cell by its id and must start a particle system under
        // that cell.
        Client.Servers.Command("doteffect " + MyRoom().Number + " " + cell.Id + " 4 5");
        Assert.True(Client.Until(() => cell.GetComponentsInChildren<ParticleSystem>().Any(p => p.isPlaying)));
    }

    [Fact]
    public void ADeadSnakeIsWatchedForThreeSecondsBeforeTheSummary()
    {
        Client.Start();
        Client.Play("StartSlitherMode");
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 400f))
        {
            Assert.True(Client.Chased(bob, () => GameManager.GM.LocalPlayer.Dots.Count == 0));
            // Engine time at the moment the last local cell is gone.
            float died = Time.time;
            Assert.True(Client.Until(Client.SummaryShown));
            // The 0.1 second margin allows for frame steps between death and summary.
            Assert.True(Time.time - died >= GameManager.TIME_AFTER_SNAKE_DEATH - 0.1f);
        }
    }

    [Fact]
    public void ATeamRoomRespawnsFromItsSummary()
    {
        Client.Start();
        Client.Play("StartTeamMode");
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 400f))
        {
            Assert.True(Client.Chased(bob, () => GameManager.GM.LocalPlayer.Dots.Count == 0));
            Assert.True(Client.Until(Client.SummaryShown));
        }
        // Bob's socket is already closed by the using block before continuing and respawning.
        Client.Do("press ButtonContinue");
        Client.Do("press defaultRespawnButton");

        Assert.True(Client.Until(() => GameManager.GM.IsLocalPlayerReady()));
    }
}
