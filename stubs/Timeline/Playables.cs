// Stand-in for Unity's UnityEngine.Playables graph types (Playable, ScriptPlayable<T>, PlayableGraph, FrameData,
// PlayableBehaviour, PlayableAsset): playables are nodes with inputs and input weights that hold their behaviour,
// enough for a track mixer's ProcessFrame to read its clips. Nothing is evaluated on its own.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    /// <summary>
    /// Unity's interface also declares OnGraphStart, OnGraphStop, OnPlayableCreate,
    /// OnPlayableDestroy and PrepareFrame; this stub declares only these three.
    /// </summary>
    public interface IPlayableBehaviour
    {
        void OnBehaviourPlay(Playable playable, FrameData info);
        void OnBehaviourPause(Playable playable, FrameData info);
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    // A reference to a playable node of a graph; the default handle is the null playable.
    public struct PlayableHandle
    {
        internal readonly PlayableNode Node;

        internal PlayableHandle(PlayableNode node)
        {
            Node = node;
        }

        public bool IsValid() => Node != null;

        internal sealed class PlayableNode
        {
            public object Behaviour;
            public readonly List<PlayableNode> Inputs = new List<PlayableNode>();
            public readonly List<float> Weights = new List<float>();

            public PlayableNode(object behaviour, int inputCount)
            {
                Behaviour = behaviour;
                for (int i = 0; i < inputCount; i++)
                {
                    Inputs.Add(null);
                    Weights.Add(0f);
                }
            }
        }
    }

    /// <summary>
    /// Unlike Unity's PlayableGraph, which owns its playables and can be played and evaluated, this
    /// struct has no members, and the Create methods ignore the graph passed in.
    /// </summary>
    public struct PlayableGraph
    {
    }

    /// <summary>
    /// Unity's FrameData carries the frame's delta time and weight; this one carries nothing.
    /// </summary>
    public struct FrameData
    {
    }

    public struct Playable : IPlayable
    {
        private readonly PlayableHandle _handle;

        internal Playable(PlayableHandle handle)
        {
            _handle = handle;
        }

        public static Playable Null => new Playable(default);

        public static Playable Create(PlayableGraph graph, int inputCount = 0)
        {
            return new Playable(new PlayableHandle(new PlayableHandle.PlayableNode(null, inputCount)));
        }

        public PlayableHandle GetHandle() => _handle;
    }

    public struct ScriptPlayable<T> : IPlayable where T : class, IPlayableBehaviour, new()
    {
        private readonly PlayableHandle _handle;

        internal ScriptPlayable(PlayableHandle handle)
        {
            if (handle.IsValid() && !(handle.Node.Behaviour is T))
                throw new InvalidCastException("Incompatible handle: cannot cast a playable of type "
                    + (handle.Node.Behaviour?.GetType().Name ?? "Playable") + " to ScriptPlayable<" + typeof(T).Name + ">.");
            _handle = handle;
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return new ScriptPlayable<T>(new PlayableHandle(new PlayableHandle.PlayableNode(new T(), inputCount)));
        }

        // The behaviour is a copy of the template (its fields copied as they are), or a new one without template.
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            T behaviour = template == null ? new T()
                : template is ICloneable cloneable ? (T)cloneable.Clone() : template;
            return new ScriptPlayable<T>(new PlayableHandle(new PlayableHandle.PlayableNode(behaviour, inputCount)));
        }

        public PlayableHandle GetHandle() => _handle;

        public T GetBehaviour() => _handle.Node?.Behaviour as T;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable._handle);

        public static explicit operator ScriptPlayable<T>(Playable playable) => new ScriptPlayable<T>(playable.GetHandle());
    }

    /// <summary>
    /// Unity's extensions also connect inputs and set input weights; these only read them.
    /// </summary>
    public static class PlayableExtensions
    {
        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable
        {
            return Node(playable).Inputs.Count;
        }

        public static Playable GetInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            var node = Node(playable);
            if (inputPort < 0 || inputPort >= node.Inputs.Count) return Playable.Null;
            return new Playable(new PlayableHandle(node.Inputs[inputPort]));
        }

        public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable
        {
            var node = Node(playable);
            return inputIndex >= 0 && inputIndex < node.Weights.Count ? node.Weights[inputIndex] : 0f;
        }

        private static PlayableHandle.PlayableNode Node<U>(U playable) where U : struct, IPlayable
        {
            return playable.GetHandle().Node ?? throw new ArgumentException("The playable is null.");
        }
    }

    [Serializable]
    public abstract class PlayableBehaviour : IPlayableBehaviour, ICloneable
    {
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }

        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }

        public virtual object Clone() => MemberwiseClone();
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        // As in Unity, an asset that does not say how long it lasts lasts forever.
        public virtual double duration => double.PositiveInfinity;
    }
}
