// Stand-in for Unity's UnityEngine.AnimationCurve: an inspector-made easing curve, handed to DOTween's SetEase,
// which keeps it without drawing it; the stand-in holds no keys.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
    }
}
