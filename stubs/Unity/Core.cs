// Stand-in for the Unity engine (UnityEngine core module): time, logging, application, player prefs,
// resources, attributes, input, textures and sprites, animator and particle systems. Nothing is drawn:
// components keep their values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This is frame-clock time here, summed from the steps given to Advance, not wall-clock
        /// time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - LevelLoadTime;
        /// <summary>
        /// Unity smooths this over recent frames; here it is just the last deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Unity steps this in fixedDeltaTime increments; here it simply equals time.
        /// </summary>
        public static float fixedTime => time;
        /// <summary>
        /// This is kept but not applied: Advance uses the whole step, whereas Unity caps deltaTime
        /// at this value after a long frame.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        internal static float LevelLoadTime;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = Math.Max(0f, value);
        }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * _timeScale;
            time += deltaTime;
            unscaledDeltaTime = step;
            unscaledTime += step;
        }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = LevelLoadTime = 0f;
            frameCount = 0;
            _timeScale = 1f;
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static bool isDebugBuild => true;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);

        public static void Assert(bool condition)
        {
            if (!condition)
                Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
                Write(LogType.Assert, message);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }

        private static void Write(LogType type, object message)
        {
            string text = message is Exception e ? $"{e.GetType().Name}: {e.Message}" : message?.ToString() ?? "Null";
            string trace = message is Exception ex ? ex.StackTrace ?? "" : "";
            Application.RaiseLog(text, trace, type);
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = 18
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Host.DataPath);
                return Host.DataPath;
            }
        }

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.GetTempPath();
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        public static string productName => "Game";
        public static string companyName => "";
        public static string identifier => "";

        /// <summary>No browser here: the address is only kept.</summary>
        public static void OpenURL(string url) => LastOpenedUrl = url;

        internal static string LastOpenedUrl;

        /// <summary>
        /// Nothing exits here, unlike Unity. The first call flags the host, raises quitting, sends
        /// OnApplicationQuit to every MonoBehaviour (inactive ones too) and saves player prefs;
        /// later calls return at once.
        /// </summary>
        public static void Quit()
        {
            if (Host.QuitRequested)
                return;
            Host.QuitRequested = true;
            quitting?.Invoke();
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>(true))
                Host.Send(mb, "OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static void Quit(int exitCode) => Quit();

        internal static void RaiseLog(string text, string trace, LogType type) => logMessageReceived?.Invoke(text, trace, type);
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        /// <summary>
        /// The level is always 0 here and SetQualityLevel is ignored, whereas Unity switches
        /// between the project's quality levels.
        /// </summary>
        public static int GetQualityLevel() => 0;
        public static void SetQualityLevel(int index) { }
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed here, unlike Unity, which reports the current screen or window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static bool fullScreen { get; set; } = true;
        public static float dpi => 96f;
    }

    /// <summary>Player prefs kept in a file in the data folder; written by Save and on quit.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Host.DataPath, "PlayerPrefs.txt");

        private static Dictionary<string, string> Values
        {
            get
            {
                // Unity keeps prefs in a platform store such as the Windows registry; here they
                // come from this file, reread whenever the data path changes, which drops unsaved
                // changes made under the old path. A line needs a tab after a non-empty key, and a
                // repeated key keeps its last value.
                if (_values == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                                _values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                }
                return _values;
            }
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        private static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");

        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;

        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Host.DataPath);
            File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            _bytes = System.Text.Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text
        {
            get
            {
                var s = System.Text.Encoding.UTF8.GetString(_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes => _bytes;
        public override string ToString() => text;
    }

    /// <summary>Loads text files from the Resources folder (any extension) and assets the start registered in code.</summary>
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            var asset = Host.GetResource(path);
            if (asset != null)
                return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
            // Files only ever load as TextAsset here, so asking for another type such as Texture2D
            // gives null unless that asset was registered, whereas Unity loads many asset types
            // from Resources.
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                return null;
            var file = FindFile(path);
            if (file == null)
                return null;
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Host.ResourcesPath, path);
            if (!Directory.Exists(dir) || !typeof(T).IsAssignableFrom(typeof(TextAsset)))
                return Array.Empty<T>();
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => (T)(Object)new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }

        /// <summary>
        /// This finishes before returning and frees nothing, whereas Unity unloads unused assets in
        /// the background.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        private static string FindFile(string path)
        {
            var full = Path.Combine(Host.ResourcesPath, path);
            var dir = Path.GetDirectoryName(full);
            if (dir == null || !Directory.Exists(dir))
                return null;
            var nameOnly = Path.GetFileName(full);
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == nameOnly);
        }
    }

    // ---- attributes ----

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeReference : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinAttribute : Attribute
    {
        public MinAttribute(float min) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute
    {
        public MultilineAttribute() { }
        public MultilineAttribute(int lines) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
        public ContextMenu(string itemName, bool isValidateFunction) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteAlways : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) { }
    }

    // ---- legacy input (the game reads its input through Rewired) ----

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304,
        LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>No keyboard or mouse here: nothing is ever held.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static bool anyKey => false;
        public static bool anyKeyDown => false;
        public static string inputString => "";
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKey(string name) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyDown(string name) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetKeyUp(string name) => false;
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;
        public static bool GetButtonDown(string buttonName) => false;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    /// <summary>No pointer here: the cursor only keeps its settings.</summary>
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    // ---- textures and sprites ----

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        internal byte[] data;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// This returns the bytes last given to LoadImage (or an empty array), not an encoding of
        /// the pixels as Unity does.
        /// </summary>
        public byte[] EncodeToPNG() => data ?? Array.Empty<byte>();
    }

    public static class ImageConversion
    {
        /// <summary>Keeps the bytes; a PNG header gives the size.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            tex.data = data;
            // Only the PNG signature letters and the big-endian IHDR width and height in bytes 16
            // to 23 are read; bytes 00 00 01 00 at 16 give a width of 256. Other data keeps the
            // old size and still returns true when non-empty, whereas Unity decodes the image and
            // returns false if it cannot.
            if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                tex.height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return data != null && data.Length > 0;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    // ---- animation ----

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    /// <summary>Keeps its parameters and the last state played; nothing is animated.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, AnimatorControllerParameter> _params = new Dictionary<string, AnimatorControllerParameter>();
        private readonly HashSet<string> _triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public string CurrentState { get; private set; }

        public AnimatorControllerParameter[] parameters => _params.Values.ToArray();
        public int parameterCount => _params.Count;

        private AnimatorControllerParameter Param(string name, AnimatorControllerParameterType type)
        {
            if (!_params.TryGetValue(name, out var p))
                _params[name] = p = new AnimatorControllerParameter { name = name, type = type };
            return p;
        }

        public void SetTrigger(string name)
        {
            Param(name, AnimatorControllerParameterType.Trigger);
            // The trigger stays set until ResetTrigger or Rebind, whereas Unity clears it when a
            // transition consumes it.
            _triggers.Add(name);
        }

        public void ResetTrigger(string name) => _triggers.Remove(name);

        private static readonly Dictionary<int, string> HashNames = new Dictionary<int, string>();

        /// <summary>The CRC-32 of the name; the overloads that take an id use the name it was made from.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            int id = (int)~crc;
            lock (HashNames)
                HashNames[id] = name ?? "";
            return id;
        }

        private static string NameOf(int id)
        {
            lock (HashNames)
                return HashNames.TryGetValue(id, out var n) ? n : "#" + id;
        }

        public void SetTrigger(int id) => SetTrigger(NameOf(id));
        public void ResetTrigger(int id) => ResetTrigger(NameOf(id));
        public void SetBool(int id, bool value) => SetBool(NameOf(id), value);
        public bool IsTriggerSet(string name) => _triggers.Contains(name);
        public void SetBool(string name, bool value) => Param(name, AnimatorControllerParameterType.Bool).defaultBool = value;
        public bool GetBool(string name) => _params.TryGetValue(name, out var p) && p.defaultBool;
        public void SetInteger(string name, int value) => Param(name, AnimatorControllerParameterType.Int).defaultInt = value;
        public int GetInteger(string name) => _params.TryGetValue(name, out var p) ? p.defaultInt : 0;
        public void SetFloat(string name, float value) => Param(name, AnimatorControllerParameterType.Float).defaultFloat = value;
        public float GetFloat(string name) => _params.TryGetValue(name, out var p) ? p.defaultFloat : 0f;
        /// <summary>
        /// The state is taken at once and layer and normalizedTime are ignored, whereas Unity
        /// starts the state on the given layer at that point.
        /// </summary>
        public void Play(string stateName) => CurrentState = stateName;
        public void Play(string stateName, int layer) => CurrentState = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => CurrentState = stateName;
        public void Rebind() => _triggers.Clear();
        /// <summary>
        /// This does nothing here, whereas Unity advances the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
    }

    // ---- particles ----

    public enum ParticleSystemStopAction
    {
        None,
        Disable,
        Destroy,
        Callback
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    /// <summary>Plays for its duration on the frame clock (or until stopped) and then runs its stop action.</summary>
    public class ParticleSystem : Component
    {
        private bool _playing;
        private float _endTime;
        private bool _hooked;

        internal float duration_ = 1f;
        internal bool loop_;
        internal ParticleSystemStopAction stopAction_;

        public bool isPlaying => _playing;
        /// <summary>
        /// Pause makes this true here, whereas in Unity a paused system is neither playing nor
        /// stopped.
        /// </summary>
        public bool isStopped => !_playing;
        public MainModule main => new MainModule(this);

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            _playing = true;
            // The end is fixed on scaled game time when Play is called, so changing duration later
            // does not move it.
            _endTime = Time.time + duration_;
            if (!_hooked)
            {
                _hooked = true;
                Host.EarlyFrame += Tick;
            }
            if (withChildren)
                foreach (var ps in GetComponentsInChildren<ParticleSystem>())
                    if (ps != this)
                        ps.Play(false);
        }

        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            if (withChildren)
                foreach (var ps in GetComponentsInChildren<ParticleSystem>())
                    if (ps != this)
                        ps.Stop(false, stopBehavior);
            if (!_playing)
                return;
            _playing = false;
            // The stop action runs at once here, whereas Unity runs it only after every particle
            // has died.
            switch (stopAction_)
            {
                case ParticleSystemStopAction.Callback:
                    gameObject.SendMessage("OnParticleSystemStopped");
                    break;
                case ParticleSystemStopAction.Disable:
                    gameObject.SetActive(false);
                    break;
                case ParticleSystemStopAction.Destroy:
                    Destroy(gameObject);
                    break;
            }
        }

        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Pause() => _playing = false;
        public void Emit(int count) { }

        private void Tick()
        {
            if (destroyed)
            {
                Host.EarlyFrame -= Tick;
                return;
            }
            if (_playing && !loop_ && Time.time >= _endTime)
                Stop(false);
        }

        public struct MainModule
        {
            private readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }

            public float duration
            {
                get => _ps.duration_;
                set => _ps.duration_ = value;
            }

            public bool loop
            {
                get => _ps.loop_;
                set => _ps.loop_ = value;
            }

            public ParticleSystemStopAction stopAction
            {
                get => _ps.stopAction_;
                set => _ps.stopAction_ = value;
            }

        }
    }
}
