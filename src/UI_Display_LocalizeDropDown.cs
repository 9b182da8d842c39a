/*
 * Fills the TMP_Dropdown on this object with localized texts, rebuilding the list on enable and on
 * every locale change, and unsubscribing on disable.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.ResourceManagement.AsyncOperations;

public class UI_Display_LocalizeDropDown : MonoBehaviour
{
    private TMP_Dropdown dropdown;
    public LocalizedString[] optionStrings;
    void OnEnable()
    {
        dropdown = GetComponent<TMP_Dropdown>(); 
        LocalizationSettings.SelectedLocaleChanged += UpdateDropdownOptions;
        UpdateDropdownOptions(LocalizationSettings.SelectedLocale);
    }

    void OnDisable()
    {
        LocalizationSettings.SelectedLocaleChanged -= UpdateDropdownOptions;
    }

  

    void UpdateDropdownOptions(Locale newLocale)
    {
        // Options are cleared at once, but the new list is only assigned after every lookup
        // completes, so the dropdown stays empty until then, and for good when optionStrings is
        // empty.
        dropdown.options.Clear();
        var newOptions = new List<TMP_Dropdown.OptionData>();
        foreach (var item in optionStrings)
        {
            AsyncOperationHandle<string> stringOperation = item.GetLocalizedStringAsync();
            
            stringOperation.Completed += (AsyncOperationHandle<string> handle) =>
            {
                // Results are added in completion order, not array order, so options can come out
                // reordered if lookups finish out of turn.
                newOptions.Add(new TMP_Dropdown.OptionData(handle.Result));
                if (newOptions.Count == optionStrings.Length)
                {
                    dropdown.options = newOptions;
                    dropdown.RefreshShownValue();
                }
            };
        }
    }
}
