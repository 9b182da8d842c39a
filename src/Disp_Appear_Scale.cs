/*
 * Grows the object from zero to set end values along X, Y or both each time it is enabled. The
 * hover component is off during the tween and is turned back on, with a fresh Start call, once the
 * tween ends.
 */
using UnityEngine;
using DG.Tweening;

public class Disp_Appear_Scale : MonoBehaviour
{
    public bool IsScaleX;
    public float EndScaleX;
    public bool IsScaleY;
    public float EndScaleY;
    public Ease Ease;
    public float Duration;
    public float Delay;
    public bool IsOnlyFirstTime;
    bool hasAppear;
    /// <summary>
    /// 在Start执行前调用
    /// </summary>
    Sequence seq;
    private void OnEnable()
    {
        if (GetComponent<Display_UI_Hover>() != null) GetComponent<Display_UI_Hover>().enabled = false;
        SetZero();
        Appear();
    }
    /// <summary>
    /// 切换缩放比例
    /// </summary>
    public void SetZero()
    {
        // Only the animated axes start at zero; the others sit at their end value. For example,
        // IsScaleX true, IsScaleY false and EndScaleY 2 give (0, 2, 1).
        transform.localScale = new Vector3(IsScaleX ? 0 : EndScaleX, IsScaleY ? 0 : EndScaleY, 1);
    }
    public void Appear()
    {
        // When IsOnlyFirstTime is set and the object has already appeared, the tween is skipped
        // and the scale snaps straight to the end values.
        if (IsOnlyFirstTime && hasAppear)
        {
            transform.localScale = new Vector3(EndScaleX, EndScaleY, 1);
            if (GetComponent<Display_UI_Hover>() != null) GetComponent<Display_UI_Hover>().enabled = true;
            return;
        }
        hasAppear = true;

        if (seq != null && seq.IsActive()) seq.Kill();
        seq = DOTween.Sequence();

        if (IsScaleX)
        {
            // Join runs the X and Y tweens in parallel from the start of the sequence, so both
            // finish after Delay plus Duration.
            seq.Join(transform.DOScaleX(EndScaleX, Duration).SetEase(Ease));
        }
        if (IsScaleY)
        {
            seq.Join(transform.DOScaleY(EndScaleY, Duration).SetEase(Ease));
        }
        seq.SetDelay(Delay).Play();
        seq.OnComplete(() =>
        {
            if (GetComponent<Display_UI_Hover>() != null)
            {
                GetComponent<Display_UI_Hover>().enabled = true;
                     GetComponent<Display_UI_Hover>().Start();
            }
        });
    }
}
