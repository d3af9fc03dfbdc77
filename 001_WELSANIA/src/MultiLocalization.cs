/*
 * Provides text translation as a lazily created singleton that survives scene loads and reads its
 * own comma-separated translation file from Resources. Creating the instance loads every column
 * into a per-language dictionary. Static tr looks the trimmed text up in the column named by
 * pref_lang, converts short markup tags to TextMesh Pro color and animation tags, and optionally
 * fills SmartFormat parameters. read_file2 and translate2 use a separate gettext-style dictionary,
 * and the chosen language is saved in PlayerPrefs under "lang".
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
public class MultiLocalization : MonoBehaviour
{
    /// <summary>
    /// Ten supported language codes.
    /// </summary>
    public static string[] langs = new string[] { "ru", "en", "fr", "de", "es-ES", "pt-PT", "zh-CN", "zh-TW", "ja", "ko" };
    /// <summary>
    /// Column headers in file order; index i here is column i of every row.
    /// </summary>
    private List<string> _languages = new List<string>();
    /// <summary>
    /// Language of the source text: translate and translate2 return their input unchanged when the
    /// active language equals it.
    /// </summary>
    string init_lang = "ru";
    /// <summary>
    /// Source text to translation, filled only by read_file2 and read by have_translation and
    /// translate2.
    /// </summary>
    Dictionary<string, string> _textDict = new Dictionary<string, string>();
    Dictionary<string, TMP_FontAsset> _fonts = new Dictionary<string, TMP_FontAsset>();

    /// <summary>
    /// Column header to a dictionary keyed by the first field of each row; translate picks the one
    /// named by pref_lang. It is not cleared, so reading the file twice throws on duplicate
    /// headers.
    /// </summary>
    readonly Dictionary<string, Dictionary<string, string>> _languagesDict = new Dictionary<string, Dictionary<string, string>>();

    readonly static string[] translate_paths = new string[] { "Localization/translations" };

    public TMP_FontAsset getCurrentFont()
    {
        return LocalizationFonts.Instance.GetFont(pref_lang);
    }
    private string _pref_lang;
    /// <summary>
    /// An empty cache loads "lang" from PlayerPrefs. An empty saved value or "rus" becomes "ru" on
    /// a Russian system and "en" on any other, and the result is not saved back.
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
                    if (Application.systemLanguage == SystemLanguage.Russian)
                    {
                        _pref_lang = "ru";
                    }
                    else
                    {
                        _pref_lang = "en";
                    }
                }

            }

            return _pref_lang;
        }
        set
        {
            _pref_lang = value;
        }
    }

    static bool m_ShuttingDown = false;
    static object m_Lock = new object();
    static MultiLocalization m_Instance;

    /// <summary>
    /// Reuses an existing component or adds one to a new GameObject, all under a lock.
    /// prepare_translation runs once for it, and the object is detached to the root so
    /// DontDestroyOnLoad can keep it across scenes.
    /// </summary>
    public static MultiLocalization Instance
    {
        get
        {
            lock (m_Lock)
            {
                if (m_Instance == null)
                {
                    // Search for existing instance.
                    m_Instance = (MultiLocalization)FindObjectOfType(typeof(MultiLocalization));

                    if (m_Instance == null)
                    {
                        var singletonObject = new GameObject();
                        m_Instance = singletonObject.AddComponent<MultiLocalization>();
                        singletonObject.name = typeof(MultiLocalization).ToString() + " (Singleton)";
                    }
                    m_Instance.prepare_translation();

                    m_Instance.transform.parent = null;



                    // Make instance persistent.
                    DontDestroyOnLoad(m_Instance.gameObject);
                }

                return m_Instance;
            }
        }
    }
    static bool init = false;
    /// <summary>
    /// Maps short markup tags to TextMesh Pro color tags, some wrapped with bounce or shake.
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
        { "</a>", "</shake></color>" }
    };
    /// <summary>
    /// Returns the input when it has no &lt;...&gt; sequence. Otherwise each known tag present is
    /// replaced, with each key acting as a literal regex pattern: "&lt;a&gt;No&lt;/a&gt;" becomes
    /// "&lt;color=#ff5f5f&gt;&lt;shake&gt;No&lt;/shake&gt;&lt;/color&gt;".
    /// </summary>
    public static string ReplaceEmotinalTags(string str)
    {
        string pattern = @"<.*?>";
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
    /// Translates through the CSV dictionaries, then converts markup tags.
    /// </summary>
    public static string tr(string str)
    {

        return ReplaceEmotinalTags(Instance.translate(str));

    }

    /// <summary>
    /// SmartFormat exceptions are not caught and reach the caller; null or empty parameters skip
    /// formatting.
    /// </summary>
    public static string tr(string str, string[] parameters)
    {
        var new_str = tr(str);
        if (parameters != null && parameters.Length > 0)
        {
            var dict = Utils.ConvertParams(parameters);
            return SmartFormat.Smart.Format(new_str, dict);
        }
        return new_str;
    }
    /// <summary>
    /// Reading Instance makes sure the singleton is resolved, loaded and persistent once a scene
    /// component starts.
    /// </summary>
    void Start()
    {
        Instance.translate("Movement");
    }

    /// <summary>
    /// Duplicate lang values in LocalizationFonts make Dictionary.Add throw. Only _textDict is
    /// reset before each path is read.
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
    /// Splits the carriage-return-free header row on commas; every header, the key column included,
    /// gets an empty dictionary and its index in _languages.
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
    /// Row 0 gives the headers. Every row, the header row included, maps its first field to each
    /// later field in that column's dictionary, and the first value for a key is kept. Comma-split
    /// pieces inside a quoted run are joined back: x,"1, 2",y stores "1, 2" in column 1 and y in
    /// column 2 for key x.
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
                // An odd quote count toggles the quoted state; an even count, such as a doubled
                // quote, only removes the quotes.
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

                // While inside quotes the piece is buffered, and pos advances only when the run
                // closes.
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
    /// Returns the input for null, when pref_lang equals init_lang, when no column is named
    /// pref_lang, or when the trimmed text is not a key. Example: with pref_lang "en" and a row
    /// whose first field is Start and whose en column holds Begin, " Start " yields Begin.
    /// </summary>
    public string translate(string str)
    {
        if (str == null)
        {
            return str;
        }
        if (init_lang == pref_lang)
        {
            return str;
        }

        string tr;

        if (!_languagesDict.TryGetValue(pref_lang, out var dict))
        {
            return str;
        }

        if (dict.TryGetValue(str.Trim(), out tr))
        {
            return tr;
        }
        return str;

    }


    /// <summary>
    /// Reads gettext-style pairs: for msgid "Hello" (13 characters), Substring(7, 5) yields Hello.
    /// Lines starting with a quote extend the last msgid or msgstr after a space, and any other
    /// line stores the pending pair when both parts are set, keeping the first value for a key.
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
    /// the text with real newlines written as a backslash followed by n.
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
    /// Uses the language saved in PlayerPrefs rather than pref_lang, and looks the text up in
    /// _textDict the same way as have_translation.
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
    /// These checks read PlayerPrefs directly, so they return false before any language is saved
    /// even though pref_lang falls back.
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
        return lang == "zh-CN" || lang == "zh-TC" || lang == "zh-TW";

    }
    public static bool isJapanese()
    {
        return PlayerPrefs.GetString("lang") == "ja";
    }


    /// <summary>
    /// Saves the code and updates the cached pref_lang, which translate uses from then on.
    /// </summary>
    public static void SetCurrentLang(string lang)
    {
        PlayerPrefs.SetString("lang", lang);
        Instance.pref_lang = lang;

    }
}
