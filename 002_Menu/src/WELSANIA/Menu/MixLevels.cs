using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace WELSANIA.Menu
{
    /// <summary>
    /// Keeps the music and sound levels of the menu sliders. Levels are loaded from PlayerPrefs on
    /// Start, sent to the mixer on every change and written back only by force_save.
    /// </summary>
    public class MixLevels : MonoBehaviour
    {
        const string MusicKey = "MusicVolume";
        const string SoundKey = "SoundVolume";

        [SerializeField] AudioMixer mixer;
        [SerializeField] Slider musicSlider;
        [SerializeField] Slider soundSlider;

        void Start()
        {
            InitSlider(musicSlider, MusicKey);
            InitSlider(soundSlider, SoundKey);
        }

        /// <summary>
        /// The same key names the PlayerPrefs entry and the mixer's exposed parameter.
        /// </summary>
        void InitSlider(Slider slider, string key)
        {
            float value = PlayerPrefs.GetFloat(key, 1f);
            if (slider != null)
            {
                slider.SetValueWithoutNotify(value);
                // The slider clamps to its range; the mixer gets the clamped level.
                value = slider.value;
                slider.onValueChanged.AddListener(level => SetLevel(key, level));
            }

            SetLevel(key, value);
        }

        /// <summary>
        /// Converts a 0..1 level to decibels: 1 is 0 dB, 0.5 about -6 dB, 0 is floored at -80 dB.
        /// </summary>
        void SetLevel(string key, float value)
        {
            if (mixer == null)
                return;
            mixer.SetFloat(key, Mathf.Log10(Mathf.Max(value, 0.0001f)) * 20);
        }

        public void force_save()
        {
            if (musicSlider != null)
                PlayerPrefs.SetFloat(MusicKey, musicSlider.value);
            if (soundSlider != null)
                PlayerPrefs.SetFloat(SoundKey, soundSlider.value);
            PlayerPrefs.Save();
        }
    }
}
