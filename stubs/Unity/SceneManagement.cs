// Stand-in for the Unity engine's scene manager (UnityEngine.SceneManagement). A scene's content is built
// by the code that the start registered under the scene's name (Host.RegisterScene).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        internal const int DontDestroyHandle = -1;
        internal const int PrefabHandle = -2;
        private readonly int _handle;

        internal Scene(int handle)
        {
            _handle = handle;
        }

        public int handle => _handle;
        public string name => SceneManager.NameOf(_handle);
        public bool isLoaded => SceneManager.IsLoadedHandle(_handle);
        /// <summary>
        /// buildIndex is always -1 and path is the scene's name here; Unity gives the scene's index
        /// in the build settings and its asset path.
        /// </summary>
        public int buildIndex => -1;
        public string path => name;
        public bool IsValid() => _handle != 0 && SceneManager.NameOf(_handle) != null;
        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects()
        {
            int h = _handle;
            return Host.AllGameObjects().Where(g => g.transform.parent == null && g.sceneHandle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;
        public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;
        public bool Equals(Scene other) => _handle == other._handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => _handle;
    }

    public static class SceneManager
    {
        private static readonly List<(int handle, string name)> Loaded = new List<(int, string)> { (1, "Untitled") };
        private static readonly List<Action> Pending = new List<Action>();
        private static int _nextHandle = 2;
        internal static int activeHandle = 1;
        internal static bool Loading;
        internal static bool HasPending => Pending.Count > 0;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static string NameOf(int handle) =>
            handle == Scene.DontDestroyHandle ? "DontDestroyOnLoad" : Loaded.FirstOrDefault(s => s.handle == handle).name;

        internal static bool IsLoadedHandle(int handle) => handle == Scene.DontDestroyHandle || Loaded.Any(s => s.handle == handle);

        public static int sceneCount => Loaded.Count;
        /// <summary>
        /// Unity counts the scenes in the build settings; this stub counts the loaded scenes.
        /// </summary>
        public static int sceneCountInBuildSettings => Loaded.Count;

        public static Scene GetActiveScene() => new Scene(activeHandle);
        public static Scene GetSceneAt(int index) => new Scene(Loaded[index].handle);

        public static Scene GetSceneByName(string name)
        {
            var s = Loaded.FirstOrDefault(l => l.name == name);
            return new Scene(s.name == null ? 0 : s.handle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.handle == Scene.DontDestroyHandle)
                return false;
            var old = GetActiveScene();
            activeHandle = scene.handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        /// <summary>Loads at the end of the current frame (at once when called between frames).</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (Host.InFrame)
                Pending.Add(() => DoLoad(sceneName, mode, null));
            else
                DoLoad(sceneName, mode, null);
        }

        /// <summary>Loads after the current frame; the operation is done from then on.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Pending.Add(() => DoLoad(sceneName, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unity refuses to unload the only loaded scene; this stub unloads it too, and Unload
            // then sets the active handle to 0.
            if (!scene.isLoaded || scene.handle == Scene.DontDestroyHandle)
                return null;
            var op = new AsyncOperation();
            Pending.Add(() =>
            {
                Unload(scene.handle);
                op.Complete();
            });
            return op;
        }

        internal static void ProcessPending()
        {
            while (Pending.Count > 0)
            {
                var list = Pending.ToArray();
                Pending.Clear();
                foreach (var p in list)
                    p();
            }
        }

        private static void DoLoad(string sceneName, LoadSceneMode mode, AsyncOperation op)
        {
            if (!Host.TryGetSceneBuilder(sceneName, out var build))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (var s in Loaded.ToArray())
                    Unload(s.handle);
            int handle = _nextHandle++;
            Loaded.Add((handle, sceneName));
            var scene = new Scene(handle);
            int previous = activeHandle;
            if (mode == LoadSceneMode.Single || !IsLoadedHandle(activeHandle))
                activeHandle = handle;
            int builderActive = activeHandle;
            activeHandle = handle;
            Loading = true;
            try
            {
                Host.Build(() => Host.Guard(build));
            }
            finally
            {
                Loading = false;
                activeHandle = builderActive;
            }
            if (mode == LoadSceneMode.Single)
            {
                Time.LevelLoadTime = Time.time;
                activeSceneChanged?.Invoke(new Scene(previous), scene);
            }
            op?.Complete();
            sceneLoaded?.Invoke(scene, mode);
        }

        private static void Unload(int handle)
        {
            var scene = new Scene(handle);
            foreach (var root in scene.GetRootGameObjects())
                Host.DestroyNow(root);
            Loaded.RemoveAll(s => s.handle == handle);
            if (activeHandle == handle)
                activeHandle = Loaded.Count > 0 ? Loaded[0].handle : 0;
            sceneUnloaded?.Invoke(scene);
        }

        internal static void ResetScenes()
        {
            Loaded.Clear();
            Loaded.Add((1, "Untitled"));
            Pending.Clear();
            _nextHandle = 2;
            activeHandle = 1;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
