// Stand-in for Unity's UnityEngine.ParticleSystem and its module structs, ParticleSystemForceField and
// ParticleSystemTriggerEventType: the system keeps its settings (start colour, bursts, external forces,
// trigger colliders) and whether it is playing (from Play until Stop). No particle is simulated, so none ever
// enters a trigger.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool _playing;
        private MinMaxGradient _startColor = new MinMaxGradient(Color.white);
        private Burst[] _bursts = new Burst[0];
        private bool _externalForcesEnabled;
        private readonly List<ParticleSystemForceField> _influences = new List<ParticleSystemForceField>();
        private readonly List<Component> _triggerColliders = new List<Component>();

        public bool isPlaying => _playing;

        /// <summary>
        /// Unity's Play() also plays the child particle systems by default; this stub only marks
        /// this one system as playing.
        /// </summary>
        public void Play() { _playing = true; }
        public void Stop() { _playing = false; }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ExternalForcesModule externalForces => new ExternalForcesModule(this);
        public TriggerModule trigger => new TriggerModule(this);

        // The particles that met the trigger condition this frame: none.
        public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles)
        {
            particles.Clear();
            return 0;
        }

        /// <summary>
        /// The body is empty, so the given particles are dropped; Unity writes them back into the
        /// system.
        /// </summary>
        public void SetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles) { }

        // The modules are handles into their system, as in Unity: a copy writes through.
        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }

            public MinMaxGradient startColor
            {
                get => _system._startColor;
                set => _system._startColor = value;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }

            public int burstCount
            {
                get => _system._bursts.Length;
                set => System.Array.Resize(ref _system._bursts, value);
            }

            public void SetBurst(int index, Burst burst) { _system._bursts[index] = burst; }
        }

        public struct ExternalForcesModule
        {
            private readonly ParticleSystem _system;
            internal ExternalForcesModule(ParticleSystem system) { _system = system; }

            public bool enabled
            {
                get => _system._externalForcesEnabled;
                set => _system._externalForcesEnabled = value;
            }

            public void AddInfluence(ParticleSystemForceField field) { _system._influences.Add(field); }
        }

        public struct TriggerModule
        {
            private readonly ParticleSystem _system;
            internal TriggerModule(ParticleSystem system) { _system = system; }

            public void AddCollider(Component collider) { _system._triggerColliders.Add(collider); }
        }

        // A burst of count particles at a time after the start.
        public struct Burst
        {
            private readonly float _time;
            private readonly MinMaxCurve _count;

            public Burst(float _time, MinMaxCurve _count)
            {
                this._time = _time;
                this._count = _count;
            }
        }

        /// <summary>
        /// Unity's Particle also carries position, velocity, colour, size and more; this stub has
        /// only the remaining lifetime.
        /// </summary>
        public struct Particle
        {
            public float remainingLifetime { get; set; }
        }

        public struct MinMaxCurve
        {
            private readonly float _constant;

            public MinMaxCurve(float constant) { _constant = constant; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    /// <summary>
    /// Unity's force field has shape, strength and other settings; this stub has none.
    /// </summary>
    public sealed class ParticleSystemForceField : Behaviour
    {
    }

    public enum ParticleSystemTriggerEventType
    {
        /// <summary>
        /// Unity also defines Inside = 0, Outside = 1 and Exit = 3; this stub has only Enter.
        /// </summary>
        Enter = 2,
    }
}
