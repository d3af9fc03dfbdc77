using TMPro;

/// <summary>
/// Font table per language. An entry matches a code by its lang text or by its locale's code.
/// </summary>
public class LocalizationFonts : WELSANIA.Core.Singleton<LocalizationFonts>
{
    public FontLang[] langs;

    /// <summary>
    /// Falls back to the first entry's font when no entry matches; null only when the table is
    /// empty.
    /// </summary>
    public TMP_FontAsset GetFont(string lang)
    {
        if (langs == null || langs.Length == 0)
            return null;

        foreach (var fontLang in langs)
        {
            if (fontLang == null)
                continue;
            if (fontLang.lang == lang)
                return fontLang.font;
            if (fontLang.locale != null && fontLang.locale.Identifier.Code == lang)
                return fontLang.font;
        }

        return langs[0]?.font;
    }
}
