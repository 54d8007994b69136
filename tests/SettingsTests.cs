/*
 * Runs the real client from a fresh start and drives it with named command strings to check that
 * saved settings, language labels, music, the tutorial, horn and skin customization, menu
 * navigation and settings-key migration behave as expected. Several tests change settings, start
 * the client again, and then check that the values were read back. Results are observed through
 * the scene's UI components, GameManager.GM, PlayerPrefs, and what the game server reports.
 */
using System.IO;
using System.Linq;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Settings, language, sound, tutorial, customization and navigation, from the start.
/// </summary>
public class SettingsTests
{
    /// <summary>
    /// FindObjectsOfType returns only active objects. The match is on a substring, so a hidden
    /// label or a longer text containing the phrase also counts as shown or not shown accordingly.
    /// </summary>
    static bool Shows(string text) { return Object.FindObjectsOfType<Text>().Any(t => t.text.Contains(text)); }

    [Fact]
    public void SettingsAreSavedReadBackAndAppliedInTheGame()
    {
        Client.Start();
        Client.Do("Navigation.GoToMoreSettingsFromSettings");
        Client.Do("MoreSettingsPanel.SetFPSToogle false");
        Client.Do("MoreSettingsPanel.SetPingToogle false");
        Client.Do("MoreSettingsPanel.SetRightHand true");
        Client.Do("MoreSettingsPanel.SetJoystickToggle false");

        // The second start has to reload the values that the toggles above saved; otherwise the
        // assertions below would only see values still held in memory.
        Client.Start(true, true);
        MyPlayerSettings settings = GameManager.GM.playerSettings;
        Assert.False(settings.displayFps || settings.displayPing || settings.useMobileJoystick);
        Assert.True(settings.useRightHand);

        Client.Play("StartFFAMode");
        // FindObjectsOfTypeAll also returns inactive objects, which is needed because the FPS text
        // is expected to be hidden at this point.
        Text fps = Resources.FindObjectsOfTypeAll<Text>().Single(t => t.gameObject.name == "fpsText");
        Assert.False(fps.gameObject.activeSelf);
        Client.Do("MenuSettingsPanel.SetFPSToogle true");
        Client.Wait(1f);
        Assert.Equal("50 FPS", fps.text);
        Text ping = Client.Find<UIPing>().textPing;
        Assert.False(ping.gameObject.activeSelf);
        Client.Do("MenuSettingsPanel.SetPingToogle true");
        Assert.True(ping.gameObject.activeSelf);
        Assert.False(Resources.FindObjectsOfTypeAll<UltimateJoystick>()[0].gameObject.activeSelf);
        // With right-hand mode on, every on-screen button is anchored to the left side.
        Assert.All(Resources.FindObjectsOfTypeAll<UltimateButton>(), b => Assert.Equal(UltimateButton.Anchor.LEFT, b.anchor));
    }

    [Fact]
    public void TheChosenModeIsSavedShownInBothListsAndUsedForANewRoom()
    {
        Client.Start();

        Client.Do("DropdownList.Choose CTF");
        Client.Do("MasterServerClient.CreateRandomNameRoom");

        Assert.Equal("CTF", GameManager.GM.playerSettings.globalDropdownValue);
        // Exactly two valueLabel texts must show CTF, one for each mode list.
        Assert.Equal(2, Object.FindObjectsOfType<Text>().Count(t => t.gameObject.name == "valueLabel" && t.text == "CTF"));
        Assert.True(Client.Until(() => GameManager.GM.CurrentRoom != null));
        Assert.Equal(MasterServerCommand.RoomType.CTF, GameManager.GM.CurrentRoom.type);
    }

    [Fact]
    public void LabelsComeFromTheLanguageAndAChangeRefreshesThem()
    {
        Client.Start();
        GameObject go = new GameObject("labels");
        Text label = go.AddComponent<Text>();
        LanguageManagerScript script = go.AddComponent<LanguageManagerScript>();
        // listOfText is a private instance field, so reflection is used to register the label. The
        // one step that follows lets the script fill the label in.
        typeof(LanguageManagerScript).GetField("listOfText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(script, new System.Collections.Generic.List<LabelInfo> { new LabelInfo { name = "#premium", text = label } });
        Engine.Step(0.02f);
        Assert.Equal("Premium", label.text);

        Text registered = go.AddComponent<Text>();
        GameManager.GM.language.AddLockitText("#respawn_at_mass", registered);
        GameManager.GM.language.Change(SystemLanguage.English);
        Assert.Equal("Respawn at mass {0}", registered.text);
        // An id missing from the database is returned unchanged rather than as null or empty.
        Assert.Equal("#no_such_id", GameManager.GM.language.GetLockit("#no_such_id"));
    }

    [Fact]
    public void WithoutTheDatabaseTheDefaultLanguageIsUsed()
    {
        string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Language", "LockitDatabase.json");
        // The database is moved aside and restored in finally, so a failed assertion cannot leave
        // later tests without it.
        File.Move(file, file + ".away");
        try
        {
            LanguageManager language = new LanguageManager();
            language.Init();
            Assert.Equal(SystemLanguage.English, language.CurrentLanguage);
            Assert.Equal("#yes", language.GetLockit("#yes"));
        }
        finally
        {
            File.Move(file + ".away", file);
        }
    }

    [Fact]
    public void MusicPlaysForEachSceneAndNothingWhenMuted()
    {
        Client.Start();
        Client.Wait(1f);
        Assert.Equal("MAGIC", AudioSource.Played.Last());

        Client.Do("MoreSettingsPanel.SetMuteSounds true");
        // The count is taken after muting, so any sound played during the scene change or the 2.5
        // seconds that follow would increase it.
        int played = AudioSource.Played.Count;
        Client.Play("StartFFAMode");
        Client.Wait(2.5f);
        Assert.Equal(played, AudioSource.Played.Count);
    }

    [Fact]
    public void TheTutorialPagesGoForwardAndBack()
    {
        Client.Start();
        Client.Do("Navigation.GoToTutorialFromSettings");
        Image[] pages = Client.Find<HowToMenu>().tutorialImages;
        // Exactly one tutorial page may be active at any time.
        Assert.Equal(new[] { pages[0] }, pages.Where(p => p.gameObject.activeSelf));

        Client.Do("HowToMenu.SwitchToNextTutorial");
        Assert.Equal(new[] { pages[1] }, pages.Where(p => p.gameObject.activeSelf));
        Client.Do("HowToMenu.SwitchToPrevTutorial");
        Assert.Equal(new[] { pages[0] }, pages.Where(p => p.gameObject.activeSelf));
    }

    [Fact]
    public void AChosenHornAndSkinAreSavedSentAndShownOnTheOwnCell()
    {
        Client.Start();
        Account guest = Client.Account();
        // An expiry of DateTime.MaxValue means these items never run out. LogInAgain makes the
        // client fetch the updated account.
        guest.Items["horn_siren_coins"] = System.DateTime.MaxValue;
        guest.Items["skin_tiger"] = System.DateTime.MaxValue;
        Client.LogInAgain();
        Client.Until(() => ProfilesManager.items.IsPurchased("skin_tiger"));

        Client.Do("CustomDotGUI.ClickButtonShow");
        Client.Do("CustomDotGUI.NextClick");
        Client.Do("CustomDotGUI.PlayCLick");
        Assert.Equal("siren", AudioSource.Played.Last());
        Client.Do("CustomDotGUI.UsesClick");
        Client.Do("DotPanel.NextCLick 0");
        Client.Do("DotPanel.NextCLick 0");
        Client.Do("DotPanel.UsesClick 0");
        Assert.Equal("siren", GameManager.GM.playerSettings.horn);
        Assert.Equal("tiger", ProfilesManager.skin);

        // A saved skin that the shop no longer lists starts the carousel at its first skin.
        ProfilesManager.skin = "retired";
        Client.Do("CustomDotGUI.ClickButtonShow");
        Client.Do("DotPanel.NextCLick 0");
        // The carousel restarts at index 0, so one NextCLick shows the skin at index 1.
        Assert.True(Shows(DotPanel.skinLists[DotPanel.ItemCustom.Avatar][1].name));
        // The skin is set back so that the game joined below sends tiger.
        ProfilesManager.skin = "tiger";

        Client.Play("StartFFAMode");
        // The player is matched on the server side by the profile's cid, which confirms that the
        // horn and avatar really crossed the network.
        Assert.True(Client.Until(() => Client.Servers.Master.Rooms.SelectMany(r => r.Game.Players)
            .Any(p => p.Secret == ProfilesManager.cid && p.Horn == "siren" && p.Avatar == "tiger")));
        Assert.Equal("tiger", GameManager.GM.LocalPlayer.Dots.First().GetComponentInChildren<MeshRenderer>().material.mainTexture.name);
    }

    [Fact]
    public void NavigationOpensWindowsAndTheBackKeyReturns()
    {
        Client.Start();
        Client.Do("Navigation.GoToSettings");
        Client.Do("Navigation.GoToStatsFromSettings");
        Assert.NotNull(Client.Find<AccountPanel>());

        // The first Escape closes the stats panel, and the second returns to the main menu.
        Client.Do("key Escape");
        Client.Wait(0.1f);
        Assert.Null(Client.Find<AccountPanel>());
        Client.Do("key Escape");
        Client.Wait(0.1f);
        Assert.True(Client.Find<MasterServerClient>().menuPanel.activeSelf);
    }

    [Fact]
    public void TheVersionLabelTheMenuCameraAndTheDemoCellAreSetUp()
    {
        Client.Start();

        Assert.Equal(GameManager.GM.gameVersion, Client.Find<GameVersion>().GetComponent<Text>().text);
        // Height 2048 is split across the width, so at 1920 by 1080 the size is 2048 * 1080 / 3840
        // = 576.
        Assert.Equal(2048f * Screen.height / (2f * Screen.width), Camera.main.orthographicSize);
        // Alpha is checked against 255, not 1.
        Assert.Equal(255f, Client.Find<DemoDotScript>().GetComponent<MeshRenderer>().material.GetColor("_Color").a);
    }

    [Fact]
    public void OldSettingsKeysAreMovedOnce()
    {
        Client.Start();
        // Removing PLAYER_SETTINGS and setting only the old USE_JOYSTICK key sets up the state
        // Init must migrate from.
        PlayerPrefs.DeleteKey("PLAYER_SETTINGS");
        PlayerPrefs.SetInt("USE_JOYSTICK", 0);
        PlayerPrefs.Save();

        MyPlayerSettings settings = new MyPlayerSettings();
        settings.Init();
        Assert.False(settings.useMobileJoystick);
        Assert.False(PlayerPrefs.HasKey("USE_JOYSTICK"));

        // Once the new key exists, the old key is ignored, so setting it to 1 again has no effect.
        PlayerPrefs.SetInt("USE_JOYSTICK", 1);
        MyPlayerSettings again = new MyPlayerSettings();
        again.Init();
        Assert.False(again.useMobileJoystick);
    }
}
