// Stand-in for MoreMountains Feel's MoreMountains.Tools.MMProgressBar: keeps the bar's value (the current value
// mapped from [min, max] to [0, 1]); the bar is not drawn and a bump moves nothing.
using UnityEngine;

namespace MoreMountains.Tools
{
    public class MMProgressBar : MonoBehaviour
    {
        // The value the bar is going to (0..1 for a value inside [min, max]).
        public float BarTarget;

        // The value the bar shows: the target at once, as nothing is animated.
        public float BarProgress;

        public void UpdateBar(float currentValue, float minValue, float maxValue)
        {
            BarTarget = maxValue == minValue ? 0f : (currentValue - minValue) / (maxValue - minValue);
            BarProgress = BarTarget;
        }

        public void Bump() { }
    }
}
