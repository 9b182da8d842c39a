/*
 * Flies a derivative sprite from a start position to an end position along a raised quadratic
 * Bezier arc. During the flight it scales up and then settles, and when the sequence finishes it
 * returns itself to the bag's pool.
 */
using DG.Tweening;
using UnityEngine;

public class Disp_BagInDerivative : MonoBehaviour//背包获取衍生物飞入
{
    public SpriteRenderer spriteRenderer;
    public Vector3 MaxScale;
    public Vector3 EndScale;
    public float MiddleHeight = 4f; // 贝塞尔曲线的高度
    public int PathCount = 10; 

    public float Duration = 0.3f; // 移动持续时间
    public float ScaleMaxDuration = 0.3f; // 缩放最大持续时间
    public float ScaleEndDuration = 0.3f; // 缩放最终持续时间
    public float ScaleEndDelay = 0.3f; // 缩放延迟时间
    /// <summary>
    /// 初始化飞入动画
    /// </summary>
    public void SetData(string name, string id, Vector3 startPos, Vector3 endPos, float delaytime)
    {
        transform.position = startPos;
        transform.localScale = Vector3.zero;
        spriteRenderer.sprite = ImageManager.instance.GetDerivativeSelfByID(id);

        // The control point sits MiddleHeight above the midpoint, and a quadratic curve only
        // reaches half that height. So MiddleHeight 4 peaks 2 units above the midpoint, at t =
        // 0.5.
        Vector3 middlePos = (startPos + endPos) * 0.5f + Vector3.up * MiddleHeight; 


        Vector3[] points = new Vector3[PathCount];
        // 计算路径点
        for (int i = 0; i < PathCount; i++)
        {
            // Sampling runs from t = 1/PathCount to exactly 1, so the last point is endPos.
            // startPos, where the object already sits, is left out. PathCount 10 gives t = 0.1 up
            // to 1.0.
            float t = (float)(i + 1) / PathCount;
            points[i] = GetBezierPoint(t, startPos, middlePos, endPos);
        }

        Vector3 direction = endPos - startPos;  
        float totalAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;  

        Sequence seq = DOTween.Sequence();

        seq.SetDelay(delaytime);  
        seq.Append(transform.DOLocalPath(points, Duration, PathType.Linear, PathMode.Full3D, 10)
            .SetEase(Ease.InSine));  

        // 缩放
        seq.Join(transform.DOScale(MaxScale, ScaleMaxDuration).SetEase(Ease.OutSine));
        // Both scale tweens start together with the move. With the defaults, the object reaches
        // MaxScale at 0.3 s and eases to EndScale between 0.3 s and 0.6 s, so OnComplete waits for
        // the scale to finish.
        seq.Join(transform.DOScale(EndScale, ScaleEndDuration).SetEase(Ease.OutSine).SetDelay(ScaleEndDelay));

        seq.OnComplete(() =>
        {
            Disable();
        });
    }
    /// <summary>
    /// 计算贝塞尔曲线路径点
    /// </summary>
    public static Vector3 GetBezierPoint(float t, Vector3 start, Vector3 center, Vector3 end)
    {
        return (1f - t) * (1f - t) * start + 2f * t * (1f - t) * center + t * t * end;
    }
    /// <summary>
    /// 将背包衍生物回收到对象池
    /// </summary>
    public void Disable()
    {
        BagManager.Instance.ReturnDerivativeToPool(this);
    }
}
