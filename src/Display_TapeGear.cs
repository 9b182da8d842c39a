/*
 * Spins one UI element continuously from Start and offers pause and resume.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Display_TapeGear : MonoBehaviour
{
    public RectTransform targetRect; // 需要旋转的UI对象
    public float Duration = 2f; // 一周旋转持续时间

    /// <summary>
    /// Created in Start as an endless loop; LoopType.Incremental adds 360 degrees per cycle, so the
    /// spin continues without snapping back.
    /// </summary>
    private Tween rotationTweener;

    void Start()
    {
        StartRotation(); // 默认进入时就开始持续旋转
    }

    // 开始旋转方法
    private void StartRotation()
    {
        // 使用线性缓动，循环次数设为-1表示无限循环
        rotationTweener = targetRect.DORotate(new Vector3(0, 0, 360), Duration, RotateMode.FastBeyond360)
                                 .SetLoops(-1, LoopType.Incremental)
                                 .SetEase(Ease.Linear);
    }

    // 暂停旋转方法
    public void PauseRotation()
    {
        // The IsPlaying checks make repeated pause or resume calls do nothing, and before Start
        // runs the tween is null so both methods skip.
        if (rotationTweener != null && rotationTweener.IsPlaying())
        {
            rotationTweener.Pause();
        }
    }

    // 继续旋转方法
    public void ContinueRotation()
    {
        if (rotationTweener != null && !rotationTweener.IsPlaying())
        {
            rotationTweener.Play();
        }
    }
}
