// Stand-in for spine-unity's Spine.Unity.SkeletonGraphic (with SkeletonDataAsset and AtlasAssetBase): a UI
// graphic that owns a Skeleton and an AnimationState. Nothing is drawn. Its tracks advance on the engine loop
// (EngineLoop.Tick) by Time.deltaTime times timeScale while it is active and enabled, so a TrackEntry's
// Complete fires when its time has passed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[0];

        [NonSerialized] private SkeletonData _skeletonData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            return _skeletonData ??= new SkeletonData();
        }
    }

    public class AtlasAssetBase : ScriptableObject
    {
        public Material PrimaryMaterial { get; set; }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        private static readonly List<SkeletonGraphic> Live = new List<SkeletonGraphic>();

        static SkeletonGraphic()
        {
            EngineLoop.Tick += AdvanceAll;
            EngineLoop.Resetting += () => Live.Clear();
        }

        public SkeletonDataAsset skeletonDataAsset;

        public float timeScale = 1f;

        [NonSerialized] private Skeleton _skeleton;
        [NonSerialized] private AnimationState _state;

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;

        public Texture OverrideTexture { get; set; }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return _skeleton;
            }
        }

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return _state;
            }
        }

        // Builds the skeleton and its animation state (again when overwrite is set: listeners of the old state
        // are left behind, as in Spine).
        public void Initialize(bool overwrite)
        {
            if (_skeleton != null && !overwrite) return;
            var data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData();
            _skeleton = new Skeleton(data);
            _state = new AnimationState(data);
            if (!Live.Contains(this)) Live.Add(this);
        }

        // Advances the animation state by deltaTime (scaled by timeScale).
        public void Update(float deltaTime)
        {
            if (_state == null) return;
            _state.Update(deltaTime * timeScale);
        }

        // Nothing is drawn.
        public void UpdateMesh() { }

        private static void AdvanceAll()
        {
            foreach (var graphic in Live.ToArray())
            {
                if (graphic == null)
                {
                    Live.RemoveAll(g => ReferenceEquals(g, graphic));
                    continue;
                }
                if (graphic.isActiveAndEnabled) graphic.Update(Time.deltaTime);
            }
        }
    }
}
