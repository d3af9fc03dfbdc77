// Stand-in for Unity's Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): volumes, profiles and effect settings keep their values; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
    public abstract class ParameterOverride
    {
        public bool overrideState;
    }

    [Serializable]
    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;

        public ParameterOverride() : this(default, false) { }
        public ParameterOverride(T value) : this(value, false) { }

        public ParameterOverride(T value, bool overrideState)
        {
            this.value = value;
            this.overrideState = overrideState;
        }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }

        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }

    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
    [Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }

    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter { overrideState = true, value = false };
    }

    [Serializable]
    public sealed class ColorGrading : PostProcessEffectSettings
    {
        [Range(-100f, 100f)] public FloatParameter saturation = new FloatParameter { value = 0f };
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public PostProcessEffectSettings AddSettings(PostProcessEffectSettings effect)
        {
            if (HasSettings(effect.GetType()))
                throw new InvalidOperationException("An effect of type " + effect.GetType() + " already exists in the stack");
            settings.Add(effect);
            return effect;
        }

        public bool HasSettings(Type type) => settings.Any(s => s.GetType() == type);
        public T GetSetting<T>() where T : PostProcessEffectSettings => settings.OfType<T>().FirstOrDefault();
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        public bool isGlobal;
        [Range(0f, 1f)] public float weight = 1f;
        public float priority;

        private PostProcessProfile _profile;

        /// <summary>This volume's own profile: a copy of the shared one (or a new one), made on first use.</summary>
        public PostProcessProfile profile
        {
            get
            {
                if (_profile == null)
                {
                    _profile = ScriptableObject.CreateInstance<PostProcessProfile>();
                    if (sharedProfile != null)
                        _profile.settings.AddRange(sharedProfile.settings.Select(Object.Instantiate));
                }
                return _profile;
            }
            set => _profile = value;
        }

        internal PostProcessProfile profileRef => _profile != null ? _profile : sharedProfile;

        private void OnEnable() => PostProcessManager.instance.volumes.Add(this);
        private void OnDisable() => PostProcessManager.instance.volumes.Remove(this);
    }

    public sealed class PostProcessManager
    {
        private static PostProcessManager _instance;

        /// <summary>
        /// Volumes sit in one list in the order they were enabled, whereas the library keeps them
        /// sorted by priority within each layer so it can blend them.
        /// </summary>
        internal readonly List<PostProcessVolume> volumes = new List<PostProcessVolume>();

        public static PostProcessManager instance => _instance ??= new PostProcessManager();

        /// <summary>A global volume on a new "Quick Volume" object, with a profile holding the given effects.</summary>
        public PostProcessVolume QuickVolume(int layer, float priority, params PostProcessEffectSettings[] settings)
        {
            // No hide flags are set here, so the object shows like any other, whereas the library
            // creates a quick volume with HideFlags.HideAndDontSave.
            var go = new GameObject { name = "Quick Volume", layer = layer };
            var volume = go.AddComponent<PostProcessVolume>();
            volume.priority = priority;
            volume.isGlobal = true;
            var profile = volume.profile;
            foreach (var s in settings)
                profile.AddSettings(s);
            return volume;
        }
    }

    public static class RuntimeUtilities
    {
        public static void Destroy(Object obj)
        {
            if (obj != null)
                Object.Destroy(obj);
        }

        public static void DestroyProfile(PostProcessProfile profile, bool destroyEffects)
        {
            if (destroyEffects && profile != null)
                foreach (var effect in profile.settings)
                    Destroy(effect);
            Destroy(profile);
        }

        public static void DestroyVolume(PostProcessVolume volume, bool destroyProfile, bool destroyGameObject = false)
        {
            if (volume == null)
                return;
            if (destroyProfile)
                DestroyProfile(volume.profileRef, true);
            var go = volume.gameObject;
            Destroy(volume);
            if (destroyGameObject)
                Destroy(go);
        }
    }
}
