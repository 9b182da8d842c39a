// Stand-in for Unity Localization's UnityEngine.Localization.Settings (LocalizationSettings, the available
// locales and the string database). The string tables are assets that are not here: they are kept in memory,
// empty unless a test or a run fills them with SetEntry (stand-in only). A lookup gives the entry of the
// selected locale, or the key back where there is none; GetTable gives a copy of a table's entries. The locales
// are the three that GameManager names, and the selected one starts as the first.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Settings
{
    public class LocalizationSettings
    {
        private static LocalizationSettings _instance;
        private static LocalesProvider _availableLocales;
        private static readonly LocalizedStringDatabase _stringDatabase = new LocalizedStringDatabase();
        // Per locale code and table: the entries by key, in the order they were set.
        private static readonly Dictionary<(string locale, string table), Dictionary<string, string>> _tables =
            new Dictionary<(string, string), Dictionary<string, string>>();
        private Locale _selectedLocale;

        static LocalizationSettings()
        {
            EngineLoop.Resetting += ResetState;
        }

        public static LocalizationSettings Instance
        {
            get
            {
                if (_instance == null) ResetState();
                return _instance;
            }
        }

        public static LocalesProvider AvailableLocales
        {
            get
            {
                if (_instance == null) ResetState();
                return _availableLocales;
            }
        }

        public static LocalizedStringDatabase StringDatabase => _stringDatabase;

        public static event Action<Locale> SelectedLocaleChanged;

        public static Locale SelectedLocale
        {
            get => Instance._selectedLocale;
            set => Instance.SetSelectedLocale(value);
        }

        // Raises SelectedLocaleChanged when the locale is a different one, as Unity does.
        public void SetSelectedLocale(Locale locale)
        {
            if (ReferenceEquals(_selectedLocale, locale)) return;
            _selectedLocale = locale;
            SelectedLocaleChanged?.Invoke(locale);
        }

        // Stand-in only: puts an entry in a string table, as the table asset would hold it. `locale` is a locale
        // code ("zh-CN", "en", "ja") or a locale name ("English (en)").
        public static void SetEntry(string locale, string table, string key, string value)
        {
            var found = FindLocale(locale);
            if (found == null) throw new ArgumentException("No such locale: " + locale, nameof(locale));
            if (table == null) throw new ArgumentNullException(nameof(table));
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (!_tables.TryGetValue((found.Code, table), out var entries))
                _tables[(found.Code, table)] = entries = new Dictionary<string, string>();
            entries[key] = value;
        }

        internal static string Lookup(string table, string key)
        {
            var locale = SelectedLocale;
            if (locale != null && key != null && table != null
                && _tables.TryGetValue((locale.Code, table), out var entries) && entries.TryGetValue(key, out var value))
                return value;
            return key ?? "";
        }

        internal static StringTable GetTable(string table, Locale locale)
        {
            if (locale == null || table == null) return null;
            var stringTable = new StringTable(table);
            if (_tables.TryGetValue((locale.Code, table), out var entries))
                foreach (var pair in entries) stringTable.Add(pair.Key, pair.Value);
            return stringTable;
        }

        private static Locale FindLocale(string codeOrName)
        {
            foreach (var locale in AvailableLocales.Locales)
                if (locale.Code == codeOrName || locale.name == codeOrName) return locale;
            return null;
        }

        // Tables emptied, the three locales made again with the first selected, listeners dropped.
        private static void ResetState()
        {
            _tables.Clear();
            SelectedLocaleChanged = null;
            _availableLocales = new LocalesProvider();
            _availableLocales.Locales.Add(new Locale("Chinese (Simplified) (zh-CN)", "zh-CN"));
            _availableLocales.Locales.Add(new Locale("English (en)", "en"));
            _availableLocales.Locales.Add(new Locale("Japanese (ja)", "ja"));
            _instance = new LocalizationSettings { _selectedLocale = _availableLocales.Locales[0] };
        }
    }

    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
    }

    public class LocalizedStringDatabase
    {
        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference)
        {
            return LocalizationSettings.Lookup(tableReference.TableCollectionName, tableEntryReference.Key);
        }

        // The table in that locale (the selected one when none is given): what has been set in it, perhaps nothing.
        public StringTable GetTable(TableReference tableReference, Locale locale = null)
        {
            return LocalizationSettings.GetTable(tableReference.TableCollectionName, locale ?? LocalizationSettings.SelectedLocale);
        }
    }
}
