/*
 * Sets the assigned TextMeshPro label to the given string; if no target is assigned, nothing
 * happens.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class TMPTextLocalizer : MonoBehaviour
{
    public TextMeshProUGUI target;

    public void SetLocalizedText(string value)
    {
        if (target != null)
            target.SetText(value);
    }
}
