// Stand-in for the Unity engine's platform services: Application, Screen, SystemInfo, Input, Debug, PlayerPrefs
// (a JSON file), JsonUtility, Resources (files under Resources/ beside the game, blank placeholders otherwise),
// WWW (a real HTTP GET), the attributes and enums the scripts use, and StubSettings, the stand-ins' own settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// The stand-ins' settings. Addresses: "from=to" pairs, comma separated, that map an address the code names to
    /// one on this machine (read from STUB_ADDRESSES). DataFolder: where PlayerPrefs are kept (STUB_DATA_DIR).
    /// </summary>
    public static class StubSettings
    {
        public static readonly Dictionary<string, string> Addresses = Parse(Environment.GetEnvironmentVariable("STUB_ADDRESSES"));
        public static string DataFolder = Environment.GetEnvironmentVariable("STUB_DATA_DIR") ?? "unity-data";

        static Dictionary<string, string> Parse(string text)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach (string pair in (text ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) map[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
            }
            return map;
        }

        /// <summary>The address with the longest matching mapped prefix replaced; unmapped addresses stay.</summary>
        public static string Map(string url)
        {
            string best = null;
            foreach (string from in Addresses.Keys)
                if (url.StartsWith(from, StringComparison.OrdinalIgnoreCase) && (best == null || from.Length > best.Length)) best = from;
            return best == null ? url : Addresses[best] + url.Substring(best.Length);
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static bool runInBackground;
        public static readonly List<string> OpenedUrls = new List<string>();

        public static NetworkReachability internetReachability
        {
            get
            {
                // Never reports ReachableViaCarrierDataNetwork, which Unity gives on mobile data.
                // Here any available network counts as a local area network.
                return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()
                    ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            }
        }

        /// <summary>Nothing is opened here; the address is kept.</summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// These are plain fields with fixed defaults that code may assign. In Unity, Screen.width
        /// and Screen.height are read-only and give the real display size.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Taken from STUB_DEVICE_ID or a fixed value, and assignable. In Unity this is a read-only
        /// property that identifies the device.
        /// </summary>
        public static string deviceUniqueIdentifier = Environment.GetEnvironmentVariable("STUB_DEVICE_ID") ?? "device-0001";
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public enum KeyCode { None, Return, KeypadEnter, Escape, Space, S }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Keys and touches as the host's input sets them; a press is down for one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releaseNext = new HashSet<KeyCode>();
        public static readonly List<Touch> Touches = new List<Touch>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static int touchCount { get { return Touches.Count; } }
        public static Touch GetTouch(int index) { return Touches[index]; }

        /// <summary>Presses the key for the next frame; it is released the frame after.</summary>
        public static void Press(KeyCode key)
        {
            held.Add(key);
            down.Add(key);
            releaseNext.Add(key);
        }

        internal static void EndFrame()
        {
            up.Clear();
            foreach (KeyCode k in down) if (!releaseNext.Contains(k)) held.Add(k);
            foreach (KeyCode k in releaseNext.Where(k => !down.Contains(k)).ToList())
            {
                held.Remove(k);
                up.Add(k);
                releaseNext.Remove(k);
            }
            down.Clear();
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;

        static string FilePath { get { return Path.Combine(StubSettings.DataFolder, "playerprefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        /// <summary>Forgets what was read, so the next call reads the file again (a new start of the program).</summary>
        public static void Reload() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static int GetInt(string key)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : 0;
        }

        public static string GetString(string key)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : "";
        }

        /// <summary>
        /// Only this call writes the file. Unity also writes preferences when the application
        /// quits, so here changes not followed by Save are lost when the program ends.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(StubSettings.DataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Reads public and [SerializeField] fields, as the engine's JSON serializer does.</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        internal static object FromJson(string json, Type type)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                // ScriptableObject types are built through a non-public constructor. Unity's
                // FromJson refuses types derived from UnityEngine.Object.
                object target = typeof(ScriptableObject).IsAssignableFrom(type) ? Activator.CreateInstance(type, true) : Activator.CreateInstance(type);
                Fill(target, doc.RootElement);
                return target;
            }
        }

        static void Fill(object target, JsonElement e)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    JsonElement v;
                    if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized && e.TryGetProperty(f.Name, out v))
                        f.SetValue(target, Read(v, f.FieldType));
                }
        }

        static object Read(JsonElement v, Type type)
        {
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (type.IsPrimitive) return Convert.ChangeType(v.ValueKind == JsonValueKind.True ? 1 : v.ValueKind == JsonValueKind.False ? 0 : (object)v.GetDouble(), type);
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in v.EnumerateArray()) items.Add(Read(item, element));
                if (!type.IsArray) return items;
                Array array = Array.CreateInstance(element, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            object result = Activator.CreateInstance(type);
            Fill(result, v);
            return result;
        }
    }

    /// <summary>
    /// Data assets are JSON files under Resources/ in the program's folder; anything else (art, sound) is a blank
    /// placeholder of the asked type, made here.
    /// </summary>
    public static class Resources
    {
        static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>Untyped: a data file as its JSON, else a placeholder texture (a material under a Material folder).</summary>
        public static Object Load(string path) { return Load(path, path.StartsWith("Material") ? typeof(Material) : typeof(Texture2D)); }

        static Object Load(string path, Type type)
        {
            string file = Path.Combine(Folder, path + ".json");
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (!File.Exists(file)) return null;
                Object asset = (Object)JsonUtility.FromJson(File.ReadAllText(file), type);
                asset.name = Path.GetFileName(path);
                return asset;
            }
            if (type == typeof(TextAsset))
                return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file), name = Path.GetFileName(path) } : null;
            // The placeholder is made even when no such asset exists. Unity's Resources.Load gives
            // null for a path with nothing under it.
            Object placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }

        /// <summary>The placeholders in that folder: one for each file under it, none when it has no files.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Folder, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f)
                .Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).ToArray();
        }

        /// <summary>
        /// Empty body; Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }

        /// <summary>Every object of that type in the scene, active or not.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            // Returns only components on scene objects. Unity's FindObjectsOfTypeAll also returns
            // loaded assets such as prefabs and textures.
            return Engine.SceneObjects().SelectMany(go => go.GetComponents<T>()).ToArray();
        }
    }

    /// <summary>A real HTTP GET, through the address setting; done when the answer or the error is in.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        volatile bool done;

        public string text { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return done; } }

        public WWW(string url)
        {
            // The address first goes through StubSettings.Map, which Unity's WWW does not do.
            client.GetAsync(StubSettings.Map(url)).ContinueWith(t =>
            {
                try
                {
                    HttpResponseMessage response = t.Result;
                    text = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    text = "";
                    error = (e.InnerException ?? e).Message;
                }
                done = true;
            });
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public enum SystemLanguage { English }
    public enum PrimitiveType { Cube }
    public enum TextAnchor { MiddleCenter }
    public enum FontStyle { Normal, Bold }
    public enum HorizontalWrapMode { Wrap, Overflow }
}
