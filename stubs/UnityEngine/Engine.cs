// Stand-in for the Unity engine (not rebuilt): the host's part (scenes, frames, messages, reset) and the engine's small services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// The host's part of the engine: registers and loads scenes, runs frames, resets between runs.
    /// </summary>
    public static class Engine
    {
        /// <summary>Scene builders by name; a builder makes the scene's objects, which wake once all are made.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pending = new List<Object>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool building, loadingAsset;
        internal static double clock;
        internal static float step;
        internal static string load, scene;
        static int frame;

        /// <summary>Advances the game clock by a step and runs a frame.</summary>
        public static void Frame(float deltaTime = 0.1f)
        {
            if (load != null)
            {
                foreach (var g in objects.Where(g => !g.kept && !g.transform.parent).ToList()) Kill(g);
                scene = load;
                load = null;
                // A name with no registered builder throws here in this stub, after the old roots
                // are already destroyed, whereas Unity logs an error and keeps the current scene.
                Build(Scenes[scene]);
            }
            Application.isPlaying = true;
            // Every frame advances Time.time by exactly the given step, 0.1 s by default, unlike
            // Unity, where the frame time varies.
            clock += deltaTime;
            step = deltaTime;
            frame++;
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Run(b, "Start");
            }
            foreach (var b in Behaviours()) Run(b, "Update");
            foreach (var c in routines.ToList())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) routines.Remove(c);
                else if (c.frame < frame && clock >= c.until - 1e-4) Step(c);
            }
            while (pending.Count > 0)
            {
                var o = pending[0];
                pending.RemoveAt(0);
                Kill(o);
            }
        }

        /// <summary>Makes objects without waking them, then wakes them in the order made.</summary>
        internal static void Build(Action make)
        {
            if (building)
            {
                make();
                return;
            }
            int from = objects.Count;
            building = true;
            try { make(); }
            finally { building = false; }
            foreach (var g in objects.Skip(from).ToList())
                if (g && g.activeInHierarchy)
                    foreach (var c in g.components.ToList()) Enable(c);
        }

        /// <summary>Calls a message on every MonoBehaviour of the active objects.</summary>
        internal static void Broadcast(string message, params object[] args)
        {
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>()) Send(b, message, args);
        }

        /// <summary>Clears the scene, the clock, PlayerPrefs and the game server.</summary>
        public static void Reset()
        {
            foreach (var o in objects.SelectMany(g => g.components.Append<Object>(g)).Concat(Resources.cache.Values)) o.destroyed = true;
            objects.Clear();
            pending.Clear();
            routines.Clear();
            clock = step = frame = 0;
            load = scene = null;
            Application.isPlaying = false;
            PlayerPrefs.ints.Clear();
            Resources.cache.Clear();
            LightmapSettings.lightmaps = new LightmapData[0];
            QualitySettings.SetQualityLevel(3);
            QualitySettings.lodBias = 1;
            PhotonServer.Reset();
        }

        internal static IEnumerable<GameObject> Live() => objects.Where(g => g && g.activeInHierarchy);

        static List<MonoBehaviour> Behaviours() =>
            Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.awoken && b.enabled).ToList();

        static void Run(MonoBehaviour b, string message)
        {
            if (b && b.enabled && b.gameObject.activeInHierarchy) Send(b, message);
        }

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.Where(t => t.gameObject.self).SelectMany(t => Tree(t.gameObject)));

        internal static void Enable(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Fill(c);
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
        }

        /// <summary>Finds a message by name, private ones too; an exception is logged, as Unity does.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            var type = c.GetType();
            if (!methods.TryGetValue((type, message), out var m))
                methods[(type, message)] = m = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.frame = frame;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more) routines.Remove(c);
            else c.until = clock + ((c.routine.Current as WaitForSeconds)?.seconds ?? 0);
        }

        static void Kill(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                g.transform.parent?.children.Remove(g.transform);
                foreach (var t in g.transform.children.ToList()) Kill(t.gameObject);
                foreach (var c in g.components) End(c);
                g.destroyed = true;
                objects.Remove(g);
            }
            else if (o is Component c)
            {
                End(c);
                c.gameObject.components.Remove(c);
            }
        }

        static void End(Component c)
        {
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
        }

        /// <summary>Gives each serialized field still null an empty value, as Unity's serializer does.</summary>
        internal static void Fill(object o)
        {
            foreach (var f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.IsInitOnly) continue;
                var t = f.FieldType;
                var v = f.GetValue(o);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (Serialized(t) || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                    f.SetValue(o, v);
                }
                else if (Serialized(t)) Fill(v);
                else if (v is Array a && Serialized(t.GetElementType()))
                    foreach (var e in a) if (e != null) Fill(e);
            }
        }

        static bool Serialized(Type t) =>
            t.IsClass && !t.IsArray && t.IsSerializable && t.Assembly == typeof(Engine).Assembly && !typeof(Object).IsAssignableFrom(t);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>
        /// Reads Resources/path.json beside the program: a ScriptableObject ("type" and its fields) or a prefab
        /// ("tag" and "components"). A field that refers to art gets a blank placeholder of that name.
        /// </summary>
        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out var o)) return o;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            var json = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            Engine.loadingAsset = true;
            try
            {
                if (json.TryGetProperty("type", out var type))
                {
                    o = (Object)Activator.CreateInstance(Type(type.GetString()));
                    Set(o, json);
                }
                else
                {
                    var g = new GameObject { tag = json.GetProperty("tag").GetString() };
                    foreach (var c in json.GetProperty("components").EnumerateArray()) g.AddComponent(Type(c.GetString()));
                    o = g;
                }
            }
            finally { Engine.loadingAsset = false; }
            o.name = path;
            return cache[path] = o;
        }

        /// <summary>
        /// This stub returns a new blank object named after the path, whereas Unity returns the
        /// engine's built-in asset.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };

        static Type Type(string name) => typeof(Engine).Assembly.GetType(name);

        static void Set(object o, JsonElement json)
        {
            foreach (var p in json.EnumerateObject())
            {
                var f = o.GetType().GetField(p.Name);
                f?.SetValue(o, Value(p.Value, f.FieldType));
            }
        }

        static object Value(JsonElement e, Type t)
        {
            if (t.IsArray)
            {
                var a = Array.CreateInstance(t.GetElementType(), e.GetArrayLength());
                int i = 0;
                foreach (var x in e.EnumerateArray()) a.SetValue(Value(x, t.GetElementType()), i++);
                return a;
            }
            if (t.IsEnum) return Enum.Parse(t, e.GetString());
            if (typeof(Object).IsAssignableFrom(t))
            {
                var art = (Object)Activator.CreateInstance(t);
                art.name = e.GetString();
                return art;
            }
            if (e.ValueKind == JsonValueKind.Object)
            {
                var o = Activator.CreateInstance(t);
                Set(o, e);
                return o;
            }
            return e.Deserialize(t);
        }
    }

    /// <summary>In memory, for the process.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static bool HasKey(string key) => ints.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android }

    public static class Application
    {
        /// <summary>The build's bundle id, set by the host.</summary>
        public static string identifier = "com.example.battleroyale";
        public static bool isPlaying;
        /// <summary>
        /// This stub always reports Android, whereas Unity reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
    }

    public static class Time
    {
        public static float time => (float)Engine.clock;
        public static float deltaTime => Engine.step;
    }

    public static class Debug
    {
        /// <summary>
        /// All three write to standard error, whereas Unity writes to its console and log file.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>A load takes effect at the start of the next frame; build order Menu 0, Lobby 1, Game 2.</summary>
    public static class SceneManager
    {
        static readonly string[] order = { "Menu", "Lobby", "Game" };
        public static void LoadScene(string sceneName) => Engine.load = sceneName;
        public static void LoadScene(int sceneBuildIndex) => LoadScene(order[sceneBuildIndex]);
        /// <summary>
        /// Before the first load the name is null, whereas a running Unity player always has an
        /// active scene with a name.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { name = Engine.scene };
    }
}
