// Stand-in for Unity's UnityEngine.Texture, Texture2D, RenderTexture and TextureFormat: textures keep their size;
// there are no pixels to draw.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
    }

    public enum TextureFormat
    {
        RGBA32 = 4,
    }
}
