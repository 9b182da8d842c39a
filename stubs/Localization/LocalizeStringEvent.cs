// Stand-in for Unity Localization's UnityEngine.Localization.Components.LocalizeStringEvent: the scene component
// that hands a localized string to its OnUpdateString listeners (TMPTextLocalizer.SetLocalizedText is one) when
// it is enabled and when the selected locale changes. Scenes are not loaded, so only a test or the host wires it.
using UnityEngine.Events;
using UnityEngine.Localization.Settings;

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
        public LocalizedString StringReference = new LocalizedString();

        public UnityEvent<string> OnUpdateString = new UnityEvent<string>();

        public void RefreshString()
        {
            OnUpdateString.Invoke(StringReference.GetLocalizedString());
        }

        private void OnEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += OnSelectedLocaleChanged;
            RefreshString();
        }

        private void OnDisable()
        {
            LocalizationSettings.SelectedLocaleChanged -= OnSelectedLocaleChanged;
        }

        private void OnSelectedLocaleChanged(Locale locale)
        {
            RefreshString();
        }
    }
}
