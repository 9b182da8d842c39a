using DG.Tweening;
using UnityEngine;

/// <summary>
/// The triangle that marks the current year on the endless-mode track (Map_EndlessMode): slides
/// along the track to a local x. It sits under Map_EndlessMode.TrackParent, the space the x is
/// given in.
/// </summary>
public class TrackNowPos : MonoBehaviour
{
    public float MoveDuration = 0.3f;
    private Tweener tweener;

    /// <summary>
    /// 移动到轨道上的本地x坐标
    /// </summary>
    public void MoveToX(float localX)
    {
        if (tweener != null && tweener.IsActive())
            tweener.Kill();
        tweener = transform.DOLocalMoveX(localX, MoveDuration).SetEase(Ease.OutSine);
    }
}
