using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads scene 0 and runs the player loop in real time, taking typed lines as the
/// person's hands. Lines: "Type.Method args" (a public method of an active script, as a button or
/// field would call it), "press NAME" (a button, by name or shown text), "type NAME TEXT" (an input field), "key NAME", "joystick X Y",
/// "touch X Y", "release", "focus true|false" (the app gains or loses focus), "gui LABEL" (an IMGUI button), "guitype N TEXT" (the N-th IMGUI field), "wait SECONDS", "screen", "world" (the cells and the camera), "quit".
/// </summary>
public static class Program
{
    const float Frame = 1f / 30f;
    static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
    static bool quit;

    public static void Main(string[] args)
    {
        foreach (string pair in (Environment.GetEnvironmentVariable("STUB_ADDRESSES") == null ? DefaultAddresses : "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            StubSettings.Addresses[pair.Split('=')[0]] = pair.Split('=')[1];
        Scenes.AdminBuild = args.Contains("admin");
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);

        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
            lines.Enqueue("quit");
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        float waitUntil = 0f;
        while (!quit)
        {
            float started = (float)clock.Elapsed.TotalSeconds;
            string line;
            // One line a frame, as a person's clicks come in frames of their own.
            if (Time.time >= waitUntil && lines.TryDequeue(out line))
            {
                float wait = Run(line.Trim());
                if (wait > 0f) waitUntil = Time.time + wait;
            }
            Engine.Step(Frame);
            int rest = (int)((Frame - ((float)clock.Elapsed.TotalSeconds - started)) * 1000);
            if (rest > 0) Thread.Sleep(rest);
        }
    }

    /// <summary>The names the code uses, pointed at the stand-in servers on this machine.</summary>
    const string DefaultAddresses =
        "https://serverlist.example=http://127.0.0.1:8080,https://gateway.gameserver.example=http://127.0.0.1:8080,"
        + "ws://master.gameserver.example=ws://127.0.0.1,wss://master.gameserver.example=ws://127.0.0.1";

    /// <summary>Does what the line says; returns how long to wait before the next line.</summary>
    public static float Run(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return 0f;
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "quit": quit = true; return 0f;
                case "wait": return float.Parse(words[1], CultureInfo.InvariantCulture);
                case "screen": PrintScreen(); return 0f;
                case "world":
                    foreach (ObjectDot dot in UnityEngine.Object.FindObjectsOfType<ObjectDot>())
                        Console.WriteLine("dot " + dot.Id + " " + dot.Type + " of " + (dot.Parent != null ? dot.Parent.Name : "") + " at " + dot.transform.position + " mass " + dot.Mass);
                    Console.WriteLine("camera at " + Camera.main.transform.position);
                    return 0f;
                case "key": Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); return 0f;
                case "joystick":
                    foreach (UltimateJoystick j in UnityEngine.Object.FindObjectsOfType<UltimateJoystick>())
                        j.JoystickPosition = new Vector2(Number(words[1]), Number(words[2]));
                    return 0f;
                case "touch":
                    Input.Touches.Clear();
                    Input.Touches.Add(new Touch { position = new Vector2(Number(words[1]), Number(words[2])), phase = TouchPhase.Moved });
                    return 0f;
                case "release": Input.Touches.Clear(); return 0f;
                case "gui": GUI.Click(line.Substring(4).Trim()); return 0f;
                case "guitype": GUI.Type(int.Parse(words[1]), line.Substring(line.IndexOf(words[1]) + words[1].Length).Trim()); return 0f;
                case "focus": Engine.SendAll("OnApplicationFocus", bool.Parse(words[1])); return 0f;
                case "press": Press(Named(line.Substring(6).Trim())); return 0f;
                case "type": Named(words[1]).GetComponent<InputField>().Type(line.Substring(line.IndexOf(words[1]) + words[1].Length).Trim()); return 0f;
            }
            Call(words[0], line.Substring(words[0].Length).Trim());
        }
        catch (Exception e)
        {
            Console.WriteLine("? " + line + ": " + e.Message);
        }
        return 0f;
    }

    /// <summary>An active object by name, or by a path of names "Parent/Child" read from the end.</summary>
    static GameObject Named(string path)
    {
        string[] names = path.Split('/');
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            Transform at = t;
            int i = names.Length - 1;
            while (at != null && i >= 0 && at.gameObject.name == names[i]) { at = at.parent; i--; }
            if (i < 0) return t.gameObject;
        }
        // Else a button by the text it shows.
        foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
            if (b.GetComponentsInChildren<Text>().Any(t => t.text == path)) return b.gameObject;
        throw new InvalidOperationException("no active " + path);
    }

    /// <summary>A click on a UI button, or a press and release of an on-screen button.</summary>
    static void Press(GameObject target)
    {
        Button button = target.GetComponent<Button>();
        if (button != null)
        {
            button.Press();
            return;
        }
        UltimateButtonReceiver[] receivers = target.GetComponents<UltimateButtonReceiver>();
        foreach (UltimateButtonReceiver r in receivers) r.UltimateButtonDown();
        Engine.Post(() => Engine.Post(() => { foreach (UltimateButtonReceiver r in receivers) r.UltimateButtonUp(); }));
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>"Type.Method rest": the rest is one argument, or words for several.</summary>
    static void Call(string target, string rest)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
        Type type = typeof(GameManager).Assembly.GetType(typeName) ?? typeof(Engine).Assembly.GetTypes().First(t => t.Name == typeName);
        // A scene's button may call a script whose object is hidden, so an inactive one is taken when no active one is.
        UnityEngine.Object script = UnityEngine.Object.FindObjectOfType(type)
            ?? Resources.FindObjectsOfTypeAll<MonoBehaviour>().FirstOrDefault(b => type.IsInstanceOfType(b));
        if (script == null) throw new InvalidOperationException("no " + typeName);
        string[] parts = rest.Length == 0 ? new string[0] : rest.Split(' ');
        MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(m => m.Name == methodName).OrderBy(m => Math.Abs(m.GetParameters().Length - parts.Length)).First();
        ParameterInfo[] ps = method.GetParameters();
        if (ps.Length == 1 && parts.Length > 1) parts = new[] { rest };
        object[] values = ps.Select((p, i) => i < parts.Length ? Convert.ChangeType(parts[i], p.ParameterType, CultureInfo.InvariantCulture) : p.DefaultValue).ToArray();
        method.Invoke(script, values);
    }

    /// <summary>The active objects, indented by depth, with the texts they show.</summary>
    static void PrintScreen()
    {
        foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
            Print(root.transform, 0);
    }

    static void Print(Transform t, int depth)
    {
        if (!t.gameObject.activeInHierarchy) return;
        Text text = t.GetComponent<Text>();
        string shown = text != null && text.text.Length > 0 ? ": " + text.text.Replace("\n", " / ") : "";
        Console.WriteLine(new string(' ', depth * 2) + t.gameObject.name + shown);
        foreach (Transform child in t) Print(child, depth + 1);
    }
}
