using UnityEngine;

using Spine;
using NaughtyAttributes;
using Spine.Unity;
using Spine.Unity.AttachmentTools;


/// <summary>
/// Clones one attachment with a sprite swapped in, then applies it as a custom or repacked skin.
/// </summary>
public class Test_MixAndMatch : MonoBehaviour
{

	[SpineSkin("", "", false)]
	public string baseSkinName = "base";

	[SpineAttachment(skinField: "baseSkinName", slotField: "packSlot")]
	public string packKey = "goggles";

	[HeaderAttribute("pack")]
	public Sprite packSprite;

	public Material sourceMaterial;

	[SpineSlot]
	public string packSlot;

	[Header("Runtime Repack Required!!")] public bool repack = true;

	[Header("Do not assign")] public Texture2D runtimeAtlas;
	public Material runtimeMaterial;

    private Skin customSkin;

    /// <summary>
    /// Fills sourceMaterial only when unset, from the first atlas asset of the SkeletonGraphic.
    /// </summary>
    void OnValidate()
	{
		if (sourceMaterial == null)
		{
			var skeletonGraphic = GetComponent<SkeletonGraphic>();
			if (skeletonGraphic != null)
				sourceMaterial = skeletonGraphic.SkeletonDataAsset.atlasAssets[0].PrimaryMaterial;
		}
	}

	[Button]
	void Apply()
	{
		var skeletonGraphic = GetComponent<SkeletonGraphic>();
		var skeleton = skeletonGraphic.Skeleton;
		// Reuses the custom skin across calls, so attachments set earlier stay in it.
		customSkin = customSkin ?? new Skin("custom skin");

		var baseSkin = skeleton.Data.FindSkin(baseSkinName);

		// Copy from base skin to custom skin
		int slotIndex = skeleton.Data.FindSlot(packSlot).Index;

        var cloneAttachment = baseSkin.GetAttachment(slotIndex, packKey).GetRemappedClone(packSprite, sourceMaterial, true, true, false, true, false, TextureFormat.RGBA32);
        customSkin.SetAttachment(slotIndex, packKey, cloneAttachment);

        if (repack)
		{
			// Create a repacked skin.
			var newSkin = new Skin("repacked skin");

			// The default skin goes first so that custom attachments added next replace matching
			// entries.
			newSkin.AddSkin(skeleton.Data.DefaultSkin);

			newSkin.AddSkin(customSkin);

			// The previous runtime material and atlas are destroyed before the repack replaces
			// them, so repeated presses do not keep them in memory.
			if (runtimeMaterial)
				Destroy(runtimeMaterial);

			if (runtimeAtlas)
				Destroy(runtimeAtlas);

			// The repack merges every region into one atlas of at most 1024 pixels, written to
			// runtimeMaterial and runtimeAtlas.
			newSkin = newSkin.GetRepackedSkin("repacked skin", sourceMaterial, out runtimeMaterial, out runtimeAtlas, maxAtlasSize: 1024);
			skeleton.SetSkin(newSkin);
		}
		else
		{
			// Without repack, only the custom skin is shown; default skin attachments are not
			// merged in.
			skeleton.SetSkin(customSkin);
		}

		skeleton.SetToSetupPose(); // note: this is to avoid missing attachments when the new skin is missing attachments in the current pose.
		skeletonGraphic.Update(0);
		skeletonGraphic.OverrideTexture = runtimeAtlas; // If the old atlas texture was destroyed, make sure to update any UI or other Image references.

        // Clears cached remapped regions and unloads assets no longer referenced, such as the
        // destroyed textures.
        AtlasUtilities.ClearCache();
		Resources.UnloadUnusedAssets();
    }
}
