// Stand-in for Unity Localization's UnityEngine.Localization.Tables (TableReference, TableEntryReference, StringTable,
// StringTableEntry): a string table named by its collection name, an entry named by its key (both given as
// strings, as src does), and a table's entries as the stand-in's in-memory tables hold them.
using System.Collections.Generic;

namespace UnityEngine.Localization.Tables
{
    public struct TableReference
    {
        public string TableCollectionName { get; private set; }

        public static implicit operator TableReference(string tableCollectionName) =>
            new TableReference { TableCollectionName = tableCollectionName };

        public override string ToString() => TableCollectionName ?? "";
    }

    public struct TableEntryReference
    {
        public string Key { get; private set; }

        public static implicit operator TableEntryReference(string key) => new TableEntryReference { Key = key };

        public override string ToString() => Key ?? "";
    }
}

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        internal StringTableEntry(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; }
    }

    // A string table of one locale: its entries, in the order they were set.
    public class StringTable
    {
        private readonly List<StringTableEntry> _entries = new List<StringTableEntry>();

        internal StringTable(string tableCollectionName)
        {
            TableCollectionName = tableCollectionName;
        }

        public string TableCollectionName { get; }

        public ICollection<StringTableEntry> Values => _entries;

        internal void Add(string key, string value)
        {
            _entries.Add(new StringTableEntry(key, value));
        }
    }
}
