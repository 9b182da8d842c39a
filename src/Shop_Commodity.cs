/*
 * Base for shop items that show a price, are bought for money and react to the pointer and to
 * movement. Purchase checks money and interaction, records the spend and broadcasts a negative
 * money change. It then adds turnover and a platform stat and fires OnPurchase. Subclasses
 * override Purchase and call base.Purchase after their own checks, and override the empty SetPrice
 * and UpdatePrice hooks. Update watches the item's position and starts a decaying sine swing
 * whenever it moves past a threshold. Pointer enter and exit tween a chosen child's scale and
 * toggle its canvas sorting.
 */
using System;
using UnityEngine;
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using TMPro;
using UnityEngine.EventSystems;

public class Shop_Commodity : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public TextMeshProUGUI TMP_Price;

    public string Name;

    public int Price;

    public UnityEngine.Events.UnityEvent OnPurchase;

    #region 摆动

    /// <summary>
    /// 摇摆速度
    /// </summary>
    public float swingSpeed = 8;

    /// <summary>
    /// 摇摆幅度最大值
    /// </summary>
    public float maxSwingAmplitude = 10;

    /// <summary>
    /// 摇摆个数
    /// </summary>
    public int swingCycles = 1;

    /// <summary>
    /// 停下时的幅度数值
    /// </summary>
    public float minSwingAmplitude = 0.1f;

    /// <summary>
    /// Total swing tween length is swingCycles × swingDuration, e.g. 1 × 0.8 = 0.8 s.
    /// </summary>
    public float swingDuration = 0.8f;

    /// <summary>
    /// 卡牌位置改变的阈值
    /// </summary>
    public float positionChangeThreshold = 1f;

    /// <summary>
    /// 卡牌位置记录
    /// </summary>
    [Header("摆动")] public RectTransform rectTransform;

    /// <summary>
    /// Position where the last swing started; a new swing starts only once the item is more than
    /// positionChangeThreshold away from it.
    /// </summary>
    private Vector3 lastPosition;
    private bool isSwinging = false;
    private Tweener swingTweener;
    /// <summary>
    /// Sine phase for the swing; reset only when a swing completes, so a swing restarted mid-way
    /// keeps the running phase.
    /// </summary>
    private float timeElapsed;

    #endregion

    #region 鼠标事件

    public float ScaleDuration = 0.1f;

    [Header("鼠标事件")] public RectTransform OnMouseTransform;
    public Vector3 MouseEnterScale;
    /// <summary>
    /// Scale captured in Start and restored on pointer exit.
    /// </summary>
    private Vector3 originScale;

    private Tweener scaleTweener;

    /// <summary>
    /// Optional Canvas on the hover target; its overrideSorting is on only while hovered so the
    /// item uses its own sorting order then.
    /// </summary>
    private Canvas OnMouseCanvas;

    #endregion

    private float moveDistance;
    private Vector3 currentPosition;

    public virtual void Start()
    {
        TMP_Price.text = "<sprite=0>" + Price.ToString();
        originScale = OnMouseTransform.localScale;
        OnMouseCanvas = OnMouseTransform.GetComponent<Canvas>();
    }

    public void Awake()
    {
        // Recorded in Awake so the starting position is the reference and no swing fires on the
        // first frame.
        lastPosition = rectTransform.position;
    }

    public virtual void Purchase()
    {
        // The money check runs before the interaction check, so the cannot-afford reaction can
        // play even when interaction is off.
        if (GameFlowManager.instance.Money < Price)
        {
            CannotAffordMoney();
            return;
        }

        if (!Shop_SharedItem.instance.CanInteract)
        {
            return;
        }

        //记录
        RecordManager.instance.TotalShopConsumeMoney += Price;

        MapManager.instance.AppendNodeLog($"商店花费{Price}购买了{gameObject.name}");
        
        //Gain
        var evt = Manager.Events.MoneyChangeEvent;
        // The deduction travels as the negative ChangeValue on the broadcast event; Money is not
        // changed directly here.
        evt.SourceCard = null;
        evt.ChangeValue = -Price;
        evt.Source = "[Shop]Purchase " + Name;
        Manager.EventManager.Broadcast(evt);
        Shop_SharedItem.instance.AddTurnover(Price);

        if (SteamIntegration.instance != null)
        {
            SteamIntegration.instance.AddStat("ShopCost", Price);
        }

        // Runs last, after the money event, turnover and stat are recorded.
        OnPurchase?.Invoke();
    }

    public virtual void UpdatePrice()
    {
    }

    public virtual void SetPrice()
    {
    }

    public virtual void CannotAffordMoney()
    {
        Shop_SharedItem.instance.ChangeFrogState("CannotAfford");
    }

    public virtual void Update()
    {
        //获取卡牌位置

        //计算位置改变量
        if (!Shop_SharedItem.instance.NeedSwing)
        {
            return;
        }

        currentPosition = rectTransform.position;
        moveDistance = Vector3.Distance(currentPosition, lastPosition);
        //位置改变量超过阈值
        if (moveDistance > positionChangeThreshold)
        {
            lastPosition = currentPosition;
            StartSwinging();
        }
    }

    /// <summary>
    /// 开始摆动
    /// </summary>
    private void StartSwinging()
    {
        //摇摆初始化
        float amplitude = maxSwingAmplitude;
        float duration = swingCycles * swingDuration;

        // Any running swing is killed first so two tweens never write the rotation at once.
        if (swingTweener != null && swingTweener.IsActive()) swingTweener.Kill();

        // Amplitude falls linearly from max to min over the duration; each update sets angle =
        // sin(timeElapsed × swingSpeed) × amplitude, e.g. 10 × sin(0.2 × 8) ≈ 10°.
        swingTweener = DOTween.To(() => amplitude, x => amplitude = x, minSwingAmplitude, duration).SetEase(Ease.Linear)
            .OnUpdate(() =>
            {
                // 计算当前旋转角度
                float angle = Mathf.Sin(timeElapsed * swingSpeed) * amplitude;

                // 应用旋转角度
                rectTransform.localEulerAngles = new Vector3(0, 0, angle);

                // 计算经过的时间
                timeElapsed += Time.deltaTime;
            }).OnComplete(() =>
            {
                // Rotation snaps back to zero at the end because the last amplitude is small but
                // not zero.
                rectTransform.localEulerAngles = Vector3.zero;
                // 在摇摆结束后执行的代码
                timeElapsed = 0;
            });
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (!Shop_SharedItem.instance.CanInteract)
        {
            return;
        }

        // Killing the running scale tween lets enter and exit interrupt each other without
        // fighting.
        if (scaleTweener != null && scaleTweener.IsActive()) scaleTweener.Kill();

        if (OnMouseCanvas != null)
        {
            OnMouseCanvas.overrideSorting = true;
        }

        // OutBack overshoots the target scale slightly before settling.
        scaleTweener = OnMouseTransform.DOScale(MouseEnterScale,
            ScaleDuration).SetEase(Ease.OutBack);
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (!Shop_SharedItem.instance.CanInteract)
        {
            return;
        }

        if (scaleTweener != null && scaleTweener.IsActive()) scaleTweener.Kill();

        if (OnMouseCanvas != null)
        {
            OnMouseCanvas.overrideSorting = false;
        }

        scaleTweener = OnMouseTransform.DOScale(originScale,
            ScaleDuration).SetEase(Ease.OutBack);
    }
}
