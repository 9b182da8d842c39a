// Stand-in for the XPostProcessing effects the game uses (GlitchLineBlock, GlitchScreenShake,
// ColorAdjustmentBrightness, ColorAdjustmentSaturation): post-processing v2 effect settings whose parameters keep
// their values. Nothing is rendered.
using System;
using UnityEngine.Rendering.PostProcessing;

namespace XPostProcessing
{
    [Serializable]
    public sealed class GlitchLineBlock : PostProcessEffectSettings
    {
        public FloatParameter Amount = new FloatParameter();
    }

    [Serializable]
    public sealed class GlitchScreenShake : PostProcessEffectSettings
    {
        public FloatParameter ScreenShakeIndensity = new FloatParameter();
    }

    [Serializable]
    public sealed class ColorAdjustmentBrightness : PostProcessEffectSettings
    {
        public FloatParameter brightness = new FloatParameter();
    }

    [Serializable]
    public sealed class ColorAdjustmentSaturation : PostProcessEffectSettings
    {
        public FloatParameter saturation = new FloatParameter();
    }
}
