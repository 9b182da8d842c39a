// Stand-in for DOTween's static DG.Tweening.DOTween class: DOTween.To for the value types the game tweens,
// DOTween.Sequence() and DOTween.Kill(target).
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            ValueTweener.OfFloat(() => getter(), v => setter(v), endValue, duration, null);

        public static Tweener To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration) =>
            new ValueTweener(duration, null, () =>
            {
                double s = getter();
                return p => setter(ValueTweener.Lerp(s, endValue, p));
            });

        /// <summary>Integer tween: the in-between values are rounded to whole numbers.</summary>
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            new ValueTweener(duration, null, () =>
            {
                int s = getter();
                return p => setter((int)System.Math.Round(ValueTweener.Lerp((double)s, endValue, p)));
            });

        /// <summary>Long tween: the in-between values are rounded to whole numbers.</summary>
        public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration) =>
            new ValueTweener(duration, null, () =>
            {
                long s = getter();
                return p => setter((long)System.Math.Round(ValueTweener.Lerp((double)s, endValue, p)));
            });

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            ValueTweener.OfColor(() => getter(), v => setter(v), endValue, duration, null);

        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills every running tween whose target is <paramref name="targetOrId"/> (completing it first when
        /// <paramref name="complete"/>); returns how many were killed.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (Tween t in TweenManager.Running())
            {
                if (!ReferenceEquals(t.target, targetOrId)) continue;
                if (complete) t.DoComplete();
                if (t.active) t.Kill();
                count++;
            }
            return count;
        }
    }
}
