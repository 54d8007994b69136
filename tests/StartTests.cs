/*
 * Starts scene 0 on a freshly reset engine with player settings saved in a new temporary folder.
 * It runs frames until a local HTTP listener receives the server-list request, which reaches the
 * listener through a redirected address mapping. It then checks the loaded settings, language
 * strings, the connecting message and the requested path.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Scene 0 started through the start's scene builders on the engine stand-in.
/// </summary>
public class StartTests
{
    [Fact]
    public void MenuStartReadsSettingsLoadsLanguageShowsConnectingAndAsksForTheServerList()
    {
        // A unique folder per run keeps preferences left by other runs from leaking in.
        StubSettings.DataFolder = Path.Combine(Path.GetTempPath(), "start-test-" + System.Guid.NewGuid().ToString("N"));
        PlayerPrefs.Reload();
        PlayerPrefs.SetString("PLAYER_SETTINGS", "{\"mute_sounds\":true,\"global_dropdown_value\":\"SOCCER\"}");
        PlayerPrefs.Save();

        HttpListener serverList = new HttpListener();
        // A process id of 4321 gives 18000 + 321 = 18321, so the port always lies in 18000–18999.
        int port = 18000 + System.Environment.ProcessId % 1000;
        serverList.Prefixes.Add("http://127.0.0.1:" + port + "/");
        serverList.Start();
        // Listening begins before the scene loads, so the first request is caught.
        Task<HttpListenerContext> request = serverList.GetContextAsync();
        string mapped;
        // Any earlier mapping is saved here and put back once the engine run ends.
        StubSettings.Addresses.TryGetValue("https://serverlist.example", out mapped);
        StubSettings.Addresses["https://serverlist.example"] = "http://127.0.0.1:" + port;

        Engine.Reset();
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        // Stops after five seconds even if no request came; the later IsCompleted assert catches
        // that case.
        Engine.RunUntil(() => request.IsCompleted, 5f);
        if (mapped != null) StubSettings.Addresses["https://serverlist.example"] = mapped;

        Assert.True(GameManager.GM.playerSettings.muteSounds);
        Assert.Equal("SOCCER", GameManager.GM.playerSettings.globalDropdownValue);
        Assert.Equal("Yes", GameManager.GM.language.GetLockit("#yes"));
        Assert.Equal("Respawn at mass 30", GameManager.GM.language.GetLockit("#respawn_at_mass", "30"));
        Assert.True(Object.FindObjectOfType<MasterServerClient>().connectingMessage.activeSelf);
        Assert.True(request.IsCompleted);
        Assert.Equal("/IP_DB.json", request.Result.Request.Url.AbsolutePath);
        // Closing the response ends the client's pending request before the listener stops.
        request.Result.Response.Close();
        serverList.Stop();
    }
}
