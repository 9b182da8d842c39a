// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: the base of the UI graphics; keeps colour
// and material. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material _defaultGraphicMaterial;

        // The material a UI graphic draws with when none is set (Unity's built-in UI material).
        private static Material DefaultMaterial
        {
            get
            {
                if (_defaultGraphicMaterial == null) _defaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
                return _defaultGraphicMaterial;
            }
        }

        private Color _color = Color.white;
        private Material _material;

        public virtual Color color
        {
            get => _color;
            set => _color = value;
        }

        // Setting null goes back to the default material, as in Unity.
        public virtual Material material
        {
            get => _material != null ? _material : DefaultMaterial;
            set => _material = value;
        }

        public RectTransform rectTransform => GetComponent<RectTransform>();
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
