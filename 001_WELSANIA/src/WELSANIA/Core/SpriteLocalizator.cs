/*
 * Swaps an Image's sprite for the language saved in PlayerPrefs, applying it on enable and on each
 * change_lang event while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WELSANIA.Core
{
    public class SpriteLocalizator : MonoBehaviour
    {
        public Sprite rus;
        public Sprite eng;
        public Sprite chinese_simp;
        public Sprite chinese_trad;

        private Image renderer_;

        private void Translate()
        {
            var lang = PlayerPrefs.GetString("lang");

            // Several codes share a sprite: rus and ru, and zh-TC and zh-TW. Unset or unknown
            // codes fall back to eng.
            switch (lang)
            {
                case "rus":
                case "ru":
                    renderer_.sprite = rus;
                    break;
                case "eng":
                    renderer_.sprite = eng;
                    break;
                case "zh-CN":
                    renderer_.sprite = chinese_simp;
                    break;
                case "zh-TC":
                case "zh-TW":
                    renderer_.sprite = chinese_trad;
                    break;
                default:
                    renderer_.sprite = eng;
                    break;
            }
        }

        public void OnEnable()
        {
            renderer_ = GetComponent<Image>();
            EventManager.StartListening("change_lang", Translate);
            Translate();
        }

        /// <summary>
        /// Unsubscribing on disable means a disabled object misses changes, but OnEnable reapplies
        /// the current language.
        /// </summary>
        private void OnDisable()
        {
            EventManager.StopListening("change_lang", Translate);
        }
    }
}
