/*
 * Chooses the localization locale before the first scene loads, from the saved "lang" preference,
 * and copies that code to MultiLocalization when an instance exists.
 */
using UnityEngine;
using UnityEngine.Localization.Settings;

public static class LanguageInitializer
{
  [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
  public static void InitializeLanguage()
  {
    // Fallback order: saved preference, then MultiLocalization.Instance.pref_lang if an instance
    // exists, then "en".
    string savedLanguage = PlayerPrefs.GetString("lang", MultiLocalization.Instance?.pref_lang ?? "en");

    var selectedLocale = LocalizationSettings.AvailableLocales.GetLocale(savedLanguage);

    if (selectedLocale != null)
    {
      LocalizationSettings.SelectedLocale = selectedLocale;
    }
    else
    {
      // An unknown code falls back to the "en" locale, but the unknown code is still stored in
      // pref_lang below.
      LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale("en");
    }

    if (MultiLocalization.Instance != null)
    {
      MultiLocalization.Instance.pref_lang = savedLanguage;
    }
  }
}
