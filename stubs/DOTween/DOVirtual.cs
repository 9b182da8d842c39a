// Stand-in for DOTween's DG.Tweening.DOVirtual: DelayedCall (a tween with no target that calls back once its delay
// has passed, by default on unscaled time) and Float (a virtual float tween reported to a callback).
namespace DG.Tweening
{
    public static class DOVirtual
    {
        /// <summary>Calls <paramref name="callback"/> after <paramref name="delay"/> seconds (real time unless
        /// <paramref name="ignoreTimeScale"/> is false). Completing the returned tween calls it at once.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence();
            s.AddInterval(delay);
            s.onStepComplete = callback;
            s.ignoreTimeScale = ignoreTimeScale;
            return s;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return ValueTweener.OfFloat(() => value, v =>
            {
                value = v;
                onVirtualUpdate?.Invoke(v);
            }, to, duration, null);
        }
    }
}
