// Stand-in for the Unity engine (UnityEngine core module): objects, game objects, components, behaviours.
// Plain and deterministic: nothing is drawn; the lifecycle messages are sent as Unity sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private string _name;
        internal bool destroyed;
        internal bool destroyPending;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name ?? "";
        internal virtual void SetName(string value) => _name = value;

        public int GetInstanceID() => _id;

        public override string ToString() => $"{name} ({GetType().FullName})";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => _id;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            if (t > 0f)
            {
                Host.AddTimer(Time.time + t, false, () => Destroy(obj));
                return;
            }
            obj.destroyPending = true;
            Host.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
                return;
            go.transform.root.gameObject.sceneHandle = Scene.DontDestroyHandle;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Host.Clone(original, parent, null, null);
        /// <summary>
        /// The worldPositionStays argument is ignored in this stub, so true and false give the same
        /// clone. In Unity, true keeps the original's world position, rotation and scale under the
        /// new parent, and false treats them as local to that parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Host.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Host.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Host.Clone(original, parent, position, rotation);
        public static Object Instantiate(Object original) => Host.Clone(original, null, null, null);

        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            foreach (var go in Host.AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                var c = go.GetComponent(type);
                if (c != null)
                    return c;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            Host.AllGameObjects().Where(go => includeInactive || go.activeInHierarchy)
                .SelectMany(go => go.GetComponents<T>()).ToArray();

        public static Object[] FindObjectsOfType(Type type) =>
            Host.AllGameObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.Where(type.IsInstanceOfType)).Cast<Object>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform _transform;
        internal int sceneHandle;
        private bool _activeSelf = true;

        /// <summary>
        /// tag is a plain field in this stub, so any string can be assigned. In Unity, tag is a
        /// property, and setting it to a tag that is not defined in the project throws a
        /// UnityException.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Array.Empty<Type>()) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneHandle = Host.ActiveSceneHandle;
            _transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            _transform.gameObject_ = this;
            this.components.Add(_transform);
            Host.Register(this);
            foreach (var t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform))
                    AddComponent(t);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !destroyed &&
            (_transform.parent == null ? sceneHandle != Scene.PrefabHandle : _transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(_transform.root.gameObject.sceneHandle);
        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now)
                Host.OnActiveChanged(this, now);
        }

        /// <summary>
        /// This stub only compares strings, so an undefined tag simply gives false. Unity also logs
        /// an error saying the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        internal void SetActiveSilently(bool value) => _activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null && !r.IsAbstract)
                        AddComponent(r);
            if (type == typeof(RectTransform))
            {
                if (_transform is RectTransform rt)
                    return rt;
                var rect = new RectTransform();
                rect.CopyFrom(_transform);
                components[components.IndexOf(_transform)] = rect;
                _transform = rect;
                return rect;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Host.FillSerialized(c, 0);
            c.gameObject_ = this;
            components.Add(c);
            Host.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            result.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children.ToArray())
                Collect(child.gameObject, includeInactive, result);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                    continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = _transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        /// <summary>
        /// options is ignored in this stub, so RequireReceiver and DontRequireReceiver behave
        /// alike. In Unity, RequireReceiver makes the call log an error when no component on the
        /// object has a method of that name.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (var mb in GetComponents<MonoBehaviour>())
                Host.Send(mb, methodName, value);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>())
                Host.Send(mb, methodName, parameter);
        }

        /// <summary>Finds an active object by name, or by a path of names separated by '/'.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var root in Host.AllGameObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]))
                {
                    var t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                return null;
            }
            return Host.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject FindGameObjectWithTag(string tag) =>
            Host.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.AllGameObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public class Component : Object
    {
        internal GameObject gameObject_;

        public GameObject gameObject => gameObject_;
        public Transform transform => gameObject_?.transform;

        public string tag
        {
            get => gameObject_.tag;
            set => gameObject_.tag = value;
        }

        internal override string GetName() => gameObject_ != null ? gameObject_.name : base.GetName();

        internal override void SetName(string value)
        {
            if (gameObject_ != null)
                gameObject_.name = value;
            else
                base.SetName(value);
        }

        public bool CompareTag(string t) => gameObject_.tag == t;
        public T GetComponent<T>() => gameObject_.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject_.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject_.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject_.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject_.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject_.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject_.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject_.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject_.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => gameObject_.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject_.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => gameObject_.SendMessage(methodName, value);
        public void BroadcastMessage(string methodName, object parameter = null) => gameObject_.BroadcastMessage(methodName, parameter);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                Host.OnEnabledChanged(this);
            }
        }

        internal void SetEnabledSilently(bool value) => _enabled = value;

        public bool isActiveAndEnabled => _enabled && gameObject_ != null && gameObject_.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enabledSent;

        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Host.FindMethod(GetType(), methodName);
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            var c = Host.StartCoroutine(this, routine);
            if (c != null)
                c.methodName = methodName;
            return c;
        }

        public void StopCoroutine(Coroutine routine) => Host.StopCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutine(this, routine);
        public void StopCoroutine(string methodName) => Host.StopCoroutine(this, methodName);
        public void StopAllCoroutines() => Host.StopAllCoroutines(this);

        public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Host.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Host.CancelInvoke(this, methodName);
        public bool IsInvoking() => Host.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Host.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Host.FillSerialized(so, 0);
            so.name = "";
            Host.Send(so, "Awake", null);
            Host.Send(so, "OnEnable", null);
            return so;
        }

        public void SetDirty() { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
}
