// Part of the stand-in for the Unity engine: Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour (lifecycle, coroutines, Invoke), ScriptableObject, the attributes
// Unity reads, Time and Debug. The frame loop that drives all of this is in EngineHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        HideAndDontSave = 61
    }

    public enum FindObjectsInactive { Exclude = 0, Include = 1 }
    public enum FindObjectsSortMode { None = 0, InstanceID = 1 }
    public enum Space { World = 0, Self = 1 }
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public class Object
    {
        static int _nextId;
        internal readonly int _id = System.Threading.Interlocked.Increment(ref _nextId);
        internal bool _destroyed;
        internal bool _destroyQueued;
        string _name = "";

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => _name;
        internal virtual void SetName(string v) => _name = v ?? "";
        public HideFlags hideFlags { get; set; }
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o._destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        // Like Unity: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => _id;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead."); return; }
            World.QueueDestroy(obj, Time.time + MathF.Max(0f, t));
        }
        public static void DontDestroyOnLoad(Object target)
        {
            // There are no scenes to load, so everything survives anyway; only remember the wish.
            if (target is Component c) target = c.gameObject;
            if (target is GameObject g) g._dontDestroyOnLoad = true;
        }

        public static T FindAnyObjectByType<T>() where T : Object => FindAnyObjectByType<T>(FindObjectsInactive.Exclude);
        public static T FindAnyObjectByType<T>(FindObjectsInactive inactive) where T : Object
            => World.Find(typeof(T), inactive == FindObjectsInactive.Include).FirstOrDefault() as T;
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive) where T : Object
            => World.Find(typeof(T), inactive == FindObjectsInactive.Include).Cast<T>().ToArray();
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sort) where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, sort);
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sort) where T : Object
        {
            var r = FindObjectsByType<T>(inactive);
            if (sort == FindObjectsSortMode.InstanceID) Array.Sort(r, (a, b) => a._id.CompareTo(b._id));
            return r;
        }

        // Called by Scene when the object is really destroyed; subclasses free what they hold.
        internal virtual void OnDestroyed() { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        readonly Transform _transform;
        bool _activeSelf = true;
        internal bool _activeCached = true;   // activeInHierarchy as last propagated to behaviours
        internal bool _dontDestroyOnLoad;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, with no check, unlike Unity, which throws a
        /// UnityException when the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            World.Register(this);
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        public Transform transform => _transform;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_destroyed && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            World.RefreshActivation(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (_destroyed) throw new MissingReferenceException("The GameObject has been destroyed.");
            if (type == typeof(Transform)) return _transform;
            var c = (Component)Activator.CreateInstance(type, nonPublic: true);
            c._gameObject = this;
            _components.Add(c);
            c.OnAdded();
            if (c is MonoBehaviour mb) World.AddBehaviour(mb);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in _components) if (!c._destroyed && c is T t) return t; return default; }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var r = t.gameObject.GetComponent<T>();
                if (r != null) return r;
            }
            return default;
        }
        public bool CompareTag(string t) => tag == t;

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains('/'))
            {
                // "A/B/C" walks down from a root object named A.
                var parts = name.Trim('/').Split('/');
                foreach (var g in World.LiveGameObjects())
                {
                    if (g.transform.parent != null || g.name != parts[0] || !g.activeInHierarchy) continue;
                    var t = g.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return g;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var g in World.LiveGameObjects()) if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = PrimitiveMeshes.Get(type);
            go.AddComponent<MeshRenderer>().sharedMaterial = Material.DefaultMaterial;
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                default: go.AddComponent<MeshCollider>().sharedMesh = go.GetComponent<MeshFilter>().sharedMesh; break;
            }
            return go;
        }
    }

    public class MissingReferenceException : Exception { public MissingReferenceException(string m) : base(m) { } }
    public class UnityException : Exception { public UnityException(string m) : base(m) { } }

    public class Component : Object
    {
        internal GameObject _gameObject;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        internal override string GetName() => _gameObject != null ? _gameObject.name : base.GetName();
        internal override void SetName(string v) { if (_gameObject != null) _gameObject.name = v; else base.SetName(v); }
        internal virtual void OnAdded() { }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
        public bool CompareTag(string t) => _gameObject.CompareTag(t);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _localPosition = Vector3.zero;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;
        public bool hasChanged { get; set; }

        internal Transform() { }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        public Vector3 localPosition { get => _localPosition; set { _localPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get => _localRotation; set { _localRotation = value.normalized; hasChanged = true; } }
        public Vector3 localScale { get => _localScale; set { _localScale = value; hasChanged = true; } }

        public Vector3 position
        {
            get => _parent != null ? _parent.TransformPoint(_localPosition) : _localPosition;
            set => localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value;
        }
        public Quaternion rotation
        {
            get => _parent != null ? _parent.rotation * _localRotation : _localRotation;
            set => localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value;
        }
        // Product of the scales up the chain (exact when rotations don't skew).
        public Vector3 lossyScale => _parent != null ? Vector3.Scale(_parent.lossyScale, _localScale) : _localScale;

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 l = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent != null ? _parent.TransformPoint(l) : l;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 l = _parent != null ? _parent.InverseTransformPoint(p) : p;
            Vector3 r = Quaternion.Inverse(_localRotation) * (l - _localPosition);
            return new Vector3(Div(r.x, _localScale.x), Div(r.y, _localScale.y), Div(r.z, _localScale.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion e = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = _localRotation * e;
            else rotation = e * rotation;
        }
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Vector3 worldAxis = relativeTo == Space.Self ? TransformDirection(axis) : axis;
            rotation = Quaternion.AngleAxis(angle, worldAxis) * rotation;
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            for (var t = p; t != null; t = t._parent)
                if (t == this) { Debug.LogError("Cannot make a Transform a child of itself or of its own children."); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            _parent?._children.Remove(this);
            _parent = ReferenceEquals(p, null) || p._destroyed ? null : p;
            _parent?._children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = _parent != null ? _parent.lossyScale : Vector3.one;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            hasChanged = true;
            World.RefreshActivation(gameObject);
        }
        public Transform Find(string n)
        {
            if (string.IsNullOrEmpty(n)) return this;
            var parts = n.Split('/');
            Transform cur = this;
            foreach (var part in parts)
            {
                Transform next = null;
                foreach (var c in cur._children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour mb) World.RefreshBehaviour(mb); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal long _seq;
        internal bool _awoken, _started, _enabledState;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (_destroyed || _gameObject == null || !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return World.StartCoroutine(this, routine);
        }

        public void Invoke(string methodName, float time) => World.AddInvoke(this, methodName, time, -1f);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t)
        {
            var so = (ScriptableObject)Activator.CreateInstance(t, nonPublic: true);
            World.CallMagic(so, "Awake");
            World.CallMagic(so, "OnEnable");
            return so;
        }
    }

    // ---------------- yield instructions ----------------

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    /// <summary>
    /// This derives straight from YieldInstruction, unlike Unity, where WaitForSecondsRealtime is a
    /// CustomYieldInstruction that reports keepWaiting; code that treats it as a
    /// CustomYieldInstruction sees a different type here.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool _done;
        public bool isDone => _done;
        /// <summary>
        /// This is a plain event: a handler added after the posted completion callback has run is
        /// never called, unlike Unity, which calls a handler added after completion straight away.
        /// </summary>
        public event Action<AsyncOperation> completed;
        // Completion is recorded from any thread; the 'completed' event is raised on the frame loop.
        internal void MarkDone() { _done = true; World.PostToMainThread(() => completed?.Invoke(this)); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal IEnumerator _root;
        internal bool _done;
        internal object _wait;          // what the coroutine is waiting for
        internal double _resumeAt;      // for timed waits
        internal int _yieldFrame;       // frame in which it last yielded
        internal bool _yieldedAtEndOfFrame;
        internal Coroutine() { }
        internal void Stop() { _done = true; _stack.Clear(); }
    }

    // ---------------- attributes ----------------

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad = 0, BeforeSceneLoad = 1, AfterAssembliesLoaded = 2, BeforeSplashScreen = 3, SubsystemRegistration = 4
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; set; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }

    // ---------------- Time ----------------

    // Simulated clock: only EngineHost.Frame moves it, so runs are deterministic.
    public static class Time
    {
        internal static double _time, _unscaledTime, _realtime;
        internal static float _deltaTime, _unscaledDeltaTime;
        internal static int _frameCount;

        public static float time => (float)_time;
        public static float deltaTime => _deltaTime;
        public static float unscaledTime => (float)_unscaledTime;
        public static double unscaledTimeAsDouble => _unscaledTime;
        public static float unscaledDeltaTime => _unscaledDeltaTime;
        /// <summary>
        /// This moves only when Advance adds the frame step, like every other clock here, unlike
        /// Unity, where realtimeSinceStartup follows the wall clock whatever the frame step or
        /// captureFramerate.
        /// </summary>
        public static float realtimeSinceStartup => (float)_realtime;
        public static int frameCount => _frameCount;
        public static float timeScale { get; set; } = 1f;
        public static int captureFramerate { get; set; }

        internal static void Advance(float dt)
        {
            if (captureFramerate > 0) dt = 1f / captureFramerate;
            if (dt < 0f || float.IsNaN(dt)) dt = 0f;
            _frameCount++;
            _unscaledDeltaTime = dt;
            // The scaled step has no upper cap. In Unity, Time.maximumDeltaTime (1/3 s by default)
            // caps deltaTime, so a 1 s step at timeScale 1 gives deltaTime 1 here but about 0.333
            // in Unity.
            _deltaTime = dt * timeScale;
            _unscaledTime += dt;
            _realtime += dt;
            _time += _deltaTime;
        }

        internal static void ResetClock()
        {
            _time = _unscaledTime = _realtime = 0;
            _deltaTime = _unscaledDeltaTime = 0f;
            _frameCount = 0;
            timeScale = 1f;
            captureFramerate = 0;
        }
    }

    // ---------------- Debug ----------------

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception e) => LogException(e, null);
        /// <summary>
        /// The context argument is ignored here. In Unity it links the logged exception to that
        /// object in the Console.
        /// </summary>
        public static void LogException(Exception e, Object context)
        {
            if (e == null) return;
            string condition = e.GetType().Name + ": " + e.Message;
            string stack = e.StackTrace ?? "";
            Console.Error.WriteLine("Exception: " + e);
            Application.RaiseLog(condition, stack, LogType.Exception);
        }

        static void Write(LogType type, object message)
        {
            string text = message is null ? "Null" : message.ToString();
            string prefix = type switch { LogType.Warning => "Warning: ", LogType.Error => "Error: ", LogType.Assert => "Assert: ", _ => "" };
            Console.Error.WriteLine(prefix + text);
            // A stack trace for errors only (as a player build gives by default).
            string stack = type == LogType.Error || type == LogType.Assert ? new System.Diagnostics.StackTrace(2, false).ToString() : "";
            Application.RaiseLog(text, stack, type);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Imported by the game but not used: the namespace only has to exist.
    internal struct Scene { }
}
