// STAND-IN host API (not Unity's): plays the part of Unity's player loop for the game's scripts. It builds and
// loads scenes and prefabs from the builders the start registers, runs frames with a fixed step in Unity's order
// (input and mouse/pointer events, Start, Update, Invoke, coroutines, Tick (DOTween), LateUpdate,
// end-of-frame coroutines, Destroy, scene load), calls the engine messages by reflection, clones objects for
// Instantiate and simulates taps, drags, pinches and key presses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static float FrameStep = 1f / 30f;
        public static int FrameCount;
        public static string ActiveSceneName;
        public static bool QuitCalled;
        public static bool EchoLogs = true;
        public static List<string> Logs = new List<string>();
        /// <summary>Raised once per frame after Update, invokes and coroutines, with deltaTime.</summary>
        public static event Action<float> Tick;
        public static event Action OnReset;

        internal class Inv { public MonoBehaviour b; public string method; public double at; public float rate; public bool repeat; }
        /// <summary>A touch gesture: finger 0 at pos (finger 1 at pos1 when two), moved by step (step1) for moves frames.</summary>
        class TapState { public Vector2 pos, step, pos1, step1; public int moves, fingers = 1; public GameObject target, mouseGo, pressGo, clickGo, dragGo; public PointerEventData ped; }

        internal static readonly List<GameObject> _live = new List<GameObject>();
        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> _routines = new List<Coroutine>();
        internal static readonly List<Inv> _invokes = new List<Inv>();
        static readonly List<(Object obj, double at)> _destroyQueue = new List<(Object, double)>();
        internal static int _building, _assetBuild;
        static bool _inFrame;
        static List<Component> _pendingAwake = new List<Component>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        internal static readonly List<string> _sceneOrder = new List<string>();
        static readonly Dictionary<string, Func<GameObject>> _prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> _prefabCache = new Dictionary<string, GameObject>();
        static (string name, LoadSceneMode mode, AsyncOperation op)? _pendingLoad;
        static readonly Queue<TapState> _taps = new Queue<TapState>();
        static TapState _pressed;
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        // ---------------------------------------------------------------- set-up
        /// <summary>Destroys every object (DontDestroyOnLoad ones too), clears time, frames, logs, input and
        /// pending work, sets the data folders and raises OnReset. Registered scenes and prefab builders stay.</summary>
        public static void Reset(string persistentDataPath, string streamingAssetsPath, string resourcesPath)
        {
            _inFrame = false;
            _pendingLoad = null;
            foreach (var g in _live.Where(g => g._tr._parent == null && !g._destroyed).ToList()) DestroyGO(g);
            _live.Clear(); _behaviours.Clear(); _routines.Clear(); _invokes.Clear(); _destroyQueue.Clear(); _prefabCache.Clear();
            _building = _assetBuild = 0;
            _pendingAwake = new List<Component>();
            _taps.Clear(); _pressed = null; Input.Clear();
            Time._time = Time._unscaled = Time._levelLoad = 0; Time._dt = Time._udt = FrameStep; Time.timeScale = 1;
            FrameCount = 0; ActiveSceneName = null; QuitCalled = false; Logs.Clear();
            SceneManager.ClearHandlers();
            EventSystem.ResetCurrent();
            if (persistentDataPath != null) Application.SetPaths(persistentDataPath, streamingAssetsPath ?? Application.streamingAssetsPath);
            if (resourcesPath != null) Resources.Root = resourcesPath;
            OnReset?.Invoke();
        }

        public static void RegisterScene(string name, Action build)
        {
            if (!_scenes.ContainsKey(name)) _sceneOrder.Add(name);
            _scenes[name] = build;
        }

        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build) { _prefabs[resourcesPath] = build; _prefabCache.Remove(resourcesPath); }

        /// <summary>The prefab asset registered at a Resources path, built once (null when none is registered).</summary>
        public static GameObject LoadPrefab(string resourcesPath)
        {
            if (_prefabCache.TryGetValue(resourcesPath, out var g) && Object.Alive(g)) return g;
            if (!_prefabs.TryGetValue(resourcesPath, out var build)) return null;
            return _prefabCache[resourcesPath] = BuildPrefab(build);
        }

        /// <summary>Builds a prefab asset: not live (no messages, not found by Find), filled by the scene-data rules.</summary>
        public static GameObject BuildPrefab(Func<GameObject> build) => Build(build, true);

        /// <summary>Runs the static [RuntimeInitializeOnLoadMethod] methods (BeforeSceneLoad ones first).</summary>
        public static void RunStartupMethods(params Assembly[] assemblies)
        {
            var methods = assemblies.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>())).Where(x => x.a != null)
                .OrderBy(x => x.a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? 0 : 1).ToList();
            foreach (var (m, _) in methods) Guard(() => m.Invoke(null, null));
        }

        // ---------------------------------------------------------------- scenes
        /// <summary>As SceneManager.LoadScene; outside a frame the load happens at once.</summary>
        public static void LoadScene(string name)
        {
            // In Unity a LoadScene call never completes inside the call but in a later frame; here
            // that only holds when the call is made while RunFrame is running.
            if (_inFrame) RequestLoad(name, LoadSceneMode.Single, null);
            else if (Known(name)) DoLoad(name, LoadSceneMode.Single);
        }

        static bool Known(string name)
        {
            if (name != null && _scenes.ContainsKey(name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        /// <summary>
        /// Only one load is held: a later request in the same frame replaces an earlier one, and
        /// the earlier AsyncOperation never finishes. Unity carries out each load it is asked for.
        /// </summary>
        internal static void RequestLoad(string name, LoadSceneMode mode, AsyncOperation op) { if (Known(name)) _pendingLoad = (name, mode, op); }
        internal static Scene SceneOf(string name) => new Scene { _name = name, _index = name == null ? -1 : _sceneOrder.IndexOf(name) };
        internal static string SceneName(int index) => index >= 0 && index < _sceneOrder.Count ? _sceneOrder[index] : "#" + index;

        static void DoLoad(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in _live.Where(g => g._tr._parent == null && !g._dontDestroy && !g._destroyed).ToList()) DestroyGO(g);
                _destroyQueue.RemoveAll(d => !Object.Alive(d.obj));
                ActiveSceneName = name;
                Time._levelLoad = Time._time;
            }
            Build(() => { _scenes[name](); return 0; }, false);
            SceneManager.RaiseLoaded(SceneOf(name), mode);
        }

        /// <summary>Runs a builder with Awake/OnEnable held back (the scene data is filled as components are
        /// added), then wakes what is active.</summary>
        static T Build<T>(Func<T> build, bool asset)
        {
            var outerAwake = _pendingAwake;
            _pendingAwake = new List<Component>();
            _building++; if (asset) _assetBuild++;
            T result = default;
            try { result = build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { _building--; if (asset) _assetBuild--; }
            var woken = _pendingAwake;
            _pendingAwake = outerAwake;
            foreach (var c in woken) c._deferred = !asset && _building > 0;
            if (asset) return result;
            if (_building > 0) _pendingAwake.AddRange(woken);
            else foreach (var c in woken) if (c is MonoBehaviour b) RefreshBehaviour(b);
            return result;
        }

        // ---------------------------------------------------------------- frames
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / FrameStep - 1e-4));
        /// <summary>Runs frames until condition holds (checked before each frame); false when maxFrames ran out.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; RunFrame(); }
            return condition();
        }

        public static void RunFrame()
        {
            _inFrame = true;
            try
            {
                FrameCount++;
                // Every frame advances by exactly FrameStep (scaled by timeScale for deltaTime),
                // so deltaTime and unscaledDeltaTime never change from frame to frame. Unity's
                // follow the real frame time.
                Time._udt = FrameStep; Time._dt = FrameStep * Time.timeScale;
                Time._time += Time._dt; Time._unscaled += FrameStep;
                StepInput();
                for (int pass = 0, started = 1; pass < 10 && started > 0; pass++)
                {
                    started = 0;
                    foreach (var b in _behaviours.ToArray())
                        if (!b._started && b._awoken && !b._destroyed && !b._deferred && b.isActiveAndEnabled) { b._started = true; started++; Call(b, "Start"); }
                }
                foreach (var b in _behaviours.ToArray()) if (b._started && !b._destroyed && b.isActiveAndEnabled) Call(b, "Update");
                RunInvokes();
                RunRoutines(false);
                Guard(() => Tick?.Invoke(Time.deltaTime));
                foreach (var b in _behaviours.ToArray()) if (b._started && !b._destroyed && b.isActiveAndEnabled) Call(b, "LateUpdate");
                RunRoutines(true);
                foreach (var d in _destroyQueue.ToArray())
                    if (Time._time + 1e-4 >= d.at) { _destroyQueue.Remove(d); DestroyNow(d.obj); }
                if (_pendingLoad is var (name, mode, op))
                {
                    if (op != null && !op.allowSceneActivation) op._progress = 0.9f;
                    else { _pendingLoad = null; DoLoad(name, mode); op?.Finish(); }
                }
            }
            finally { _inFrame = false; }
        }

        static void RunInvokes()
        {
            foreach (var inv in _invokes.ToArray())
            {
                if (!_invokes.Contains(inv) || Time._time + 1e-4 < inv.at) continue;
                if (inv.repeat && inv.rate > 0) inv.at += inv.rate; else _invokes.Remove(inv);
                if (!Object.Alive(inv.b)) { _invokes.Remove(inv); continue; }
                if (FindMethod(inv.b.GetType(), inv.method) is MethodInfo m) Guard(() => m.Invoke(inv.b, null));
                else Debug.LogError("Trying to Invoke method: " + inv.b.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }

        // ---------------------------------------------------------------- messages
        internal static MethodInfo FindMethod(Type t, string name, int parameters = 0)
        {
            if (_methods.TryGetValue((t, name, parameters), out var m)) return m;
            for (var x = t; x != null && x != typeof(MonoBehaviour) && m == null; x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == parameters);
            return _methods[(t, name, parameters)] = m;
        }

        /// <summary>Runs an action; an exception is logged as Unity logs a script's exception.</summary>
        static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Sends an engine message; a returned IEnumerator (IEnumerator Start) runs as a coroutine.</summary>
        internal static void Call(MonoBehaviour b, string message)
        {
            var m = FindMethod(b.GetType(), message);
            // Any message method that returns an IEnumerator is started as a coroutine here,
            // Update and LateUpdate included. Unity treats Start this way but reports an error
            // instead for an Update that is a coroutine.
            if (m != null) Guard(() => { if (m.Invoke(b, null) is IEnumerator e && !b._destroyed) b.StartCoroutine(e); });
        }

        /// <summary>Brings the messages of a subtree in line with its active state (Awake, OnEnable, OnDisable).</summary>
        internal static void Refresh(GameObject g)
        {
            if ((object)g == null || g._isAsset || g._destroyed) return;
            foreach (var c in g._comps.ToArray()) if (c is MonoBehaviour b) RefreshBehaviour(b);
            foreach (var k in g._tr._kids.ToArray()) Refresh(k._go);
        }

        internal static void RefreshBehaviour(MonoBehaviour b)
        {
            if (b._destroyed || b._deferred || b._go._isAsset || b._go._destroyed) return;
            if (!b._awoken && b._go.activeInHierarchy) { b._awoken = true; Call(b, "Awake"); if (b._destroyed) return; }
            bool want = b._awoken && b.enabled && b._go.activeInHierarchy;
            if (want && !b._onEnabled) { b._onEnabled = true; Call(b, "OnEnable"); }
            else if (!want && b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable"); }
            if (!b._go.activeInHierarchy) StopRoutines(b);
        }

        internal static Component AddComponent(GameObject g, Type t)
        {
            if (!Object.Alive(g)) return null;
            if (typeof(Transform).IsAssignableFrom(t)) return g._tr;
            if (!SceneData.Addable(t)) { Debug.LogError("Cannot add a component of type " + t.Name); return null; }
            Component c;
            try { c = (Component)Activator.CreateInstance(t, true); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            c._go = g;
            c._deferred = _building > 0;
            g._comps.Add(c);
            if (c is MonoBehaviour b && !g._isAsset) _behaviours.Add(b);
            Guard(c.OnAdded);
            SceneData.Fill(c);
            if (_building > 0) _pendingAwake.Add(c);
            else if (c is MonoBehaviour mb) RefreshBehaviour(mb);
            return c;
        }

        internal static GameObject MakeChild(Transform parent, string name)
        {
            var g = new GameObject(name);
            if (parent._go._isAsset && !g._isAsset) { g._isAsset = true; _live.Remove(g); }
            g._tr.SetParentRaw(parent, false);
            return g;
        }

        /// <summary>Live GameObjects or components of a type (in active objects unless includeInactive), in creation order.</summary>
        internal static IEnumerable<Object> LiveOfType(Type t, bool includeInactive)
        {
            bool goType = t == typeof(GameObject) || t == typeof(Object);
            for (int i = 0; i < _live.Count; i++)
            {
                var g = _live[i];
                if (g._destroyed || (!includeInactive && !g.activeInHierarchy)) continue;
                if (goType) { yield return g; continue; }
                for (int j = 0; j < g._comps.Count; j++)
                    if (!g._comps[j]._destroyed && t.IsInstanceOfType(g._comps[j])) yield return g._comps[j];
            }
        }

        internal static int RootIndex(GameObject g) => _live.Where(x => x._tr._parent == null).ToList().IndexOf(g);
        internal static void SetRootIndex(GameObject g, int index)
        {
            if (g._isAsset) return;
            var roots = _live.Where(x => x._tr._parent == null && !ReferenceEquals(x, g)).ToList();
            _live.Remove(g);
            index = Math.Max(0, Math.Min(index, roots.Count));
            _live.Insert(index < roots.Count ? _live.IndexOf(roots[index]) : _live.Count, g);
        }

        // ---------------------------------------------------------------- coroutines
        internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!b.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { _owner = b, _root = routine, _method = routine.GetType().Name };
            c._stack.Push(routine);
            _routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c._lastFrame = FrameCount;
            c._wait = null;
            while (!c._done)
            {
                if (!Object.Alive(c._owner)) { c._done = true; break; }
                var top = c._stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c._done = true; break; }
                if (!more) { c._stack.Pop(); if (c._stack.Count == 0) c._done = true; continue; }
                var cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { c._stack.Push(nested); continue; }
                c._wait = cur;
                if (cur is WaitForSeconds w) c._resumeAt = Time._time + w._seconds - 1e-4;
                break;
            }
            if (c._done) foreach (var r in _routines.ToArray()) if (!r._done && ReferenceEquals(r._wait, c)) Step(r);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            var w = c._wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (w)
            {
                case null: return true;
                case WaitForSeconds _: return Time._time >= c._resumeAt;
                case Coroutine co: return co._done;
                case CustomYieldInstruction y: try { return !y.keepWaiting; } catch (Exception e) { Debug.LogException(e); return true; }
                case AsyncOperation op: return op.isDone;
            }
            // An unknown yielded object with a public bool isDone is waited on until it is true.
            // In Unity any object it does not recognise only waits one frame, like yield return
            // null.
            var p = w.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
            return p == null || p.PropertyType != typeof(bool) || (bool)p.GetValue(w);
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var c in _routines.ToArray())
            {
                if (c._done || (!endOfFrame && c._lastFrame == FrameCount)) continue;
                if (!Object.Alive(c._owner) || !c._owner.gameObject.activeInHierarchy) { c._done = true; continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
            _routines.RemoveAll(c => c._done);
        }

        internal static void StopRoutines(MonoBehaviour b) { foreach (var c in _routines) if (ReferenceEquals(c._owner, b)) c._done = true; }

        // ---------------------------------------------------------------- destroy
        internal static void QueueDestroy(Object o, float t) => _destroyQueue.Add((o, Time._time + t));

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            switch (o)
            {
                case GameObject g: DestroyGO(g); break;
                case Transform t: Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead."); break;
                case Component c:
                    if (c is MonoBehaviour b)
                    {
                        if (b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable"); }
                        if (b._awoken) Call(b, "OnDestroy");
                    }
                    Kill(c);
                    c._go._comps.Remove(c);
                    _behaviours.RemoveAll(x => x._destroyed);
                    break;
                default: o._destroyed = true; break;
            }
        }

        static void Collect(GameObject g, List<GameObject> all) { all.Add(g); foreach (var k in g._tr._kids) Collect(k._go, all); }

        /// <summary>OnDisable for the whole subtree, then OnDestroy, then it is gone from the hierarchy.</summary>
        static void DestroyGO(GameObject g)
        {
            var all = new List<GameObject>();
            Collect(g, all);
            foreach (var x in all) foreach (var c in x._comps.ToArray())
                if (c is MonoBehaviour b && b._onEnabled && !b._destroyed) { b._onEnabled = false; Call(b, "OnDisable"); }
            foreach (var x in all) foreach (var c in x._comps.ToArray())
                if (c is MonoBehaviour b && b._awoken && !b._destroyed) Call(b, "OnDestroy");
            foreach (var x in all) { foreach (var c in x._comps) Kill(c); x._destroyed = true; }
            g._tr._parent?._kids.Remove(g._tr);
            _live.RemoveAll(x => x._destroyed);
            _behaviours.RemoveAll(x => x._destroyed);
        }

        static void Kill(Component c)
        {
            c._destroyed = true;
            if (c is MonoBehaviour b) { StopRoutines(b); _invokes.RemoveAll(i => ReferenceEquals(i.b, b)); }
        }

        // ---------------------------------------------------------------- instantiate
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original as Component)?._go;
            if (go == null) { var o = original.CloneRaw(); o.name = original.name + "(Clone)"; return o; }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = Copy(go, map);
            root.name = go.name + "(Clone)";
            bool asset = _assetBuild > 0 || (parent != null && parent._go._isAsset);
            var comps = new List<Component>();
            foreach (var o in map.Values)
                if (o is GameObject x) { x._isAsset = asset; if (!asset) _live.Add(x); }
                else comps.Add((Component)o);
            foreach (var c in comps)
            {
                Remap(c, map);
                c._deferred = !asset && _building > 0;
                if (c is MonoBehaviour b) { b._awoken = b._started = b._onEnabled = false; if (!asset) _behaviours.Add(b); }
            }
            var tr = root._tr;
            if (parent == null || worldStays) { tr.localPosition = go._tr.position; tr.localRotation = go._tr.rotation; tr.localScale = go._tr.lossyScale; }
            if (parent != null) tr.SetParentRaw(parent, worldStays);
            if (pos.HasValue) { tr.position = pos.Value; tr.rotation = rot ?? Quaternion.identity; }
            if (!asset) { if (_building > 0) _pendingAwake.AddRange(comps); else Refresh(root); }
            return map[original];
        }

        static GameObject Copy(GameObject src, Dictionary<Object, Object> map)
        {
            var n = new GameObject(src.name, true) { tag = src.tag, layer = src.layer, _active = src._active };
            map[src] = n;
            foreach (var c in src._comps)
            {
                if (c._destroyed) continue;
                var cc = (Component)c.CloneRaw();
                cc._go = n;
                n._comps.Add(cc);
                map[c] = cc;
                if (cc is Transform t) { t._kids = new List<Transform>(); t._parent = null; n._tr = t; }
            }
            foreach (var k in src._tr._kids)
            {
                if (k._go._destroyed) continue;
                var kc = Copy(k._go, map);
                kc._tr._parent = n._tr;
                n._tr._kids.Add(kc._tr);
            }
            return n;
        }

        static readonly Type[] _coreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };
        static readonly Dictionary<Type, FieldInfo[]> _cloneFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Re-points a copied component's references into the copied hierarchy; arrays and collections are copied.</summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            var t = c.GetType();
            if (!_cloneFields.TryGetValue(t, out var fields))
            {
                var list = new List<FieldInfo>();
                // Every reference field down to the engine base types is re-pointed into the copy,
                // private and non-serialized fields included, and generic collections and
                // dictionaries get new instances. Unity's Instantiate carries over only serialized
                // fields.
                for (var x = t; x != null && !_coreTypes.Contains(x); x = x.BaseType)
                    list.AddRange(x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.FieldType.IsValueType));
                _cloneFields[t] = fields = list.ToArray();
            }
            foreach (var f in fields)
            {
                var v = f.GetValue(c);
                var nv = RemapValue(v, map);
                if (!ReferenceEquals(v, nv)) f.SetValue(c, nv);
            }
        }

        static object RemapElem(object x, Dictionary<Object, Object> map) => x is Object o && map.TryGetValue(o, out var n) ? n : x;

        static object RemapValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: case string _: return v;
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case Array a when a.Rank == 1:
                    var copy = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapElem(copy.GetValue(i), map), i);
                    return copy;
                case UnityEventBase e: return e.CloneWith(d => RemapDelegate(d, map), x => RemapElem(x, map));
                case Delegate d: return RemapDelegate(d, map);
            }
            var t = v.GetType();
            if (!t.IsGenericType || t.Namespace != "System.Collections.Generic") return v;
            try
            {
                if (v is IList list) { var l = (IList)Activator.CreateInstance(t); foreach (var x in list) l.Add(RemapElem(x, map)); return l; }
                if (v is IDictionary dict) { var nd = (IDictionary)Activator.CreateInstance(t); foreach (DictionaryEntry e in dict) nd[e.Key] = RemapElem(e.Value, map); return nd; }
                return Activator.CreateInstance(t, v);
            }
            catch (Exception) { return v; }
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<Object, Object> map) => d == null ? null : Delegate.Combine(d.GetInvocationList()
            .Select(x => x.Target is Object o && map.TryGetValue(o, out var n) ? Delegate.CreateDelegate(x.GetType(), n, x.Method) : x).ToArray());

        // ---------------------------------------------------------------- input
        /// <summary>A touch (finger 0, also the left mouse button) at a screen point: Began next frame (or once the taps,
        /// drags and pinches queued before it are done), Ended the frame after; OnMouseDown/OnMouseUpAsButton/OnMouseUp
        /// reach the nearest collider there, pointer down/up/click the topmost UI raycast target (or that collider's
        /// object) when an EventSystem is enabled or none exists.</summary>
        public static void TapScreen(Vector2 screenPoint) => _taps.Enqueue(new TapState { pos = screenPoint });

        /// <summary>A tap at the object's screen point whose mouse messages and pointer events go to that object.</summary>
        public static void Tap(GameObject go) => _taps.Enqueue(new TapState { pos = ScreenPointOf(go), target = go });

        /// <summary>A drag of finger 0 (also the left mouse button): Began at from, then Moved in equal steps over the
        /// given frames (deltaPosition the step), Ended at to the frame after. OnMouseDown/OnMouseUp reach the collider
        /// at from; pointer down goes as for a tap, and past the drag threshold begin drag, drag each move and end drag
        /// reach the drag handler under from, and the drag ends with no click.</summary>
        public static void Drag(Vector2 from, Vector2 to, int frames) => _taps.Enqueue(new TapState { pos = from, step = (to - from) / frames, moves = frames });

        /// <summary>A pinch: two touches (fingers 0 and 1) on the horizontal line through center, fromGap apart when they
        /// begin and toGap apart when they end, moving in equal steps over the given frames; finger 0's pointer events
        /// and the mouse go as for a drag.</summary>
        public static void Pinch(Vector2 center, float fromGap, float toGap, int frames)
        {
            var half = new Vector2(fromGap / 2, 0);
            var step = new Vector2((toGap - fromGap) / 2 / frames, 0);
            _taps.Enqueue(new TapState { pos = center - half, step = -step, pos1 = center + half, step1 = step, moves = frames, fingers = 2 });
        }

        /// <summary>STAND-IN for the scene's data: a persistent call on an event (a Button's On Click entry, an
        /// EventTrigger entry, a Toggle's On Value Changed), with its fixed arguments when it has them.</summary>
        public static void AddSceneCall(UnityEventBase e, Delegate call, params object[] args) => e._sceneCalls.Add((call, args));

        /// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
        public static void PressKey(KeyCode key) => Input._pending.Add(key);

        static Vector2 ScreenPointOf(GameObject go)
        {
            Canvas canvas = null;
            for (var t = go._tr; t != null; t = t._parent) if (t._go.Find(typeof(Canvas)) is Canvas c) canvas = c;
            var p = go._tr.position;
            if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay) return new Vector2(p.x, p.y);
            var s = Camera.main.WorldToScreenPoint(p);
            return new Vector2(s.x, s.y);
        }

        static void StepInput()
        {
            Input._keys = Input._pending;
            Input._pending = new HashSet<KeyCode>();
            Input._down = Input._up = false;
            var t = _pressed;
            if (t != null && t.moves > 0)
            {
                t.moves--;
                t.pos += t.step; t.pos1 += t.step1;
                SetTouches(t, TouchPhase.Moved);
                Move(t);
            }
            else if (t != null)
            {
                _pressed = null;
                SetTouches(t, TouchPhase.Ended);
                Input._held = false; Input._up = true;
                Release(t);
            }
            else if (_taps.Count > 0)
            {
                t = _pressed = _taps.Dequeue();
                SetTouches(t, TouchPhase.Began);
                Input._down = Input._held = true;
                Press(t);
            }
            else Input._touches = new Touch[0];
        }

        /// <summary>The gesture's touches in this phase (a Moved one's deltaPosition is its step); the mouse follows finger 0.</summary>
        static void SetTouches(TapState t, TouchPhase phase)
        {
            bool moved = phase == TouchPhase.Moved;
            Input._touches = new[] { MakeTouch(0, t.pos, moved ? t.step : default, phase), MakeTouch(1, t.pos1, moved ? t.step1 : default, phase) }.Take(t.fingers).ToArray();
            Input._mouse = new Vector3(t.pos.x, t.pos.y, 0);
        }

        /// <summary>
        /// tapCount is always 1 and deltaTime is always FrameStep, so double taps and varying touch
        /// timing cannot be produced. Unity counts quick repeated taps and reports real time
        /// between touch updates.
        /// </summary>
        static Touch MakeTouch(int finger, Vector2 p, Vector2 delta, TouchPhase phase) =>
            new Touch { fingerId = finger, position = p, rawPosition = p, deltaPosition = delta, phase = phase, tapCount = 1, deltaTime = FrameStep };

        static GameObject MouseTop(Vector2 p) => Physics.TopAt(Camera.main.ScreenToWorldPoint(new Vector3(p.x, p.y, 0)));

        static bool PointerAllowed()
        {
            var cur = EventSystem.current;
            // With no EventSystem in the scene at all, pointer events are still delivered. In
            // Unity, UI pointer events need an enabled EventSystem.
            return Object.Alive(cur) ? cur.isActiveAndEnabled : !LiveOfType(typeof(EventSystem), true).Any();
        }

        static void Press(TapState t)
        {
            if (t.target != null && !Object.Alive(t.target)) return;
            t.mouseGo = t.target ?? MouseTop(t.pos);
            if (t.mouseGo != null) SendMouse(t.mouseGo, "OnMouseDown");
            if (t.target == null && !PointerAllowed()) return;
            t.ped = new PointerEventData(EventSystem.current) { position = t.pos, pressPosition = t.pos, clickCount = 1, eligibleForClick = true };
            var hit = t.target;
            if (hit == null)
            {
                var results = new List<RaycastResult>();
                EventSystem.Raycast(t.ped, results);
                if (results.Count > 0) t.ped.pointerCurrentRaycast = results[0];
                // When no UI target is hit, the collider found by MouseTop gets the pointer
                // events. In Unity that needs a PhysicsRaycaster or Physics2DRaycaster on the
                // camera.
                hit = results.Count > 0 ? results[0].gameObject : t.mouseGo;
            }
            if (!Object.Alive(hit)) return;
            t.ped.pointerEnter = hit;
            t.pressGo = Execute<IPointerDownHandler>(hit, h => h.OnPointerDown(t.ped));
            t.clickGo = Handler<IPointerClickHandler>(hit);
            t.dragGo = Handler<IDragHandler>(hit);
            t.ped.pointerPress = t.pressGo ?? t.clickGo;
        }

        /// <summary>As Unity's input module drags: once the pointer is past the threshold from where it was pressed,
        /// begin drag, no click at the end, and a pressed object other than the drag handler gets pointer up now; then drag.</summary>
        static void Move(TapState t)
        {
            if (t.ped == null || !Object.Alive(t.dragGo)) return;
            t.ped.position = t.pos; t.ped.delta = t.step;
            float threshold = Object.Alive(EventSystem.current) ? EventSystem.current.pixelDragThreshold : 10;
            if (!t.ped.dragging && (t.pos - t.ped.pressPosition).sqrMagnitude >= threshold * threshold)
            {
                Execute<IBeginDragHandler>(t.dragGo, h => h.OnBeginDrag(t.ped));
                t.ped.dragging = true;
            }
            if (!t.ped.dragging) return;
            t.ped.eligibleForClick = false;
            if (t.ped.pointerPress != t.dragGo)
            {
                if (Object.Alive(t.pressGo)) Execute<IPointerUpHandler>(t.pressGo, h => h.OnPointerUp(t.ped));
                t.ped.pointerPress = t.pressGo = null;
            }
            Execute<IDragHandler>(t.dragGo, h => h.OnDrag(t.ped));
        }

        static void Release(TapState t)
        {
            if (Object.Alive(t.mouseGo))
            {
                if (t.step == default || MouseTop(t.pos) == t.mouseGo) SendMouse(t.mouseGo, "OnMouseUpAsButton");
                SendMouse(t.mouseGo, "OnMouseUp");
            }
            if (t.ped == null) return;
            if (Object.Alive(t.pressGo)) Execute<IPointerUpHandler>(t.pressGo, h => h.OnPointerUp(t.ped));
            if (t.ped.eligibleForClick && Object.Alive(t.clickGo)) Execute<IPointerClickHandler>(t.clickGo, h => h.OnPointerClick(t.ped));
            if (t.ped.dragging && Object.Alive(t.dragGo)) Execute<IEndDragHandler>(t.dragGo, h => h.OnEndDrag(t.ped));
        }

        static void SendMouse(GameObject go, string message)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go._comps.ToArray()) if (c is MonoBehaviour b && b.isActiveAndEnabled) Call(b, message);
        }

        static bool Handles<T>(Component c) => c is T && !c._destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled);

        /// <summary>The object itself or its nearest parent with an active handler of T.</summary>
        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go?._tr; t != null; t = t._parent) if (t._go._comps.Any(Handles<T>)) return t._go;
            return null;
        }

        static GameObject Execute<T>(GameObject go, Action<T> send)
        {
            var h = Handler<T>(go);
            if (h != null) foreach (var c in h._comps.ToArray()) if (Handles<T>(c)) Guard(() => send((T)(object)c));
            return h;
        }
    }
}
