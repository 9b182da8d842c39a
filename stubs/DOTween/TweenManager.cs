// Stand-in for DOTween's tween manager (the DOTween component's update): keeps the running tweens and advances them
// once a frame on UnityEngine.EngineLoop.Tick, by Time.deltaTime (Time.unscaledDeltaTime for tweens that ignore the
// time scale) times the tween's own timeScale. Tweens whose target was destroyed are killed. EngineLoop.Resetting
// kills everything.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        private static readonly List<Tween> Active = new List<Tween>();
        private static bool _hooked;

        internal static void Add(Tween t)
        {
            if (!_hooked)
            {
                _hooked = true;
                EngineLoop.Tick += Update;
                EngineLoop.Resetting += KillAllNow;
            }
            Active.Add(t);
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            float unscaledDt = Time.unscaledDeltaTime;
            // Tweens created during this update start on the next one.
            Tween[] snapshot = Active.ToArray();
            foreach (Tween t in snapshot)
            {
                if (!t.active || t.sequenceParent != null) continue;
                if (t.TargetDestroyed)
                {
                    t.Kill();
                    continue;
                }
                if (!t.isPlaying) continue;
                t.Advance((t.ignoreTimeScale ? unscaledDt : dt) * t.timeScale);
            }
            Active.RemoveAll(t => !t.active || t.sequenceParent != null);
        }

        /// <summary>Root tweens that are still alive.</summary>
        internal static List<Tween> Running()
        {
            var list = new List<Tween>();
            foreach (Tween t in Active)
                if (t.active && t.sequenceParent == null) list.Add(t);
            return list;
        }

        private static void KillAllNow()
        {
            foreach (Tween t in Active.ToArray()) t.Kill();
            Active.Clear();
        }

        /// <summary>Runs a tween callback; as in DOTween's safe mode an exception is logged and the tween goes on.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogError("DOTween: an error inside a tween callback was caught: " + e);
            }
        }
    }
}
