/*
 * Fills a TextMeshPro text element with one localized table entry, substitutes Params into it and,
 * unless dontChangeFont is set, switches to the font for the current locale. The text is refreshed
 * on enable, again in Start once localization has initialized, and on every locale change while
 * the component is enabled. GetLocalizedText is a separate static lookup for any table entry, and
 * it falls back to the entry key if the lookup throws.
 */
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using System.Threading.Tasks;
using WELSANIA.Core;

namespace LordAmbermaze
{
    public class FontManager : MonoBehaviour
    {
        private TMP_Text textElement;

        public string[] Params;

        /// <summary>
        /// By default this reads the NewGame entry of the UI table; the inspector can replace both
        /// references.
        /// </summary>
        public LocalizedString localizedString = new LocalizedString
        {
            TableReference = "UI",
            TableEntryReference = "NewGame"
        };

        public bool dontChangeFont;

        private System.Collections.IEnumerator Start()
        {
            // Waiting here means the refresh below runs against loaded tables, even if the refresh
            // from OnEnable came too early.
            yield return LocalizationSettings.InitializationOperation;
            
            OnLanguageChanged(LocalizationSettings.SelectedLocale);
        }
        
        private void Awake()
        {
            textElement = GetComponent<TMP_Text>();
            if (textElement == null)
            {
                Debug.LogWarning($"FontManager on {gameObject.name} requires a TMP_Text component.");
                return;
            }
        }

        private void OnEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += OnLanguageChanged;
            OnLanguageChanged(LocalizationSettings.SelectedLocale);
        }

        private void OnDisable()
        {
            LocalizationSettings.SelectedLocaleChanged -= OnLanguageChanged;
        }

        private async void OnLanguageChanged(Locale locale)
        {
            var originalText = await localizedString.GetLocalizedStringAsync();
            
            var replacedText = KeyMultiLocalization.ReplaceParams(originalText, Params);
            // After ReplaceEmotinalTags, curly apostrophes become straight ones and the two
            // characters backslash and n become a real line break, so Hi\nthere shows on two
            // lines.
            textElement.text = KeyMultiLocalization.ReplaceEmotinalTags(replacedText).Replace('’', '\'').Replace("\\n", "\n");
            
            if (!dontChangeFont)
            {
                // The font is looked up by locale code, such as en or ru, through the
                // LocalizationFonts singleton.
                textElement.font = LocalizationFonts.Instance.GetFont(locale.Identifier.Code);
            }
        }

        public static async Task<string> GetLocalizedText(string table, string entry)
        {
            await LocalizationSettings.InitializationOperation.Task;
            LocalizedString localizedString = new LocalizedString
            {
                TableReference = table,
                TableEntryReference = entry
            };
            try
            {
                return await localizedString.GetLocalizedStringAsync();
            }
            catch
            {
                // Any lookup failure returns the key itself, so the caller still has text to show.
                return entry;
            }
        }
    }
}
