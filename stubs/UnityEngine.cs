// Stand-in for Unity's engine core (UnityEngine): plain objects, components and a frame loop the host drives (Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName;

        public virtual string name { get { return objName; } set { objName = value; } }

        internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null || (object)b == null) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Only GameObjects and Components can be cloned here; Unity's Instantiate also copies
            // other objects, such as ScriptableObjects.
            if (source == null) throw new ArgumentException("Instantiate: only GameObjects and Components can be cloned");
            var map = Engine.CloneTree(source, parent);
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once rather than at the end of the frame as in Unity,
            // and no OnDisable or OnDestroy is called.
            if (!Alive(obj)) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed");
            else if (obj is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
            else obj.destroyed = true;
        }

        /// <summary>
        /// Does nothing here, since there are no scene loads for an object to survive.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name = "New Game Object") : this(name, true) { }

        internal GameObject(string name, bool asRoot)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.all.Add(this);
            if (asRoot) Engine.roots.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            // Only Awake runs, once per behaviour, on first activation; OnEnable and OnDisable,
            // which Unity calls on every change, are never called.
            if (!was && activeInHierarchy) Engine.AwakeTree(this);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            // A missing Animator, Image or Renderer is added and returned, where Unity would
            // return null.
            if (type == typeof(Animator) || type == typeof(UI.Image) || type == typeof(Renderer)) return AddComponent(type);
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(c => req.type.IsInstanceOfType(c))) AddComponent(req.type);
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.gameObject = this;
            components.Add(comp);
            if (comp is MonoBehaviour mb && activeInHierarchy) Engine.CallAwake(mb);
            return comp;
        }

        internal void DestroyTree()
        {
            if (transform.parent != null) transform.parent.children.Remove(transform);
            transform.parent = null;
            Engine.roots.Remove(this);
            MarkDestroyed();
        }

        internal void MarkDestroyed()
        {
            foreach (var child in transform.children) child.gameObject.MarkDestroyed();
            foreach (var c in components) c.destroyed = true;
            destroyed = true;
            Engine.all.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: setting it calls no OnEnable or OnDisable, unlike Unity's property, and a
        /// disabled script only skips Start and Update.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.Pending { owner = this, method = methodName, due = Time.now + time });
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(p => p.owner == this && p.method == methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            Engine.Step(co);
            if (!co.done) Engine.routines.Add(co);
            return co;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int resumeFrame;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        internal Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// position and localPosition are separate fields here; setting one neither moves the other
        /// nor follows the parent, as it would in Unity.
        /// </summary>
        public Vector3 position;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get { return parent_; } internal set { parent_ = value; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        /// <summary>
        /// worldPositionStays is ignored; in Unity, true changes the local position so that the
        /// world position is kept.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            if (parent_ != null) parent_.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parent_ = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Engine.roots.Add(gameObject);
            if (!was && gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
        }
    }

    public class ScriptableObject : Object { }

    public class Sprite : Object { }
    public class Material : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, where Unity turns it false when the clip ends;
        /// PlayOneShot plays nothing.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns the first Camera in creation order, even on an inactive object; Unity's main is
        /// the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return Engine.all.SelectMany(g => g.components).OfType<Camera>().FirstOrDefault(); } }
        /// <summary>
        /// Returns the point unchanged, where Unity converts screen coordinates to world
        /// coordinates.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    // Animation events are registered by the host (AddEvent); SetTrigger/SetBool(true) calls them a moment later.
    public class Animator : Behaviour
    {
        internal class AnimEvent { public string trigger, method; public float delay; }
        List<AnimEvent> events = new List<AnimEvent>();

        public void AddEvent(string trigger, string method, float delay = 0.5f)
        {
            events.Add(new AnimEvent { trigger = trigger, method = method, delay = delay });
        }

        public void SetTrigger(string name) { Fire(name); }

        public void SetBool(string name, bool value) { if (value) Fire(name); }

        void Fire(string trigger)
        {
            foreach (var e in events)
                if (e.trigger == trigger)
                    Engine.animEvents.Add(new Engine.Pending { owner = this, method = e.method, due = Time.now + e.delay });
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
    }

    public enum KeyCode { Escape, Home }

    public static class Input
    {
        internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        /// <summary>
        /// mousePosition is always zero and GetMouseButtonDown always false, so no mouse input ever
        /// arrives.
        /// </summary>
        public static Vector3 mousePosition { get { return new Vector3(); } }

        // Host side: the key counts as held/pressed during the next Engine.Frame only.
        public static void PressKey(KeyCode key) { pressed.Add(key); }
        /// <summary>
        /// GetKey and GetKeyDown read the same one-frame set, so a pressed key is true for both
        /// during one frame only; Unity's GetKey stays true as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return false; }
    }

    public static class Time
    {
        internal static double now;
        public static float time { get { return (float)now; } }
        public static float deltaTime { get; internal set; }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) { rng = new System.Random(seed); }
        internal static void Reset() { rng = new System.Random(); }
        public static int Range(int minInclusive, int maxExclusive) { return maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive); }
        /// <summary>
        /// NextDouble never reaches 1, so max is never returned, though Unity's float Range can
        /// return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    // Kept in Application.persistentDataPath/playerprefs.json; read on first use, written on every change.
    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, float> floats { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }
        static Store store;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Store Prefs
        {
            get
            {
                if (store == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return store;
            }
        }

        internal static void Reset() { store = null; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }

        public static bool HasKey(string key) { var p = Prefs; return p.ints.ContainsKey(key) || p.floats.ContainsKey(key) || p.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { var p = Prefs; p.ints.Remove(key); p.floats.Remove(key); p.strings.Remove(key); Save(); }
        public static int GetInt(string key, int defaultValue = 0) { return Prefs.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Prefs.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Prefs.strings.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { DeleteOthers(key); Prefs.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { DeleteOthers(key); Prefs.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { DeleteOthers(key); Prefs.strings[key] = value; Save(); }
        static void DeleteOthers(string key) { var p = Prefs; p.ints.Remove(key); p.floats.Remove(key); p.strings.Remove(key); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum RuntimePlatform { Android, IPhonePlayer, OSXPlayer }

    // The host sets persistentDataPath, internetReachability and platform; OpenURL and Quit are only recorded.
    public static class Application
    {
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "UndeadTycoon");
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static List<string> OpenedURLs = new List<string>();
        public static bool QuitRequested;

        public static void OpenURL(string url) { Console.Error.WriteLine("OpenURL " + url); OpenedURLs.Add(url); }
        public static void Quit() { QuitRequested = true; }
    }

    // Device stand-in: every string the Java side is asked for is this device's id (a GUID kept in persistentDataPath).
    public class AndroidJavaObject
    {
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }

        internal static T Answer<T>()
        {
            if (typeof(T) == typeof(string)) return (T)(object)DeviceId();
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject();
            // Any other result type gets its default (0, false or null) instead of a call into
            // Java.
            return default(T);
        }

        static string DeviceId()
        {
            string file = Path.Combine(Application.persistentDataPath, "android_id");
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
            }
            return File.ReadAllText(file).Trim();
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
        public T GetStatic<T>(string fieldName) { return Answer<T>(); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(); }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public class SpaceAttribute : Attribute { }
    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }
    public class CreateAssetMenuAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public readonly Type type; public RequireComponent(Type type) { this.type = type; } }

    // The frame loop Unity would run; the host drives it. All static state here is cleared by Reset.
    public static class Engine
    {
        internal class Pending { public Component owner; public string method; public double due; }

        internal static readonly List<GameObject> roots = new List<GameObject>(), all = new List<GameObject>();
        internal static readonly List<Pending> invokes = new List<Pending>(), animEvents = new List<Pending>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static int frame;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        const double Epsilon = 1e-5;

        // Exceptions thrown by engine-called methods (Awake, Start, Update, Invoke, coroutines, events); also logged.
        public static readonly List<Exception> Errors = new List<Exception>();

        public static List<GameObject> Roots { get { return new List<GameObject>(roots); } }

        public static void Frame(float dt)
        {
            frame++;
            Time.now += dt;
            Time.deltaTime = dt;
            Input.down = Input.pressed;
            Input.pressed = new HashSet<KeyCode>();

            // Only Start and Update run each frame; Unity's FixedUpdate and LateUpdate are never
            // called.
            var live = Behaviours(roots).Where(b => b.enabled).ToList();
            foreach (var b in live)
                if (Runs(b) && !b.started) { b.started = true; Call(b, "Start"); }
            // Like Unity's usual order: the newest scripts (children after their parents) update first
            foreach (var b in Enumerable.Reverse(live))
                if (Runs(b)) Call(b, "Update");

            foreach (var p in Due(invokes))
                if (Object.Alive(p.owner) && !Call((MonoBehaviour)p.owner, p.method))
                    Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
            foreach (var co in routines.ToList())
            {
                if (!Object.Alive(co.owner) || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (frame >= co.resumeFrame && Time.now >= co.resumeAt - Epsilon) Step(co);
            }
            routines.RemoveAll(co => co.done);
            foreach (var p in Due(animEvents))
                if (Object.Alive(p.owner))
                {
                    bool received = false;
                    foreach (var b in p.owner.gameObject.components.OfType<MonoBehaviour>().ToList()) received |= Call(b, p.method);
                    if (!received) Debug.LogWarning("AnimationEvent '" + p.method + "' on '" + p.owner.name + "' has no receiver");
                }

            Input.down = new HashSet<KeyCode>();
        }

        public static void Run(float seconds, float dt = 0.1f)
        {
            for (float left = seconds; left > Epsilon; left -= dt) Frame(Math.Min(dt, left));
        }

        public static void Pause(bool paused)
        {
            foreach (var b in Behaviours(roots).ToList()) Call(b, "OnApplicationPause", paused);
        }

        public static void Quit()
        {
            foreach (var b in Behaviours(roots).ToList()) Call(b, "OnApplicationQuit");
        }

        public static void Reset()
        {
            foreach (var go in all.ToList()) go.MarkDestroyed();
            roots.Clear(); all.Clear(); invokes.Clear(); animEvents.Clear(); routines.Clear(); Errors.Clear();
            frame = 0; Time.now = 0; Time.deltaTime = 0;
            Input.pressed = new HashSet<KeyCode>(); Input.down = new HashSet<KeyCode>();
            PlayerPrefs.Reset();
            Random.Reset();
            Application.OpenedURLs.Clear(); Application.QuitRequested = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.platform = RuntimePlatform.Android;
        }

        static bool Runs(MonoBehaviour b) { return Object.Alive(b) && b.enabled && b.gameObject.activeInHierarchy; }

        static IEnumerable<MonoBehaviour> Behaviours(IEnumerable<GameObject> gos)
        {
            foreach (var go in gos.ToList())
            {
                foreach (var c in go.components.ToList()) if (c is MonoBehaviour b) yield return b;
                foreach (var b in Behaviours(go.transform.children.Select(t => t.gameObject))) yield return b;
            }
        }

        static List<Pending> Due(List<Pending> list)
        {
            var due = list.Where(p => p.due <= Time.now + Epsilon).OrderBy(p => p.due).ToList();
            list.RemoveAll(due.Contains);
            return due;
        }

        internal static void AwakeTree(GameObject root)
        {
            foreach (var b in Behaviours(new[] { root }).ToList())
                if (!b.awoken && b.gameObject.activeInHierarchy) CallAwake(b);
        }

        internal static void CallAwake(MonoBehaviour b)
        {
            b.awoken = true;
            Call(b, "Awake");
        }

        static MethodInfo Find(Type type, string name, Type[] args)
        {
            var key = (type, name, args.Length);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
            return methods[key] = found;
        }

        static bool Call(MonoBehaviour b, string name, params object[] args)
        {
            var m = Find(b.GetType(), name, args.Select(a => a.GetType()).ToArray());
            if (m == null) return false;
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Report(b.GetType().Name + "." + name, e.InnerException); }
            return true;
        }

        static void Report(string where, Exception e)
        {
            Errors.Add(e);
            Debug.LogError("exception in " + where + ": " + e);
        }

        internal static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception e) { co.done = true; Report(co.owner.GetType().Name + " coroutine", e); return; }
            co.resumeFrame = frame + 1;
            co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.now + w.seconds : 0;
        }

        // Clones a GameObject tree: fields copied, references into the tree (also in arrays, lists and UnityEvent listeners) pointed at the clones.
        internal static Dictionary<Object, Object> CloneTree(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneObjects(source, map, source.name + "(Clone)");
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            if (parent != null) clone.transform.SetParent(parent, false);
            else roots.Add(clone);
            if (clone.activeInHierarchy) AwakeTree(clone);
            return map;
        }

        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map, string name)
        {
            var go = new GameObject(name, false);
            go.SetActive(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.position = source.transform.position;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childClone = CloneObjects(child.gameObject, map, child.gameObject.name);
                childClone.transform.parent = go.transform;
                go.transform.children.Add(childClone.transform);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                // Every instance field is copied, private and unserialized ones too, where Unity's
                // Instantiate copies serialized fields only.
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(to, Remap(f.GetValue(from), map));
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case UnityEvent e: return e.CloneWith(d => RemapAction(d, map));
                case Array a:
                    var arr = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l) list.Add(Remap(item, map));
                    return list;
                // Any other value keeps its reference, so a plain class object is shared by the
                // original and the clone, where Unity gives the clone its own copy of a
                // serializable one.
                default: return value;
            }
        }

        static UnityAction RemapAction(UnityAction d, Dictionary<Object, Object> map)
        {
            if (d.Target is Object o && map.TryGetValue(o, out var n)) return (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), n, d.Method);
            return d;
        }
    }
}

namespace UnityEngine.EventSystems { internal class Placeholder { } }
namespace UnityEngine.SceneManagement { internal class Placeholder { } }
namespace UnityEngine.Networking { internal class Placeholder { } }
