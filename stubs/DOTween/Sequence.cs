// Stand-in for DOTween's DG.Tweening.Sequence: a timeline of nested tweens, intervals and callbacks. The nested tweens
// are driven by the sequence (they leave the manager's list); each starts (reads its start value) when the sequence
// reaches it, and the callbacks fire when their time is passed, in time order.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            internal Tween tween;            // a nested tween, or null for a callback
            internal TweenCallback callback;
            internal float start;            // position in the sequence
            internal float end;
            internal bool done;              // finished (or fired) in the current loop
            internal bool failed;            // nested tween whose target is gone: no longer rendered
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastInsertTime;
        private int _cycleLoop;       // loop the items are rendered in
        private float _cyclePos;      // position of the items in that loop

        internal Sequence()
        {
            TweenManager.Add(this);
        }

        private bool CanAdd(Tween t)
        {
            if (startupDone)
            {
                UnityEngine.Debug.LogWarning("DOTween: a Sequence can't be changed after it has started.");
                return false;
            }
            if (t == null || !t.active || t.sequenceParent != null || t.startupDone || t == this)
            {
                UnityEngine.Debug.LogWarning("DOTween: only a new, unused tween can be added to a Sequence.");
                return false;
            }
            return true;
        }

        internal void InsertTween(float atPosition, Tween t)
        {
            if (!CanAdd(t)) return;
            // The nested tween's delay becomes part of its position; it can't loop forever inside a sequence.
            atPosition += t.delay;
            _lastInsertTime = atPosition;
            t.sequenceParent = this;
            t.delay = 0f;
            t.delayComplete = true;
            t.autoKill = false;
            if (t.IsInfinite) t.loops = 1;
            var item = new Item { tween = t, start = atPosition, end = atPosition + t.FullDuration };
            _items.Add(item);
            if (item.end > duration) duration = item.end;
        }

        internal void InsertCallbackAt(float atPosition, TweenCallback callback)
        {
            if (startupDone)
            {
                UnityEngine.Debug.LogWarning("DOTween: a Sequence can't be changed after it has started.");
                return;
            }
            _lastInsertTime = atPosition;
            _items.Add(new Item { callback = callback, start = atPosition, end = atPosition });
            if (atPosition > duration) duration = atPosition;
        }

        internal void AddInterval(float interval)
        {
            if (startupDone)
            {
                UnityEngine.Debug.LogWarning("DOTween: a Sequence can't be changed after it has started.");
                return;
            }
            _lastInsertTime = duration;
            duration += interval;
        }

        internal float LastInsertTime => _lastInsertTime;

        internal override bool Startup() => true;

        internal override bool Render(float from, float to, bool withCallbacks)
        {
            int loopTo;
            float posTo;
            if (duration <= 0f)
            {
                loopTo = _cycleLoop;
                posTo = 0f;
            }
            else if (!IsInfinite && to >= FullDuration)
            {
                loopTo = loops - 1;
                posTo = duration;
            }
            else
            {
                loopTo = (int)Math.Floor(to / duration);
                posTo = to - loopTo * duration;
            }

            if (loopTo < _cycleLoop || (loopTo == _cycleLoop && posTo < _cyclePos && !Backwards))
            {
                // Going back (a parent sequence starting a new loop): rewind to the start, then play forward again.
                Rewind();
                _cycleLoop = 0;
                _cyclePos = 0f;
            }
            while (_cycleLoop < loopTo)
            {
                RunCycle(_cyclePos, duration, withCallbacks);
                if (!active) return false;
                _cycleLoop++;
                _cyclePos = 0f;
                if (loopType == LoopType.Yoyo) ResetItemFlags();
                else Rewind();
            }
            RunCycle(_cyclePos, posTo, withCallbacks);
            _cyclePos = posTo;
            return false;
        }

        private bool Backwards => loopType == LoopType.Yoyo && _cycleLoop % 2 == 1;

        /// <summary>Plays the current loop from <paramref name="a"/> to <paramref name="b"/>.</summary>
        private void RunCycle(float a, float b, bool withCallbacks)
        {
            if (Backwards)
            {
                // A Yoyo loop going back: the nested tweens are set to their state at the mirrored time.
                float t = duration - b;
                for (int i = _items.Count - 1; i >= 0 && active; i--)
                {
                    Item it = _items[i];
                    if (it.tween == null || it.failed || !it.tween.startupDone) continue;
                    GotoItem(it, Clamp(t - it.start, 0f, it.tween.FullDuration), false);
                }
                return;
            }

            // Every start, end and callback time inside the step is a stop, so that what happens at an earlier time
            // happens first even when one frame covers several of them.
            var stops = new List<float>();
            foreach (Item it in _items)
            {
                if (it.start > a && it.start < b) stops.Add(it.start);
                if (it.end > a && it.end < b) stops.Add(it.end);
            }
            stops.Sort();
            stops.Add(b);

            foreach (float s in stops)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    if (!active) return;
                    Item it = _items[i];
                    if (it.done || it.failed || s < it.start) continue;
                    if (it.tween == null)
                    {
                        it.done = true;
                        if (withCallbacks) TweenManager.Fire(it.callback);
                        continue;
                    }
                    GotoItem(it, Math.Min(s - it.start, it.tween.FullDuration), withCallbacks);
                    if (!it.failed && it.tween.isComplete) it.done = true;
                }
            }
        }

        private void GotoItem(Item it, float localTime, bool withCallbacks)
        {
            if (it.tween.Goto(localTime, withCallbacks))
            {
                // As DOTween does by default, a nested tween that fails is dropped and the sequence goes on.
                it.failed = true;
                it.tween.active = false;
            }
        }

        /// <summary>Back to the start of a loop: nested tweens are set to their start in reverse order.</summary>
        private void Rewind()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                Item it = _items[i];
                if (it.tween != null && !it.failed && it.tween.startupDone)
                {
                    GotoItem(it, 0f, false);
                    it.tween.ResetForLoop();
                }
            }
            ResetItemFlags();
        }

        private void ResetItemFlags()
        {
            foreach (Item it in _items)
            {
                it.done = false;
                if (it.tween != null && !it.failed) it.tween.isComplete = false;
            }
        }

        internal override void ResetForLoop()
        {
            base.ResetForLoop();
            _cycleLoop = 0;
            _cyclePos = 0f;
            ResetItemFlags();
        }

        internal override void Kill()
        {
            base.Kill();
            foreach (Item it in _items)
                if (it.tween != null) it.tween.Kill();
        }

        private static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    }
}
