using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Threading;
using Servers;
using UnityEngine;

/// <summary>
/// The program as a person starts it: the stand-in servers on free ports of 127.0.0.1 (started once), and the
/// client started anew through the start's scene builders, driven by the start's typed lines.
/// </summary>
public static class Client
{
    static StandInServers servers;
    public static int GamePort, MasterPort;

    public static StandInServers Servers
    {
        get
        {
            if (servers == null)
            {
                int http = FreePort();
                MasterPort = FreePort();
                GamePort = FreePort();
                servers = StandInServers.Start(http, MasterPort, GamePort);
                StubSettings.Addresses["https://serverlist.example"] = "http://127.0.0.1:" + http;
                StubSettings.Addresses["https://gateway.gameserver.example"] = "http://127.0.0.1:" + http;
                StubSettings.Addresses["ws://master.gameserver.example:8010"] = "ws://127.0.0.1:" + MasterPort;
            }
            return servers;
        }
    }

    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>A new start on a new device; returns once the room list is shown, when asked to wait for it.</summary>
    public static void Start(bool waitForRooms = true, bool sameDevice = false)
    {
        StandInServers s = Servers;
        if (!sameDevice)
        {
            string device = Guid.NewGuid().ToString("N");
            StubSettings.DataFolder = Path.Combine(Path.GetTempPath(), "client-" + device);
            SystemInfo.deviceUniqueIdentifier = device;
        }
        PlayerPrefs.Reload();
        // A new program has no store connection yet.
        foreach (string field in new[] { "iapStoreController", "iapStoreExtensionProvider" })
            typeof(IAPManager).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Engine.Reset();
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        if (waitForRooms) Until(() => UnityEngine.Object.FindObjectsOfType<RoomButtonBehaviour>().Length > 0 && GameManager.GM.IsLogged);
    }

    /// <summary>A typed line of the start.</summary>
    public static void Do(string line)
    {
        Program.Run(line);
        Engine.Step(0.02f);
    }

    public static bool Until(Func<bool> condition, float seconds = 10f)
    {
        return Engine.RunUntil(condition, seconds);
    }

    public static void Wait(float seconds) { Engine.RunFor(seconds, 0.02f, true); }

    /// <summary>Plays the given mode from the mode screen and waits for the local cell.</summary>
    public static void Play(string modeMethod)
    {
        Do("GameManager.SetPlayerName Ann");
        Do("ModeScreen." + modeMethod);
        Until(() => GameManager.GM.IsLocalPlayerReady());
    }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    /// <summary>Another player's bigger cell chases the local cells until the condition holds.</summary>
    public static bool Chased(RawPlayer other, Func<bool> condition)
    {
        return Until(() =>
        {
            if (GameManager.GM.LocalPlayer.Dots.Count > 0)
            {
                Vector2 me = GameManager.GM.LocalPlayer.CenterOfMass();
                other.Steer(me.x, me.y);
            }
            return condition();
        }, 20f);
    }

    /// <summary>The stand-in master server's account the client is saved under.</summary>
    public static Account Account()
    {
        lock (Servers.Master.Sync) return Servers.Master.Accounts[GameManager.GM.playerSettings.accountEmail];
    }

    public static bool SummaryShown() { return Find<UISummary>() != null && Find<UISummary>().SummaryContainer.activeInHierarchy; }

    /// <summary>Logs in again with the saved account, as the login window does, to hear what the server now holds.</summary>
    public static void LogInAgain()
    {
        Do("Navigation.OpenLoginWindow");
        Do("LoginMenuScript.SetEmail " + GameManager.GM.playerSettings.accountEmail);
        Do("LoginMenuScript.SetPassword " + GameManager.GM.playerSettings.accountPassword);
        Do("LoginMenuScript.Login");
    }
}

/// <summary>A second player in a room, speaking the game protocol over its own websocket.</summary>
public class RawPlayer : IDisposable
{
    readonly ClientWebSocket socket = new ClientWebSocket();
    readonly object sync = new object();
    readonly string secret = Guid.NewGuid().ToString("N");
    public readonly Dictionary<int, float[]> Dots = new Dictionary<int, float[]>();
    public readonly List<string> Chat = new List<string>();
    public int Id = -1;
    public bool Closed;

    public RawPlayer(string roomIp, string name, float mass, string password = "")
    {
        socket.ConnectAsync(new Uri("ws://" + roomIp), CancellationToken.None).Wait();
        new Thread(Receive) { IsBackground = true }.Start();
        Send(new Frame(0).Str(name).Str(secret).Str(password).Str("").Int(0).Str("default"));
        Send(new Frame(8).Byte(1).Float(mass));
    }

    /// <summary>Every message received, whole.</summary>
    public readonly List<byte[]> Frames = new List<byte[]>();

    /// <summary>The received messages of that id, to read from the start of their body.</summary>
    public Message[] Of(int id) { lock (sync) return Frames.Select(f => new Message(f)).Where(m => m.Id == id).ToArray(); }

    public void Send(Frame f) { lock (socket) socket.SendAsync(new ArraySegment<byte>(f.ToArray()), WebSocketMessageType.Binary, true, CancellationToken.None).Wait(); }

    public void Steer(float x, float y) { Send(new Frame(4).Float(x).Float(y)); }
    public void Say(string text) { Send(new Frame(11).Str(text)); }

    /// <summary>This player's cells: x, y, mass.</summary>
    public float[][] Cells { get { lock (sync) return Dots.Values.Where(d => (int)d[0] == Id).Select(d => new[] { d[1], d[2], d[3] }).ToArray(); } }

    void Receive()
    {
        byte[] buffer = new byte[1 << 16];
        try
        {
            while (true)
            {
                MemoryStream data = new MemoryStream();
                WebSocketReceiveResult r;
                do
                {
                    r = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                    data.Write(buffer, 0, r.Count);
                } while (!r.EndOfMessage);
                if (r.MessageType == WebSocketMessageType.Close) break;
                Message m = new Message(data.ToArray());
                lock (sync)
                {
                    Frames.Add(data.ToArray());
                    if (m.Id == 1) { m.Str(); int id = m.Int(); if (m.Str() == secret) Id = id; }
                    else if (m.Id == 11) Chat.Add(m.Str());
                    else if (m.Id == 23)
                    {
                        m.Int();
                        int n = m.Int();
                        for (int i = 0; i < n; i++)
                        {
                            int dot = m.Int(), owner = m.Int();
                            float x = m.Float(), y = m.Float();
                            m.Float(); m.Float();
                            float mass = m.Float();
                            if (m.Int() == -1) Dots.Remove(dot); else Dots[dot] = new[] { owner, x, y, mass };
                        }
                    }
                }
            }
        }
        catch (Exception) { }
        Closed = true;
    }

    public void Dispose() { try { socket.Abort(); } catch (Exception) { } }
}
