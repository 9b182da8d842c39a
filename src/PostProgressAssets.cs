/*
 * Timeline playable asset that creates a ScriptPlayable of PostProgressBehaviour from the
 * serialized template, which Unity clones for each playable.
 */
using UnityEngine;
using UnityEngine.Playables;


[System.Serializable]
public class PostProgressAssets : PlayableAsset
{
    public PostProgressBehaviour template = new PostProgressBehaviour();

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        return ScriptPlayable<PostProgressBehaviour>.Create(graph, template);
    }
}
