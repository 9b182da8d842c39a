// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle, GUIStyleState, GUIUtility, TextAnchor): styles keep
// their values, labels draw nothing, and the system clipboard is a string kept in memory.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIUtility
    {
        static GUIUtility()
        {
            EngineLoop.Resetting += () => systemCopyBuffer = "";
        }

        public static string systemCopyBuffer { get; set; } = "";
    }
}
