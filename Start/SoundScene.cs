// The start's music and languages: the level's music, which the level manager has the level music starter play for the
// level it starts, with its volume in the music volume table; and the settings menu's language switch with the font of
// each language. Inspector values are set here as a scene would hold them; art and sounds are blank.
using System;
using LordAmbermaze.Music;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;

public static class SoundScene
{
    /// <summary>Init: the music of biome 0, level 0, listed at 0.5 in the volume table, and a music player for a level
    /// loaded on its own (the one the menu's systems keep wins; the copy removes itself).</summary>
    public static void LevelMusic()
    {
        new GameObject("LevelMusicManager").AddComponent<LevelMusicManager>();
        var clip = AudioClip.Create("level_0_music", 60 * 44100, 1, 44100, false);
        var go = new GameObject("LevelMusic");
        go.SetActive(false);
        var starter = go.AddComponent<LevelMusicStarter>();
        typeof(LevelMusicStarter).GetField("data", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(starter, new[] { new LevelMusicData { BiomId = 0, LevelId = 0, SceneMusic = clip } });
        starter.defaultMusic = clip;
        go.AddComponent<MusicVolume>().elements = new[] { new VolumeElement { Clip = clip, Volume = 0.5f } };
        go.SetActive(true);
    }

    /// <summary>The settings menu's Language item: fills the font table of the labels (one font a locale) and gives the
    /// item's action, which stores the next available locale as the player's language and selects it as the game's start does.</summary>
    public static Action Languages()
    {
        var locales = LocalizationSettings.AvailableLocales.Locales;
        var fonts = new FontLang[locales.Count];
        for (int i = 0; i < fonts.Length; i++)
        {
            var font = ScriptableObject.CreateInstance<TMP_FontAsset>();
            font.name = "Font " + locales[i].Identifier.Code;
            fonts[i] = new FontLang { locale = locales[i], lang = locales[i].Identifier.Code, font = font };
        }
        LocalizationFonts.Instance.langs = fonts;
        return () =>
        {
            var next = locales[(locales.IndexOf(LocalizationSettings.SelectedLocale) + 1) % locales.Count];
            KeyMultiLocalization.SetCurrentLang(next.Identifier.Code);
            LanguageInitializer.InitializeLanguage();
            WELSANIA.Core.EventManager.TriggerEvent("change_lang");
        };
    }
}
