/*
 * Replaces one attachment of a SkeletonGraphic with a Sprite at runtime. Apply clones the base
 * skin's attachment for the chosen slot and key, remaps it to NewSprite, and puts the clone in a
 * custom skin. With repack on, it merges the base and custom skins into one repacked skin and
 * keeps the generated material and atlas in runtimeMaterial and runtimeAtlas. It also sets that
 * atlas as the graphic's override texture. OnValidate fills sourceMaterial from the first atlas
 * asset when it is empty.
 */
using Spine;
using Spine.Unity;
using Spine.Unity.AttachmentTools;
using UnityEngine;

public class SpineSlotChange : MonoBehaviour
{
    public Material sourceMaterial;
    [Header("Slot")]
    public Sprite NewSprite;
    [Spine.Unity.SpineSlot] public string Slot;
    [Spine.Unity.SpineAttachment(slotField: "Slot", skinField: "baseSkinName")] public string Key;

    [SpineSkin("", "", false, false, false)] public string baseSkinName = "base";

    [Header("Runtime Repack Required!!")]
    public bool repack = true;
    [Header("Do not assign")]
    public Texture2D runtimeAtlas;
    public Material runtimeMaterial;

    /// <summary>
    /// This skin is kept between Apply calls, so repeated calls overwrite the same slot and key
    /// entry instead of building a new skin.
    /// </summary>
    private Skin customSkin;

    void Update()
    {
    }

    void OnValidate()
    {
        if (sourceMaterial == null)
        {
            var s = this.GetComponent<SkeletonGraphic>();
            if (s != null)
            {
                sourceMaterial = s.SkeletonDataAsset.atlasAssets[0].PrimaryMaterial;
            }
        }
    }

    [NaughtyAttributes.Button]
    public void Apply()
    {
        SkeletonGraphic skeletonGraphic = GetComponent<SkeletonGraphic>();
        Skeleton skeleton = skeletonGraphic.Skeleton;
        customSkin = customSkin != null ? customSkin : new Spine.Skin("custom skin");
        Skin baseSkin = skeleton.Data.FindSkin(baseSkinName);

        int slotIndex = skeleton.Data.FindSlot(Slot).Index;
        Attachment attachment = baseSkin.GetAttachment(slotIndex, Key);
        Attachment newAttachment = attachment.GetRemappedClone(NewSprite, sourceMaterial, true, true, false, true, false,
                                                    TextureFormat.RGBA32, false);
        customSkin.SetAttachment(slotIndex, Key, newAttachment);

        if (repack)
        {
            Skin repackedSkin = new Skin("repacked skin");
            repackedSkin.AddSkin(baseSkin);
            repackedSkin.AddSkin(customSkin);

            // The material and texture from the previous call are destroyed before GetRepackedSkin
            // creates new ones, so each Apply keeps only one pair alive.
            if (runtimeMaterial)
                Destroy(runtimeMaterial);
            if (runtimeAtlas)
                Destroy(runtimeAtlas);
            // GetRepackedSkin takes the skin as an argument because it analyzes the skin to determine
            // which assets are used. Other referenced skins are not included.

            repackedSkin = repackedSkin.GetRepackedSkin("repacked skin", sourceMaterial, out runtimeMaterial, out runtimeAtlas);
            skeleton.SetSkin(repackedSkin); // Skin with adjusted AtlasRegions (UV coordinates)
        }
        else 
        {
            skeleton.SetSkin(customSkin); // Original skin
        }
        // Resetting to the setup pose makes the newly set skin's attachments show on the skeleton.
        skeleton.SetToSetupPose();
        skeletonGraphic.Update(0f);// Apply changes that were made after the last `Update()`
        skeletonGraphic.OverrideTexture = runtimeAtlas;

        // Drops AtlasUtilities' cached data from cloning and repacking, then lets Unity unload
        // assets that nothing references any more.
        AtlasUtilities.ClearCache();
        Resources.UnloadUnusedAssets();
    }
}
