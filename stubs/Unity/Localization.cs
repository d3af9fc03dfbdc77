// Stand-in for Unity Localization (UnityEngine.Localization*) and the resource manager's operation handles
// (UnityEngine.ResourceManagement.AsyncOperations). Locales are listed in Resources/Localization/locales.txt
// (one code a line); each string table is Resources/Localization/Tables/<table>.tsv: a header "key<TAB>code...",
// then one row a key, "\n" standing for a line break. Loading is done at once, so every handle is complete.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly TObject _result;
        private readonly bool _valid;

        internal AsyncOperationHandle(TObject result)
        {
            _result = result;
            _valid = true;
        }

        public TObject Result => _result;
        public bool IsDone => true;
        public AsyncOperationStatus Status => _valid ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.None;
        public float PercentComplete => 1f;
        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(_result);
        public bool IsValid() => _valid;
        public TObject WaitForCompletion() => _result;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => value?.Invoke(this);
            remove { }
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => false;
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>
    {
        private readonly string _code;

        public LocaleIdentifier(string code)
        {
            _code = code;
        }

        public string Code => _code;

        public CultureInfo CultureInfo
        {
            get
            {
                try
                {
                    return CultureInfo.GetCultureInfo(_code);
                }
                catch (CultureNotFoundException)
                {
                    return CultureInfo.InvariantCulture;
                }
            }
        }

        public static implicit operator LocaleIdentifier(string code) => new LocaleIdentifier(code);
        public bool Equals(LocaleIdentifier other) => _code == other._code;
        public override bool Equals(object obj) => obj is LocaleIdentifier l && Equals(l);
        public override int GetHashCode() => _code?.GetHashCode() ?? 0;
        public override string ToString() => _code;
    }

    public class Locale : ScriptableObject
    {
        public LocaleIdentifier Identifier { get; set; }
        public string LocaleName { get; set; }
        public int SortOrder { get; set; }

        public static Locale CreateLocale(string code)
        {
            var locale = CreateInstance<Locale>();
            locale.Identifier = new LocaleIdentifier(code);
            locale.LocaleName = code;
            locale.name = code;
            return locale;
        }

        public override string ToString() => LocaleName;
    }

    [Serializable]
    public class LocalizedString
    {
        public TableReference TableReference { get; set; }
        public TableEntryReference TableEntryReference { get; set; }
        public IList<object> Arguments { get; set; }
        public bool IsEmpty => string.IsNullOrEmpty(TableReference.TableCollectionName) || string.IsNullOrEmpty(TableEntryReference.Key);

        public LocalizedString() { }

        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            TableReference = tableReference;
            TableEntryReference = entryReference;
        }

        public void SetReference(TableReference table, TableEntryReference entry)
        {
            TableReference = table;
            TableEntryReference = entry;
        }

        public string GetLocalizedString() =>
            LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, TableEntryReference, Arguments);

        public string GetLocalizedString(params object[] arguments) =>
            LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, TableEntryReference, arguments);

        public AsyncOperationHandle<string> GetLocalizedStringAsync() => new AsyncOperationHandle<string>(GetLocalizedString());

        public override string ToString() => $"{TableReference.TableCollectionName}/{TableEntryReference.Key}";
    }
}

namespace UnityEngine.Localization.Tables
{
    [Serializable]
    public struct TableReference
    {
        public string TableCollectionName { get; set; }
        public static implicit operator TableReference(string tableCollectionName) => new TableReference { TableCollectionName = tableCollectionName };
        public override string ToString() => TableCollectionName;
    }

    [Serializable]
    public struct TableEntryReference
    {
        public string Key { get; set; }
        public static implicit operator TableEntryReference(string key) => new TableEntryReference { Key = key };
        public override string ToString() => Key;
    }

    public class StringTableEntry
    {
        public string Key { get; internal set; }
        public string Value { get; set; }
        public string LocalizedValue => Value;
        public string GetLocalizedString() => Value;
        public string GetLocalizedString(params object[] args) => args == null || args.Length == 0 ? Value : string.Format(Value, args);
    }

    public class StringTable : ScriptableObject
    {
        internal readonly Dictionary<string, StringTableEntry> entries = new Dictionary<string, StringTableEntry>();

        public string TableCollectionName { get; internal set; }
        public LocaleIdentifier LocaleIdentifier { get; internal set; }
        public StringTableEntry GetEntry(string key) => entries.TryGetValue(key, out var e) ? e : null;
        public IEnumerable<StringTableEntry> Values => entries.Values;
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();

        public Locale GetLocale(LocaleIdentifier id) => Locales.FirstOrDefault(l => l.Identifier.Code == id.Code);
        public Locale GetLocale(string code) => GetLocale(new LocaleIdentifier(code));
    }

    public class LocalizedStringDatabase
    {
        private readonly Dictionary<(string table, string code), StringTable> _tables = new Dictionary<(string, string), StringTable>();

        public TableReference DefaultTable { get; set; }

        public AsyncOperationHandle<StringTable> GetTableAsync(TableReference tableReference, Locale locale = null) =>
            new AsyncOperationHandle<StringTable>(GetTable(tableReference, locale));

        public StringTable GetTable(TableReference tableReference, Locale locale = null)
        {
            locale ??= LocalizationSettings.SelectedLocale;
            if (locale == null || string.IsNullOrEmpty(tableReference.TableCollectionName))
                return null;
            var key = (tableReference.TableCollectionName, locale.Identifier.Code);
            if (!_tables.TryGetValue(key, out var table))
                _tables[key] = table = Read(tableReference.TableCollectionName, locale.Identifier.Code);
            return table;
        }

        /// <summary>As Unity answers: the entry's text, or a "No translation found" message when the table or entry is missing.</summary>
        public string GetLocalizedString(TableReference tableReference, TableEntryReference entry, IList<object> arguments = null, Locale locale = null)
        {
            var table = GetTable(tableReference, locale);
            var e = table?.GetEntry(entry.Key ?? "");
            if (e == null || e.Value == null)
                return $"No translation found for '{entry.Key}' in {tableReference.TableCollectionName}";
            return arguments == null || arguments.Count == 0 ? e.Value : FormatArguments(e.Value, arguments);
        }

        public string GetLocalizedString(TableReference tableReference, TableEntryReference entry, params object[] arguments) =>
            GetLocalizedString(tableReference, entry, (IList<object>)arguments);

        public AsyncOperationHandle<string> GetLocalizedStringAsync(TableReference tableReference, TableEntryReference entry) =>
            new AsyncOperationHandle<string>(GetLocalizedString(tableReference, entry, (IList<object>)null));

        private static string FormatArguments(string value, IList<object> arguments)
        {
            try
            {
                return string.Format(value, arguments.ToArray());
            }
            catch (FormatException)
            {
                return value;
            }
        }

        internal void Clear() => _tables.Clear();

        private static StringTable Read(string tableName, string code)
        {
            var asset = Resources.Load<TextAsset>("Localization/Tables/" + tableName);
            if (asset == null)
                return null;
            var lines = asset.text.Replace("\r", "").Split('\n');
            var header = lines[0].Split('\t');
            int column = Array.IndexOf(header, code);
            if (column < 1)
                return null;
            var table = ScriptableObject.CreateInstance<StringTable>();
            table.name = $"{tableName}_{code}";
            table.TableCollectionName = tableName;
            table.LocaleIdentifier = new LocaleIdentifier(code);
            foreach (var line in lines.Skip(1))
            {
                var cells = line.Split('\t');
                if (cells[0].Length == 0 || cells.Length <= column || cells[column].Length == 0)
                    continue;
                table.entries[cells[0]] = new StringTableEntry { Key = cells[0], Value = cells[column].Replace("\\n", "\n") };
            }
            return table;
        }
    }

    public sealed class LocalizationSettings
    {
        private static readonly LocalizationSettings Instance = new LocalizationSettings();
        private static LocalesProvider _locales;
        private static Locale _selected;
        private static readonly LocalizedStringDatabase Database = new LocalizedStringDatabase();

        public static event Action<Locale> SelectedLocaleChanged;

        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation =>
            new AsyncOperationHandle<LocalizationSettings>(Instance);

        public static LocalizedStringDatabase StringDatabase => Database;

        public static LocalesProvider AvailableLocales
        {
            get
            {
                if (_locales == null)
                {
                    _locales = new LocalesProvider();
                    var list = Resources.Load<TextAsset>("Localization/locales");
                    if (list != null)
                        foreach (var code in list.text.Replace("\r", "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
                            _locales.Locales.Add(Locale.CreateLocale(code));
                }
                return _locales;
            }
        }

        /// <summary>The first available locale until one is chosen; choosing another raises SelectedLocaleChanged.</summary>
        public static Locale SelectedLocale
        {
            // Unity picks the starting locale through its startup selectors, such as the system
            // language. Here it is always the first code in locales.txt.
            get => _selected ?? (_selected = AvailableLocales.Locales.FirstOrDefault());
            set
            {
                if (value == _selected)
                    return;
                _selected = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        public static Locale GetSelectedLocale() => SelectedLocale;
        public static void SetSelectedLocale(Locale locale) => SelectedLocale = locale;

        internal static void ResetLocalization()
        {
            _locales = null;
            _selected = null;
            SelectedLocaleChanged = null;
            Database.Clear();
        }
    }
}
