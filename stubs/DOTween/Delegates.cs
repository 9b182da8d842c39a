// Stand-in for DOTween's callback and getter/setter delegates (DG.Tweening.TweenCallback, TweenCallback<T>,
// DG.Tweening.Core.DOGetter<T>, DOSetter<T>).
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
