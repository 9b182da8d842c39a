// Stand-in for Unity's UnityEngine.Renderer, SpriteRenderer and LineRenderer: keep what is set (sprite, colour,
// material, sorting, line points and widths); nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        // The renderer's material (a sprite renderer starts with the default sprite material).
        public Material material
        {
            get
            {
                if (_material == null) _material = DefaultMaterial();
                return _material;
            }
            set => _material = value;
        }

        // One material slot: the shared material is the one the renderer draws with.
        public Material sharedMaterial { get => material; set => material = value; }

        internal virtual Material DefaultMaterial() => null;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Material DefaultMaterial() => new Material(Shader.Find("Sprites/Default"));
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get => _positions.Length;
            set => System.Array.Resize(ref _positions, value);
        }

        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }

        // Sets the first positionCount points from the array.
        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, _positions, Mathf.Min(positions.Length, _positions.Length));
        }
    }
}
