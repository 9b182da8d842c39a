// Stand-in for DOTween's DG.Tweening.TweenExtensions: control and state of a tween (Kill, Complete, Pause, Play,
// IsActive, IsPlaying, ElapsedPercentage). As in DOTween they are safe to call on a null or killed tween, and a tween
// nested in a Sequence is controlled through its Sequence only.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>Kills the tween; with <paramref name="complete"/> it is first sent to its end (OnComplete fires).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            if (complete) t.DoComplete();
            if (t.active) t.Kill();
        }

        /// <summary>Sends the tween to its end: values at their end, OnComplete fires (a Sequence's own
        /// AppendCallback/JoinCallback callbacks do not), and it is killed. An infinite loop can't be completed.</summary>
        public static void Complete(this Tween t)
        {
            if (t == null) return;
            t.DoComplete();
        }

        public static void Pause(this Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            t.isPlaying = false;
        }

        public static void Play(this Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || t.isComplete) return;
            t.isPlaying = true;
        }

        public static bool IsActive(this Tween t) => t != null && t.active;

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;

        /// <summary>Elapsed part of the whole tween, 0..1 (of the current loop for an infinite one); 0 once killed.</summary>
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            if (t.duration <= 0f) return t.isComplete ? 1f : 0f;
            if (!includeLoops || t.IsInfinite)
            {
                t.LoopStateAt(t.elapsed, out _, out float x);
                return x;
            }
            float p = t.elapsed / t.FullDuration;
            return p > 1f ? 1f : p;
        }
    }
}
