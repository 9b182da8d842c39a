/*
 * Shows a floating number that animates each time a value is added to it. UpdateText adds the
 * value to a running total and rebuilds three DOTween sequences: movement, count-up, hold and
 * disappear in seq, plus separate scale and rotation sequences. UpdateCoin writes the shown number
 * and tints the text, and can trigger piano one-shots through CoinSound. When NeedCountInMoney is
 * set, the number may count back down while each drop is passed to DisplayMoneyPool. StartPos,
 * captured by SetPos, is the anchor every appear and disappear returns to, and a finished seq
 * sends the object back to DisplayMoneyPool when FromPool is true.
 */
using DG.Tweening;
using FMODUnity;
using MoreMountains.Tools;
using NaughtyAttributes;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Display_FloatText : MonoBehaviour
{
    [Tooltip("文本框")]
    public TextMeshProUGUI TMP_TextUGUI;
    public TextMeshPro TMP_Text;
    public Color BeginColor;
    public Color EndColor;

    [Tooltip("数据前缀")]
    public string prefix = "+";
     
    [Tooltip("上升的高度")]
    public float FloatHeight = 0.5f;
    [Tooltip("出现持续时间")]
    public float AppearDuration = 0.5f;
    [Tooltip("停留持续时间")]
    public float StopDisappear = 0.6f;
    [Tooltip("消失持续时间")]
    public float DisappearDuration = 0.6f;

    [Header("放大")]
    [Tooltip("是否放大")]
    public bool NeedScale;

    /// <summary>
    /// InitAppear applies this as the starting local scale, but only when NeedSetOriginScale is
    /// true.
    /// </summary>
    public Vector3 OriginScale;

    public bool NeedSetOriginScale = true;

    /// <summary>
    /// Upper end of the lerp in GetScaleMultiplier, reached at an accumulated value of 2000 or
    /// more.
    /// </summary>
    public float ScaleMaxMultipliers;

    public float ScaleMinMultipliers;

    /// <summary>
    /// First scale pulse: BigScale, BigUpScale, SmallScale (only while haveScale is false), then
    /// NormalScale, each times the multiplier.
    /// </summary>
    public Vector3 BigUpScale;
    public Vector3 SmallScale;
    public Vector3 BigScale;
    public Vector3 NormalScale;
    public float BigDuration;
    public float BigUpDuration;
    public float SmallDuration;
    public float RecoverDuration;

    /// <summary>
    /// Second pulse, appended right after the first in the same order; its SmallScale2 step also
    /// sets haveScale.
    /// </summary>
    public Vector3 BigUpScale2;
    public Vector3 SmallScale2;
    public Vector3 BigScale2;
    public float BigDuration2;
    public float BigUpDuration2;
    public float SmallDuration2;
    public float RecoverDuration2;

    [Header("旋转")]
    [Tooltip("是否旋转")]
    public bool NeedRotate;
    [Tooltip("旋转角度")]
    public float rotateAngle;
    /// <summary>
    /// The second swing uses rotateAngle2 and the *2 durations, played after the first swing
    /// returns to zero.
    /// </summary>
    public float rotateAngle2;
    [Tooltip("左旋时间")]
    public float LeftRotateDuration;
    public float LeftRotateDuration2;

    [Tooltip("右旋时间")]
    public float RightRotateDuration;
    public float RightRotateDuration2;
    public float RecoverRotateDuration;
    public float RecoverRotateDuration2;

    [Header("配置")]
    [Tooltip("是否要上升")]
    public bool NeedUp;
    [Tooltip("是否从Y轴变为X轴")]
    public bool ConvertX;
    [Tooltip("出现的时候是否数上去")]
    public bool NeedCountUp = true;

    [Header("消失方式")]
    [Tooltip("消失方式  0:回到原位 1：渐隐 2：缩小 3:渐隐放大")]
    [Range(0, 3)]
    public int DisappearWay;
    [Tooltip("fade时大小消失时的目标scale")]
    public float Disappear3_Multiplier;
    [Tooltip("消失的时候是否计入金币")]
    public bool NeedCountInMoney;
    [Tooltip("消失的时候是否倒数")]
    public bool NeedCountDown;
    public bool FromPool = true;
    [HideInInspector]
    public Vector2 StartPos;

    [ShowIf("DisappearToScale")]
    public float DisappearScaleDelay = 0.2f;

    public MMProgressBar ProgressBar;
    /// <summary>
    /// Drives ShowIf so DisappearScaleDelay only appears in the inspector when DisappearWay is 2.
    /// </summary>
    private bool DisappearToScale => DisappearWay == 2;

    private Sequence seq;
    private Sequence seq_scale;
    private Sequence seq_rotate;
    /// <summary>
    /// Running total of added values; beginValue is the number currently displayed and is tweened
    /// toward it.
    /// </summary>
    private long nowValue = 0;
    private long beginValue = 0;
    private CanvasGroup CanvasGroup;
    private RectTransform rectTransform;
    private bool isDisappear = false;
    /// <summary>
    /// Set after the first scale pulse so later updates skip the small dip; cleared when a
    /// disappear tween starts.
    /// </summary>
    private bool haveScale = false;
    /// <summary>
    /// One flag per CoinSound tier, so each tier sounds once until the count-up completes and
    /// clears them.
    /// </summary>
    private bool[] CoinSoundPlay = new bool[8];

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // Needs rectTransform first, since SetPos reads its anchored position.
        SetPos();
        CanvasGroup = GetComponent<CanvasGroup>();
        for (int i = 0; i < CoinSoundPlay.Length; i++)
        {
            CoinSoundPlay[i] = false;
        }
        if (ProgressBar != null)
        {
            ProgressBar.UpdateBar(0.1f, 0, 1);
            ProgressBar.UpdateBar(0, 0, 1);
        }
    }

    private void OnDestroy()
    {

    }

    public float GetScaleMultiplier(long money)
    {
        // Mathf.Lerp clamps t to 0..1; with min 1 and max 2, money 500 gives t 0.25 and a
        // multiplier of 1.25.
        return Mathf.Lerp(ScaleMinMultipliers, ScaleMaxMultipliers, money / 2000f);
    }

    [Button]
    public void UpdateText(int value = 0, bool needMoneySound = false,bool isBorrowed = false)
    {
        // Runs before the zero check, so even a zero value plays the sound and requests a coin
        // burst; OriginSet returns a burst of zero or less straight to its pool.
        if (NeedCountInMoney)
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/MoneyAppear");
            if (!isBorrowed && GameManager.instance.EnableVFXMoney)
            {
                Display_MoneyCoinPool.instance.GetFromPool().OriginSet(this.transform.position, value);
            } 
        }
        // A borrowed call with value 0 still replays the whole animation using the current total.
        if (value == 0 && !isBorrowed)
        {
            return;
        }
        // DisappearWay 3 credits the whole value at once, which is why the later no-countdown
        // branch excludes it.
        if (DisappearWay == 3 && !isBorrowed)
        {
            DisplayMoneyPool.instance.UIMoneyAdd(value);
        }
        nowValue += value;
        // Based on the accumulated total, so quick repeated additions make the label grow.
        float multiplier = GetScaleMultiplier(nowValue);
        // Killing all three running sequences keeps new tweens from fighting old ones over the
        // same transform.
        if (seq != null && seq.IsPlaying())
        {
            seq.Kill();
            seq_scale.Kill();
            seq_rotate.Kill();
        }
        // Resets position to StartPos, alpha to 1 and optionally scale, so every update replays
        // from the anchor.
        InitAppear();
        seq = DOTween.Sequence();
        seq_scale = DOTween.Sequence();
        seq_rotate = DOTween.Sequence();
        if (NeedUp)
        {
            if (ConvertX)
            {
                seq.Append(rectTransform.DOAnchorPosX(StartPos.x + FloatHeight, AppearDuration).SetEase(Ease.OutExpo));
            }
            else
            {
                seq.Append(rectTransform.DOAnchorPosY(StartPos.y + FloatHeight, AppearDuration).SetEase(Ease.OutExpo));
            }
        }
        else
        {
            // After InitAppear the label already sits at StartPos, so this keeps it still for
            // AppearDuration, which keeps the later steps on the same timing.
            seq.Append(rectTransform.DOAnchorPosY(StartPos.y, AppearDuration).SetEase(Ease.OutExpo));
        }
        if (NeedScale)
        {
            seq_scale.Append(transform.DOScale(BigScale * multiplier, BigDuration).SetEase(Ease.OutSine));
            seq_scale.Append(transform.DOScale(BigUpScale * multiplier, BigUpDuration).SetEase(Ease.OutSine));
            if (!haveScale)
            {
                seq_scale.Append(transform.DOScale(SmallScale * multiplier, SmallDuration).SetEase(Ease.OutSine));
            }

            seq_scale.Append(transform.DOScale(NormalScale * multiplier, RecoverDuration).SetEase(Ease.OutSine));

            seq_scale.Append(transform.DOScale(BigScale2 * multiplier, BigDuration2).SetEase(Ease.OutSine));
            seq_scale.Append(transform.DOScale(BigUpScale2 * multiplier, BigUpDuration2).SetEase(Ease.OutSine));
            if (!haveScale)
            {
                haveScale = true;
                seq_scale.Append(transform.DOScale(SmallScale2 * multiplier, SmallDuration2).SetEase(Ease.OutSine));
            }
            seq_scale.Append(transform.DOScale(NormalScale * multiplier, RecoverDuration2).SetEase(Ease.OutSine));
        }
        if (NeedRotate)
        {
            seq_rotate.Append(transform.DORotate(new Vector3(0, 0, rotateAngle), LeftRotateDuration, RotateMode.Fast).SetEase(Ease.Linear));
            seq_rotate.Append(transform.DORotate(new Vector3(0, 0, -rotateAngle), RightRotateDuration, RotateMode.Fast).SetEase(Ease.Linear));
            seq_rotate.Append(transform.DORotate(new Vector3(0, 0, 0), RecoverRotateDuration, RotateMode.Fast).SetEase(Ease.Linear));

            seq_rotate.Append(transform.DORotate(new Vector3(0, 0, rotateAngle2), LeftRotateDuration2, RotateMode.Fast).SetEase(Ease.Linear));
            seq_rotate.Append(transform.DORotate(new Vector3(0, 0, -rotateAngle2), RightRotateDuration2, RotateMode.Fast).SetEase(Ease.Linear));
            seq_rotate.Append(transform.DORotate(new Vector3(0, 0, 0), RecoverRotateDuration2, RotateMode.Fast).SetEase(Ease.Linear));
        }
        if (NeedCountUp)
        {
            // Joined to the first movement step, so the count runs alongside it over
            // AppearDuration; the setter only refreshes the text when the integer value changes.
            seq.Join(DOTween.To(() =>
            {
                return beginValue;
            }, x =>
            {
                if (x != beginValue)
                {
                    beginValue = x;
                    UpdateCoin(beginValue, needMoneySound);
                }
            }, nowValue, AppearDuration).OnComplete(() =>
            { 
                // beginValue is kept when money counting is on so the countdown starts from the
                // shown number; nowValue resets so the next update starts a new total.
                if(!NeedCountInMoney)
                {
                    beginValue = 0;
                }
                nowValue = 0;
                for (int i = 0; i < CoinSoundPlay.Length; i++)
                {
                    CoinSoundPlay[i] = false;
                }
            }));
        }
        else
        {
            // Without count-up the text jumps straight to the total.
            beginValue = nowValue;
            UpdateCoin(beginValue, needMoneySound);
        }
        // Hold time between the appear step and the disappear step.
        seq.AppendInterval(StopDisappear);
        // 0 tweens back to StartPos, 1 fades, 2 shrinks to zero after DisappearScaleDelay, 3 fades
        // while scaling to NormalScale times multiplier times Disappear3_Multiplier.
        if (DisappearWay == 0)
        {
            seq.Append(rectTransform.DOAnchorPos(StartPos, DisappearDuration).SetEase(Ease.OutExpo));
        }
        else if (DisappearWay == 1)
        {
            // TMP_Text is faded when assigned; otherwise the whole CanvasGroup fades.
            if (TMP_Text == null)
            {
                seq.Append(CanvasGroup.DOFade(0, DisappearDuration));
            }
            else
            {
                seq.Append(TMP_Text.DOFade(0, DisappearDuration));
            }
        }
        else if (DisappearWay == 2)
        {
            seq.Append(transform.DOScale(Vector3.zero, DisappearDuration).SetEase(Ease.OutSine).SetDelay(DisappearScaleDelay));
        }
        else if (DisappearWay == 3)
        {
            if (TMP_Text == null)
            {
                seq.Append(CanvasGroup.DOFade(0, DisappearDuration));
            }
            else
            {
                seq.Append(TMP_Text.DOFade(0, DisappearDuration));
            }
            seq.Join(transform.DOScale(NormalScale * multiplier* Disappear3_Multiplier, DisappearDuration).SetEase(Ease.OutSine).OnComplete(() =>
            {

            }).OnStart(() =>
            {
                // Runs when the disappear scale begins, so an update arriving later starts a fresh
                // total and replays the small dip.
                isDisappear = true;
                haveScale = false;
                nowValue = 0;
            }));
        }
        if (NeedCountInMoney)
        {
            if (NeedCountDown)
            {
                // Joined with the disappear step; each step credits the drop since the last step,
                // so the credits add up to the number shown when the countdown starts. Duration is
                // Lerp(D, 2D, value/100): with D 0.6, value 50 gives 0.9 s and 100 or more gives
                // 1.2 s.
                seq.Join(DOTween.To(() =>
                {
                    return beginValue;
                }, x =>
                {
                    long add = beginValue - x;
                    beginValue = x;
                    UpdateCoin(beginValue, needMoneySound);
                    if (!isBorrowed)
                    {
                        DisplayMoneyPool.instance.UIMoneyAdd(add);
                    }
                }, 0L, Mathf.Lerp(DisappearDuration, DisappearDuration * 2, (float)value / 100f)).SetEase(Ease.InSine).OnStart(() =>
                {
                    isDisappear = true;
                    haveScale = false;
                    nowValue = 0;
                }));
            }
            else if (DisappearWay != 3 && !isBorrowed)
            {
                DisplayMoneyPool.instance.UIMoneyAdd(value);
            }
        }
        // Completion of seq alone decides the pool return; the scale and rotation sequences are
        // not awaited.
        seq.OnComplete(() =>
        {
            if(FromPool)
            {
                DisplayMoneyPool.instance.ReturnDerivativeToPool(this);
            }
        }); 
    }

    private void UpdateCoin(long val,bool needMoneySound = false)
    {
        if (needMoneySound)
        {
            CoinSound(val);
        }
        // Magnitude and sign are split so the text reads as prefix, sign, then digits.
        long num = val < 0 ? -val : val;
        // Color moves from BeginColor to EndColor as the magnitude grows, reaching EndColor at
        // 100; for example -42 gives 0.42.
        float lerpValue = Mathf.Clamp01(num / 100f);
        string str = val < 0 ? prefix + "-" + num.ToString("0") : prefix + "+" + num.ToString("0");
        if (TMP_Text != null)
        {
            TMP_Text.color = Color.Lerp(BeginColor, EndColor, lerpValue);
            TMP_Text.SetText(str);
        }
        if (TMP_TextUGUI != null)
        {
            TMP_TextUGUI.color = Color.Lerp(BeginColor, EndColor, lerpValue);
            TMP_TextUGUI.SetText(str);
        }
    }

    /// <summary>
    /// The default pos keeps the current position; any other pos moves the object there and
    /// recaptures StartPos.
    /// </summary>
    public void InitAppear(Vector3 pos = default)
    {
        if (this.gameObject != null)
        {
            this.gameObject.SetActive(true);
        }     
        if (pos != default(Vector3))
        {
            transform.position = pos;
            SetPos();
        }
        rectTransform.anchoredPosition = StartPos;
        if (TMP_Text != null)
        {
            // Overwritten by the next UpdateCoin call, which recolors from the Begin/End gradient.
            TMP_Text.color = Color.yellow;
        }
        // Restores full alpha after a fade disappear.
        CanvasGroup.alpha = 1;
        isDisappear = false;
        if (NeedSetOriginScale)
        {
            transform.localScale = OriginScale;
        }
    }

    /// <summary>
    /// Tiers by shown amount: 1–3 plays note 1 at once; 4–5, 6–10, 11–20, 21–50, 51–100 and 101–200
    /// play notes 2–7 after 0.15 s, each once per flag reset. A tier the count jumps over plays
    /// nothing.
    /// </summary>
    private void CoinSound(long coinNum)
    {
        float delay = 0.15f;
        if (coinNum >= 1 && coinNum <= 3 && !CoinSoundPlay[0])
        {
            Display_CoinSound(1);
            CoinSoundPlay[0] = true;
        }
        if (coinNum > 3 && coinNum <= 5 && !CoinSoundPlay[1])
        {
            DOVirtual.DelayedCall(delay, () =>
            {
                Display_CoinSound(2);
            });
            CoinSoundPlay[1] = true;
        }
        if (coinNum > 5 && coinNum <= 10 && !CoinSoundPlay[2])
        {
            DOVirtual.DelayedCall(delay, () =>
            {
                Display_CoinSound(3);
            });
            CoinSoundPlay[2] = true;
        }
        if (coinNum > 10 && coinNum <= 20 && !CoinSoundPlay[3])
        {
            DOVirtual.DelayedCall(delay, () =>
            {
                // The true argument lets this delayed call ignore Unity's time scale.
                Display_CoinSound(4);
            }, true);
            CoinSoundPlay[3] = true;
        }
        if (coinNum > 20 && coinNum <= 50 && !CoinSoundPlay[4])
        {
            DOVirtual.DelayedCall(delay, () =>
            {
                Display_CoinSound(5);
            }, true);
            CoinSoundPlay[4] = true;
        }
        if (coinNum > 50 && coinNum <= 100 && !CoinSoundPlay[5])
        { 
            DOVirtual.DelayedCall(delay, () =>
            {
                Display_CoinSound(6);
            });
            CoinSoundPlay[5] = true;
        }
        if (coinNum > 100 && coinNum <= 200 && !CoinSoundPlay[6])
        {
            DOVirtual.DelayedCall(delay, () =>
            {
                Display_CoinSound(7);
            });
            CoinSoundPlay[6] = true;
        }
        // No flag here, so every multiple of 100 above 200 that is shown (300, 400, …) plays note
        // 8.
        if (coinNum > 200 && coinNum % 100 == 0)
        {
            DOVirtual.DelayedCall(delay, () =>
            {
                Display_CoinSound(8);
            });
        }
    }

    private void Display_CoinSound(int num)
    {
        if (ProgressBar != null)
        {
            ProgressBar.Bump();
        }
        // The number picks the FMOD event under the Piano path.
        RuntimeManager.PlayOneShot($"event:/Piano/{num}");
    }

    [Button]
    public void SetPos()
    { 
        // Anchor used by all later appear and disappear tweens; call it again after moving the
        // object by hand.
        StartPos = rectTransform.anchoredPosition;
    }

    [Button]
    public void TestScale()
    {
        // Inspector preview of the first pulse with unmultiplied scales; it does not kill a
        // sequence already running.
        seq_scale = DOTween.Sequence(); 
        seq_scale.Append(transform.DOScale(BigScale, BigDuration).SetEase(Ease.OutSine));
        seq_scale.Append(transform.DOScale(BigUpScale, BigUpDuration).SetEase(Ease.OutSine)); 
        seq_scale.Append(transform.DOScale(SmallScale, SmallDuration).SetEase(Ease.OutSine)); 
        seq_scale.Append(transform.DOScale(NormalScale, RecoverDuration).SetEase(Ease.OutSine));
    }
}
