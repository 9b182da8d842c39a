// Stand-in for DOTween's DG.Tweening.Tween (the base of Tweener and Sequence). A tween is driven by the stand-in's
// TweenManager on UnityEngine.EngineLoop.Tick: it waits its delay, then plays its loops over its duration, moving its
// target linearly (the ease is kept but not applied) and firing OnStart/OnUpdate/OnComplete at their time.
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        /// <summary>Speed of this tween (1 = normal).</summary>
        public float timeScale = 1f;

        // Settings.
        internal object target;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal UnityEngine.AnimationCurve easeCurve;
        internal bool autoKill = true;
        internal bool ignoreTimeScale;
        internal TweenCallback onStart, onUpdate, onComplete, onStepComplete;

        // State.
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        internal bool playedOnce;
        internal bool delayComplete;
        internal float elapsedDelay;
        internal float elapsed;          // time played after the delay, over all loops
        internal float duration;         // one loop
        internal Sequence sequenceParent;

        internal bool IsInfinite => loops < 0;

        internal float FullDuration => IsInfinite ? float.PositiveInfinity : duration * loops;

        /// <summary>Reads the start values; false when the tween cannot run (it is then killed).</summary>
        internal abstract bool Startup();

        /// <summary>Renders the tween at <paramref name="to"/> (time after the delay) coming from
        /// <paramref name="from"/>; true when the tween failed (its target is gone).</summary>
        internal abstract bool Render(float from, float to, bool withCallbacks);

        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;

        /// <summary>Loops completed at elapsed time <paramref name="e"/>.</summary>
        internal int CompletedLoopsAt(float e)
        {
            if (!IsInfinite && e >= FullDuration) return loops;
            if (duration <= 0f) return 0;
            return (int)Math.Floor(e / duration);
        }

        /// <summary>Loop index and the position inside it (0..1) at elapsed time <paramref name="e"/>.</summary>
        internal void LoopStateAt(float e, out int loopIndex, out float x)
        {
            if (duration <= 0f || (!IsInfinite && e >= FullDuration))
            {
                loopIndex = IsInfinite ? 0 : Math.Max(loops - 1, 0);
                x = 1f;
                return;
            }
            loopIndex = (int)Math.Floor(e / duration);
            x = (e - loopIndex * duration) / duration;
            if (x > 1f) x = 1f;
            if (x < 0f) x = 0f;
        }

        /// <summary>Moves the tween to elapsed time <paramref name="to"/>. With callbacks (a normal update) OnStart fires
        /// the first time; OnUpdate, step completions and OnComplete fire in both modes. True when the tween failed.</summary>
        internal bool Goto(float to, bool withCallbacks)
        {
            if (TargetDestroyed) return true;
            if (!startupDone)
            {
                startupDone = true;
                bool ok;
                try { ok = Startup(); }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogWarning("DOTween: a tween could not start and was killed: " + e.Message);
                    return true;
                }
                if (!ok) return true;
            }
            if (withCallbacks && !playedOnce)
            {
                playedOnce = true;
                TweenManager.Fire(onStart);
                if (!active) return false;
            }

            if (to < 0f) to = 0f;
            if (!IsInfinite && to > FullDuration) to = FullDuration;
            float from = elapsed;
            bool wasComplete = isComplete;
            // A zero-length tween stands at its end before it has played: none of its loops is done yet.
            int oldLoops = !wasComplete && from >= FullDuration ? 0 : CompletedLoopsAt(from);
            elapsed = to;
            if (Render(from, to, withCallbacks)) return true;
            if (!active) return false;
            isComplete = !IsInfinite && to >= FullDuration;

            TweenManager.Fire(onUpdate);
            int newLoops = CompletedLoopsAt(to) - oldLoops;
            for (int i = 0; i < newLoops && active; i++) TweenManager.Fire(onStepComplete);
            if (isComplete && !wasComplete && active) TweenManager.Fire(onComplete);
            return false;
        }

        /// <summary>One frame of a root tween: the delay first, then the play time.</summary>
        internal void Advance(float dt)
        {
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                delayComplete = true;
            }
            if (Goto(elapsed + dt, true))
            {
                Kill();
                return;
            }
            if (active && isComplete)
            {
                isPlaying = false;
                if (autoKill) Kill();
            }
        }

        internal void DoComplete()
        {
            if (!active || sequenceParent != null || IsInfinite) return;
            if (!isComplete)
            {
                delayComplete = true;
                if (Goto(FullDuration, false))
                {
                    Kill();
                    return;
                }
            }
            if (!active) return;
            isPlaying = false;
            if (autoKill) Kill();
        }

        internal virtual void Kill()
        {
            active = false;
            isPlaying = false;
        }

        /// <summary>Back to the state before the loop started (used by a Sequence between its loops).</summary>
        internal virtual void ResetForLoop()
        {
            elapsed = 0f;
            isComplete = false;
        }
    }

    /// <summary>A tween that moves one value (DOTween's Tweener).</summary>
    public abstract class Tweener : Tween
    {
    }
}
