// Stand-in for the Unity engine's player loop, messages, scenes and prefabs, plus the small static services
// (Debug, PlayerPrefs, Application, Screen, Resources, SceneManager). A plain engine that lets the scripts run;
// the host (example/, tests/) builds scenes in code, registers them, and drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side of the engine.</summary>
    public static class Engine
    {
        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<Object> s_toDestroy = new List<Object>();
        static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string s_sceneToLoad;

        /// <summary>Raised at the start of each frame, after Time has advanced.</summary>
        public static event Action FrameStarted;

        /// <summary>Raised by Reset, so that stand-ins with static state start anew.</summary>
        public static event Action Resetting;

        /// <summary>Starts the app anew: every object goes, and time and saved prefs start from zero.</summary>
        public static void Reset()
        {
            s_objects.SelectMany(go => go.m_components.Append<Object>(go)).ToList().ForEach(o => o.m_destroyed = true);
            s_objects.Clear();
            s_toDestroy.Clear();
            s_scenes.Clear();
            s_sceneToLoad = null;
            Time.time = 0;
            PlayerPrefs.s_values.Clear();
            Physics.Reset();
            Resetting?.Invoke();
        }

        /// <summary>The builder runs when the scene loads: it creates the scene's objects and sets their fields.</summary>
        public static void RegisterScene(string name, Action build)
        {
            s_scenes[name] = build;
        }

        /// <summary>Takes the object out of any scene: it gets no messages, survives scene loads, and Resources serves it by name.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.m_prefab = true;
            return go;
        }

        /// <summary>The live (not destroyed, not prefab) objects, in creation order.</summary>
        public static List<GameObject> Live()
        {
            return s_objects.Where(go => go.IsLive).ToList();
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            for (float t = 0; t < seconds - deltaTime / 2; t += deltaTime)
            {
                Frame(deltaTime);
            }
        }

        public static void Frame(float deltaTime = 1f / 30f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            AwakenPending();
            FrameStarted?.Invoke();
            foreach (MonoBehaviour b in Behaviours().Where(b => b.m_on && !b.m_startCalled))
            {
                b.m_startCalled = true;
                Call(b, "Start");
            }
            // FixedUpdate runs exactly once per frame here, and physics steps by the frame's
            // deltaTime; Unity runs FixedUpdate zero or more times per frame on its fixed
            // timestep.
            Send("FixedUpdate");
            Physics.Step(deltaTime);
            Send("Update");
            foreach (Behaviour b in Live().SelectMany(go => go.GetComponents<Behaviour>()).ToList())
            {
                if (!b.m_destroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.Tick(deltaTime);
                }
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                foreach (Coroutine c in b.m_coroutines.ToList())
                {
                    if (!b.m_destroyed && b.gameObject.activeInHierarchy && !c.Step())
                    {
                        b.m_coroutines.Remove(c);
                    }
                }
            }
            Send("LateUpdate");
            EndOfFrame();
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Live().SelectMany(go => go.GetComponents<MonoBehaviour>()).ToList();
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.m_destroyed && b.m_on && b.m_startCalled)
                {
                    Call(b, message);
                }
            }
        }

        /// <summary>A message by name to every MonoBehaviour of every live, active object.</summary>
        public static void SendToAll(string method, params object[] args)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.m_destroyed && b.gameObject.activeInHierarchy)
                {
                    Call(b, method, args);
                }
            }
        }

        /// <summary>Calls the method by name (private, inherited, the most derived) on the component; false when it has none.</summary>
        public static bool Call(Component target, string method, params object[] args)
        {
            Type type = target.GetType();
            if (!s_methods.TryGetValue((type, method), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == method).OrderBy(x => x.GetParameters().Length == args.Length ? 0 : 1).FirstOrDefault();
                }
                s_methods[(type, method)] = m;
            }
            if (m == null)
            {
                return false;
            }
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            return true;
        }

        static void AwakenPending()
        {
            foreach (GameObject go in Live().Where(go => !go.m_awake && go.transform.parent == null))
            {
                Refresh(go);
            }
        }

        /// <summary>Brings each behaviour of the hierarchy in line with its object: Awake and OnEnable once it is live and active, OnDisable when no longer.</summary>
        internal static void Refresh(GameObject root)
        {
            foreach (Transform t in root.transform.Hierarchy())
            {
                GameObject go = t.gameObject;
                go.m_awake |= go.IsLive;
                foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                {
                    bool live = go.IsLive && go.m_awake && go.activeInHierarchy && !b.m_destroyed;
                    if (live && !b.m_awakeCalled)
                    {
                        b.m_awakeCalled = true;
                        Call(b, "Awake");
                    }
                    bool on = live && b.enabled;
                    if (on != b.m_on)
                    {
                        b.m_on = on;
                        Call(b, on ? "OnEnable" : "OnDisable");
                    }
                    if (!go.activeInHierarchy)
                    {
                        b.m_coroutines.Clear();
                    }
                }
            }
        }

        internal static T Copy<T>(T original, Action<Transform> place) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = Clone(source.transform, null, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            place?.Invoke(root.transform);
            Refresh(root);
            return (T)map[original];
        }

        static GameObject Clone(Transform source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject from = source.gameObject;
            GameObject go = new GameObject(from.name, source is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.tag = from.tag;
            go.m_activeSelf = from.m_activeSelf;
            go.transform.localPosition = source.localPosition;
            go.transform.localRotation = source.localRotation;
            go.transform.localScale = source.localScale;
            go.transform.SetParent(parent, false);
            map[from] = go;
            map[source] = go.transform;
            foreach (Component c in from.m_components.Skip(1))
            {
                map[c] = go.AddComponent(c.GetType());
            }
            foreach (Transform child in source.m_children)
            {
                Clone(child, go.transform, map);
            }
            return go;
        }

        /// <summary>Copies public and [SerializeField] fields, pointing references into the copied hierarchy at the copies.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Any public field is copied whatever its type. Unity copies only fields of
                    // types it can serialize, so a public dictionary, for example, keeps the
                    // copy's own initial value there.
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
            if (from is Behaviour b)
            {
                ((Behaviour)to).m_enabled = b.m_enabled;
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            // Other values, such as instances of plain classes, end up shared by the original and
            // the copy; Unity gives the copy its own instance of a serializable plain class.
            return value;
        }

        static void EndOfFrame()
        {
            while (s_toDestroy.Count > 0)
            {
                List<Object> batch = s_toDestroy.ToList();
                s_toDestroy.Clear();
                batch.ForEach(DestroyNow);
            }
            if (s_sceneToLoad != null)
            {
                string scene = s_sceneToLoad;
                s_sceneToLoad = null;
                Live().Where(go => go.transform.parent == null && !go.m_kept).ToList().ForEach(DestroyNow);
                // A name that was never registered throws KeyNotFoundException here, after the old
                // scene's objects are already destroyed; Unity logs an error and keeps the current
                // scene.
                s_scenes[scene]();
                AwakenPending();
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            List<Component> components = obj is GameObject go
                ? go.transform.Hierarchy().SelectMany(t => t.gameObject.m_components).ToList()
                : new List<Component> { (Component)obj };
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>())
            {
                if (b.m_on)
                {
                    b.m_on = false;
                    Call(b, "OnDisable");
                }
                if (b.m_awakeCalled)
                {
                    Call(b, "OnDestroy");
                }
            }
            components.ForEach(c => c.m_destroyed = true);
            if (obj is GameObject root)
            {
                root.transform.SetParent(null, false);
                foreach (Transform t in root.transform.Hierarchy().ToList())
                {
                    t.gameObject.m_destroyed = true;
                    s_objects.Remove(t.gameObject);
                }
            }
            else
            {
                ((Component)obj).gameObject.m_components.Remove((Component)obj);
            }
        }
    }

    public static class Resources
    {
        /// <summary>The prefab the host made under that name.</summary>
        public static Object Load(string path)
        {
            return Engine.s_objects.FirstOrDefault(go => go.m_prefab && go.name == path);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("ERROR: " + message);
        }

        /// <summary>
        /// The context object is dropped; Unity uses it to point at that object in the editor.
        /// </summary>
        public static void LogError(object message, Object context)
        {
            LogError(message);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory until Engine.Reset clears them; Unity writes PlayerPrefs to
        /// disk, so they outlast the app.
        /// </summary>
        internal static Dictionary<string, object> s_values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue) { return s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { s_values[key] = value; }
        public static string GetString(string key, string defaultValue) { return s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { s_values[key] = value; }
    }

    public static class Application
    {
        /// <summary>
        /// A fixed, writable value; Unity reads the version from the player settings and offers it
        /// as a read-only property.
        /// </summary>
        public static string version = "1.0";
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values; Unity reports the current screen or window size through read-only
        /// properties.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
        /// <summary>
        /// Here this only stores the value; in Unity, setting it controls whether a mobile screen
        /// dims.
        /// </summary>
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class TouchScreenKeyboard
    {
        public static bool hideInput;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame, every object not kept by DontDestroyOnLoad goes and the scene's builder runs.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.s_sceneToLoad = sceneName;
        }
    }
}
