// Stand-in for Unity Localization's UnityEngine.Localization.LocalizedString: a reference to a table and an
// entry, read in the selected locale from the stand-in's in-memory tables (the key back where there is none).
using System;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        public LocalizedString() { }

        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            TableReference = tableReference;
            TableEntryReference = entryReference;
        }

        public TableReference TableReference { get; set; }

        public TableEntryReference TableEntryReference { get; set; }

        public bool IsEmpty =>
            string.IsNullOrEmpty(TableReference.TableCollectionName) || string.IsNullOrEmpty(TableEntryReference.Key);

        public string GetLocalizedString()
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, TableEntryReference);
        }

        // The tables are in memory, so the operation is done at once.
        public AsyncOperationHandle<string> GetLocalizedStringAsync()
        {
            return AsyncOperationHandle<string>.FromResult(GetLocalizedString());
        }

        public override string ToString() => $"{TableReference}/{TableEntryReference}";
    }
}
