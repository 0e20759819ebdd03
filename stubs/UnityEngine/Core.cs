// Plain stand-in for the Unity engine (5.x API): objects, components, transforms, script messages
// and coroutines. Written for this project so its scripts run under .NET; not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal bool keepOnLoad;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null)) Engine.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return go.Clone(null);
            if (original is Component c) return c.gameObject.Clone(null).GetComponent(c.GetType());
            return (Object)original.MemberwiseCopy();
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object o = Instantiate(original);
            Transform t = o is GameObject g ? g.transform : (o as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return o;
        }

        internal object MemberwiseCopy() { return MemberwiseClone(); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.Objects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        bool active = true;
        Transform trans;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type tt = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            trans = (Transform)Activator.CreateInstance(tt, true);
            trans.gameObject = this;
            this.components.Add(trans);
            Engine.Register(this);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, bool prefab) : this(name) { if (prefab) MakePrefab(); }

        internal void MakePrefab()
        {
            isPrefab = true;
            Engine.Unregister(this);
        }

        public Transform transform { get { return trans; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return !isPrefab && active && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); }
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = trans.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy).ToList();
            active = value;
            if (value)
            {
                foreach (Transform t in trans.SelfAndDescendants())
                    if (t.gameObject.activeInHierarchy && !before.Contains(t)) t.gameObject.Activated();
            }
            else
            {
                foreach (Transform t in before) t.gameObject.Deactivated();
            }
        }

        internal void Activated()
        {
            foreach (Component c in components.ToList())
                if (c is Behaviour b)
                {
                    // OnEnable comes again each time an awoken behaviour's object becomes active.
                    if (b.awoken) { if (b.enabled && !b.destroyed) b.Send("OnEnable"); }
                    else b.Wake();
                }
        }

        internal void Deactivated()
        {
            foreach (Component c in components.ToList())
            {
                if (c is Behaviour b && b.awoken && b.enabled) b.Send("OnDisable");
                if (c is MonoBehaviour m) m.StopAllCoroutines();
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is Behaviour b && !isPrefab)
            {
                if (Engine.building) Engine.pendingWake.Add(b);
                else if (activeInHierarchy) b.Wake();
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => c.GetType().Name == type);
        }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }

        /// <summary>
        /// Unity by default logs an error when no component has a method of that name, but here a
        /// message that no one takes is dropped silently.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToList())
                c.Call(methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject go in Engine.Objects())
                    if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        Transform t = go.transform.FindChild(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.Objects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// A tag the project never defined just gives null here, while Unity throws an exception
        /// for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.Objects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.Objects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        /// <summary>
        /// Unity also adds a MeshFilter and picks the collider by shape (sphere, capsule for
        /// Capsule and Cylinder, mesh for Plane and Quad), but this stub always adds a BoxCollider
        /// and no MeshFilter.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>();
            return go;
        }

        /// <summary>Copies this object, its children and components; references inside point at the copy.</summary>
        internal GameObject Clone(Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(this, parent, map);
            foreach (var pair in map)
                if (pair.Value is Component c) c.RemapFields(map);
            if (!Engine.building)
                foreach (Transform t in copy.transform.SelfAndDescendants())
                    if (t.gameObject.activeInHierarchy) t.gameObject.Activated();
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name + (parent == null ? "(Clone)" : ""));
            go.tag = source.tag;
            go.layer = source.layer;
            go.active = source.active;
            map[source] = go;
            map[source.trans] = go.trans;
            go.trans.SetParent(parent, false);
            go.trans.localPosition = source.trans.localPosition;
            go.trans.localRotation = source.trans.localRotation;
            go.trans.localScale = source.trans.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var cc = (Component)c.MemberwiseCopy();
                cc.gameObject = go;
                cc.OnCloned();
                go.components.Add(cc);
                map[c] = cc;
                if (cc is Behaviour b) { b.awoken = false; b.started = false; if (Engine.building) Engine.pendingWake.Add(b); }
            }
            foreach (Transform child in source.trans.children.ToList())
                CopyTree(child.gameObject, go.trans, map);
            return go;
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public bool CompareTag(string t) { return go.tag == t; }

        internal virtual void OnCloned() { }

        internal void RemapFields(Dictionary<Object, Object> map)
        {
            for (Type t = GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(this) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(this, mapped);
        }

        /// <summary>Calls the named script method, private ones too, as SendMessage does.</summary>
        internal bool Call(string methodName, object arg)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, arg != null ? 1 : -1);
            if (m == null) return false;
            var args = m.GetParameters().Length == 1 ? new[] { arg } : new object[0];
            Engine.Guard(() => m.Invoke(this, args));
            return true;
        }
    }

    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The method of that name on the most derived class first; argCount -1 takes 0 or 1 parameter.</summary>
        public static MethodInfo Find(Type type, string name, int argCount)
        {
            if (cache.TryGetValue((type, name, argCount), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsAbstract)
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault(m => argCount < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == argCount);
            cache[(type, name, argCount)] = found;
            return found;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken, started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!awoken || !go.activeInHierarchy) return;
                Send(value ? "OnEnable" : "OnDisable");
                OnEnabledChanged();
            }
        }

        internal virtual void OnEnabledChanged() { }

        public bool isActiveAndEnabled { get { return !destroyed && isEnabled && go.activeInHierarchy; } }

        internal void Wake()
        {
            if (awoken || destroyed) return;
            awoken = true;
            Send("Awake");
            if (isEnabled && go.activeInHierarchy && !destroyed) Send("OnEnable");
        }

        internal void Send(string message)
        {
            MethodInfo m = Messages.Find(GetType(), message, 0);
            if (m != null) Engine.Guard(() => m.Invoke(this, null));
        }

        internal bool Has(string message) { return Messages.Find(GetType(), message, 0) != null; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            if (!go.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Engine.coroutines.Add(co);
            co.Advance();
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, 0);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList()) c.Stop();
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal object waitFor;
        internal float resumeAt;
        internal int yieldedFrame;
        Coroutine waiter;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (waitFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= yieldedFrame) return false;
            if (waitFor is WaitForSeconds) return Time.time >= resumeAt - 1e-5f;
            if (waitFor is Coroutine c) return c.done;
            return true;
        }

        internal void Advance()
        {
            if (done) return;
            bool more = false;
            waitFor = null;
            Engine.Guard(() => more = routine.MoveNext());
            if (done) return;
            if (!more) { Finish(); return; }
            object y = routine.Current;
            waitFor = y;
            yieldedFrame = Time.frameCount;
            if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
            else if (y is Coroutine c)
            {
                if (c.done) waitFor = null;
                else c.waiter = this;
            }
            else if (y is IEnumerator nested)
            {
                var inner = owner.StartCoroutine(nested);
                if (!inner.done) { inner.waiter = this; waitFor = inner; }
            }
        }

        void Finish()
        {
            done = true;
            owner.coroutines.Remove(this);
            Coroutine w = waiter;
            waiter = null;
            if (w != null && !w.done && w.waitFor == this) w.Advance();
        }

        internal void Stop()
        {
            if (done) return;
            done = true;
            owner.coroutines.Remove(this);
            waiter = null;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Unity sends OnEnable after Awake to a newly created ScriptableObject, but here only
        /// Awake runs.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            MethodInfo awake = Messages.Find(typeof(T), "Awake", 0);
            if (awake != null) Engine.Guard(() => awake.Invoke(instance, null));
            return instance;
        }
    }

    public class StateMachineBehaviour : ScriptableObject { }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
        /// <summary>
        /// Both DrawRay overloads and Gizmos.DrawIcon draw nothing here, while in Unity they appear
        /// in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}
