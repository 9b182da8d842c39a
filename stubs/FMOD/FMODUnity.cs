// Stand-in for FMOD's Unity integration (FMODUnity.RuntimeManager, EventReference, StudioEventEmitter): events are
// created, started and stopped as handles that keep what is set; the banks are not here and nothing is played.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public FMOD.GUID Guid;
        public string Path;

        // The banks are not here, so an event's GUID is made from its path: the same path gives the same GUID.
        public static EventReference Find(string path)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(path ?? ""));
            return new EventReference { Path = path, Guid = new FMOD.GUID(new System.Guid(hash)) };
        }

        public override string ToString() => Path ?? Guid.ToString();
    }

    public class RuntimeManager : MonoBehaviour
    {
        internal static readonly Dictionary<string, float> VcaVolumes = new Dictionary<string, float>();
        private static readonly List<string> _playedOneShots = new List<string>();

        static RuntimeManager()
        {
            EngineLoop.Resetting += () =>
            {
                VcaVolumes.Clear();
                _playedOneShots.Clear();
            };
        }

        // Stand-in only: the paths given to PlayOneShot in this run, in order.
        public static IReadOnlyList<string> PlayedOneShots => _playedOneShots;

        public static void PlayOneShot(string path, Vector3 position = default)
        {
            _playedOneShots.Add(path);
        }

        public static EventInstance CreateInstance(EventReference eventReference)
        {
            return new EventInstance(eventReference.ToString());
        }

        public static EventInstance CreateInstance(string path)
        {
            return new EventInstance(path);
        }

        public static VCA GetVCA(string path)
        {
            return new VCA(path);
        }
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        public EventReference EventReference;

        private EventInstance _instance;

        // Starts the emitter's event instance (made on first play, or again after Stop).
        public void Play()
        {
            if (!_instance.isValid()) _instance = RuntimeManager.CreateInstance(EventReference);
            _instance.start();
        }

        public void Stop()
        {
            if (!_instance.isValid()) return;
            _instance.stop(STOP_MODE.ALLOWFADEOUT);
            _instance.release();
            _instance = default;
        }
    }
}
