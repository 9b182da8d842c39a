// Stand-in for DOTween's enums (DG.Tweening.Ease, LoopType, RotateMode, PathType, PathMode): only the members the
// game names. The stand-in keeps the ease on the tween but moves every tween linearly.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        OutExpo,
        OutBack,
        OutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd
    }

    public enum PathType
    {
        Linear
    }

    public enum PathMode
    {
        Full3D
    }
}
