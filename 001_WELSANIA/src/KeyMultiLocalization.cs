/*
 * Provides the game's translation entry point as a lazily created singleton component that
 * survives scene loads. Static tr looks a key up in a Unity Localization string table through
 * LocalizationHelper, turns the game's short markup tags into TextMesh Pro color and animation
 * tags, and can then fill named parameters with SmartFormat. Creating the instance also loads a
 * comma-separated translation file from Resources into per-language dictionaries, while read_file2
 * and translate2 work on a separate key-to-text dictionary. The chosen language is cached in
 * pref_lang and saved in PlayerPrefs under "lang", falling back to the system language.
 */
using WELSANIA.Core;
using SmartFormat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
public class KeyMultiLocalization : MonoBehaviour
{
    /// <summary>
    /// Ten language codes, the same set as the values in systemLangToPrefLang.
    /// </summary>
    public static string[] langs = new string[] { "ru", "en", "fr", "de", "es-ES", "pt-PT", "zh-CN", "zh-TW", "ja", "ko" };
    /// <summary>
    /// Column headers of the translation file in order, so index i here is column i of every row.
    /// </summary>
    private List<string> _languages = new List<string>();
    /// <summary>
    /// translate2 returns its input unchanged when the saved language equals this code.
    /// </summary>
    string init_lang = "ru";
    /// <summary>
    /// Source text to translated text; prepare_translation resets it and only read_file2 fills it.
    /// </summary>
    Dictionary<string, string> _textDict = new Dictionary<string, string>();
    Dictionary<string, TMP_FontAsset> _fonts = new Dictionary<string, TMP_FontAsset>();

    /// <summary>
    /// Column header to that column's key-to-text dictionary, filled by read_file. It is never
    /// cleared, so a second PrepareDictionaries call with the same headers throws on Add.
    /// </summary>
    readonly Dictionary<string, Dictionary<string, string>> _languagesDict = new Dictionary<string, Dictionary<string, string>>();

    readonly static string[] translate_paths = new string[] { "Localization/translations" };

    /// <summary>
    /// Resolves the font through LocalizationFonts using pref_lang, not through the local _fonts
    /// copy.
    /// </summary>
    public TMP_FontAsset getCurrentFont()
    {
        return LocalizationFonts.Instance.GetFont(pref_lang);
    }
    private string _pref_lang;
    /// <summary>
    /// On first read, or after being set to null or empty, loads the PlayerPrefs value. An empty
    /// value or "rus" falls back to the system language: SystemLanguage.Korean gives "ko", while a
    /// language missing from the table, such as Italian, gives "en". The fallback is not written
    /// back to PlayerPrefs.
    /// </summary>
    public string pref_lang
    {
        get
        {
            if (string.IsNullOrEmpty(_pref_lang))
            {
                _pref_lang = PlayerPrefs.GetString("lang");
                if (string.IsNullOrEmpty(_pref_lang) || _pref_lang == "rus")
                {
                    SystemLanguage sysLang = Application.systemLanguage;
                    if (systemLangToPrefLang.TryGetValue(sysLang, out string mappedLang))
                    {
                        _pref_lang = mappedLang;
                    }
                    else
                    {
                        _pref_lang = "en";
                    }
                }

            }

            return _pref_lang;
        }
        // Updates only the cache; SetCurrentLang also saves the value.
        set
        {
            _pref_lang = value;
        }
    }

    static bool m_ShuttingDown = false;
    static object m_Lock = new object();
    static KeyMultiLocalization m_Instance;

    /// <summary>
    /// Lazy lookup under a lock: reuses a component already in the scene or adds one to a new
    /// GameObject, then loads the translation data. prepare_translation runs only when m_Instance
    /// is first resolved, so each instance loads its data once.
    /// </summary>
    public static KeyMultiLocalization Instance
    {
        get
        {
            lock (m_Lock)
            {
                if (m_Instance == null)
                {
                    // Search for existing instance.
                    m_Instance = (KeyMultiLocalization)FindObjectOfType(typeof(KeyMultiLocalization));

                    if (m_Instance == null)
                    {
                        var singletonObject = new GameObject();
                        m_Instance = singletonObject.AddComponent<KeyMultiLocalization>();
                        singletonObject.name = typeof(KeyMultiLocalization).ToString() + " (Singleton)";
                    }
                    m_Instance.prepare_translation();

                    // DontDestroyOnLoad applies only to root objects, so the parent is detached
                    // first.
                    m_Instance.transform.parent = null;



                    // Make instance persistent.
                    DontDestroyOnLoad(m_Instance.gameObject);
                }

                return m_Instance;
            }
        }
    }

    static readonly Dictionary<UnityEngine.SystemLanguage, string> systemLangToPrefLang = new Dictionary<UnityEngine.SystemLanguage, string>()
{
    { UnityEngine.SystemLanguage.Russian, "ru" },
    { UnityEngine.SystemLanguage.English, "en" },
    { UnityEngine.SystemLanguage.French, "fr" },
    { UnityEngine.SystemLanguage.German, "de" },
    { UnityEngine.SystemLanguage.Spanish, "es-ES" },
    { UnityEngine.SystemLanguage.Portuguese, "pt-PT" },
    { UnityEngine.SystemLanguage.ChineseSimplified, "zh-CN" },
    { UnityEngine.SystemLanguage.ChineseTraditional, "zh-TW" },
    { UnityEngine.SystemLanguage.Japanese, "ja" },
    { UnityEngine.SystemLanguage.Korean, "ko" }
};

    /// <summary>
    /// Short markup tags and their TextMesh Pro replacements; the last entry turns a curly
    /// apostrophe into a plain one.
    /// </summary>
    static Dictionary<string, string> emotionalTags = new Dictionary<string, string>()
    {
        { "<t>", "<color=#8134ac><bounce>" },
        { "</t>", "</bounce></color>" },
        { "<s>", "<color=#aaab13>" },
        { "</s>", "</color>" },
        { "<i>", "<color=#0fd557>" },
        { "</i>", "</color>" },
        { "<f>", "<color=#138aab><shake>" },
        { "</f>", "</shake></color>" },
        { "<a>", "<color=#ff5f5f><shake>" },
        { "</a>", "</shake></color>" },
        { "’", "'" }

    };
    /// <summary>
    /// Null or empty input is returned as is, and so is text with no &lt;...&gt; sequence, which
    /// means the apostrophe entry applies only when some tag is also present. Each key acts as a
    /// regex pattern with no special characters, so it matches literally: "&lt;t&gt;Hi&lt;/t&gt;"
    /// becomes "&lt;color=#8134ac&gt;&lt;bounce&gt;Hi&lt;/bounce&gt;&lt;/color&gt;".
    /// </summary>
    public static string ReplaceEmotinalTags(string str)
    {
        string pattern = @"<.*?>";
        if (str == null || str == "")
        {
            return str;
        }
        if (!Regex.IsMatch(str, pattern))
        {
            return str;
        }
        foreach (var v in emotionalTags)
        {
            if (str.IndexOf(v.Key) > -1)
            {
                str = Regex.Replace(str, v.Key, v.Value);
            }
        }
        return str;
    }

    /// <summary>
    /// Looks the key up in the given table, Biom0 by default; a missing translation yields the key
    /// itself, which then goes through tag conversion.
    /// </summary>
    public static string tr(string str, string table = "Biom0")
    {
        return ReplaceEmotinalTags(Instance.translate(str, table));
    }

    /// <summary>
    /// Formats the translation with SmartFormat using the dictionary from Utils.ConvertParams. If
    /// formatting throws, the unformatted translation is returned; null or empty parameters skip
    /// formatting.
    /// </summary>
    public static string tr(string str, string[] parameters, string table = "Biom0")
    {
        var new_str = tr(str, table);
        if (parameters != null && parameters.Length > 0)
        {
            var dict = WELSANIA.Core.Utils.ConvertParams(parameters);
            string resultString = "";
            try
            {
                resultString = SmartFormat.Smart.Format(new_str, dict);
            }
            catch
            {
                resultString = new_str;
            }
            return resultString;
        }

        return new_str;
    }
    /// <summary>
    /// Unlike tr, this neither translates nor converts tags, and SmartFormat exceptions reach the
    /// caller.
    /// </summary>
    public static string ReplaceParams(string new_str, string[] parameters)
    {
        if (parameters != null && parameters.Length > 0)
        {
            var dict = WELSANIA.Core.Utils.ConvertParams(parameters);
            return SmartFormat.Smart.Format(new_str, dict);
        }
        return new_str;
    }
    /// <summary>
    /// Reading Instance resolves the singleton, loads its data and makes it persistent as soon as a
    /// scene component starts.
    /// </summary>
    void Start()
    {
        Instance.translate("Movement");
    }

    /// <summary>
    /// Duplicate lang values in LocalizationFonts make Dictionary.Add throw. Only _textDict is
    /// reset before each path is read with read_file.
    /// </summary>
    public void prepare_translation()
    {
        var fonts = LocalizationFonts.Instance?.langs;
        _fonts.Clear();
        if (fonts != null)
        {
            for (int i = 0; i < fonts.Length; i++)
            {
                _fonts.Add(fonts[i].lang, fonts[i].font);
            }

        }
        _textDict = new Dictionary<string, string>();


        foreach (var p in translate_paths)
        {
            read_file(p);
        }
    }


    /// <summary>
    /// Removes carriage returns and splits the header row on commas. Each header, including the
    /// first (key) column, gets an empty dictionary and an index in _languages, and a repeated
    /// header name throws.
    /// </summary>
    void PrepareDictionaries(string languages_str)
    {
        string[] delimeters = new string[] { "," };
        languages_str = languages_str.Replace("\r", "");
        string[] languages = languages_str.Split(delimeters, StringSplitOptions.None);
        foreach (var language in languages)
        {
            var dict = new Dictionary<string, string>();
            _languagesDict.Add(language, dict);
            _languages.Add(language);
        }
    }
    /// <summary>
    /// word_num is a column index, so a row with more fields than headers throws here.
    /// </summary>
    private Dictionary<string, string> GetLanguageDict(int word_num)
    {
        var current_language = _languages[word_num];
        return _languagesDict[current_language];
    }
    public void trans(string str)
    {
    }
    /// <summary>
    /// Row 0 of the Resources text gives the headers. Every row, the header row included, then maps
    /// its first field to each later field in that column's dictionary, and the first value stored
    /// for a key is kept. A field with an odd number of quotes opens or closes a quoted run, which
    /// is joined back with commas and stripped of quotes. Example: hello,"a, b",c splits into
    /// hello, "a, and  b"; the first opens a buffer "a,", the second closes it, giving "a, b" for
    /// column 1 and c for column 2.
    /// </summary>
    public void read_file(string file_path)
    {
        var _t = Resources.Load(file_path, typeof(TextAsset)) as TextAsset;


        string[] delimeters = new string[] { "\n" };
        string[] del_2 = new string[] { "," };
        string[] lines = _t.text.Split(delimeters, StringSplitOptions.None);
        PrepareDictionaries(lines[0]);

        foreach (var line in lines)
        {

            string[] l_t = line.Replace("\r", "").Split(del_2, StringSplitOptions.None);
            string eng = "";
            string tr = "";
            char ch = '"';

            bool was = false;
            int pos = 0;

            foreach (var tt in l_t)
            {
                string word = tt;
                // Quotes are counted before they are removed; an even count, such as a doubled
                // quote, leaves the quoted state unchanged.
                if (word.Contains("\""))
                {
                    int count = word.Count(f => f == ch);
                    word = Regex.Replace(word, "\"", "");
                    if (count % 2 == 1)
                    {
                        was = !was;
                        if (!was)
                        {
                            tr = tr + word;
                            word = tr;
                            tr = "";
                        }
                    }
                }

                // Inside a quoted run the field is only buffered, and pos does not advance until
                // the run closes.
                if (was)
                {
                    tr = tr + word + ",";
                }
                else if (pos == 0)
                {
                    eng = word;
                    pos++;
                }
                else
                {
                    var dict = GetLanguageDict(pos);
                    if (!dict.ContainsKey(eng))
                    {
                        dict.Add(eng, word);
                    }
                    pos++;
                }

            }
        }
    }
    /// <summary>
    /// Delegates to the Unity Localization tables; neither pref_lang nor the per-language
    /// dictionaries are consulted.
    /// </summary>
    public string translate(string key, string table = "Biom0")
    {
        return LocalizationHelper.GetLocalizedText(table, key);
    }


    /// <summary>
    /// Reads gettext-style msgid/msgstr pairs into _textDict. For msgid "Hello" (13 characters),
    /// Substring(7, 5) yields Hello; msgstr "Hi" (11 characters) yields Hi. Lines starting with a
    /// quote extend the last msgid or msgstr after a space. Any other line, such as a blank one,
    /// stores the pending pair when both parts are set, keeping the first value for a repeated key.
    /// A pair not followed by such a line is never stored.
    /// </summary>
    public void read_file2(string file_path)
    {
        var _t = Resources.Load(file_path, typeof(TextAsset)) as TextAsset;


        string[] delimeters = new string[] { "\n" };
        string[] lines = _t.text.Split(delimeters, StringSplitOptions.None);
        string eng = null;
        string tr = null;
        int last_el = 0;
        foreach (var line in lines)
        {

            if (line.StartsWith("msgid"))
            {
                eng = line.Substring(7, line.Length - 8).Trim();
                last_el = 1;
            }
            else if (line.StartsWith("msgstr"))
            {
                tr = line.Substring(8, line.Length - 9).Trim();
                last_el = 2;
            }
            else if (line.StartsWith("\""))
            {
                string s = line.Substring(1, line.Length - 2).Trim();
                if (last_el == 1)
                {
                    eng = eng + " " + s;
                }
                if (last_el == 2)
                {
                    tr = tr + " " + s;
                }
            }
            else
            {
                if (eng != null && tr != null)
                {
                    eng = eng.Trim();
                    tr = tr.Trim();
                    if (!_textDict.ContainsKey(eng))
                    {
                        _textDict.Add(eng, tr);
                    }
                    eng = null;
                    tr = null;
                }
            }
        }
    }

    /// <summary>
    /// Null and one fixed sentence count as translated. Otherwise the trimmed text is tried, then
    /// the text with each real newline written as a backslash followed by n.
    /// </summary>
    public bool have_translation(string str)
    {
        if (str == null || str == "Ммм, какой аромат, кажется пахнет ягодой росы, может мама печет пирог?")
        {
            return true;
        }
        string tr;

        string s2 = Regex.Replace(str, "\n", "\\n");
        if (_textDict.TryGetValue(str.Trim(), out tr))
        {
            return true;
        }
        if (_textDict.TryGetValue(s2.Trim(), out tr))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads the language directly from PlayerPrefs rather than pref_lang. Lookups follow
    /// have_translation and return the stored text or the input.
    /// </summary>
    public string translate2(string str)
    {
        if (str == null)
        {
            return str;
        }

        string tl = PlayerPrefs.GetString("lang");
        if (init_lang == tl)
        {
            return str;
        }


        string tr;
        string s2 = Regex.Replace(str, "\n", "\\n");
        if (_textDict.TryGetValue(str.Trim(), out tr))
        {
            return tr;
        }
        if (_textDict.TryGetValue(s2.Trim(), out tr))
        {
            return tr;
        }
        return str;
    }

    /// <summary>
    /// These checks read PlayerPrefs, not pref_lang, so before any language is saved they return
    /// false even though pref_lang has a fallback.
    /// </summary>
    public static bool isEng()
    {
        return PlayerPrefs.GetString("lang") == "en";
    }
    public static bool isRus()
    {
        return PlayerPrefs.GetString("lang") == "ru";
    }

    public static bool isChinese()
    {
        string lang = PlayerPrefs.GetString("lang");
        // zh-TC is accepted alongside zh-CN and zh-TW.
        return lang == "zh-CN" || lang == "zh-TC" || lang == "zh-TC" || lang == "zh-TW";

    }
    public static bool isKorean()
    {
        return PlayerPrefs.GetString("lang") == "ko";
    }
    public static bool isJapanese()
    {
        return PlayerPrefs.GetString("lang") == "ja";
    }


    /// <summary>
    /// Saves the code and updates the cache; fonts and the Unity Localization selected locale are
    /// not changed here.
    /// </summary>
    public static void SetCurrentLang(string lang)
    {
        PlayerPrefs.SetString("lang", lang);
        Instance.pref_lang = lang;

    }
}
