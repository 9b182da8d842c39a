/*
 * Floats a marker left and right around its starting x without end. MoveToY pauses that motion
 * while it slides the marker vertically, then resumes floating from wherever it ended. StopAll
 * halts both and does not resume.
 */
using UnityEngine;
using DG.Tweening;

public class UI_Disp_Triangle_AxisX : MonoBehaviour
{
    public RectTransform rt;

    [Header("左右浮动偏移量")] 
    public float floatOffset = 13f;

    public float floatDuration = 1f;

    [Header("上下移动设置")] 
    public float moveDuration = 0.4f;

    private Tween floatTween;
    private Tween moveTween;
    private float baseX;

    void Start()
    {
        // Captured once, so every later float centres on the starting x.
        baseX = rt.anchoredPosition.x;
        StartFloatingFromCurrent();
    }

    /// <summary>
    /// 外部调用：上下移动到指定 Y
    /// </summary>
    public void MoveToY(float targetY)
    {
        floatTween?.Kill();
        moveTween?.Kill();

        moveTween = rt.DOAnchorPosY(targetY, moveDuration)
            .SetEase(Ease.OutQuad)
            .OnComplete(() => { StartFloatingFromCurrent(); });
    }

    /// <summary>
    /// 从当前位置开始，先做一个小幅度的前往边界摆动，然后再无限循环
    /// </summary>
    private void StartFloatingFromCurrent()
    {
        float currX = rt.anchoredPosition.x;
        float topX = baseX + floatOffset;
        float bottomX = baseX - floatOffset;

        float distTop = Mathf.Abs(topX - currX);
        float distBottom = Mathf.Abs(bottomX - currX);
        // True when the upper bound is nearer; the first leg then heads to the farther lower
        // bound, and the reverse when the lower bound is nearer.
        bool goToTop = distTop < distBottom;

        float firstTargetX = goToTop ? bottomX : topX;

        float totalDist = Mathf.Abs(topX - bottomX);
        float distToUse = Mathf.Abs(firstTargetX - currX);
        float fraction = Mathf.Clamp01(distToUse / totalDist);

        // Scales half a period by the share of the full span still to cover: baseX 0, offset 13
        // and x 5 give target -13, 18/26 of the span and about 0.35 s.
        float firstDur = floatDuration * 0.5f * fraction;

        floatTween = rt.DOAnchorPosX(firstTargetX, firstDur)
            .SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                floatTween = rt.DOAnchorPosX(firstTargetX == topX ? bottomX : topX, floatDuration * 0.5f)
                    .SetEase(Ease.InOutSine)
                    .SetLoops(-1, LoopType.Yoyo);
            });
    }

    public void StopAll()
    {
        floatTween?.Kill();
        moveTween?.Kill();
    }
}
