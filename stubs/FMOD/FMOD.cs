// Stand-in for FMOD's core types (FMOD.RESULT, FMOD.GUID) and its Studio handles (FMOD.Studio.EventInstance,
// FMOD.Studio.VCA, FMOD.Studio.STOP_MODE): handles that keep what is set (started, volume); no sound is played.
using System;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE
    }

    public struct GUID : IEquatable<GUID>
    {
        public int Data1;
        public int Data2;
        public int Data3;
        public int Data4;

        public GUID(Guid guid)
        {
            byte[] bytes = guid.ToByteArray();
            Data1 = BitConverter.ToInt32(bytes, 0);
            Data2 = BitConverter.ToInt32(bytes, 4);
            Data3 = BitConverter.ToInt32(bytes, 8);
            Data4 = BitConverter.ToInt32(bytes, 12);
        }

        public bool Equals(GUID other) =>
            Data1 == other.Data1 && Data2 == other.Data2 && Data3 == other.Data3 && Data4 == other.Data4;

        public override bool Equals(object obj) => obj is GUID other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Data1, Data2, Data3, Data4);

        public static bool operator ==(GUID a, GUID b) => a.Equals(b);

        public static bool operator !=(GUID a, GUID b) => !a.Equals(b);

        public override string ToString()
        {
            var bytes = new byte[16];
            BitConverter.GetBytes(Data1).CopyTo(bytes, 0);
            BitConverter.GetBytes(Data2).CopyTo(bytes, 4);
            BitConverter.GetBytes(Data3).CopyTo(bytes, 8);
            BitConverter.GetBytes(Data4).CopyTo(bytes, 12);
            return "{" + new Guid(bytes) + "}";
        }
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    // A handle: copies share the instance, and it stays valid until it is released.
    public struct EventInstance
    {
        private readonly State _state;

        internal EventInstance(string path)
        {
            _state = new State { Path = path };
        }

        public bool isValid() => _state != null && !_state.Released;

        public RESULT start()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            _state.Playing = true;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            // The mode is ignored and the instance stops at once. In FMOD, ALLOWFADEOUT lets the
            // event fade out before it stops.
            _state.Playing = false;
            return RESULT.OK;
        }

        public RESULT release()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            _state.Released = true;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            _state.Volume = volume;
            return RESULT.OK;
        }

        private sealed class State
        {
            public string Path;
            public bool Playing;
            public bool Released;
            public float Volume = 1f;
        }
    }

    // A VCA by path: its volume is kept by RuntimeManager for the run.
    public struct VCA
    {
        private readonly string _path;

        internal VCA(string path)
        {
            _path = path;
        }

        public RESULT setVolume(float volume)
        {
            FMODUnity.RuntimeManager.VcaVolumes[_path] = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = FMODUnity.RuntimeManager.VcaVolumes.TryGetValue(_path, out var v) ? v : 1f;
            return RESULT.OK;
        }
    }
}
