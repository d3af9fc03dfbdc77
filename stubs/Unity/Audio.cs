// Stand-in for the Unity engine's audio module (UnityEngine, UnityEngine.Audio): clips, sources, mixers.
// Nothing is heard: a source plays on the unscaled clock for its clip's length.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f
            };
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;
        private float _oneShotEnd;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>True while the clip (or a one-shot) still has time left on the unscaled clock, or loops.</summary>
        public bool isPlaying =>
            (_playing && clip != null && (loop || Time.unscaledTime < _startTime + clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch))))
            || Time.unscaledTime < _oneShotEnd;

        public float time
        {
            get => _playing && clip != null ? (Time.unscaledTime - _startTime) % Mathf.Max(clip.length, 0.0001f) : 0f;
            set => _startTime = Time.unscaledTime - value;
        }

        public void Play()
        {
            _playing = true;
            _startTime = Time.unscaledTime;
        }

        public void PlayDelayed(float delay)
        {
            _playing = true;
            _startTime = Time.unscaledTime + delay;
        }

        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot == null)
                return;
            _oneShotEnd = Mathf.Max(_oneShotEnd, Time.unscaledTime + oneShot.length / Mathf.Max(0.01f, Mathf.Abs(pitch)));
        }

        public void Stop()
        {
            _playing = false;
            _oneShotEnd = 0f;
        }

        public void Pause() => _playing = false;
        public void UnPause() => _playing = true;

        /// <summary>
        /// Nothing is created here, whereas Unity spawns a temporary "One shot audio" object that
        /// plays the clip and is destroyed afterwards.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Sets an exposed parameter; Unity answers true for any name the mixer exposes, and this stand-in exposes every name.</summary>
        public bool SetFloat(string name, float value)
        {
            _floats[name] = value;
            return true;
        }

        /// <summary>
        /// A name that was never set gives false here, whereas Unity gives the current value of any
        /// exposed parameter.
        /// </summary>
        public bool GetFloat(string name, out float value) => _floats.TryGetValue(name, out value);
        public bool ClearFloat(string name) => _floats.Remove(name);

        /// <summary>
        /// Any name gives a new snapshot here, whereas Unity gives null when the mixer has no
        /// snapshot of that name.
        /// </summary>
        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name, audioMixer = this };

        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            new[] { new AudioMixerGroup { name = subPath, audioMixer = this } };

        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }

        /// <summary>
        /// The switch is instant here and timeToReach is ignored, whereas Unity blends over that
        /// time.
        /// </summary>
        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null)
                audioMixer.CurrentSnapshot = this;
        }
    }
}
