// Stand-in for spine-unity's Spine.Unity.AttachmentTools (AtlasUtilities, attachment remapping): a remapped
// clone is a copy of the attachment and a repacked skin is a copy of the skin with a new material and atlas
// texture; no pixels are copied or packed.
using UnityEngine;

namespace Spine.Unity.AttachmentTools
{
    public static class AtlasUtilities
    {
        // Nothing is cached: nothing to clear.
        public static void ClearCache() { }

        public static Skin GetRepackedSkin(this Skin o, string newName, Material materialPropertySource,
            out Material outputMaterial, out Texture2D outputTexture, int maxAtlasSize = 1024)
        {
            var skin = new Skin(newName);
            skin.AddSkin(o);
            outputTexture = new Texture2D(maxAtlasSize, maxAtlasSize) { name = newName };
            outputMaterial = materialPropertySource != null ? new Material(materialPropertySource) : new Material(Shader.Find("Spine/SkeletonGraphic"));
            outputMaterial.name = newName;
            outputMaterial.mainTexture = outputTexture;
            return skin;
        }
    }

    public static class AttachmentCloneExtensions
    {
        public static Attachment GetRemappedClone(this Attachment o, Sprite sprite, Material sourceMaterial,
            bool premultiplyAlpha = true, bool cloneMeshAsLinked = true, bool useOriginalRegionSize = false,
            bool pivotShiftsMeshUVCoords = true, bool useOriginalRegionScale = false,
            TextureFormat pmaCloneTextureFormat = TextureFormat.RGBA32, bool pmaCloneMipmaps = false)
        {
            return o.Copy();
        }
    }
}
