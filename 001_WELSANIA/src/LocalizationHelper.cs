/*
 * Keeps six named Unity Localization string tables loaded and offers a static lookup with
 * fallbacks. Awake blocks until localization is initialized and each table has loaded. OnEnable,
 * and every later change of selected locale, requests the tables again asynchronously.
 * GetLocalizedText asks one table, then every table in list order, and finally returns the entry
 * key itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

public class LocalizationHelper : MonoBehaviour
{

    private static string[] tables = new string[]
    {
        "UI",
        "Main",
        "Biom0",
        "Biom1",
        "Biom2",
        "Biom3",
    };

    /// <summary>
    /// WaitForCompletion blocks the main thread for each table in turn; the log only reports
    /// whether a table object came back.
    /// </summary>
    private void PreloadTablesSync()
    {
        // ждём инициализацию
        LocalizationSettings.InitializationOperation.WaitForCompletion();

        foreach (var name_table in tables)
        {
            var op = LocalizationSettings.StringDatabase.GetTableAsync(name_table);
            var table = op.WaitForCompletion();

            Debug.Log($"Preloaded table: {name_table}, success = {table != null}");
        }

        Debug.Log("✅ Localization preload finished (sync)!");
    }

    /// <summary>
    /// Coroutine Start resumes once initialization finishes and then logs.
    /// </summary>
    IEnumerator Start()
    {
        yield return LocalizationSettings.InitializationOperation;
        Debug.Log("Lang localization complete");

    }

    /// <summary>
    /// Unity runs this after Awake, so the immediate call repeats the preload asynchronously for
    /// the current locale.
    /// </summary>
    private void OnEnable()
    {
        // Подписка на событие смены языка
        LocalizationSettings.SelectedLocaleChanged += OnLanguageChanged;
        // Запускаем прелоад при старте
        OnLanguageChanged(LocalizationSettings.SelectedLocale);
    }

    /// <summary>
    /// Mirrors the subscription in OnEnable, so a disabled or destroyed helper gets no locale
    /// events.
    /// </summary>
    private void OnDisable()
    {
        // Отписываемся, чтобы избежать утечек памяти
        LocalizationSettings.SelectedLocaleChanged -= OnLanguageChanged;
    }

    /// <summary>
    /// The locale argument is not used; all tables are reloaded for whichever locale is selected.
    /// </summary>
    private async void OnLanguageChanged(Locale locale)
    {
        // Ждём инициализации локализации
        await LocalizationSettings.InitializationOperation.Task;
        // Запускаем прелоад в фоне
        await PreloadTables();
    }

    private void Awake()
    {
        PreloadTablesSync();
    }

    /// <summary>
    /// Loads the tables one after another, awaiting each load before requesting the next.
    /// </summary>
    private async Task PreloadTables()
    {
        // дожидаемся инициализации локализации
        await LocalizationSettings.InitializationOperation.Task;

        foreach (var name_table in tables)
        {
            Debug.Log("Preloading table: " + name_table);
            // асинхронно подгружаем таблицу в кэш
            var op = LocalizationSettings.StringDatabase.GetTableAsync(name_table);
            await op.Task; // дожидаемся загрузки
        }

        Debug.Log("✅ Localization preload finished!");

    }
    /// <summary>
    /// A missing entry comes back as text starting with "No translation", which triggers the search
    /// across all tables, and any exception yields the entry key. Example: a key absent from Biom0
    /// but present in UI returns the UI text.
    /// </summary>
    public static string GetLocalizedText(string table, string entry)
    {


        LocalizedString localizedString = new LocalizedString { TableReference = table, TableEntryReference = entry };
        LocalizedString localizedString2 = localizedString;
        try
        {
            string localized_text = localizedString2.GetLocalizedString();
            if (localized_text.StartsWith("No translation"))
            {
                string other_one_text = CheckInAllTables(entry);
                if (other_one_text.StartsWith("No translation"))
                {
                    return entry;
                }
                return other_one_text;
            }
            return localized_text;
        }
        catch
        {
            return entry;
        }
    }

    /// <summary>
    /// Tries the tables in list order, skipping missing entries and ignoring exceptions. The first
    /// hit wins; with no hit, the key is returned.
    /// </summary>
    public static string CheckInAllTables(string entry)
    {
        foreach (var n in tables)
        {
            LocalizedString localizedString = new LocalizedString { TableReference = n, TableEntryReference = entry };
            LocalizedString localizedString2 = localizedString;
            try
            {
                string localized_text = localizedString2.GetLocalizedString();
                if (localized_text.StartsWith("No translation"))
                {
                    continue;
                }
                return localized_text;
            }
            catch
            {
            }

        }
        return entry;
    }

}
