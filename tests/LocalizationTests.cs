using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization.Settings;
using Xunit;

public class LocalizationTests : EngineTest
{
    [Fact]
    public void StringTableLookupFallsBackAcrossTablesAndToTheKey()
    {
        new GameObject("Localization").AddComponent<LocalizationHelper>();
        // With no language chosen yet, initialization selects "en".
        LanguageInitializer.InitializeLanguage();
        Assert.Equal("en", LocalizationSettings.SelectedLocale.Identifier.Code);

        // The key is found in the named "UI" table.
        Assert.Equal("Music", KeyMultiLocalization.tr("Music", "UI"));
        // With no table named, the lookup still finds the key.
        Assert.Equal("Music", KeyMultiLocalization.tr("Music"));
        // A key that is in no table comes back unchanged.
        Assert.Equal("no.such.key", KeyMultiLocalization.tr("no.such.key", "UI"));

        KeyMultiLocalization.SetCurrentLang("ru");
        // InitializeLanguage runs again here because SetCurrentLang alone is not checked to change
        // the selected locale.
        LanguageInitializer.InitializeLanguage();
        Assert.Equal("ru", LocalizationSettings.SelectedLocale.Identifier.Code);
        // "Music" comes back in Russian even though the lookup names the "Biom0" table, so lookups
        // fall back to other tables.
        Assert.Equal("Музыка", LocalizationHelper.GetLocalizedText("Biom0", "Music"));
    }

    [Fact]
    public void TranslationsFillParametersAndExpandTags()
    {
        // Tags are expanded first and parameters filled afterwards. Here <s> becomes a color tag
        // around the filled text.
        Assert.Equal("<color=#aaab13>3 coins</color>", KeyMultiLocalization.ReplaceParams(
            KeyMultiLocalization.ReplaceEmotinalTags("<s>{0} coins</s>"), new[] { "3" }));
        // In "{0:plural:one|other}", a count of 2 picks the second form, and {} inside it is
        // replaced by the count.
        Assert.Equal("There are 2 items", KeyMultiLocalization.ReplaceParams("There {0:plural:is 1 item|are {} items}", new[] { "2" }));
        // Null passes through as null instead of throwing.
        Assert.Null(KeyMultiLocalization.ReplaceEmotinalTags(null));
        // Text without tags, including a typographic apostrophe, comes back unchanged.
        Assert.Equal("it’s", KeyMultiLocalization.ReplaceEmotinalTags("it’s"));
    }

    [Fact]
    public void TheSpreadsheetTranslatesFromTheRussianSource()
    {
        var resources = Path.Combine(DataDir, "Resources");
        Directory.CreateDirectory(Path.Combine(resources, "Localization"));
        // The header names the languages and ru is the source column. Quoted cells keep their
        // inner commas.
        File.WriteAllText(Path.Combine(resources, "Localization", "translations.csv"),
            "ru,en,fr\nМеч,Sword,Épée\n\"Да, нет\",\"Yes, no\",\"Oui, non\"\n");
        Host.ResourcesPath = resources;
        // The language must be set before the first tr call.
        PlayerPrefs.SetString("lang", "en");
        Assert.Equal("Sword", MultiLocalization.tr("Меч"));
        Assert.Equal("Yes, no", MultiLocalization.tr("Да, нет"));
        // A source string with no row is returned as it is.
        Assert.Equal("Щит", MultiLocalization.tr("Щит"));
        MultiLocalization.SetCurrentLang("ru");
        // With "ru" selected, the source column maps to itself.
        Assert.Equal("Меч", MultiLocalization.tr("Меч"));
    }
}
