// Stand-in for Unity's UnityEngine.ColorUtility: colour to HTML hex, for real.
namespace UnityEngine
{
    public static class ColorUtility
    {
        // "RRGGBB" in upper-case hex, each channel clamped to [0,1] and rounded to a byte.
        public static string ToHtmlStringRGB(Color color)
        {
            return Byte(color.r).ToString("X2") + Byte(color.g).ToString("X2") + Byte(color.b).ToString("X2");
        }

        private static int Byte(float channel) => Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
    }
}
