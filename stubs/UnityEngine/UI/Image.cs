// Stand-in for Unity's UnityEngine.UI.Image: keeps its sprite and colour; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        // Sizes the RectTransform to the sprite's pixel size (a UI sprite has one pixel per unit).
        public void SetNativeSize()
        {
            if (sprite == null) return;
            RectTransform rt = rectTransform;
            if (rt == null) return;
            rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }
}
