/*
 * Drives post-processing settings on a bound PostProcessVolume from Timeline clips. As the track
 * mixer, ProcessFrame blends each clip input's values by its weight and pushes the results into
 * the matching effect settings of the volume's profile through the Control methods. Each Control
 * method saves the setting's current value the first time it writes, tracked by a sentinel in the
 * matching m_ field. OnBehaviourPause writes those saved values back and resets the sentinels, so
 * the next play captures afresh. The volume from the latest ProcessFrame is kept in a field so the
 * pause step can reach it.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering.PostProcessing;
using XPostProcessing;

[Serializable]
public class PostProgressBehaviour : PlayableBehaviour
{
    /// <summary>
    /// The public fields serve two roles: on a clip's behaviour they hold that clip's target
    /// values, and on the mixer instance they are the base that weighted clip values are added to.
    /// </summary>
    [Header("发光")] [Range(0, 50)] public float bloomIntensity;
    [Header("暗角")] [Range(0, 1)] public float vignetteIntensity;
    [Header("噪点")] [Range(0, 1)] public float grainIntensity;
    [Header("色差")] [Range(0, 1)] public float chromaticAberrationIntensity;
    [Header("亮度")] [Range(0, 1)] public float colorAdjustmentBrightness;
    [Header("镜头畸变")] [Range(-20, 20)] public float lensDistortionIntensity;
    /// <summary>
    /// Defaults to 1, so a behaviour left untouched contributes 1 to the blended sum rather than 0.
    /// </summary>
    [Header("饱和度")] [Range(-1, 1)] public float saturation = 1;
    [Header("屏幕抖动")] [Range(0, 1)] public float ScreenShakeIntensity;

    /// <summary>
    /// Written to AutoExposure's minLuminance and maxLuminance, which the post-processing stack
    /// treats as EV values.
    /// </summary>
    [Header("自动曝光")] [Range(-9, 9)] public float AutoExposure_MinEV;
    [Range(-9, 9)] public float AutoExposure_MaxEV;

    /// <summary>
    /// Saved profile values, one per setting. Each starts at a sentinel just below its public
    /// field's Range minimum (-1 under 0, -21 under -20, -2 under -1, -10 under -9), meaning
    /// nothing has been captured yet. The matching Control method compares against that same
    /// sentinel.
    /// </summary>
    private float m_bloomIntensity = -1;
    private float m_vignetteIntensity = -1;
    private float m_grainIntensity = -1;
    private float m_chromaticAberrationIntensity = -1;
    private float m_colorAdjustmentBrightness = -1;
    private float m_lensDistortionIntensity = -21;
    private float m_saturation = -2;
    private float m_ScreenShakeIntensity = -1;
    private float m_autoExposureMinEV = -10;
    private float m_autoExposureMaxEV = -10;

    /// <summary>
    /// Binding seen by the most recent ProcessFrame; null before the first frame, in which case
    /// OnBehaviourPause returns at once.
    /// </summary>
    private PostProcessVolume volume;

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        // playerData is the track's bound object; with nothing bound the cast gives null, and
        // every Control method then returns without effect.
        volume = (PostProcessVolume)playerData;

        int inputCount = playable.GetInputCount();

        // Each blended value starts from this instance's own field and adds every input's value
        // times its weight. Example: base bloom 0 and two clips with bloom 10 at weight 0.25 and
        // 20 at weight 0.75 give 0 + 2.5 + 15 = 17.5.
        float fbloomIntensity = bloomIntensity;
        float fvignetteIntensity = vignetteIntensity;
        float fgrainIntensity = grainIntensity;
        float fchromaticAberrationIntensity = chromaticAberrationIntensity;
        float fcolorAdjustmentBrightness = colorAdjustmentBrightness;
        float flensDistortionIntensity = lensDistortionIntensity;
        float fsaturation = saturation;
        float fScreenShakeIndensity = ScreenShakeIntensity;

        float fAutoExposureMaxEV = AutoExposure_MaxEV;
        float fAutoExposureMinEV = AutoExposure_MinEV;
        // Inputs at weight 0 add nothing, so clips outside their time range leave the result
        // unchanged.
        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);
            // Expects every input to be a ScriptPlayable of this same behaviour type, whose public
            // fields hold that clip's settings.
            ScriptPlayable<PostProgressBehaviour> inputPlayable =
                (ScriptPlayable<PostProgressBehaviour>)playable.GetInput(i);
            PostProgressBehaviour input = inputPlayable.GetBehaviour();
            fbloomIntensity += input.bloomIntensity * inputWeight;
            fvignetteIntensity += input.vignetteIntensity * inputWeight;
            fgrainIntensity += input.grainIntensity * inputWeight;
            fchromaticAberrationIntensity += input.chromaticAberrationIntensity * inputWeight;
            fcolorAdjustmentBrightness += input.colorAdjustmentBrightness * inputWeight;
            flensDistortionIntensity += input.lensDistortionIntensity * inputWeight;
            fsaturation += input.saturation * inputWeight;
            fScreenShakeIndensity += input.ScreenShakeIntensity * inputWeight;
            fAutoExposureMaxEV += input.AutoExposure_MaxEV * inputWeight;
            fAutoExposureMinEV += input.AutoExposure_MinEV * inputWeight;
        }

        // Blended values are written on every frame, with no clamping to the Range attributes.
        ControlBloomIntensity(volume, fbloomIntensity);
        ControlVignetteIntensity(volume, fvignetteIntensity);
        ControlGrainIntensity(volume, fgrainIntensity);
        ControlChromaticAberrationIntensity(volume, fchromaticAberrationIntensity);
        ControlColorAdjustMentBrightness(volume, fcolorAdjustmentBrightness);
        ControlLensDistortionIntensity(volume, flensDistortionIntensity);
        Controlsaturation(volume, fsaturation);
        ControlScreenShake(volume, fScreenShakeIndensity);
        ControlAutoExposure(volume, fAutoExposureMinEV, fAutoExposureMaxEV);
    }

    /// <summary>
    /// Writes the value into the profile's Bloom intensity when the profile has a Bloom setting,
    /// and otherwise does nothing. On the first write since the last reset, it keeps the value it
    /// replaces in m_bloomIntensity so OnBehaviourPause can restore it.
    /// </summary>
    public void ControlBloomIntensity(PostProcessVolume volume, float bloomIntensity)
    {
        if (volume == null)
        {
            return;
        }

        if (volume.profile.TryGetSettings<Bloom>(out Bloom bloom))
        {
            // The capture must come before the write below, or the saved value would be the
            // blended one rather than the profile's own.
            if (m_bloomIntensity == -1)
            {
                m_bloomIntensity = bloom.intensity.value;
            }

            bloom.intensity.value = bloomIntensity;
        }
    }

    /// <summary>
    /// Same capture-then-write steps as ControlBloomIntensity, applied to Vignette intensity.
    /// </summary>
    public void ControlVignetteIntensity(PostProcessVolume volume, float vignetteIntensity)
    {
        if (volume == null)
        {
            return;
        }

        if (volume.profile.TryGetSettings<Vignette>(out Vignette vignette))
        {
            if (m_vignetteIntensity == -1)
            {
                m_vignetteIntensity = vignette.intensity.value;
            }

            vignette.intensity.value = vignetteIntensity;
        }
    }

    /// <summary>
    /// Same capture-then-write steps, applied to Grain intensity.
    /// </summary>
    public void ControlGrainIntensity(PostProcessVolume volume, float grainIntensity)
    {
        if (volume == null)
        {
            return;
        }

        if (volume.profile.TryGetSettings<Grain>(out Grain grain))
        {
            if (m_grainIntensity == -1)
            {
                m_grainIntensity = grain.intensity.value;
            }

            grain.intensity.value = grainIntensity;
        }
    }

    /// <summary>
    /// Same capture-then-write steps, applied to ChromaticAberration intensity.
    /// </summary>
    public void ControlChromaticAberrationIntensity(PostProcessVolume volume, float chromaticAberrationIntensity)
    {
        if (volume == null)
        {
            return;
        }

        if (volume.profile.TryGetSettings<ChromaticAberration>(out ChromaticAberration chromaticAberration))
        {
            if (m_chromaticAberrationIntensity == -1)
            {
                m_chromaticAberrationIntensity = chromaticAberration.intensity.value;
            }

            chromaticAberration.intensity.value = chromaticAberrationIntensity;
        }
    }

    /// <summary>
    /// Same capture-then-write steps, applied to the brightness parameter of
    /// ColorAdjustmentBrightness.
    /// </summary>
    public void ControlColorAdjustMentBrightness(PostProcessVolume volume, float colorAdjustmentBrightness)
    {
        if (volume == null)
        {
            return;
        }

        if (volume.profile.TryGetSettings<ColorAdjustmentBrightness>(out ColorAdjustmentBrightness brightness))
        {
            if (m_colorAdjustmentBrightness == -1)
            {
                m_colorAdjustmentBrightness = brightness.brightness.value;
            }

            brightness.brightness.value = colorAdjustmentBrightness;
        }
    }

    public void ControlLensDistortionIntensity(PostProcessVolume volume, float lensDistortionIntensity)
    {
        if (volume == null)
        {
            return;
        }

        if (volume.profile.TryGetSettings<LensDistortion>(out LensDistortion lensDistortion))
        {
            // -21 lies below the -20 Range minimum, so a value set through the inspector cannot
            // match it.
            if (m_lensDistortionIntensity == -21)
            {
                m_lensDistortionIntensity = lensDistortion.intensity.value;
            }

            lensDistortion.intensity.value = lensDistortionIntensity;
        }
    }

    /// <summary>
    /// Same capture-then-write steps for ColorAdjustmentSaturation, using -2 as its sentinel.
    /// </summary>
    public void Controlsaturation(PostProcessVolume volume, float saturationVal)
    {
        if (volume == null)
        {
            return;
        }

        if (volume.profile.TryGetSettings<ColorAdjustmentSaturation>(out ColorAdjustmentSaturation saturation))
        {
            if (m_saturation == -2)
            {
                m_saturation = saturation.saturation.value;
            }

            saturation.saturation.value = saturationVal;
        }
    }

    /// <summary>
    /// Same capture-then-write steps for the ScreenShakeIndensity parameter of GlitchScreenShake.
    /// </summary>
    public void ControlScreenShake(PostProcessVolume volume, float screenShakeIntensity)
    {
        if (volume == null)
        {
            return;
        }

        if (volume.profile.TryGetSettings<GlitchScreenShake>(out GlitchScreenShake screenShake))
        {
            if (m_ScreenShakeIntensity == -1)
            {
                m_ScreenShakeIntensity = screenShake.ScreenShakeIndensity.value;
            }

            screenShake.ScreenShakeIndensity.value = screenShakeIntensity;
        }
    }

    /// <summary>
    /// Handles two parameters with separate sentinels. Both are captured on the first write, and
    /// both are overwritten on every call.
    /// </summary>
    public void ControlAutoExposure(PostProcessVolume volume, float minEV, float maxEV)
    {
        if (volume == null)
        {
            return;
        }

        if (volume.profile.TryGetSettings<AutoExposure>(out AutoExposure autoExposure))
        {
            if (m_autoExposureMinEV == -10)
            {
                m_autoExposureMinEV = autoExposure.minLuminance.value;
            }

            if (m_autoExposureMaxEV == -10)
            {
                m_autoExposureMaxEV = autoExposure.maxLuminance.value;
            }

            autoExposure.minLuminance.value = minEV;
            autoExposure.maxLuminance.value = maxEV;
        }
    }

    /// <summary>
    /// Writes back the values captured before this behaviour's first writes, then resets all
    /// sentinels, so the next ProcessFrame recaptures whatever the profile holds at that time.
    /// </summary>
    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        if (volume == null)
        {
            return;
        }

        // These calls pass through the same capture checks, but the saved fields already hold real
        // values, so they are not replaced before the restore.
        ControlBloomIntensity(volume, m_bloomIntensity);
        ControlVignetteIntensity(volume, m_vignetteIntensity);
        ControlGrainIntensity(volume, m_grainIntensity);
        ControlChromaticAberrationIntensity(volume, m_chromaticAberrationIntensity);
        ControlColorAdjustMentBrightness(volume, m_colorAdjustmentBrightness);
        ControlLensDistortionIntensity(volume, m_lensDistortionIntensity);
        Controlsaturation(volume, m_saturation);
        ControlScreenShake(volume, m_ScreenShakeIntensity);
        ControlAutoExposure(volume, m_autoExposureMinEV, m_autoExposureMaxEV);

        // The reset must follow the restore. Without it, a later play would skip capturing and
        // restore values saved from an earlier state.
        m_bloomIntensity = -1;
        m_vignetteIntensity = -1;
        m_grainIntensity = -1;
        m_chromaticAberrationIntensity = -1;
        m_colorAdjustmentBrightness = -1;
        m_lensDistortionIntensity = -21;
        m_saturation = -2;
        m_ScreenShakeIntensity = -1;
        m_autoExposureMinEV = -10;
        m_autoExposureMaxEV = -10;
    }
}
