// The start's music and languages: the level's music, which the level music controller plays for the rooms of the level,
// with its volume in the music volume table; and the settings menu's language switch with the font of
// each language. Inspector values are set here as a scene would hold them; art and sounds are blank.
using System;
using LordAmbermaze.Music;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;

public static class SoundScene
{
    /// <summary>Init: the level music controller, which the rooms ask for their music: that of biome 0, level 0 (listed at 0.5
    /// in the volume table), or the cave music in a cave room; and a music player for a level
    /// loaded on its own (the one the menu's systems keep wins; the copy removes itself).</summary>
    public static void LevelMusic()
    {
        new GameObject("LevelMusicManager").AddComponent<LevelMusicManager>();
        var clip = AudioClip.Create("level_0_music", 60 * 44100, 1, 44100, false);
        var controller = new GameObject("LevelMusic").AddComponent<LevelMusicController>();
        controller.locationConf = new[] { new LevelMusicData { BiomId = 0, LevelId = 0, SceneMusic = clip } };
        controller.caveMusic = AudioClip.Create("cave_music", 60 * 44100, 1, 44100, false);
        new GameObject("MusicVolume").AddComponent<MusicVolume>().elements = new[] { new VolumeElement { Clip = clip, Volume = 0.5f } };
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
