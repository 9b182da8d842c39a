// Stand-in for DOTween's value tweeners (TweenerCore and its plug-ins): one class that reads its start value when it
// starts and then sets start + (end - start) * progress, with progress the linear position in the current loop
// (Yoyo plays odd loops backwards, Incremental adds one whole change per completed loop).
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class ValueTweener : Tweener
    {
        // Called at startup: reads the start value and returns the setter for a progress (0 = start, 1 = end).
        private readonly Func<Action<float>> _startup;
        private Action<float> _apply;

        internal ValueTweener(float duration, object target, Func<Action<float>> startup)
        {
            this.duration = duration < 0f ? 0f : duration;
            this.target = target;
            _startup = startup;
            TweenManager.Add(this);
        }

        internal override bool Startup()
        {
            _apply = _startup();
            return _apply != null;
        }

        internal override bool Render(float from, float to, bool withCallbacks)
        {
            LoopStateAt(to, out int loopIndex, out float x);
            float p;
            switch (loopType)
            {
                case LoopType.Yoyo:
                    p = loopIndex % 2 == 1 ? 1f - x : x;
                    break;
                case LoopType.Incremental:
                    p = loopIndex + x;
                    break;
                default:
                    p = x;
                    break;
            }
            try
            {
                _apply(p);
            }
            catch (Exception e)
            {
                // As DOTween's safe mode: a setter that fails (its target is gone) kills the tween.
                Debug.LogWarning("DOTween: a tween's target or field is missing; the tween was killed: " + e.Message);
                return true;
            }
            return false;
        }

        // Linear in-betweens, not clamped so that Incremental loops can go past the end value.
        internal static float Lerp(float a, float b, float p) => a + (b - a) * p;

        internal static double Lerp(double a, double b, float p) => a + (b - a) * p;

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float p, bool snap)
        {
            var v = new Vector2(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p));
            return snap ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float p, bool snap)
        {
            var v = new Vector3(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p), Lerp(a.z, b.z, p));
            return snap ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }

        internal static Color Lerp(Color a, Color b, float p) =>
            new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p));

        internal static float Snap(float v, bool snap) => snap ? (float)Math.Round(v) : v;

        // Factories used by DOTween.To and the shortcut extensions.
        internal static Tweener OfFloat(Func<float> get, Action<float> set, float end, float duration, object target,
            bool snap = false) =>
            new ValueTweener(duration, target, () =>
            {
                float s = get();
                return p => set(Snap(Lerp(s, end, p), snap));
            });

        internal static Tweener OfVector2(Func<Vector2> get, Action<Vector2> set, Vector2 end, float duration,
            object target, bool snap = false) =>
            new ValueTweener(duration, target, () =>
            {
                Vector2 s = get();
                return p => set(Lerp(s, end, p, snap));
            });

        internal static Tweener OfVector3(Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration,
            object target, bool snap = false) =>
            new ValueTweener(duration, target, () =>
            {
                Vector3 s = get();
                return p => set(Lerp(s, end, p, snap));
            });

        internal static Tweener OfColor(Func<Color> get, Action<Color> set, Color end, float duration, object target) =>
            new ValueTweener(duration, target, () =>
            {
                Color s = get();
                return p => set(Lerp(s, end, p));
            });

        /// <summary>Tweens only the alpha of a colour (DOFade).</summary>
        internal static Tweener OfAlpha(Func<Color> get, Action<Color> set, float end, float duration, object target) =>
            new ValueTweener(duration, target, () =>
            {
                float s = get().a;
                return p =>
                {
                    Color c = get();
                    c.a = Lerp(s, end, p);
                    set(c);
                };
            });
    }
}
