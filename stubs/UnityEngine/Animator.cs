// Stand-in for Unity's UnityEngine.Animator and AnimatorStateInfo: there are no animation clips, so the
// animator keeps the state last played (Play/CrossFade) and its parameters. The state's normalized time runs at
// one per second of game time (counted when it is read, for the time since the last read, if the animator is
// then enabled on an active object), so code that waits for normalizedTime >= 1 goes on after a second.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private string _state;
        private float _startNormalizedTime;
        private float _elapsed;
        private float _syncTime;

        // Plays a state from the start; a state that is already playing goes on.
        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (_state == stateName) return;
                normalizedTime = 0f;
            }
            Enter(stateName, normalizedTime);
        }

        // Blends into a state over a time; the stand-in switches to it at once, from its start.
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer)
        {
            Enter(stateName, 0f);
        }

        public void SetBool(string name, bool value) { _bools[name] = value; }

        // Back to the default pose: no state, parameters cleared.
        public void Rebind()
        {
            _bools.Clear();
            Enter(null, 0f);
        }

        // Steps the animator by deltaTime by hand.
        public void Update(float deltaTime) { _elapsed += deltaTime; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            return new AnimatorStateInfo(_state, _startNormalizedTime + _elapsed);
        }

        private void Enter(string stateName, float normalizedTime)
        {
            _state = stateName;
            _startNormalizedTime = normalizedTime;
            _elapsed = 0f;
            _syncTime = Time.time;
        }

        private void Sync()
        {
            if (isActiveAndEnabled) _elapsed += Time.time - _syncTime;
            _syncTime = Time.time;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            _name = name;
            this.normalizedTime = normalizedTime;
        }

        // Time in the state: 0 at its start, 1 after one length (one second here), growing on while it loops.
        public float normalizedTime { get; }

        // The state's name, or its "Layer.State" path.
        public bool IsName(string name) =>
            _name != null && name != null && (name == _name || name.EndsWith("." + _name));
    }
}
