// Stand-in for Unity's Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): a volume with a weight, a
// priority and a profile of effect settings whose parameters keep their values. Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    public class ParameterOverride<T>
    {
        public bool overrideState;
        public T value;
    }

    [Serializable]
    public sealed class FloatParameter : ParameterOverride<float>
    {
    }

    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
    }

    [Serializable]
    public sealed class Bloom : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }

    [Serializable]
    public sealed class Vignette : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
        public FloatParameter smoothness = new FloatParameter { value = 0.2f };
    }

    [Serializable]
    public sealed class ChromaticAberration : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }

    [Serializable]
    public sealed class Grain : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }

    [Serializable]
    public sealed class LensDistortion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }

    [Serializable]
    public sealed class AutoExposure : PostProcessEffectSettings
    {
        public FloatParameter minLuminance = new FloatParameter { value = 0f };
        public FloatParameter maxLuminance = new FloatParameter { value = 0f };
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            var effect = ScriptableObject.CreateInstance<T>();
            return (T)AddSettings(effect);
        }

        public PostProcessEffectSettings AddSettings(PostProcessEffectSettings effect)
        {
            foreach (var item in settings)
                if (item.GetType() == effect.GetType())
                    throw new InvalidOperationException("An effect of this type is already in the profile: " + effect.GetType());
            settings.Add(effect);
            return effect;
        }

        // Finds the effect of exactly this type in the profile.
        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (var item in settings)
            {
                if (item.GetType() == typeof(T))
                {
                    outSetting = (T)item;
                    return true;
                }
            }
            outSetting = null;
            return false;
        }
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public float weight = 1f;
        public float priority;

        [NonSerialized] private PostProcessProfile _profile;

        // The volume's own profile: made (empty) on first use when none is set.
        public PostProcessProfile profile
        {
            get
            {
                // The profile made here always starts empty, while the real volume fills it with
                // copies of its sharedProfile's effects. This stub has no sharedProfile to copy
                // from.
                if (_profile == null) _profile = ScriptableObject.CreateInstance<PostProcessProfile>();
                return _profile;
            }
            set => _profile = value;
        }
    }
}
