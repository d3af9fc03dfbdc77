// Stand-in for the Unity engine's player: the frame loop, lifecycle messages, coroutines, Invoke, timers,
// object cloning and scenes. Host is the one entry that the start and the tests use to run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Game time that one frame advances (before timeScale).</summary>
        public static float FrameStep = 1f / 60f;

        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Timer> Timers = new List<Timer>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly List<MonoBehaviour> DeferredAwake = new List<MonoBehaviour>();
        private static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Object> ResourceAssets = new Dictionary<string, Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> MethodCache = new Dictionary<(Type, string), MethodInfo>();
        private static int _defer;
        private static bool _inFrame;

        /// <summary>Called at the start of every frame, after time has advanced and pending Starts have run (input, physics, tweens, ...).</summary>
        internal static event Action EarlyFrame;

        /// <summary>Called at the end of every frame, before destroyed objects are removed.</summary>
        internal static event Action LateFrame;

        /// <summary>The data folder: Application.persistentDataPath, PlayerPrefs.</summary>
        public static string DataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "save");

        /// <summary>Where Resources.Load reads its files.</summary>
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static bool QuitRequested { get; internal set; }

        /// <summary>True when no Start, coroutine, timer, scene load, destroy or tween with an end is waiting.</summary>
        public static bool Idle => Coroutines.Count == 0 && Timers.Count == 0 && DestroyQueue.Count == 0 && !SceneManager.HasPending
            && !Behaviours.Exists(mb => !mb.started && mb.awoken && Runs(mb))
            && (DG.Tweening.DOTween.PlayingTweens()?.TrueForAll(t => t.loops < 0) ?? true);

        /// <summary>Makes a prefab: an object outside every scene, never awake, for Instantiate to copy.</summary>
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            go.sceneHandle = Scene.PrefabHandle;
            return go;
        }

        internal static int ActiveSceneHandle => SceneManager.activeHandle;

        /// <summary>Registers the code that builds a scene's content when the scene is loaded.</summary>
        public static void RegisterScene(string sceneName, Action build) => SceneBuilders[sceneName] = build;

        internal static bool TryGetSceneBuilder(string sceneName, out Action build) => SceneBuilders.TryGetValue(sceneName, out build);

        /// <summary>Makes an asset in code loadable through Resources.Load(path).</summary>
        public static void RegisterResource(string path, Object asset) => ResourceAssets[path] = asset;

        internal static Object GetResource(string path) => ResourceAssets.TryGetValue(path, out var o) ? o : null;

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods of the given load type found in the assemblies.</summary>
        public static void RunInitializeMethods(RuntimeInitializeLoadType loadType, params Assembly[] assemblies)
        {
            // Unity finds and calls [RuntimeInitializeOnLoadMethod] methods by itself at the
            // matching point of startup. In this stub none of them run until this is called with
            // the load type and the assemblies to search.
            foreach (var asm in assemblies)
                foreach (var type in asm.GetTypes())
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr != null && attr.loadType == loadType)
                            Guard(() => m.Invoke(null, null));
                    }
        }

        /// <summary>Builds objects with Awake and OnEnable held back until the build is done, as a scene load or Instantiate does.</summary>
        public static void Build(Action build)
        {
            _defer++;
            try
            {
                build();
            }
            finally
            {
                _defer--;
                if (_defer == 0)
                    FlushAwake();
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        /// <summary>Runs frames until that much game time has passed (unscaled time while the game is paused).</summary>
        public static void Run(float seconds)
        {
            int n = Mathf.Max(1, Mathf.CeilToInt(seconds / FrameStep - 0.001f));
            Frames(n);
        }

        /// <summary>Presses a Rewired action for one frame. "Name+" / "Name-" tilt an axis for one frame.</summary>
        public static void Press(string action) => Rewired.ReInput.Press(action);

        /// <summary>Holds a Rewired action down for that much game time, then lets it go.</summary>
        public static void Hold(string action, float seconds) => Rewired.ReInput.Hold(action, Mathf.Max(1, Mathf.CeilToInt(seconds / FrameStep - 0.001f)));

        public static void Frame()
        {
            _inFrame = true;
            try
            {
                Time.Advance(FrameStep);
                StartPending();
                EarlyFrame?.Invoke();
                foreach (var mb in Behaviours.ToArray())
                    if (mb.started && Runs(mb))
                        Send(mb, "Update", null);
                RunCoroutines(false);
                RunTimers();
                foreach (var mb in Behaviours.ToArray())
                    if (mb.started && Runs(mb))
                        Send(mb, "LateUpdate", null);
                LateFrame?.Invoke();
                RunCoroutines(true);
                FlushDestroy();
            }
            finally
            {
                _inFrame = false;
            }
            SceneManager.ProcessPending();
            FlushDestroy();
        }

        /// <summary>Drops every object, scene, coroutine and timer, and resets the clock: a fresh player.</summary>
        public static void Reset()
        {
            for (int i = 0; i < 10 && Objects.Count > 0; i++)
                foreach (var go in Objects.ToArray())
                    DestroyNow(go);
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Timers.Clear();
            DestroyQueue.Clear();
            DeferredAwake.Clear();
            SceneBuilders.Clear();
            ResourceAssets.Clear();
            SceneManager.ResetScenes();
            Time.ResetClock();
            Random.InitState(0);
            Rewired.ReInput.ResetInput();
            UnityEngine.Localization.Settings.LocalizationSettings.ResetLocalization();
            QuitRequested = false;
        }

        internal static bool InFrame => _inFrame;

        private static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        private static void StartPending()
        {
            for (int guard = 0; guard < 10; guard++)
            {
                var pending = Behaviours.Where(mb => !mb.started && mb.awoken && Runs(mb)).ToArray();
                if (pending.Length == 0)
                    return;
                foreach (var mb in pending)
                {
                    if (mb.started || !Runs(mb))
                        continue;
                    mb.started = true;
                    var result = Send(mb, "Start", null);
                    if (result is IEnumerator routine)
                        StartCoroutine(mb, routine);
                }
            }
        }

        // ---- objects and lifecycle ----

        internal static void Register(GameObject go) => Objects.Add(go);

        internal static IEnumerable<GameObject> AllGameObjects() => Objects.Where(g => !g.destroyed && SceneManager.IsLoadedHandle(g.transform.root.gameObject.sceneHandle)).ToArray();

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Behaviours.Add(mb);
                if (c.gameObject.activeInHierarchy)
                    Awaken(mb);
            }
        }

        private static void Awaken(MonoBehaviour mb)
        {
            if (_defer > 0)
            {
                DeferredAwake.Add(mb);
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake", null);
            }
            if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && !mb.enabledSent)
            {
                mb.enabledSent = true;
                Send(mb, "OnEnable", null);
            }
        }

        private static void FlushAwake()
        {
            while (DeferredAwake.Count > 0)
            {
                var list = DeferredAwake.ToArray();
                DeferredAwake.Clear();
                foreach (var mb in list)
                    if (!mb.destroyed && mb.gameObject.activeInHierarchy)
                        Awaken(mb);
            }
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (active && mb.gameObject.activeInHierarchy)
                    Awaken(mb);
                else if (!active)
                    Disable(mb, true);
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (b is not MonoBehaviour mb || !mb.gameObject.activeInHierarchy)
                return;
            if (mb.enabled)
                Awaken(mb);
            else
                Disable(mb, false);
        }

        private static void Disable(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.enabledSent)
            {
                mb.enabledSent = false;
                Send(mb, "OnDisable", null);
            }
            if (stopCoroutines)
                StopAllCoroutines(mb);
        }

        internal static void QueueDestroy(Object obj)
        {
            // Unity's Destroy always waits until after the current update loop. Here an object
            // destroyed outside a frame and outside a scene load is removed at once.
            if (!_inFrame && !SceneManager.Loading)
            {
                DestroyNow(obj);
                return;
            }
            if (!DestroyQueue.Contains(obj))
                DestroyQueue.Add(obj);
        }

        private static void FlushDestroy()
        {
            while (DestroyQueue.Count > 0)
            {
                var list = DestroyQueue.ToArray();
                DestroyQueue.Clear();
                foreach (var o in list)
                    DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray())
                    DestroyComponent(c);
                go.destroyed = true;
                go.transform.parent_?.children.Remove(go.transform);
                Objects.Remove(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                Send(obj, "OnDisable", null);
                Send(obj, "OnDestroy", null);
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
                return;
            if (c is MonoBehaviour mb)
            {
                Disable(mb, true);
                if (mb.awoken)
                    Send(mb, "OnDestroy", null);
                CancelInvoke(mb, null);
                Behaviours.Remove(mb);
            }
            c.destroyed = true;
            if (c is not Transform)
                c.gameObject.components.Remove(c);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (MethodCache)
            {
                if (MethodCache.TryGetValue((type, name), out var m))
                    return m;
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition)
                        .OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
                MethodCache[(type, name)] = m;
                return m;
            }
        }

        /// <summary>Calls a message method if the object has one; an exception is logged, as Unity does, and the frame goes on.</summary>
        internal static object Send(object target, string method, object arg)
        {
            var m = FindMethod(target.GetType(), method);
            if (m == null)
                return null;
            object result = null;
            Guard(() => result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }));
            return result;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && c.owner == owner)
                Finish(c);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in Coroutines.Where(c => c.owner == owner && c.stack.Count > 0 && c.stack.First() == routine).ToArray())
                Finish(c);
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (var c in Coroutines.Where(c => c.owner == owner && c.methodName == methodName).ToArray())
                Finish(c);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in Coroutines.Where(c => c.owner == owner).ToArray())
                Finish(c);
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            c.stack.Clear();
            Coroutines.Remove(c);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in Coroutines.ToArray())
            {
                if (c.done || c.endOfFrame != endOfFrame || !Ready(c))
                    continue;
                Step(c);
            }
        }

        private static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case null:
                    return Time.frameCount > c.waitFrame;
                case WaitForSeconds w:
                    return Time.time >= c.resumeTime;
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        private static void Step(Coroutine c)
        {
            for (int guard = 0; guard < 10000; guard++)
            {
                if (c.done)
                    return;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    Finish(c);
                    return;
                }
                var top = c.stack.Peek();
                bool more = false;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done)
                    return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                var y = top.Current;
                c.wait = y;
                c.endOfFrame = false;
                c.waitFrame = Time.frameCount;
                switch (y)
                {
                    case null:
                    // Unity resumes a coroutine that yields this after the next FixedUpdate step.
                    // Here it waits like yield null, for the next frame's pass after Update.
                    case WaitForFixedUpdate _:
                        c.wait = null;
                        return;
                    case WaitForEndOfFrame _:
                        c.wait = y;
                        c.endOfFrame = _inFrame;
                        if (!_inFrame)
                            c.wait = null;
                        return;
                    case WaitForSeconds w:
                        c.resumeTime = Time.time + w.seconds;
                        return;
                    case Coroutine other:
                        if (other.done)
                            continue;
                        return;
                    case AsyncOperation op:
                        if (op.isDone)
                            continue;
                        return;
                    case IEnumerator nested:
                        c.wait = null;
                        c.stack.Push(nested);
                        continue;
                    default:
                        c.wait = null;
                        return;
                }
            }
        }

        // ---- Invoke and timers ----

        private sealed class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
            public bool unscaled;
            public Action action;
        }

        internal static void AddTimer(float due, bool unscaled, Action action) =>
            Timers.Add(new Timer { due = due, unscaled = unscaled, repeat = -1f, action = action });

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            Timers.Add(new Timer { owner = owner, method = method, due = Time.time + time, repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            Timers.RemoveAll(t => t.owner == owner && (method == null || t.method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            Timers.Any(t => t.owner == owner && (method == null || t.method == method));

        private static void RunTimers()
        {
            foreach (var t in Timers.ToArray())
            {
                float now = t.unscaled ? Time.unscaledTime : Time.time;
                if (now < t.due || !Timers.Contains(t))
                    continue;
                if (t.owner != null)
                {
                    if (t.owner.destroyed)
                    {
                        Timers.Remove(t);
                        continue;
                    }
                    if (!Runs(t.owner))
                        continue;
                    Send(t.owner, t.method, null);
                }
                else
                {
                    Guard(t.action);
                }
                if (t.repeat > 0f)
                    t.due += t.repeat;
                else
                    Timers.Remove(t);
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<object, object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject clone = null;
            Build(() =>
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                clone = CloneTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component src && !(src is Transform))
                        CopyFields(src, pair.Value, map);
                clone.name = source.name + "(Clone)";
                clone.transform.SetParent(parent, false);
                if (parent == null)
                    clone.sceneHandle = ActiveSceneHandle;
                if (position.HasValue)
                    clone.transform.position = position.Value;
                if (rotation.HasValue)
                    clone.transform.rotation = rotation.Value;
                if (clone.activeInHierarchy)
                    foreach (var mb in clone.GetComponentsInChildren<MonoBehaviour>())
                        Awaken(mb);
            });
            if (original is GameObject)
                return clone;
            // This takes the first component of that type on the clone. Unity returns the copy of
            // the very component passed in, which is a different one when the object holds several
            // components of the same type.
            return clone.GetComponent(original.GetType());
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            go.SetActive(false);
            map[source] = go;
            if (source.transform is RectTransform srcRect)
            {
                var rt = go.AddComponent<RectTransform>();
                rt.sizeDelta = srcRect.sizeDelta;
                rt.anchorMin = srcRect.anchorMin;
                rt.anchorMax = srcRect.anchorMax;
                rt.pivot = srcRect.pivot;
            }
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            go.tag = source.tag;
            go.layer = source.layer;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject_ = go;
                go.components.Add(copy);
                if (copy is MonoBehaviour mb)
                    Behaviours.Add(mb);
                if (c is Behaviour b)
                    ((Behaviour)copy).SetEnabledSilently(b.enabled);
                map[c] = copy;
            }
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            if (source.activeSelf)
                go.SetActiveSilently(true);
            return go;
        }

        /// <summary>
        /// As Unity's serializer leaves them, a new component's or asset's serialized strings,
        /// arrays, lists and serializable classes are empty rather than null.
        /// </summary>
        internal static void FillSerialized(object target, int depth)
        {
            if (depth > 7)
                return;
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null)
                        continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string))
                        f.SetValue(target, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1)
                        f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(target, Activator.CreateInstance(ft));
                    else if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                             && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        var value = Activator.CreateInstance(ft);
                        FillSerialized(value, depth + 1);
                        f.SetValue(target, value);
                    }
                }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.IsLiteral)
                return false;
            if (f.Name.Contains('<'))
                return false;
            // A [SerializeReference] field counts here, so FillSerialized gives a null one of a
            // serializable class a new instance. Unity leaves such a field null until something is
            // assigned.
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(SerializeReference), false);
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) || t.Assembly == typeof(Host).Assembly)
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case string _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Delegate _:
                    return value;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
                return value;
            if (map.TryGetValue(value, out var done))
                return done;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (var item in list)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = Activator.CreateInstance(type, true);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal float resumeTime;
        internal bool endOfFrame;
        internal bool done;
        internal string methodName;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _until = -1f;
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (_until < 0f)
                    _until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < _until)
                    return true;
                _until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool _done;
        public bool isDone => _done;
        /// <summary>
        /// Only 0 or 1 here, while Unity reports values in between as the operation runs.
        /// </summary>
        public float progress => _done ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            _done = true;
            completed?.Invoke(this);
        }
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad = 0,
        BeforeSceneLoad = 1,
        AfterAssembliesLoaded = 2,
        BeforeSplashScreen = 3,
        SubsystemRegistration = 4
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad) { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }
}
