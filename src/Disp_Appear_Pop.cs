using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using NaughtyAttributes;
using FMODUnity;
using FMOD.Studio;

/// <summary>
/// Pops the object in from zero scale each time it is enabled, or only the first time with
/// IsOnlyFirstTime. The scale sequence runs two overshoot passes, and the rotation sequence
/// wobbles left, right and back to zero twice. Both start after the same delay.
/// </summary>
public class Disp_Appear_Pop : MonoBehaviour
{
    public bool IsOnlyFirstTime;
    public float Delay;

    [Header("音效")]
    public bool NeedPopUpSound = true;

    [Header("放大")]
    [Tooltip("是否放大")] public bool NeedScale;
    public Vector3 BigUpScale;
    public Vector3 SmallScale;
    public Vector3 BigScale;
    public Vector3 NormalScale;
    public float BigDuration;
    public float BigUpDuration;
    public float SmallDuration;
    public float RecoverDuration;

    public Vector3 BigUpScale2;
    public Vector3 SmallScale2;
    public Vector3 BigScale2;
    public float BigDuration2;
    public float BigUpDuration2;
    public float SmallDuration2;
    public float RecoverDuration2;

    [Header("旋转")]
    [Tooltip("是否旋转")] public bool NeedRotate;
    [Tooltip("旋转角度")] public float rotateAngle;
    public float rotateAngle2;
    [Tooltip("左旋时间")] public float LeftRotateDuration;
    public float LeftRotateDuration2;
    [Tooltip("右旋时间")] public float RightRotateDuration;
    public float RightRotateDuration2;
    public float RecoverRotateDuration;
    public float RecoverRotateDuration2;

    EventInstance SFX_PopUp;

    Sequence seq_scale;
    Sequence seq_rotate;
    bool haveScale;
    
    bool hasAppear;

    /// <summary>
    /// 在Start执行前调用
    /// </summary>
    private void OnEnable()
    {
        // Hover is switched off so its own scaling does not compete with the pop.
        if (GetComponent<Display_UI_Hover>() != null) GetComponent<Display_UI_Hover>().enabled = false;
        // Starting from zero scale is what makes the first tween grow the object into view; a
        // rotate-only pop keeps its own scale, since no tween would grow it back.
        if (NeedScale) transform.localScale = Vector3.zero;
        transform.rotation = Quaternion.identity;
        // A new FMOD instance is created on every enable.
        SFX_PopUp = RuntimeManager.CreateInstance("event:/UI/PopOut");
        Appear(Delay);
    }

    /// <summary>
    /// 切换缩放比例
    /// </summary>
    [Button]
    public void Appear(float delay = 0f)
    {
        haveScale = false;

        if (IsOnlyFirstTime && hasAppear)
        {
            if (NeedScale) transform.localScale = NormalScale;
            if (GetComponent<Display_UI_Hover>() != null) GetComponent<Display_UI_Hover>().enabled = true;
            return;
        }
        hasAppear = true;

        // Both old sequences are killed before rebuilding so two sequences never drive the same
        // transform at once. Only seq_scale is checked because the two are always created
        // together.
        if (seq_scale != null && seq_scale.IsActive())
        {
            seq_scale.Kill();
            seq_rotate.Kill();
        }

        seq_scale = DOTween.Sequence();
        seq_rotate = DOTween.Sequence();
        // Both sequences wait the same delay so scale and rotation stay in step.
        seq_scale.AppendInterval(delay);
        seq_rotate.AppendInterval(delay);
        // The sound fires after the delay, at the moment the object starts to grow.
        seq_scale.AppendCallback(() =>
        {
            if (NeedPopUpSound) SFX_PopUp.start();
        });
        // Hover is switched back on once the pop has settled, and reads its rest scale again.
        seq_scale.OnComplete(() =>
        {
            if (GetComponent<Display_UI_Hover>() != null)
            {
                GetComponent<Display_UI_Hover>().enabled = true;
                GetComponent<Display_UI_Hover>().Start();
            }
        });


        if (NeedScale)
        {
            // Order is grow to BigScale, further to BigUpScale, dip to SmallScale, then settle at
            // NormalScale. The second pass repeats this with the *2 values and settles at
            // NormalScale again. Total time is the delay plus all eight durations.
            seq_scale.Append(transform.DOScale(BigScale, BigDuration).SetEase(Ease.OutSine));
            seq_scale.Append(transform.DOScale(BigUpScale, BigUpDuration).SetEase(Ease.OutSine));
            if (!haveScale)
            {
                seq_scale.Append(transform.DOScale(SmallScale, SmallDuration).SetEase(Ease.OutSine));
            }
            seq_scale.Append(transform.DOScale(NormalScale, RecoverDuration).SetEase(Ease.OutSine));


            seq_scale.Append(transform.DOScale(BigScale2, BigDuration2).SetEase(Ease.OutSine));
            seq_scale.Append(transform.DOScale(BigUpScale2, BigUpDuration2).SetEase(Ease.OutSine));
            if (!haveScale)
            {
                haveScale = true;
                seq_scale.Append(transform.DOScale(SmallScale2, SmallDuration2).SetEase(Ease.OutSine));
            }
            seq_scale.Append(transform.DOScale(NormalScale, RecoverDuration2).SetEase(Ease.OutSine));

        }
        if (NeedRotate)
        {
            // Angles are absolute Z rotations. With rotateAngle 10 the object turns to +10, then
            // -10, then back to 0.
            seq_rotate.Append(transform.DORotate(new Vector3(0, 0, rotateAngle), LeftRotateDuration).SetEase(Ease.Linear));
            seq_rotate.Append(transform.DORotate(new Vector3(0, 0, -rotateAngle), RightRotateDuration).SetEase(Ease.Linear));
            seq_rotate.Append(transform.DORotate(new Vector3(0, 0, 0), RecoverRotateDuration).SetEase(Ease.Linear));
            seq_rotate.Append(transform.DORotate(new Vector3(0, 0, rotateAngle2), LeftRotateDuration2).SetEase(Ease.Linear));
            seq_rotate.Append(transform.DORotate(new Vector3(0, 0, -rotateAngle2), RightRotateDuration2).SetEase(Ease.Linear));
            seq_rotate.Append(transform.DORotate(new Vector3(0, 0, 0), RecoverRotateDuration2).SetEase(Ease.Linear));
        }
    }

    /// <summary>
    /// Jumps both sequences to their end, leaving scale at NormalScale and rotation at zero.
    /// </summary>
    public void CompleteAni()
    {
        if (seq_scale != null && seq_scale.IsActive()) seq_scale.Complete();
        if (seq_rotate != null && seq_rotate.IsActive()) seq_rotate.Complete();
    }
}
