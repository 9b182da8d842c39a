// Stand-in for Unity's UnityEngine.Sprite and Bounds: a sprite is a rectangle of a texture with a pivot; it keeps
// them and works out its bounds. There are no picture files, so sprites are made with Sprite.Create.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Vector2 _pivot;
        private float _pixelsPerUnit;

        private Sprite() { }

        public Texture2D texture { get; private set; }

        // The sprite's rectangle on its texture, in pixels.
        public Rect rect { get; private set; }

        // Local bounds in world units, around the pivot.
        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(rect.width, rect.height) / _pixelsPerUnit;
                Vector2 center = (new Vector2(rect.width, rect.height) / 2f - _pivot) / _pixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }

        // pivot is relative to the rect: (0.5, 0.5) is its centre.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                _pixelsPerUnit = pixelsPerUnit,
            };
        }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
    }
}
