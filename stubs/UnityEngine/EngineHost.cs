// Part of the stand-in for the Unity engine: the host side. EngineHost is what a console host
// or a test calls to start the game and run frames; World is the internal registry of live
// objects, behaviours, coroutines, invokes and pending destroys that the frame loop drives.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class EngineHost
    {
        static bool _quit;
        public static bool QuitRequested => _quit;

        /// <summary>Raised by Application.OpenURL with the address.</summary>
        public static event Action<string> UrlOpened;

        /// <summary>Calls every static [RuntimeInitializeOnLoadMethod] method, in Unity's load-type order.</summary>
        public static void RunStartup(params Assembly[] assemblies)
        {
            var found = new List<(int rank, MethodInfo m)>();
            foreach (var asm in assemblies ?? Array.Empty<Assembly>())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (a == null || m.GetParameters().Length != 0 || m.ContainsGenericParameters) continue;
                        found.Add((Rank(a.loadType), m));
                    }
            }
            // Stable by rank, then by the order they were found.
            foreach (var (_, m) in found.Select((f, i) => (f, i)).OrderBy(x => x.f.rank).ThenBy(x => x.i).Select(x => x.f))
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        static int Rank(RuntimeInitializeLoadType t) => t switch
        {
            RuntimeInitializeLoadType.SubsystemRegistration => 0,
            RuntimeInitializeLoadType.AfterAssembliesLoaded => 1,
            RuntimeInitializeLoadType.BeforeSplashScreen => 2,
            RuntimeInitializeLoadType.BeforeSceneLoad => 3,
            _ => 4,
        };

        /// <summary>Runs one frame that lasts deltaSeconds of (simulated) time.</summary>
        public static void Frame(float deltaSeconds)
        {
            // Only Update and LateUpdate run in this stub's frame, with no FixedUpdate, physics or
            // rendering step; Unity's player loop calls FixedUpdate zero or more times before
            // Update and renders after LateUpdate.
            World.InFrame = true;
            try
            {
                Time.Advance(deltaSeconds);
                HostInput.BeginFrame();
                World.DrainMainThreadQueue();
                World.RunStarts();
                World.RunUpdates("Update");
                World.ResumeCoroutines(false);
                World.RunInvokes();
                World.DrainMainThreadQueue();
                UnityEngine.UIElements.UIElementsRuntime.Tick();
                World.RunUpdates("LateUpdate");
                World.ResumeCoroutines(true);
                World.ProcessDestroys();
                if (_quit) RunQuitCallbacks();
                HostInput.EndFrame();
            }
            finally { World.InFrame = false; }
        }

        /// <summary>The key is down during the next frame only (wasPressedThisFrame in that frame).</summary>
        public static void PressKey(Key key) => HostInput.Press(key);

        // The mouse, for the host's pointer commands: move it, press and release a button, turn the wheel.
        /// <summary>Pointer position in screen pixels, origin bottom-left as in Unity.</summary>
        public static void SetPointerPosition(Vector2 position) => HostInput.SetPointer(position);
        public static void SetMouseButton(int button, bool down) => HostInput.SetMouseButton(button, down);
        public static void Scroll(Vector2 delta) => HostInput.Scroll(delta);

        /// <summary>Destroys every object (OnDisable/OnDestroy), drops coroutines and invokes, resets the clock, the quit flag, input and screen.</summary>
        public static void Reset()
        {
            World.DestroyEverything();
            Time.ResetClock();
            _quit = false;
            _quitCallbacksDone = false;
            HostInput.ResetAll();
            Screen.ResetDefaults();
            PlayerPrefs.Unload();
            Resources.ClearCache();
            World.InFrame = false;
        }

        // ---- internal hooks ----
        internal static void RaiseUrlOpened(string url) => UrlOpened?.Invoke(url);

        // The flag is set at once; OnApplicationQuit runs at the end of the current frame (at
        // once when called between frames), once.
        static bool _quitCallbacksDone;
        internal static void RequestQuit()
        {
            if (_quit) return;
            _quit = true;
            if (!World.InFrame) RunQuitCallbacks();
        }

        static void RunQuitCallbacks()
        {
            if (_quitCallbacksDone) return;
            _quitCallbacksDone = true;
            foreach (var mb in World.BehavioursSnapshot())
                if (!mb._destroyed && mb._awoken && mb.gameObject.activeInHierarchy) World.CallMagic(mb, "OnApplicationQuit");
            Application.RaiseQuitting();
            PlayerPrefs.SaveIfLoaded();
        }
    }

    internal static class World
    {
        static readonly List<GameObject> _gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();   // kept sorted by (order, seq)
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, double due)> _pendingDestroy = new List<(Object, double)>();
        static readonly ConcurrentQueue<Action> _mainQueue = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, int> _orders = new Dictionary<Type, int>();
        static long _seq;
        internal static bool InFrame;

        sealed class InvokeEntry
        {
            public MonoBehaviour Owner; public string Method; public double Due; public float Repeat; public int Frame; public bool Dead;
        }

        // ---- registry ----
        internal static void Register(GameObject g) => _gameObjects.Add(g);
        internal static List<GameObject> LiveGameObjects() => _gameObjects.Where(g => !g._destroyed).ToList();
        internal static List<MonoBehaviour> BehavioursSnapshot() => _behaviours.ToList();

        internal static IEnumerable<Object> Find(Type t, bool includeInactive)
        {
            foreach (var g in LiveGameObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (t.IsInstanceOfType(g)) yield return g;
                foreach (var c in g._components.ToArray())
                    if (!c._destroyed && t.IsInstanceOfType(c)) yield return c;
            }
        }

        static int OrderOf(Type t)
        {
            if (!_orders.TryGetValue(t, out int o))
            {
                o = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
                _orders[t] = o;
            }
            return o;
        }

        internal static void AddBehaviour(MonoBehaviour mb)
        {
            mb._seq = ++_seq;
            int ord = OrderOf(mb.GetType());
            int i = _behaviours.Count;
            while (i > 0 && OrderOf(_behaviours[i - 1].GetType()) > ord) i--;
            _behaviours.Insert(i, mb);
            RefreshBehaviour(mb);
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with enabled and activeInHierarchy.
        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (mb._destroyed || mb.gameObject == null) return;
            if (!mb._awoken && mb.gameObject.activeInHierarchy)
            {
                mb._awoken = true;
                CallMagic(mb, "Awake");
                if (mb._destroyed) return;
            }
            bool want = mb._awoken && mb.enabled && mb.gameObject.activeInHierarchy;
            if (want && !mb._enabledState) { mb._enabledState = true; CallMagic(mb, "OnEnable"); }
            else if (!want && mb._enabledState) { mb._enabledState = false; CallMagic(mb, "OnDisable"); }
        }

        static void Subtree(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var c in g.transform._children.ToArray()) Subtree(c.gameObject, into);
        }

        internal static void RefreshActivation(GameObject g)
        {
            if (g == null) return;
            var all = new List<GameObject>();
            Subtree(g, all);
            foreach (var go in all)
            {
                if (go._destroyed) continue;
                bool now = go.activeInHierarchy;
                if (now == go._activeCached) continue;
                go._activeCached = now;
                foreach (var c in go._components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        if (!now) StopAllCoroutines(mb);   // Unity stops coroutines of deactivated objects
                        RefreshBehaviour(mb);
                    }
            }
        }

        // ---- magic methods ----
        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (_methods.TryGetValue((t, name), out var m)) return m;
            for (var k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(ScriptableObject) && k != typeof(object); k = k.BaseType)
            {
                m = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                                null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            _methods[(t, name)] = m;
            return m;
        }

        internal static object CallMagic(Object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            return null;
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                var todo = _behaviours.Where(b => b._enabledState && !b._started && !b._destroyed).ToList();
                if (todo.Count == 0) return;
                foreach (var mb in todo)
                {
                    if (mb._destroyed || !mb._enabledState || mb._started) continue;
                    mb._started = true;
                    if (CallMagic(mb, "Start") is IEnumerator e && !mb._destroyed && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e);
                }
            }
        }

        internal static void RunUpdates(string name)
        {
            foreach (var mb in _behaviours.ToArray())
                if (!mb._destroyed && mb._enabledState && mb._started) CallMagic(mb, name);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { _owner = owner, _root = routine };
            co._stack.Push(routine);
            _coroutines.Add(co);
            Step(co, false);
            return co;
        }

        static void Step(Coroutine co, bool atEndOfFrame)
        {
            while (!co._done)
            {
                if (co._stack.Count == 0) { co._done = true; break; }
                var top = co._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co._owner); co.Stop(); break; }
                if (co._done) break;
                if (!moved) { co._stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co._stack.Push(nested); continue; }   // runs at once, the parent waits for it
                co._wait = y;
                co._yieldFrame = Time._frameCount;
                co._yieldedAtEndOfFrame = atEndOfFrame;
                if (y is WaitForSeconds w) co._resumeAt = Time._time + w._seconds;
                else if (y is WaitForSecondsRealtime r) co._resumeAt = Time._realtime + r.waitTime;
                break;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object y = co._wait;
            if (y is WaitForEndOfFrame)
                return endOfFrame && !(co._yieldFrame == Time._frameCount && co._yieldedAtEndOfFrame);
            if (endOfFrame || co._yieldFrame >= Time._frameCount) return false;
            switch (y)
            {
                case null: return true;
                case WaitForSeconds _: return Time._time >= co._resumeAt;
                case WaitForSecondsRealtime _: return Time._realtime >= co._resumeAt;
                case Coroutine c: return c._done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._done) continue;
                var o = co._owner;
                if (o == null || o._destroyed || !o.gameObject.activeInHierarchy) { co.Stop(); continue; }
                if (Ready(co, endOfFrame)) Step(co, endOfFrame);
            }
            _coroutines.RemoveAll(c => c._done);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines) if (ReferenceEquals(co._owner, owner)) co.Stop();
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
            => _invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time._time + MathF.Max(0f, delay), Repeat = repeat, Frame = Time._frameCount });
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (var e in _invokes) if (ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method)) e.Dead = true;
        }

        internal static void RunInvokes()
        {
            foreach (var e in _invokes.ToArray())
            {
                if (e.Dead) continue;
                if (e.Owner == null || e.Owner._destroyed) { e.Dead = true; continue; }
                if (e.Frame >= Time._frameCount || Time._time < e.Due) continue;
                var m = FindMethod(e.Owner.GetType(), e.Method);
                if (e.Repeat > 0f) e.Due += e.Repeat; else e.Dead = true;
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called."); e.Dead = true; continue; }
                CallMagic(e.Owner, e.Method);
            }
            _invokes.RemoveAll(x => x.Dead);
        }

        // ---- main-thread queue (for completions that happen on worker threads) ----
        internal static void PostToMainThread(Action a) => _mainQueue.Enqueue(a);
        internal static void DrainMainThreadQueue()
        {
            int n = _mainQueue.Count;
            while (n-- > 0 && _mainQueue.TryDequeue(out var a))
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, double due)
        {
            obj._destroyQueued = true;
            _pendingDestroy.Add((obj, due));
        }

        internal static void ProcessDestroys()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                var due = _pendingDestroy.Where(p => p.due <= Time._time).ToList();
                if (due.Count == 0) break;
                _pendingDestroy.RemoveAll(p => p.due <= Time._time);
                foreach (var (obj, _) in due) if (!obj._destroyed) DestroyNow(obj);
            }
            _pendingDestroy.RemoveAll(p => p.obj._destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            switch (obj)
            {
                case GameObject g: DestroyGameObject(g); break;
                case Transform t: DestroyGameObject(t.gameObject); break;
                case Component c: DestroyComponent(c); break;
                default: obj._destroyed = true; obj.OnDestroyed(); break;
            }
        }

        static void DestroyGameObject(GameObject g)
        {
            if (g._destroyed) return;
            var all = new List<GameObject>();
            Subtree(g, all);
            foreach (var go in all)
                foreach (var c in go._components.ToArray())
                    if (c is MonoBehaviour mb && mb._enabledState) { mb._enabledState = false; CallMagic(mb, "OnDisable"); }
            foreach (var go in all)
                foreach (var c in go._components.ToArray())
                    if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed) CallMagic(mb, "OnDestroy");
            foreach (var go in all)
            {
                foreach (var c in go._components.ToArray())
                {
                    if (c is MonoBehaviour mb) { StopAllCoroutines(mb); CancelInvoke(mb, null); _behaviours.Remove(mb); }
                    c._destroyed = true;
                    c.OnDestroyed();
                }
                go._destroyed = true;
                go._activeCached = false;
                _gameObjects.Remove(go);
            }
            g.transform._parent?._children.Remove(g.transform);
            g.transform._parent = null;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb._enabledState) { mb._enabledState = false; CallMagic(mb, "OnDisable"); }
                if (mb._awoken) CallMagic(mb, "OnDestroy");
                StopAllCoroutines(mb);
                CancelInvoke(mb, null);
                _behaviours.Remove(mb);
            }
            c._destroyed = true;
            c.gameObject?._components.Remove(c);
            c.OnDestroyed();
        }

        internal static void DestroyEverything()
        {
            foreach (var g in _gameObjects.Where(g => !g._destroyed && g.transform.parent == null).ToList()) DestroyGameObject(g);
            foreach (var g in _gameObjects.ToList()) DestroyGameObject(g);
            _gameObjects.Clear();
            _behaviours.Clear();
            foreach (var co in _coroutines) co.Stop();
            _coroutines.Clear();
            _invokes.Clear();
            _pendingDestroy.Clear();
            while (_mainQueue.TryDequeue(out _)) { }
        }
    }
}
