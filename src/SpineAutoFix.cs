/*
 * Runs in edit mode and in play mode. At Start it checks the SkeletonGraphic's material. If the
 * material has no main texture or uses a shader other than "Spine/SkeletonGraphic", it logs a
 * warning, switches to that shader and copies the main texture from the first atlas asset's
 * primary material.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
public class SpineAutoFix : MonoBehaviour
{
    void Start()
    {
        var sg = GetComponent<SkeletonGraphic>();
        if (sg && sg.material != null)
        {
            var mat = sg.material;
            if (mat.mainTexture == null || mat.shader.name != "Spine/SkeletonGraphic")
            {
                Debug.LogWarning("[SpineAutoFix] 检测到材质异常，尝试修复...");
                mat.shader = Shader.Find("Spine/SkeletonGraphic");
                if(sg.SkeletonDataAsset != null && sg.SkeletonDataAsset.atlasAssets.Length > 0)
                {
                    var tmpMat = sg.SkeletonDataAsset.atlasAssets[0].PrimaryMaterial;
                    mat.mainTexture = tmpMat.mainTexture;
                }
            }
        }
    }
}
