// Stand-in for the Spine runtime (namespace Spine: Skeleton, SkeletonData, Skin, SlotData, Attachment, Animation,
// AnimationState, TrackEntry). The skeleton data assets are not here, so a skeleton's data answers for every name
// the code asks for (a skin, slot or animation of that name is made on first use), and an animation lasts
// Animation.DefaultDuration unless its Duration is set. Tracks keep their entries; an entry's time advances on the
// engine loop (see SkeletonGraphic) and Complete fires each time it reaches the end of its animation. Nothing is
// posed or drawn.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class SlotData
    {
        public int Index { get; }
        public string Name { get; }

        public SlotData(int index, string name)
        {
            Index = index;
            Name = name;
        }
    }

    public class Attachment
    {
        public string Name { get; }

        public Attachment(string name)
        {
            Name = name;
        }

        public Attachment Copy() => new Attachment(Name);

        public override string ToString() => Name;
    }

    public class Skin
    {
        // Attachments by slot index and attachment name, as Spine keys them.
        internal readonly Dictionary<(int slotIndex, string name), Attachment> Attachments =
            new Dictionary<(int, string), Attachment>();

        public string Name { get; }

        public Skin(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name), "name cannot be null.");
        }

        public void SetAttachment(int slotIndex, string name, Attachment attachment)
        {
            if (attachment == null) throw new ArgumentNullException(nameof(attachment), "attachment cannot be null.");
            Attachments[(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachments.TryGetValue((slotIndex, name), out var attachment);
            return attachment;
        }

        // Adds the other skin's attachments; an attachment for the same slot and name replaces this skin's.
        public void AddSkin(Skin skin)
        {
            foreach (var pair in skin.Attachments) Attachments[pair.Key] = pair.Value;
        }

        public override string ToString() => Name;
    }

    public class Animation
    {
        private float? _duration;

        // Stand-in only: how long an animation lasts when its Duration is not set (the data is not here). Back to
        // 1 s when the engine loop resets.
        public static float DefaultDuration { get; set; } = 1f;

        static Animation()
        {
            UnityEngine.EngineLoop.Resetting += () => DefaultDuration = 1f;
        }

        public string Name { get; }

        public float Duration
        {
            get => _duration ?? DefaultDuration;
            set => _duration = value;
        }

        public Animation(string name, float? duration = null)
        {
            Name = name;
            _duration = duration;
        }

        public override string ToString() => Name;
    }

    public class SkeletonData
    {
        private Skin _defaultSkin;

        public List<Skin> Skins { get; } = new List<Skin>();
        public List<SlotData> Slots { get; } = new List<SlotData>();
        public List<Animation> Animations { get; } = new List<Animation>();

        public Skin DefaultSkin
        {
            get
            {
                if (_defaultSkin == null)
                {
                    _defaultSkin = new Skin("default");
                    Skins.Insert(0, _defaultSkin);
                }
                return _defaultSkin;
            }
        }

        public Skin FindSkin(string skinName)
        {
            if (skinName == null) throw new ArgumentNullException(nameof(skinName), "skinName cannot be null.");
            if (skinName == "default") return DefaultSkin;
            foreach (var skin in Skins)
                if (skin.Name == skinName) return skin;
            var made = new Skin(skinName);
            Skins.Add(made);
            return made;
        }

        public SlotData FindSlot(string slotName)
        {
            if (slotName == null) throw new ArgumentNullException(nameof(slotName), "slotName cannot be null.");
            foreach (var slot in Slots)
                if (slot.Name == slotName) return slot;
            var made = new SlotData(Slots.Count, slotName);
            Slots.Add(made);
            return made;
        }

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException(nameof(animationName), "animationName cannot be null.");
            foreach (var animation in Animations)
                if (animation.Name == animationName) return animation;
            var made = new Animation(animationName);
            Animations.Add(made);
            return made;
        }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; }

        public Skin Skin { get; set; }

        public Skeleton(SkeletonData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data), "data cannot be null.");
        }

        public void SetSkin(string skinName)
        {
            SetSkin(Data.FindSkin(skinName));
        }

        public void SetSkin(Skin newSkin)
        {
            Skin = newSkin;
        }

        // Poses are not computed: nothing to reset.
        public void SetSlotsToSetupPose() { }

        public void SetToSetupPose() { }
    }

    public class TrackEntry
    {
        internal int Completions;
        internal bool IsEmpty;

        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float MixDuration { get; set; }

        public event AnimationState.TrackEntryDelegate Complete;

        internal void OnComplete() => Complete?.Invoke(this);

        public override string ToString() => Animation == null ? "<none>" : Animation.Name;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        private static readonly Animation EmptyAnimation = new Animation("<empty>", 0f);

        private readonly SkeletonData _data;
        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data), "data cannot be null.");
        }

        public float TimeScale { get; set; } = 1f;

        public event TrackEntryDelegate Complete;

        // Replaces the track's entry; the replaced entry fires nothing more.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var animation = _data.FindAnimation(animationName);
            return SetEntry(trackIndex, new TrackEntry { Animation = animation, Loop = loop, TrackIndex = trackIndex });
        }

        // An empty animation on the track; the track is cleared once its mix duration has passed.
        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            return SetEntry(trackIndex, new TrackEntry
            {
                Animation = EmptyAnimation, TrackIndex = trackIndex, MixDuration = mixDuration, IsEmpty = true
            });
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
        }

        public void ClearTracks()
        {
            _tracks.Clear();
        }

        private TrackEntry SetEntry(int trackIndex, TrackEntry entry)
        {
            if (trackIndex < 0) throw new ArgumentOutOfRangeException(nameof(trackIndex), "trackIndex must be >= 0.");
            while (_tracks.Count <= trackIndex) _tracks.Add(null);
            _tracks[trackIndex] = entry;
            return entry;
        }

        // Advances every track's entry by delta seconds and fires Complete (the entry's listeners, then the
        // state's) each time an entry reaches the end of its animation: once for a one-shot, at each loop end
        // for a looping one.
        internal void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < _tracks.Count; i++)
            {
                var entry = _tracks[i];
                if (entry == null) continue;
                entry.TrackTime += delta * entry.TimeScale;
                if (entry.IsEmpty)
                {
                    if (entry.TrackTime >= entry.MixDuration) _tracks[i] = null;
                    continue;
                }
                float duration = entry.Animation.Duration;
                if (entry.Loop)
                {
                    if (duration <= 0f)
                    {
                        FireComplete(entry);
                        continue;
                    }
                    while (i < _tracks.Count && _tracks[i] == entry && entry.TrackTime >= (entry.Completions + 1) * duration)
                    {
                        entry.Completions++;
                        FireComplete(entry);
                    }
                }
                else if (entry.Completions == 0 && entry.TrackTime >= duration)
                {
                    entry.Completions = 1;
                    FireComplete(entry);
                }
            }
        }

        private void FireComplete(TrackEntry entry)
        {
            entry.OnComplete();
            Complete?.Invoke(entry);
        }
    }
}
