/*
 * Camera post-processing component that copies each rendered frame through a material made from
 * the Hidden/ScanlinesEffect shader. It pushes the three inspector values into shader properties
 * every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[ImageEffectAllowedInSceneView]
public class ScanlinesEffect : MonoBehaviour
{
    // 扫描线大小
    public float scanlineSize = 512.0f;

    // 扫描线强度
    [Range(0.0f, 1.0f)]
    public float scanlineIntensity = 0.5f;
    
    // 亮度调整
    [Range(0.0f, 2.0f)]
    public float brightnessAdjustment = 1.0f;

    [HideInInspector]
    public Material _material;

    void Awake()
    {
        // The material is created once here and reused by every OnRenderImage call, which sets
        // properties on it without a null check.
        _material = new Material(Shader.Find("Hidden/ScanlinesEffect"));
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // 设置材质参数
        _material.SetFloat("_ScanlineSize", scanlineSize);
        // 计算新的扫描线强度，使参数值更加直观
        _material.SetFloat("_ScanlineIntensity", (1.0f - scanlineIntensity) * 1.5f);
        _material.SetFloat("_BrightnessAdjustment", brightnessAdjustment);
        
        // 应用后处理效果
        Graphics.Blit(source, destination, _material);
    }
}
