// Stand-in for Unity's UnityEngine.Playables.PlayableDirector: plays its timeline in time only. Its time advances
// on the engine loop (EngineLoop.Tick) by Time.deltaTime while it plays and is active and enabled; when its
// duration has passed it stops and raises stopped. The timeline's tracks are not evaluated. The scene's timeline
// assets are not here: without a playableAsset a director lasts PlayableDirector.DefaultDuration (stand-in only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    public class PlayableDirector : Behaviour
    {
        private static readonly List<PlayableDirector> Playing = new List<PlayableDirector>();

        static PlayableDirector()
        {
            EngineLoop.Tick += AdvanceAll;
            EngineLoop.Resetting += () =>
            {
                Playing.Clear();
                DefaultDuration = 1.0;
            };
        }

        // Stand-in only: how long a director without a playableAsset plays, in seconds (1 s after a reset).
        public static double DefaultDuration { get; set; } = 1.0;

        public PlayableAsset playableAsset;

        [NonSerialized] private bool _started;

        public double time { get; set; }

        public double duration => playableAsset != null ? playableAsset.duration : DefaultDuration;

        public PlayState state { get; private set; } = PlayState.Paused;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> stopped;

        public void Play()
        {
            if (state == PlayState.Playing) return;
            state = PlayState.Playing;
            _started = true;
            if (!Playing.Contains(this)) Playing.Add(this);
            played?.Invoke(this);
        }

        public void Stop()
        {
            bool wasStarted = _started;
            state = PlayState.Paused;
            _started = false;
            time = 0;
            Playing.RemoveAll(d => ReferenceEquals(d, this));
            if (wasStarted) stopped?.Invoke(this);
        }

        private static void AdvanceAll()
        {
            foreach (var director in Playing.ToArray())
            {
                if (director == null)
                {
                    Playing.RemoveAll(d => ReferenceEquals(d, director));
                    continue;
                }
                if (director.state != PlayState.Playing || !director.isActiveAndEnabled) continue;
                director.time += Time.deltaTime;
                if (director.time >= director.duration) director.Stop();
            }
        }
    }
}
