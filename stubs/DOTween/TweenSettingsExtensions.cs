// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions: the chained settings (SetEase, SetDelay, SetLoops,
// SetTarget), the callbacks (OnStart, OnUpdate, OnComplete) and the Sequence builders (Append, Join, Insert,
// AppendInterval, AppendCallback, JoinCallback). The ease is kept but tweens move linearly.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null) return null;
            t.ease = ease;
            t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t == null) return null;
            t.easeCurve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            // This stub changes the delay at any time; DOTween ignores SetDelay once the tween has
            // started.
            if (t == null || t.sequenceParent != null) return t;
            t.delay = delay < 0f ? 0f : delay;
            return t;
        }

        /// <summary>-1 loops forever (Restart, Yoyo back and forth, or Incremental adding the change each loop).</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            // This stub changes the loops at any time; DOTween ignores SetLoops once the tween has
            // started.
            if (t == null || t.sequenceParent != null) return t;
            t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
            t.loopType = loopType;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t == null) return null;
            t.target = target;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null) return null;
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null) return null;
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null) return null;
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s == null) return null;
            s.InsertTween(s.duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s == null) return null;
            s.InsertTween(s.LastInsertTime, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s == null) return null;
            s.InsertTween(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s == null) return null;
            s.AddInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s == null) return null;
            s.InsertCallbackAt(s.duration, callback);
            return s;
        }

        public static Sequence JoinCallback(this Sequence s, TweenCallback callback)
        {
            if (s == null) return null;
            s.InsertCallbackAt(s.LastInsertTime, callback);
            return s;
        }
    }
}
