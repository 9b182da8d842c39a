// Stand-in for Unity's UnityEngine.UI.RawImage: keeps its texture and colour; nothing is drawn.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
