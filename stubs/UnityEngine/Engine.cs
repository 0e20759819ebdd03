// Plain stand-in for the Unity engine (5.x API): the frame loop and scene list that a host drives
// (Engine), time, input feeding, scene loading, prefs and resources. Written for this project so
// its scripts run under .NET; not the engine's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The host controls: the engine's own part, used by the example and the tests.</summary>
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(string name, Action builder)> scenes = new List<(string, Action)>();
        static readonly List<(Object target, float at)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Behaviour> pendingWake = new List<Behaviour>();
        internal static bool building;
        static int pendingLoad = -1;
        static float fixedTime;

        public const float FrameTime = 1f / 60f;

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static void Unregister(GameObject go) { objects.Remove(go); }
        internal static IEnumerable<GameObject> Objects() { return objects.Where(o => !o.destroyed).ToList(); }

        /// <summary>Runs a script call; an exception is logged and the frame goes on, as in the engine.</summary>
        internal static void Guard(Action call)
        {
            try { call(); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Adds a scene to the build's list; its index is its place in the list.</summary>
        public static void AddScene(string name, Action builder) { scenes.Add((name, builder)); }

        /// <summary>Builds objects as a scene load does: Awake and OnEnable run after the builder returns.</summary>
        public static void Build(Action builder)
        {
            bool outer = !building;
            building = true;
            try { builder(); }
            finally
            {
                if (outer)
                {
                    building = false;
                    var wake = pendingWake.ToList();
                    pendingWake.Clear();
                    foreach (Behaviour b in wake)
                        if (b.gameObject.activeInHierarchy) b.Wake();
                }
            }
        }

        /// <summary>Loads a registered scene at once, as the first scene of a run.</summary>
        public static void LoadScene(string name)
        {
            Application.LoadLevel(name);
            DoLoad();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void RunFor(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-5f) Frame();
        }

        /// <summary>A fresh world for the next test: objects, time, input, prefs and scenes.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            scenes.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            pendingWake.Clear();
            building = false;
            pendingLoad = -1;
            fixedTime = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Application.Reset();
            Physics.Reset();
            AkSoundEngine.Reset();
        }

        static List<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in objects.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToList())
                        if (c is Behaviour b && b.awoken && b.enabled && !b.destroyed) list.Add(b);
            return list;
        }

        static void Frame()
        {
            Time.Advance(FrameTime);
            Input.BeginFrame();
            foreach (Behaviour b in Behaviours())
                if (!b.started && b.isActiveAndEnabled) { b.started = true; b.Send("Start"); }
            while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
            {
                fixedTime += Time.fixedDeltaTime;
                // A script that reads Time.deltaTime or Time.time inside FixedUpdate gets the
                // frame's values here, whereas Unity gives fixedDeltaTime and the fixed-step time
                // there.
                foreach (Behaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) b.Send("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            foreach (Behaviour b in Behaviours())
            {
                if (!b.isActiveAndEnabled) continue;
                if (!b.started) { b.started = true; b.Send("Start"); }
                b.Send("Update");
            }
            RunCoroutines(false);
            foreach (Behaviour b in Behaviours()) if (b.started && b.isActiveAndEnabled) b.Send("LateUpdate");
            RunCoroutines(true);
            Input.EndFrame();
            DoDestroys();
            DoLoad();
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || c.owner.destroyed) { c.done = true; coroutines.Remove(c); continue; }
                if (c.Ready(endOfFrame)) c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void QueueDestroy(Object target, float delay)
        {
            destroyQueue.Add((target, Time.time + delay));
        }

        static void DoDestroys()
        {
            var due = destroyQueue.Where(d => d.at <= Time.time + 1e-6f).ToList();
            foreach (var d in due)
            {
                destroyQueue.Remove(d);
                DestroyNow(d.target);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed) return;
            if (target is GameObject go)
            {
                var all = go.transform.SelfAndDescendants().ToList();
                foreach (Transform t in all)
                    if (t.gameObject.activeInHierarchy) t.gameObject.Deactivated();
                foreach (Transform t in all)
                    foreach (Component c in t.gameObject.components.ToList()) DestroyComponent(c);
                foreach (Transform t in all) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (target is Component c)
            {
                if (c is Behaviour b && b.awoken && b.enabled && c.gameObject.activeInHierarchy) b.Send("OnDisable");
                if (c is MonoBehaviour m) m.StopAllCoroutines();
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else target.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour m) m.StopAllCoroutines();
            if (c is Behaviour b && b.awoken && !b.destroyed) { b.destroyed = true; b.Send("OnDestroy"); }
            c.destroyed = true;
        }

        internal static void RequestLoad(int index) { pendingLoad = index; }

        internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.name == name); }

        internal static int SceneCount { get { return scenes.Count; } }

        static void DoLoad()
        {
            if (pendingLoad < 0) return;
            int index = pendingLoad;
            pendingLoad = -1;
            foreach (GameObject go in objects.ToList())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            Application.loadedLevel = index;
            Application.loadedLevelName = scenes[index].name;
            Build(scenes[index].builder);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>Input as the scripts read it; the host feeds it with the Set and Press members.</summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], wasHeld = new bool[3], next = new bool[3];
        static readonly HashSet<string> keysDown = new HashSet<string>(), keysNext = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Vector3 lastMouse;
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; private set; }

        /// <summary>Host: moves the pointer.</summary>
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        /// <summary>Host: presses or releases a mouse button; the script sees Down or Up on the next frame.</summary>
        public static void SetMouseButton(int button, bool down) { next[button] = down; }

        /// <summary>Host: a key pressed for the next frame.</summary>
        public static void PressKey(string key) { keysNext.Add(key.ToLowerInvariant()); }

        /// <summary>Host: the touches the next frames report.</summary>
        public static void SetTouches(params Touch[] touches) { touchList = touches; }

        /// <summary>Host: an axis value; "Mouse X" and "Mouse Y" follow the pointer while unset.</summary>
        public static void SetAxis(string name, float value) { axes[name] = value; }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++) { wasHeld[i] = held[i]; held[i] = next[i]; }
            keysDown.Clear();
            keysDown.UnionWith(keysNext);
            keysNext.Clear();
        }

        internal static void EndFrame() { lastMouse = mousePosition; }

        internal static void Reset()
        {
            for (int i = 0; i < 3; i++) held[i] = wasHeld[i] = next[i] = false;
            keysDown.Clear();
            keysNext.Clear();
            axes.Clear();
            touchList = new Touch[0];
            mousePosition = lastMouse = Vector3.zero;
        }

        public static bool GetMouseButtonDown(int button) { return held[button] && !wasHeld[button]; }
        public static bool GetMouseButtonUp(int button) { return !held[button] && wasHeld[button]; }
        /// <summary>
        /// Any key name is accepted here, while Unity throws an ArgumentException for a name it
        /// does not know.
        /// </summary>
        public static bool GetKeyDown(string name) { return keysDown.Contains(name.ToLowerInvariant()); }

        public static float GetAxis(string name)
        {
            if (axes.TryGetValue(name, out float v)) return v;
            if (name == "Mouse X") return (mousePosition.x - lastMouse.x) * 0.1f;
            if (name == "Mouse Y") return (mousePosition.y - lastMouse.y) * 0.1f;
            return 0f;
        }

        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static int touchCount { get { return touchList.Length; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; } = "";
        /// <summary>
        /// isPlaying is always true and platform is always LinuxPlayer here, whereas in Unity
        /// isPlaying is false in edit mode and platform names the real runtime.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>Host: set once Quit was called.</summary>
        public static bool QuitCalled { get; private set; }

        /// <summary>Host: the addresses OpenURL was given.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static void LoadLevel(string name)
        {
            int index = Engine.SceneIndex(name);
            if (index < 0) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            else Engine.RequestLoad(index);
        }

        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= Engine.SceneCount) Debug.LogError("Level " + index + " couldn't be loaded because it is out of range.");
            else Engine.RequestLoad(index);
        }

        /// <summary>
        /// Unity closes the player, but this stub only records the call and the run goes on.
        /// </summary>
        public static void Quit() { QuitCalled = true; }

        /// <summary>
        /// Unlike Unity, nothing is opened, and the string is only kept in OpenedURLs.
        /// </summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); }

        internal static void Reset()
        {
            loadedLevel = 0;
            loadedLevelName = "";
            QuitCalled = false;
            OpenedURLs.Clear();
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
        /// <summary>
        /// Save writes nothing, so values live in memory until Engine.Reset clears them, whereas
        /// Unity writes PlayerPrefs to disk.
        /// </summary>
        public static void Save() { }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, settable sizes here, while Unity's Screen.width and height are
        /// read-only and follow the real window.
        /// </summary>
        public static int width = 800;
        public static int height = 600;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    /// <summary>Reads the project's Resources folder copied beside the build.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string stem = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta"));
            if (file == null) return null;
            string key = file + "|" + type.Name;
            if (loaded.TryGetValue(key, out Object o) && o) return o;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            // Unlike Unity, which loads the asset's content, a prefab comes back here as an object
            // of that name with only a Transform, an image comes back as an empty Texture2D or
            // Sprite named after the file, and any other file comes back as a TextAsset.
            if (ext == ".mat") o = new Material(stem);
            else if (ext == ".prefab") o = new GameObject(stem, true);
            else if (ext == ".png" || ext == ".jpg") o = type == typeof(Texture2D) ? (Object)new Texture2D(stem) : new Sprite(stem);
            else o = new TextAsset(stem, File.ReadAllText(file));
            if (!type.IsInstanceOfType(o)) return null;
            loaded[key] = o;
            return o;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Named by the scripts' using lines; they load scenes through Application.</summary>
    public static class SceneManager { }
}
