/*
 * Drives a post-processing volume. Fade tweens the volume's weight with DOTween. When
 * needVignetteBreath is set, Update moves the profile's Vignette intensity and smoothness up and
 * down on a sine wave. Awake fetches the Vignette settings and logs an error if the volume or the
 * setting is missing.
 */
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class Disp_PostProcess : MonoBehaviour
{
    public string Name;

    [Range (0f, 1f)]
    public float ScanlineIntensity;

    public PostProcessVolume postProcessVolume;

    public float Priority => postProcessVolume.priority;

    [Header("暗角呼吸")]

    [Label("是否需要暗角呼吸")]
    public bool needVignetteBreath;

    [Label("暗角呼吸-速度")]
    public float vignetteBreathSpeed;

    [Label("暗角呼吸-最小强度")]
    public float minVignetteIntensity;

    [Label("暗角呼吸-最大强度")]
    public float maxVignetteIntensity;

    [Label("暗角呼吸-最小平滑")]
    public float maxVignetteSmoothness;

    [Label("暗角呼吸-最大平滑")]
    public float minVignetteSmoothness;

    Vignette vignette;

    void Awake()
    {
        if (postProcessVolume == null || !postProcessVolume.profile.TryGetSettings(out vignette))
        {
            Debug.LogError("Vignette effect not found in the PostProcessVolume!");
        }
    }

    private void Update() {
        UpdateVignetteBreath();
    }

    public void Fade(float value, float duration)
    {
        DOTween.To(() => postProcessVolume.weight, x => postProcessVolume.weight = x, value, duration);
    }

    public void UpdateVignetteBreath()
    {
        if (!needVignetteBreath) return;
        
        float time = Time.time * vignetteBreathSpeed;
        // (sin+1)/2 maps the sine into 0..1, so both values swing between their two fields
        // together. With speed 1, one full cycle takes 2π, about 6.28 seconds.
        float intensity = Mathf.Lerp(minVignetteIntensity, maxVignetteIntensity, (Mathf.Sin(time) + 1f) / 2f);
        float smoothness = Mathf.Lerp(minVignetteSmoothness, maxVignetteSmoothness, (Mathf.Sin(time) + 1f) / 2f);

        vignette.intensity.value = intensity;
        vignette.smoothness.value = smoothness;
    }
}
