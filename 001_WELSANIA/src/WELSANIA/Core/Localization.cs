/*
 * Translates UI strings through a persistent singleton. On first access it loads a configuration
 * asset and parses each listed gettext-style text file from Resources into one dictionary from
 * source text to translation. translate reads the chosen language from PlayerPrefs on every call
 * and returns the source unchanged when that language equals init_lang. Otherwise it tries the
 * trimmed text, then the text with line breaks written as backslash-n, and falls back to the
 * source.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace WELSANIA.Core {
    public class Localization : MonoBehaviour {
        public static string[] langs;

        private static string[] translate_paths;

        /// <summary>
        /// Unlike translate, this ignores the current language; null and one fixed literal count as
        /// translated without a lookup.
        /// </summary>
        public bool have_translation(string str)
        {
            if (str == null || str == "Ммм, какой аромат, кажется пахнет ягодой росы, может мама печет пирог?")
            {
                return true;
            }
            string translated;
            // Each real newline becomes the two characters backslash and n, the second form the
            // dictionary is searched with.
            var str2 = Regex.Replace(str, @"\n", "\\n");
            if (text_dict.TryGetValue(str.Trim(), out translated))
            {
                return true;
            }
            if (text_dict.TryGetValue(str2.Trim(), out translated))
            {
                return true;
            }
            return false;
        }

        public string translate(string str) {
            if (str == null)
            {
                return str;
            }

            string translated;
            var lang = PlayerPrefs.GetString("lang");
            if (string.IsNullOrEmpty(lang)) {
                lang = "eng";
            }

            // Source strings are taken to be in init_lang already, so no lookup happens for it.
            if (init_lang == lang)
            {
                return str;
            }
            
            var str2 = Regex.Replace(str, @"\n", "\\n");
            if (text_dict.TryGetValue(str.Trim(), out translated))
            {
                return translated;
            }
            if (text_dict.TryGetValue(str2.Trim(), out translated))
            {
                return translated;
            }
            return str;
        }

        private string configurationPath = "LocalizationConfiguration";
        public string init_lang = "rus"; //rus
        public string pref_lang;

        private Dictionary<string, string> text_dict;
        private static Localization m_Instance;

        private static bool m_ShuttingDown = false;
        private static object m_Lock = new object();

        public static Localization Instance {
            get {
                // Creation happens under the lock. A scene instance is reused but still gets
                // prepare_translation, is moved to the root and is kept across scene loads.
                lock (m_Lock) {
                    if (m_Instance == null) {
                        m_Instance = (Localization) FindObjectOfType(typeof(Localization));
                        if (m_Instance == null) {
                            var singleton = new GameObject();
                            m_Instance = singleton.AddComponent<Localization>();
                            singleton.name = typeof(Localization) + " (Singleton)";
                        }

                        m_Instance.prepare_translation();
                        m_Instance.transform.parent = null;
                        DontDestroyOnLoad(m_Instance.gameObject);
                    }

                    return m_Instance;
                }
            }
        }

        public static string tr(string str) {
            return Instance.translate(str);
        }

        void Start() {
            pref_lang = PlayerPrefs.GetString("lang");
            if (string.IsNullOrEmpty(pref_lang))
            {
                pref_lang = "eng";
            }
            // The result is discarded; the call forces Instance creation so translations load at
            // start.
            Instance.translate("");
        }

        private void Init()
        {
            var config = (LocalizationConfiguration) Resources.Load(configurationPath, typeof(LocalizationConfiguration));
            langs = config.Langs;
            translate_paths = config.TranslatePaths;
        }
        
        public void prepare_translation() {
            Init();
            text_dict = new Dictionary<string, string>();
            // Files load in TranslatePaths order and the first entry for an id wins, so earlier
            // files take precedence.
            foreach (var lang in translate_paths)
            {
                read_file2(lang);
            }
        }

        public void read_file2(string file_path) {
            var lines_text = ((TextAsset) Resources.Load(file_path, typeof(TextAsset))).text;
            var splitted = lines_text.Split(new[] {"\n"}, StringSplitOptions.None);

            string current_str_id = null;
            string current_output_str = null;
            int read_curr = 0;
            foreach (var line in splitted) {
                if (line.StartsWith("msgid")) {
                    // Assumes quoted lines end with the closing quote plus one more character,
                    // such as a carriage return. Example: msgid "Hi" followed by \r is 11 long, so
                    // Substring(7, 2) gives Hi. msgstr uses prefix 8 and length minus 10 in the
                    // same way.
                    current_str_id = line.Substring(7, (line.Length - 9)).Trim();
                    read_curr = 1;
                }
                else if (line.StartsWith("msgstr")) {
                    current_output_str = line.Substring(8, (line.Length - 10)).Trim();
                    read_curr = 2;
                }
                else if (line.StartsWith("\""))
                {
                    var new_part = line.Substring(1, (line.Length - 3)).Trim();

                    if (read_curr == 1) {
                        // Continuation lines are joined with a space, not directly.
                        current_str_id += " " + new_part;
                    }

                    if (read_curr == 2) {
                        current_output_str += " " + new_part;
                    }
                }
                else if (current_str_id != null && current_output_str != null)
                {
                    // Any other line, such as a blank or a # line, ends the entry once both the id
                    // and the text are set.
                    current_str_id = current_str_id.Trim();
                    current_output_str = current_output_str.Trim();
                    //trim on current_str_id and current_output_str
                    if (!text_dict.ContainsKey(current_str_id))
                    {
                        text_dict.Add(current_str_id, current_output_str);
                    }
                    current_str_id = null;
                    current_output_str = null;
                }
            }
        }


        /// <summary>
        /// Both checks treat an unset language as eng, so isRus is false until a language is saved.
        /// </summary>
        public static bool isEng()
        {
            var lang = PlayerPrefs.GetString("lang");
            if (string.IsNullOrEmpty(lang)) {
                lang = "eng";
            }
            return lang == "eng";
        }

        public static bool isRus()
        {
            var lang = PlayerPrefs.GetString("lang");
            if (string.IsNullOrEmpty(lang))
            {
                lang = "eng";
            }
            return lang == "rus";
        }

        public static void SetCurrentLang(string lang)
        {
            // translate reads PlayerPrefs on each call, so the new language applies to the next
            // lookup.
            PlayerPrefs.SetString("lang", lang);
            Instance.pref_lang = lang;
        }
    }

}
