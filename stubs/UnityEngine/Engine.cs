// Stand-in for the Unity engine's player loop: object lifetime, messages found by name, Invoke, coroutines, scenes,
// the references a loaded scene has filled, and the main-thread queue the network stand-ins deliver through.
// The host (or a test) registers the scene builders and calls Step or RunFor.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static bool inFrame, building;
        static int session;
        static int pendingScene = -1;
        static AsyncOperation pendingLoad;
        internal static bool buildingAsset;

        /// <summary>Builders that add a scene's objects, by scene index; the host registers them.</summary>
        public static readonly Dictionary<int, Action> SceneBuilders = new Dictionary<int, Action>();

        /// <summary>
        /// Components a script's object carries with it in the saved scenes, added first wherever the script is added
        /// (the host says which).
        /// </summary>
        public static readonly Dictionary<Type, Type[]> Companions = new Dictionary<Type, Type[]>();

        /// <summary>Exceptions thrown by scripts' messages; the engine logs them and goes on, as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static int CurrentScene { get; private set; } = -1;
        public static int FrameCount { get; private set; }

        class InvokeEntry { public MonoBehaviour owner; public string method; public float due; public float repeat; }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(o => !o.isAsset && !o.destroyed).ToList();
        }

        /// <summary>A new start of the program: every object is destroyed, kept ones too, and nothing is left pending.</summary>
        public static void Reset()
        {
            session++;
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear();
            invokes.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Action ignored;
            while (mainThread.TryDequeue(out ignored)) { }
            pendingScene = -1;
            CurrentScene = -1;
            Exceptions.Clear();
        }

        /// <summary>Runs an action on the main thread at the start of the next frame, unless the program starts anew first.</summary>
        public static void Post(Action action)
        {
            int posted = session;
            mainThread.Enqueue(() => { if (posted == session) action(); });
        }

        // ---------------- messages ----------------

        static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            MethodInfo found;
            if (messageCache.TryGetValue((type, name), out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                if (found != null) break;
            }
            messageCache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the script's method of that name, if it has one; a returned IEnumerator runs as a coroutine.</summary>
        public static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            if (behaviour.destroyed) return;
            MethodInfo method = FindMessage(behaviour.GetType(), message, args.Length);
            if (method == null) return;
            try
            {
                object result = method.Invoke(behaviour, args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null) StartCoroutine(behaviour, routine);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        static List<MonoBehaviour> Behaviours(bool activeOnly)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToList())
            {
                if (go.isAsset || go.destroyed || (activeOnly && !go.activeInHierarchy)) continue;
                foreach (Component c in go.components.ToList())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && !b.destroyed && (!activeOnly || b.enabledValue)) list.Add(b);
                }
            }
            return list;
        }

        /// <summary>Sends a message to every active and enabled script, as the engine does for OnApplicationFocus.</summary>
        public static void SendAll(string message, params object[] args)
        {
            foreach (MonoBehaviour b in Behaviours(true)) Send(b, message, args);
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabledValue && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || building || c.gameObject.isAsset || !c.gameObject.activeInHierarchy) return;
            Wake(b);
        }

        internal static void EnabledChanged(Behaviour behaviour, bool enabled)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b == null || building || b.gameObject.isAsset) return;
            if (enabled) Wake(b);
            else if (b.awoken) Send(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (building || go.isAsset) return;
            foreach (Component c in go.components.ToList())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.destroyed) continue;
                if (nowActive) Wake(b);
                else
                {
                    coroutines.RemoveAll(r => r.owner == b);
                    if (b.awoken && b.enabledValue) Send(b, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        // ---------------- invoke and coroutines ----------------

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Any(i => i.owner == owner && i.method == method);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner) { coroutines.RemoveAll(c => c.owner == owner); }

        /// <summary>Runs the coroutine until it waits for something that is not yet done.</summary>
        static void Advance(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                if (!Ready(c)) return;
                c.waitFor = null;
                c.waitUntil = -1f;
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); more = false; c.stack.Clear(); }
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                WaitForSeconds wait = y as WaitForSeconds;
                if (wait != null) c.waitUntil = Time.time + wait.seconds;
                else c.waitFor = y ?? c;
                // Any other yielded object, other than null, WaitForSeconds, an IEnumerator, WWW,
                // AsyncOperation or Coroutine, passes Ready at once, so yield return 0 resumes
                // inside this same loop with no frame passing. Unity treats such a value like null
                // and waits a frame.
                if (y == null) return;
            }
            c.done = true;
            coroutines.Remove(c);
        }

        static bool Ready(Coroutine c)
        {
            if (c.waitUntil >= 0f) return Time.time >= c.waitUntil;
            if (c.waitFor == null) return true;
            if (c.waitFor == c) return false;
            if (c.waitFor is WWW) return ((WWW)c.waitFor).isDone;
            if (c.waitFor is AsyncOperation) return ((AsyncOperation)c.waitFor).isDone;
            if (c.waitFor is Coroutine) return ((Coroutine)c.waitFor).done;
            return true;
        }

        // ---------------- frames ----------------

        /// <summary>One frame of the player loop.</summary>
        public static void Step(float deltaTime)
        {
            inFrame = true;
            FrameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            // What is posted while these run waits for the next frame.
            Action action;
            for (int pending = mainThread.Count; pending > 0 && mainThread.TryDequeue(out action); pending--)
            {
                try { action(); } catch (Exception e) { LogException(e); }
            }

            foreach (MonoBehaviour b in Behaviours(true))
            {
                if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
                b.started = true;
                Send(b, "Start");
            }
            // FixedUpdate runs exactly once per Step here, whatever deltaTime is, whereas Unity
            // calls it zero or more times per frame at the interval Time.fixedDeltaTime.
            foreach (MonoBehaviour b in Behaviours(true)) if (b.isActiveAndEnabled) Send(b, "FixedUpdate");
            foreach (MonoBehaviour b in Behaviours(true)) if (b.isActiveAndEnabled) Send(b, "Update");

            foreach (InvokeEntry i in invokes.ToList())
            {
                if (i.due > Time.time || !invokes.Contains(i)) continue;
                if (i.repeat >= 0f) i.due += Math.Max(i.repeat, 0.0001f); else invokes.Remove(i);
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                Send(i.owner, i.method);
            }

            foreach (Coroutine c in coroutines.ToList())
            {
                // A coroutine started during Start, FixedUpdate or Update that yields null is
                // already in this list, so it resumes later in the same Step. Unity resumes it on
                // the next frame.
                if (c.waitFor == c) c.waitFor = null;
                if (c.owner.destroyed) coroutines.Remove(c);
                else if (coroutines.Contains(c)) Advance(c);
            }

            foreach (MonoBehaviour b in Behaviours(true)) if (b.isActiveAndEnabled) Send(b, "LateUpdate");
            GUI.BeginFrame();
            // OnGUI is sent once per Step here, whereas Unity calls it several times a frame, for
            // layout, repaint and each input event.
            foreach (MonoBehaviour b in Behaviours(true)) if (b.isActiveAndEnabled) Send(b, "OnGUI");

            EndOfFrame();
            Input.EndFrame();
            inFrame = false;
        }

        /// <summary>Runs frames of the given length until the time has passed, sleeping in real time when asked.</summary>
        public static void RunFor(float seconds, float frame = 0.02f, bool realTime = false)
        {
            for (float t = 0f; t < seconds; t += frame)
            {
                Step(frame);
                if (realTime) System.Threading.Thread.Sleep((int)(frame * 1000));
            }
        }

        /// <summary>Runs frames in real time until the condition holds or the time runs out; true when it held.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds, float frame = 0.02f)
        {
            for (float t = 0f; t < seconds; t += frame)
            {
                if (condition()) return true;
                Step(frame);
                System.Threading.Thread.Sleep((int)(frame * 1000));
            }
            return condition();
        }

        static void EndOfFrame()
        {
            foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            if (pendingScene >= 0)
            {
                int scene = pendingScene;
                pendingScene = -1;
                LoadNow(scene);
                pendingLoad.isDone = true;
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (inFrame) destroyQueue.Add(obj);
            else DestroyNow(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                bool active = go.activeInHierarchy;
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c, active);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (component != null) DestroyComponent(component, component.gameObject.activeInHierarchy);
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.awoken && !c.gameObject.isAsset)
            {
                if (active && b.enabledValue) Send(b, "OnDisable");
                Send(b, "OnDestroy");
            }
            invokes.RemoveAll(i => i.owner == c);
            coroutines.RemoveAll(r => r.owner == c);
            c.destroyed = true;
            // A Transform passed to Destroy on its own is only flagged destroyed here and stays on
            // its object, whereas Unity refuses to destroy a Transform and logs an error.
            if (!(c is Transform)) c.gameObject.components.Remove(c);
        }

        // ---------------- scenes ----------------

        /// <summary>Loads at the end of the frame, or at once outside a frame.</summary>
        internal static AsyncOperation LoadScene(int index)
        {
            AsyncOperation op = new AsyncOperation();
            if (!inFrame)
            {
                LoadNow(index);
                op.isDone = true;
                return op;
            }
            pendingScene = index;
            pendingLoad = op;
            return op;
        }

        static void LoadNow(int index)
        {
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            CurrentScene = index;
            int before = objects.Count;
            building = true;
            try
            {
                Action builder;
                // With no builder registered for index, the old scene's objects are still
                // destroyed and CurrentScene still changes, leaving an empty scene, whereas Unity
                // logs an error and loads nothing for a scene that is not in the build.
                if (SceneBuilders.TryGetValue(index, out builder)) builder();
            }
            finally
            {
                building = false;
            }
            List<GameObject> added = objects.Skip(before).Where(o => !o.isAsset).ToList();
            building = true;
            try { FillReferences(added, SceneObjects()); }
            finally { building = false; }
            foreach (GameObject go in objects.Skip(before).Where(o => !o.isAsset && o.activeInHierarchy).ToList())
                foreach (Component c in go.components.ToList())
                    if (c is MonoBehaviour) Wake((MonoBehaviour)c);
            SendAll("OnLevelWasLoaded", index);
        }

        /// <summary>
        /// Builds a prefab: an object tree outside the scene, filled as the engine fills a saved prefab, only copied
        /// by Instantiate.
        /// </summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            bool wasAsset = buildingAsset;
            buildingAsset = true;
            int before = objects.Count;
            GameObject root = new GameObject(name);
            try
            {
                build?.Invoke(root);
                FillReferences(objects.Skip(before).ToList(), null);
            }
            finally
            {
                buildingAsset = wasAsset;
            }
            return root;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Engine).Assembly; }

        /// <summary>
        /// Gives every serialized field of the new scripts what a saved scene would hold: a game script type refers to
        /// the existing one in scope (the scene, or the prefab's own tree) that no other field of the same script
        /// holds, else a new child carrying it (in a prefab, nothing); an engine
        /// component always to a new child of its own; a GameObject to a new child; Sprite, Texture, AudioClip and
        /// Material to blank placeholders; strings to "", lists, arrays and serializable classes to new empty ones.
        /// </summary>
        static void FillReferences(List<GameObject> added, IEnumerable<GameObject> scope)
        {
            List<GameObject> pool = scope == null ? added : scope.ToList();
            for (int n = 0; n < added.Count; n++)
            {
                GameObject go = added[n];
                foreach (Component c in go.components.ToList())
                {
                    if (IsEngineType(c.GetType())) continue;
                    List<object> taken = SerializedFields(c.GetType()).Select(f => f.GetValue(c)).Where(v => v != null).ToList();
                    foreach (FieldInfo f in SerializedFields(c.GetType()))
                    {
                        if (f.GetValue(c) != null) continue;
                        object value = NewValue(f, go, pool, added, taken);
                        if (value != null) f.SetValue(c, value);
                        taken.Add(value);
                    }
                }
            }
        }

        static object NewValue(FieldInfo f, GameObject owner, List<GameObject> pool, List<GameObject> added, List<object> taken)
        {
            Type t = f.FieldType;
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (!IsEngineType(t))
                {
                    foreach (GameObject go in pool)
                    {
                        Component existing = go.GetComponent(t);
                        if (existing != null && !taken.Contains(existing)) return existing;
                    }
                    // A prefab cannot refer to the scene's scripts: those stay empty until the code sets them.
                    if (owner.isAsset) return null;
                }
                GameObject child = NewChild(f.Name, owner, pool, added);
                return typeof(Transform).IsAssignableFrom(t) ? child.transform : child.AddComponent(t);
            }
            if (t == typeof(GameObject)) return NewChild(f.Name, owner, pool, added);
            if (typeof(Object).IsAssignableFrom(t)) return t.IsAbstract ? null : Activator.CreateInstance(t, true);
            if (t.IsClass && !t.IsAbstract && t.Assembly != typeof(object).Assembly && t.GetCustomAttribute<SerializableAttribute>() != null && t.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(t);
            return null;
        }

        static GameObject NewChild(string name, GameObject owner, List<GameObject> pool, List<GameObject> added)
        {
            GameObject child = new GameObject(name);
            child.isAsset = owner.isAsset;
            child.transform.SetParent(owner.transform);
            child.transform.localPosition = Vector3.zero;
            if (!added.Contains(child)) added.Add(child);
            if (!ReferenceEquals(pool, added)) pool.Add(child);
            return child;
        }

        // ---------------- instantiate ----------------

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go == null && component == null) return original.CloneAsset();
            GameObject source = go ?? component.gameObject;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasBuilding = building;
            building = true;
            GameObject copy;
            try
            {
                copy = CopyTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            finally
            {
                building = wasBuilding;
            }
            if (parent != null) copy.transform.SetParent(parent);
            if (!building && copy.activeInHierarchy)
                foreach (GameObject g in map.Values.OfType<GameObject>().ToList())
                    if (g.activeInHierarchy)
                        foreach (Component c in g.components.ToList())
                            if (c is MonoBehaviour) Wake((MonoBehaviour)c);
            return go != null ? (Object)copy : map[component];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.isAsset = false;
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.rotation = source.transform.rotation;
            ((RectTransform)copy.transform).sizeDelta = ((RectTransform)source.transform).sizeDelta;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component n = copy.AddComponent(c.GetType());
                Behaviour b = n as Behaviour;
                if (b != null) b.enabledValue = ((Behaviour)c).enabledValue;
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform);
                childCopy.transform.localPosition = child.localPosition;
            }
            return copy;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) && Copies(f.FieldType)) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        /// <summary>
        /// What a saved object holds: values, strings, objects, lists and arrays, serializable classes; not events or
        /// delegates, which a copy gets new.
        /// </summary>
        static bool Copies(Type t)
        {
            // Here every value type is copied, whereas in a Unity copy a struct that is not one of
            // its own types and not marked Serializable comes back at its default.
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray) return true;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return true;
            return t.Assembly != typeof(object).Assembly && t.GetCustomAttribute<SerializableAttribute>() != null;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (o is not null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            // A serializable class instance, including one inside a list or array, is returned as
            // the same reference, so the original and the copy share it, whereas Unity gives the
            // copy an instance of its own.
            return value;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float waitUntil = -1f;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only 0 or 1 here, whereas Unity reports values in between while a load goes
        /// on.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Setting this changes nothing here, since Step sends FixedUpdate once per frame, whereas
        /// in Unity it sets the interval between FixedUpdate calls.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }
}
