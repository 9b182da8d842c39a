// Stand-in for DOTween's DG.Tweening.ShortcutExtensions: the DO... shortcuts on Transform (move, scale, rotate, path),
// Material (DOFloat), Camera (DOColor) and DOKill on Component/Material. Each tween has the object it is called on as
// its target, so DOKill and DOTween.Kill(target) find it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween also defines DOKill on Material, but this stub defines DOKill on Component only, so
    /// a tween made by DOFloat on a Material can be stopped here only through DOTween.Kill with
    /// that material as the target.
    /// </summary>
    public static class ShortcutExtensions
    {
        // ---- Transform: move ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            ValueTweener.OfVector3(() => target.position, v => target.position = v, endValue, duration, target,
                snapping);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration,
            bool snapping = false) =>
            ValueTweener.OfVector3(() => target.localPosition, v => target.localPosition = v, endValue, duration,
                target, snapping);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration,
            bool snapping = false) =>
            ValueTweener.OfFloat(() => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration, target, snapping);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration,
            bool snapping = false) =>
            ValueTweener.OfFloat(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration, target, snapping);

        // ---- Transform: scale ----

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            ValueTweener.OfVector3(() => target.localScale, v => target.localScale = v, endValue, duration, target);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            ValueTweener.OfFloat(() => target.localScale.x, x =>
            {
                Vector3 s = target.localScale;
                s.x = x;
                target.localScale = s;
            }, endValue, duration, target);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            ValueTweener.OfFloat(() => target.localScale.y, y =>
            {
                Vector3 s = target.localScale;
                s.y = y;
                target.localScale = s;
            }, endValue, duration, target);

        // ---- Transform: rotate ----

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast) =>
            Rotate(target, endValue, duration, mode, false);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast) =>
            Rotate(target, endValue, duration, mode, true);

        /// <summary>Fast: each axis turns the short way to the end angles; FastBeyond360: the Euler angles go from the
        /// start to the end as given (360 is a full turn); WorldAxisAdd: the end value is a turn added around the
        /// world axes.</summary>
        private static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            if (mode == RotateMode.WorldAxisAdd)
            {
                return new ValueTweener(duration, target, () =>
                {
                    Quaternion start = target.rotation;
                    return p => target.rotation = Quaternion.Euler(endValue * p) * start;
                });
            }
            return new ValueTweener(duration, target, () =>
            {
                Vector3 start = local ? target.localEulerAngles : target.eulerAngles;
                Vector3 end = endValue;
                if (mode == RotateMode.Fast)
                {
                    end = new Vector3(start.x + ShortAngle(start.x, endValue.x),
                        start.y + ShortAngle(start.y, endValue.y),
                        start.z + ShortAngle(start.z, endValue.z));
                }
                return p =>
                {
                    Vector3 e = ValueTweener.Lerp(start, end, p, false);
                    if (local) target.localEulerAngles = e;
                    else target.eulerAngles = e;
                };
            });
        }

        /// <summary>Signed turn in -180..180 degrees from <paramref name="from"/> to <paramref name="to"/>.</summary>
        private static float ShortAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        // ---- Transform: path ----

        /// <summary>Moves the world position from where it is through the waypoints, at an even speed along the
        /// straight segments.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10) =>
            Path(target, path, duration, false);

        /// <summary>As DOPath, in local position.</summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10) =>
            Path(target, path, duration, true);

        private static Tweener Path(Transform target, Vector3[] path, float duration, bool local)
        {
            Vector3[] waypoints = path == null ? new Vector3[0] : (Vector3[])path.Clone();
            return new ValueTweener(duration, target, () =>
            {
                var points = new List<Vector3> { local ? target.localPosition : target.position };
                points.AddRange(waypoints);
                var lengths = new float[points.Count];
                for (int i = 1; i < points.Count; i++)
                    lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
                float total = lengths[lengths.Length - 1];
                return p =>
                {
                    if (p < 0f) p = 0f;
                    if (p > 1f) p = 1f;
                    Vector3 pos = points[points.Count - 1];
                    if (total > 0f)
                    {
                        float d = p * total;
                        for (int i = 1; i < points.Count; i++)
                        {
                            if (d > lengths[i] && i < points.Count - 1) continue;
                            float seg = lengths[i] - lengths[i - 1];
                            float f = seg > 0f ? (d - lengths[i - 1]) / seg : 1f;
                            pos = ValueTweener.Lerp(points[i - 1], points[i], Math.Min(Math.Max(f, 0f), 1f), false);
                            break;
                        }
                    }
                    else if (p < 1f)
                    {
                        pos = points[0];
                    }
                    if (local) target.localPosition = pos;
                    else target.position = pos;
                };
            });
        }

        // ---- Material ----

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration) =>
            ValueTweener.OfFloat(() => target.GetFloat(property), v => target.SetFloat(property, v), endValue,
                duration, target);

        // ---- Camera ----

        /// <summary>Tweens the camera's background colour.</summary>
        public static Tweener DOColor(this Camera target, Color endValue, float duration) =>
            ValueTweener.OfColor(() => target.backgroundColor, c => target.backgroundColor = c, endValue, duration,
                target);

        // ---- Kill by target ----

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
