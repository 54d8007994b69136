using System.Linq;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Account, profile, statistics, achievements and levels, from the start against the stand-in servers.
/// </summary>
public class AccountTests
{
    static MasterServer Master { get { return Client.Servers.Master; } }

    static Account NewAccount(string email, string password)
    {
        // Replaces any account already stored under that email. The 10 starting coins are what the
        // login tests look for in ProfilesManager.items.GetCoins() to see that the account's data
        // arrived.
        lock (Master.Sync) return Master.Accounts[email] = new Account { Email = email, Password = password, Coins = 10 };
    }

    /// <summary>
    /// Does a substring match over every Text found by FindObjectsOfType, so Shows("42") is also
    /// true for a label reading "420".
    /// </summary>
    static bool Shows(string text) { return Object.FindObjectsOfType<Text>().Any(t => t.text.Contains(text)); }

    /// <summary>
    /// IsLogged alone is not enough, since the guest counts as logged in too (see the logout test).
    /// The saved account email must also match.
    /// </summary>
    static bool LoggedInAs(string email)
    {
        return GameManager.GM.IsLogged && GameManager.GM.playerSettings.accountEmail == email;
    }

    [Fact]
    public void LoggingInShowsTheAccountAndAWrongPasswordFallsBackToTheGuest()
    {
        NewAccount("ann@mail.example", "secret");
        Client.Start();
        Assert.True(GameManager.GM.playerSettings.IsGuestAccount());

        Client.Do("Navigation.OpenLoginWindow");
        Client.Do("LoginMenuScript.SetEmail ann@mail.example");
        Client.Do("LoginMenuScript.SetPassword secret");
        Client.Do("LoginMenuScript.Login");
        Assert.True(Client.Until(() => LoggedInAs("ann@mail.example") && ProfilesManager.items.GetCoins() == 10));
        Client.Do("Navigation.GoToPlayerAccount");
        Assert.True(Client.Until(() => Object.FindObjectsOfType<Button>().Any(b => b.gameObject.name == "logoutButton")));
        // Once logged in, the account screen has a logoutButton and no loginButton. This second
        // check runs once, right after the wait above succeeds.
        Assert.DoesNotContain(Object.FindObjectsOfType<Button>(), b => b.gameObject.name == "loginButton");

        // A wrong password sent over a live login is expected to leave the client on the guest
        // account, still logged in, rather than on the previous account.
        Client.Do("LoginMenuScript.SetPassword wrong");
        Client.Do("LoginMenuScript.Login");
        Assert.True(Client.Until(() => GameManager.GM.playerSettings.IsGuestAccount() && GameManager.GM.IsLogged));
    }

    [Fact]
    public void TheGuestRegistersAsAnAccountAndDifferentPasswordsAreRefusedOnScreen()
    {
        Client.Start();
        Client.Do("Navigation.OpenRegisterWindow");
        Client.Do("RegisterMenuScript.SetEmail bob@mail.example");
        Client.Do("RegisterMenuScript.SetPassword one");
        Client.Do("RegisterMenuScript.SetRepeatPassword two");
        Client.Do("RegisterMenuScript.Register");
        // There is no Until here, so the mismatch must already be refused with an Error
        // MessageWindow by the time Register returns.
        Assert.True(Client.Find<MessageWindow>() != null && Shows("Error"));

        Client.Do("RegisterMenuScript.SetRepeatPassword one");
        Client.Do("RegisterMenuScript.Register");
        Assert.True(Client.Until(() => { lock (Master.Sync) return Master.Accounts.ContainsKey("bob@mail.example"); }));
        Assert.True(Client.Until(() => LoggedInAs("bob@mail.example") && !GameManager.GM.playerSettings.IsGuestAccount()));
    }

    [Fact]
    public void PasswordAndEmailAreChanged()
    {
        Account account = NewAccount("cid@mail.example", "old");
        Client.Start();
        LogIn("cid@mail.example", "old");

        Client.Do("ChangeDetailsScript.SetOldPassword old");
        Client.Do("ChangeDetailsScript.SetNewPassword new");
        Client.Do("ChangeDetailsScript.ChangePassword");
        // The test holds the Account that NewAccount stored, so this passes only if the server
        // changes that object rather than replacing it. The same holds for the email change below.
        Assert.True(Client.Until(() => account.Password == "new"));

        Client.Do("ChangeDetailsScript.SetOldEmail cid@mail.example");
        Client.Do("ChangeDetailsScript.SetNewEmail dan@mail.example");
        Client.Do("ChangeDetailsScript.ChangeEmail");
        Assert.True(Client.Until(() => account.Email == "dan@mail.example"));
    }

    /// <summary>
    /// Shared login steps. The assert makes a failed login stop the test here rather than in a
    /// later check.
    /// </summary>
    static void LogIn(string email, string password)
    {
        Client.Do("Navigation.OpenLoginWindow");
        Client.Do("LoginMenuScript.SetEmail " + email);
        Client.Do("LoginMenuScript.SetPassword " + password);
        Client.Do("LoginMenuScript.Login");
        Assert.True(Client.Until(() => LoggedInAs(email)));
    }

    [Fact]
    public void LoggingOutReturnsToTheGuestAccount()
    {
        NewAccount("eve@mail.example", "pw");
        Client.Start();
        LogIn("eve@mail.example", "pw");

        Client.Do("AccountPanel.Logout");

        Assert.True(Client.Until(() => GameManager.GM.IsLogged && GameManager.GM.playerSettings.IsGuestAccount()));
    }

    [Fact]
    public void TheAccountPanelShowsTheServersStatisticsAchievementsAndLevel()
    {
        Account account = NewAccount("fay@mail.example", "pw");
        account.Stats["FoodEaten"] = 42;
        account.Stats["LV"] = 3;
        account.Stats["EXP"] = 50;
        // The assertions below expect this stored achievement value to show as
        // FIVE_THOUSAND_SERIOUSLY unlocked after login.
        account.Achievements["pasibrzuch"] = 1.6e12f;
        Client.Start();
        Client.Do("Navigation.OpenLoginWindow");
        Client.Do("LoginMenuScript.SetEmail fay@mail.example");
        Client.Do("LoginMenuScript.SetPassword pw");
        Client.Do("LoginMenuScript.Login");
        // This wait's result is not asserted; a failed login shows up in the panel checks below
        // instead.
        Client.Until(() => LoggedInAs("fay@mail.example"));
        Client.Do("Navigation.GoToPlayerAccount");

        Assert.True(Client.Until(() => Shows("FoodEaten") && Shows("42")));
        // The exp line shows the current value over Config.GetMaxExp for the level: here "Exp:
        // 50/" followed by the maximum for level 3.
        Assert.True(Shows("Level: 3") && Shows("Exp: 50/" + Config.GetMaxExp(3)));
        Assert.True(ProfilesManager.achievements.IsUnlocked(AchievementManager.Type.FIVE_THOUSAND_SERIOUSLY));
        Assert.Equal(10, Object.FindObjectsOfType<SingleAchievementScript>().Length);
    }

    [Fact]
    public void InTheGameStatisticsAndAnAchievementGoToTheServerAndLevelAndCoinsComeBack()
    {
        Client.Start();
        Account account = Client.Account();
        GameManager.GM.isPremiumRespawn = true;
        // A mass of 1400 against Bob's 1100 makes the local player the larger one while the loop
        // below steers the two together.
        GameManager.GM.premiumMass = 1400f;
        Client.Play("StartFFAMode");
        // The room is found by the player whose Secret is the client's cid. Its Number addresses
        // the stat commands after the chase.
        RoomInfo room = Master.Rooms.First(r => r.Game.Players.Any(p => p.Secret == ProfilesManager.cid));
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 1100f))
        {
            // A cell of Bob's mass crosses the board in about 30 s, and its diagonal in about 42.
            Assert.True(Client.Until(() =>
            {
                Vector2 me = GameManager.GM.LocalPlayer.CenterOfMass();
                bob.Steer(me.x, me.y);
                float[][] cells = bob.Cells;
                // Each poll steers Bob at the local player and pushes the joystick one step per
                // axis toward Bob's first cell. For example, Bob's cell at (10, 5) and the player
                // at (12, 5) give "joystick -1 0".
                if (cells.Length > 0) Program.Run("joystick " + System.Math.Sign(cells[0][0] - me.x) + " " + System.Math.Sign(cells[0][1] - me.y));
                return account.Achievements.ContainsKey("barbarzyńca");
            }, 60f));
            Assert.True(Client.Until(() => Shows("Achiev eat like a sir")));
        }

        int id = GameManager.GM.LocalPlayer.Id;
        // Server-side commands set this player's COINS to 777 and LV to 4 in the room. The client
        // must take in both and show a Coins reward.
        Client.Servers.Command("stat " + room.Number + " " + id + " COINS 777");
        Client.Servers.Command("stat " + room.Number + " " + id + " LV 4");
        Assert.True(Client.Until(() => ProfilesManager.items.GetCoins() == 777 && Shows("Coins reward")));
        Assert.True(Client.Until(() => GameManager.GM.LocalPlayer.Level == 4));

        Client.Do("UIMenuInGame.OnButtonBackToMenu");
        // After going back to the menu, the server must hold a CellsEaten of at least 1 from the
        // chase.
        Assert.True(Client.Until(() => account.Stats.ContainsKey("CellsEaten") && account.Stats["CellsEaten"] >= 1));
        // The menu's new login has brought what the server keeps.
        Client.Wait(1f);
        Assert.True(Shows("Level: 4") && ProfilesManager.items.GetCoins() == 777);
    }

    [Fact]
    public void ATimedAchievementIsUnlockedWhileThePlayerIsSplitIntoManyCells()
    {
        Client.Start();
        Account account = Client.Account();
        GameManager.GM.isPremiumRespawn = true;
        GameManager.GM.premiumMass = 1000f;
        Client.Play("StartFFAMode");

        for (int i = 0; i < 4; i++)
        {
            // Four split presses 0.3 s apart, 1.2 s in all, keep the player in several cells while
            // the timed achievement is awaited.
            Client.Do("press splitButtonHandler");
            Client.Wait(0.3f);
        }

        Assert.True(Client.Until(() => account.Achievements.ContainsKey("rozczłonkowany")));
    }

    [Fact]
    public void AnAchievementUnlockedTwiceIsKeptAndSentOnce()
    {
        Client.Start();
        Client.Play("StartFFAMode");
        AchievementManager achievements = ProfilesManager.achievements;

        achievements.Unlock(AchievementManager.Type.SPLIT_GENIUS);
        // The time stored at the first unlock must survive the second call, and only one
        // notification may be on screen.
        float unlockedAt = achievements.GetAll().First(a => a.name == "rozczłonkowany").time;
        achievements.Unlock(AchievementManager.Type.SPLIT_GENIUS);

        Assert.Equal(unlockedAt, achievements.GetAll().First(a => a.name == "rozczłonkowany").time);
        Assert.Single(Object.FindObjectsOfType<UIAchievementNotification>());
    }

    [Fact]
    public void TheProfileOnTheDeviceIsReadBackAtTheNextStart()
    {
        Client.Start();
        string cid = ProfilesManager.cid;
        Client.Play("StartFFAMode");
        ProfilesManager.skin = "tiger";
        ProfilesManager.SaveProfileInDevice();

        // Starts the client again. The cid, name, skin and isNewPlayer flag must come back from
        // what SaveProfileInDevice stored.
        Client.Start(true, true);

        Assert.Equal(cid, ProfilesManager.cid);
        Assert.Equal("Ann", ProfilesManager.playerName);
        Assert.Equal("tiger", ProfilesManager.skin);
        Assert.False(ProfilesManager.isNewPlayer);
    }

    [Fact]
    public void AMessageFromTheServerIsShown()
    {
        Client.Start();

        Client.Servers.Command("message Maintenance at noon");

        Assert.True(Client.Until(() => Client.Find<MessageFromServerWindow>() != null && Shows("Maintenance at noon")));
    }

    [Fact]
    public void AFailedRegisterOfTheSavedAccountFallsBackToLoggingIn()
    {
        NewAccount("hal@mail.example", "pw");
        Client.Start();
        LogIn("hal@mail.example", "pw");

        // Starts again with the saved account. The seeded account's 10 coins prove that the login
        // which follows reached that account.
        Client.Start(true, true);

        Assert.True(Client.Until(() => LoggedInAs("hal@mail.example") && ProfilesManager.items.GetCoins() == 10));
    }

    [Fact]
    public void StatsArrivingWhileNotLoggedInAreReset()
    {
        Client.Start();
        // Forced off so that the incoming statistics meet the not-logged-in case.
        GameManager.GM.IsLogged = false;
        MasterServerCommand stats = MasterServerCommand.Empty();
        // A hand-built statistics command naming FoodEaten with 9f is given straight to
        // MasterServerClient, and the total must stay 0.
        stats.FromBytes(new Frame(9).Int(0).Int(1).Str("FoodEaten").Float(9f).Int(0).Byte(0).ToArray());

        Client.Find<MasterServerClient>().ExecuteCommand(stats);

        Assert.Equal(0f, ProfilesManager.statistics.GetTotalValue(StatisticsManager.Type.FOOD_EATEN));
    }
}
