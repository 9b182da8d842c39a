// Stand-in for Unity's UnityEngine.Cursor and CursorMode: SetCursor keeps the cursor picture; nothing is shown.
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto = 0,
    }

    public static class Cursor
    {
        static Cursor()
        {
            EngineLoop.Resetting += () => { texture = null; hotspot = Vector2.zero; };
        }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
        }

        // Stand-in only: the picture and hotspot last passed to SetCursor (null: the system cursor).
        public static Texture2D texture { get; private set; }
        public static Vector2 hotspot { get; private set; }
    }
}
