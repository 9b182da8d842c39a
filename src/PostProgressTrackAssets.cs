/*
 * Timeline track type that binds a PostProcessVolume, takes PostProgressAssets clips and blends
 * them through a PostProgressBehaviour mixer.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Timeline;

[TrackColor(0.8f, 0.8f, 0.8f)]
[TrackBindingType(typeof(PostProcessVolume))]
[TrackClipType(typeof(PostProgressAssets))]
public class PostProgressTrackAssets : TrackAsset
{
    /// <summary>
    /// 使用PostProgressBehaviour创建轨道混合器
    /// </summary>
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        // One mixer input per clip. The mixer's own fields keep their defaults and form the
        // blend's base.
        var mixer = ScriptPlayable<PostProgressBehaviour>.Create(graph, inputCount);
        return mixer;
    }
}
