using Spine;
using Spine.Unity;
using Spine.Unity.AttachmentTools;
using UnityEngine;

/// <summary>
/// Puts PackSprite on the pack slot of the award pack's skeleton (CardPack.SlotChanger), so one
/// pack animation shows the art of each guarantee level.
/// </summary>
public class Award_ChangeSpineSlot : MonoBehaviour
{
    public SkeletonGraphic skeletonGraphic;// 不填则取同物体上的
    public Material sourceMaterial;
    [Header("Slot")]
    public Sprite PackSprite;
    [SpineSlot] public string Slot;
    [SpineAttachment(slotField: "Slot", skinField: "baseSkinName")] public string Key;
    [SpineSkin("", "", false, false, false)] public string baseSkinName = "default";

    [Header("Runtime Repack Required!!")]
    public bool repack = true;
    [Header("Do not assign")]
    public Texture2D runtimeAtlas;
    public Material runtimeMaterial;

    private Skin customSkin;

    /// <summary>
    /// 用PackSprite替换卡包槽位的图片
    /// </summary>
    public void Apply()
    {
        if (skeletonGraphic == null)
            skeletonGraphic = GetComponent<SkeletonGraphic>();
        Skeleton skeleton = skeletonGraphic.Skeleton;
        // 自定义皮肤复用，每次只换同一个槽位
        customSkin = customSkin ?? new Skin("custom skin");
        Skin baseSkin = skeleton.Data.FindSkin(baseSkinName);

        int slotIndex = skeleton.Data.FindSlot(Slot).Index;
        Attachment newAttachment = baseSkin.GetAttachment(slotIndex, Key)
            .GetRemappedClone(PackSprite, sourceMaterial, true, true, false, true, false, TextureFormat.RGBA32, false);
        customSkin.SetAttachment(slotIndex, Key, newAttachment);

        if (repack)
        {
            // 先基础皮肤再自定义皮肤，自定义的附件覆盖基础的
            Skin repackedSkin = new Skin("repacked skin");
            repackedSkin.AddSkin(baseSkin);
            repackedSkin.AddSkin(customSkin);

            if (runtimeMaterial)
                Destroy(runtimeMaterial);
            if (runtimeAtlas)
                Destroy(runtimeAtlas);

            repackedSkin = repackedSkin.GetRepackedSkin("repacked skin", sourceMaterial, out runtimeMaterial, out runtimeAtlas);
            skeleton.SetSkin(repackedSkin);
        }
        else
        {
            skeleton.SetSkin(customSkin);
        }
        skeleton.SetSlotsToSetupPose();
        skeletonGraphic.Update(0f);
        skeletonGraphic.OverrideTexture = runtimeAtlas;

        AtlasUtilities.ClearCache();
    }
}
