// Stand-in for Unity Localization's UnityEngine.Localization.Locale: one of the game's languages, known by its
// display name ("English (en)") and code ("en"). The locale assets are not here: LocalizationSettings makes the three.
namespace UnityEngine.Localization
{
    public class Locale
    {
        public string name;

        // The locale code ("zh-CN", "en", "ja"); used by the stand-in's tables.
        internal string Code;

        internal Locale(string displayName, string code)
        {
            name = displayName;
            Code = code;
        }

        public override string ToString() => name;
    }
}
