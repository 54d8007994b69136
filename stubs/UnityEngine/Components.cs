// Stand-in for the Unity engine's assets and built-in components (Sprite, Texture, AudioClip, Material, Camera,
// renderers, AudioSource, ParticleSystem, Canvas, IMGUI): they hold the values the scripts set and do the plain
// arithmetic the scripts read back. Nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        /// <summary>
        /// Every texture reports 64 by 64 here until a script sets these fields, whereas in Unity
        /// the size is that of the loaded image.
        /// </summary>
        public int width = 64;
        public int height = 64;
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
        public Texture2D texture;

        /// <summary>
        /// The rect and pivot arguments are ignored here, whereas Unity cuts the sprite out of the
        /// texture by rect and puts its origin at pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture == null ? "sprite" : texture.name };
        }
    }

    public class TextAsset : Object
    {
        public string text = "";
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here unless a script changes it, and isPlaying and
        /// PlayScheduled measure by that value, whereas Unity gives the clip's real duration.
        /// </summary>
        public float length = 1f;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Texture mainTexture;
        public Vector2 mainTextureScale = Vector2.one;

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Color GetColor(string name)
        {
            object v;
            return properties.TryGetValue(name, out v) ? (Color)v : Color.white;
        }

        public void SetColor(string name, Color value) { properties[name] = value; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetTexture(string name, Texture value) { properties[name] = value; }

        internal override Object CloneAsset()
        {
            Material copy = new Material { mainTexture = mainTexture, mainTextureScale = mainTextureScale, name = name };
            foreach (KeyValuePair<string, object> p in properties) copy.properties[p.Key] = p.Value;
            return copy;
        }
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public float startWidth, endWidth;

        public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
        /// <summary>
        /// Here the vertex count becomes the length of points, whereas Unity keeps positionCount as
        /// it was and expects it set before SetPositions.
        /// </summary>
        public void SetPositions(Vector3[] points) { positions = (Vector3[])points.Clone(); }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor = Color.black;
        float aspectValue = -1f;

        /// <summary>The first active camera.</summary>
        public static Camera main { get { return (Camera)FindObjectOfType(typeof(Camera)); } }

        public float aspect
        {
            get { return aspectValue > 0f ? aspectValue : (float)Screen.width / Screen.height; }
            set { aspectValue = value; }
        }

        /// <summary>Orthographic: the screen's centre is the camera's position, its height two orthographicSize.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Camera rotation is ignored here, so only the position shifts the result, whereas
            // Unity's result turns with the camera.
            Vector3 c = transform.position;
            float x = (p.x / Screen.width * 2f - 1f) * orthographicSize * aspect;
            float y = (p.y / Screen.height * 2f - 1f) * orthographicSize;
            return new Vector3(c.x + x, c.y + y, c.z + p.z);
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        bool playing;
        double endTime = -1;

        /// <summary>Played clips, newest last, so what was heard can be read back.</summary>
        public static readonly List<string> Played = new List<string>();

        public bool isPlaying
        {
            get { return playing && (loop || endTime < 0 || AudioSettings.dspTime < endTime); }
        }

        public void Play()
        {
            playing = true;
            endTime = AudioSettings.dspTime + (clip == null ? 0 : clip.length);
            Played.Add(clip == null ? "" : clip.name);
        }

        public void PlayScheduled(double time)
        {
            // Play runs at once here, so Played records the clip now, whereas Unity starts the
            // sound only when the audio clock reaches time.
            Play();
            endTime = time + (clip == null ? 0 : clip.length);
        }

        public void SetScheduledEndTime(double time) { endTime = time; }
        public void Stop() { playing = false; }
    }

    public static class AudioSettings
    {
        /// <summary>
        /// Here the audio clock is game time, so it follows Time.time as Step advances it, whereas
        /// Unity's dspTime is the audio system's own clock and does not depend on game time.
        /// </summary>
        public static double dspTime { get { return Time.time; } }
    }

    public class ParticleSystem : Component
    {
        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }
        }

        internal bool emissionEnabled = true;
        public bool isPlaying;

        public EmissionModule emission { get { return new EmissionModule { system = this }; } }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>
    /// Immediate-mode GUI: draws nothing; a button returns true once after the host clicks its label, and the n-th
    /// text field of a frame takes what the host typed for it.
    /// </summary>
    public static class GUI
    {
        static string pendingClick;
        static readonly Dictionary<int, string> pendingText = new Dictionary<int, string>();
        static int field;

        public static void Click(string label) { pendingClick = label; }
        public static void Type(int fieldIndex, string text) { pendingText[fieldIndex] = text; }
        internal static void BeginFrame() { field = 0; }

        public static void Box(Rect position, string text) { }
        public static void Label(Rect position, string text) { }

        public static bool Button(Rect position, string text)
        {
            if (text != pendingClick) return false;
            pendingClick = null;
            return true;
        }

        public static string TextField(Rect position, string text, int maxLength)
        {
            string typed;
            if (!pendingText.TryGetValue(field++, out typed)) return text;
            pendingText.Remove(field - 1);
            return typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// The animator, reduced to what the scripts rely on: a clip of clipLength seconds that plays each time the object
    /// is shown and then calls its animation event, the method eventFunction of the object's scripts.
    /// </summary>
    public class Animator : MonoBehaviour
    {
        public float clipLength = 1f;
        public string eventFunction;

        void OnEnable()
        {
            if (!string.IsNullOrEmpty(eventFunction)) Invoke("EndOfClip", clipLength);
        }

        void OnDisable() { CancelInvoke("EndOfClip"); }

        void EndOfClip()
        {
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
                if (script != this) Engine.Send(script, eventFunction);
        }
    }
}
