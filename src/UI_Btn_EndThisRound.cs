/*
 * Handles the end-round button: a mouse press or the EndRound input runs OnClick, which animates
 * the button, plays a sound and calls TryEndRound. TryEndRound refuses while the year is over, a
 * card is being chosen, another UI is open or the queue flag is set. Otherwise EndRound discards
 * the hand, broadcasts RoundEnd, settles buffs and asks GameFlowManager to end the round, then
 * starts the next round while fewer than four rounds have passed. Events track the start and end
 * of the year and whether time exploded this round. Hovering raises the button, brightens it and
 * shows the KPI tip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;
using FMODUnity;
public class UI_Btn_EndThisRound : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public float Duration = 2f;
    public float moveAmount = 0f;
    public float RotationMove = 2f;
    /// <summary>
    /// Start overwrites this with the localized tip, and each hover fills {0} with GoalNeedMoney.
    /// </summary>
    public string KPIPunishFormat = "KPI未达成，需要扣除{0}金币来补足KPI！";
    public float ClickCD = 0.5f;
    public float LightDuration;
    public float BlackDuration;
    private Tweener MoveTweener;
    private Tweener LightTweener;
    private Tweener TMPTweener;
    private Vector3 _originPos;
    public Image LightImage;
    public TextMeshProUGUI TMP_Text;
    public Color TextColor_Light;
    public Color TextColor_Dark;

    [Header("Tip")]
    public UI_Disp_Explain Tip;
    public TextMeshProUGUI TMP_TipText;

    private bool thisRoundExplode = false;
    /// <summary>
    /// EndRound sets this and Update clears it once more than ClickCD seconds pass since
    /// lastClickTime, so repeated presses within 0.5 s by default end only one round.
    /// </summary>
    private bool isInClickCD = false;
    private float lastClickTime;

    bool isInYear = true;
    bool isWaitForQueue = false;

    [Header("按钮样式")]
    public Image Btn;
    public Image Btn_Light;
    public Sprite Sprite_EndRound;
    public Sprite Sprite_EndRoundLight;
    public Sprite Sprite_EndYear;
    public Sprite Sprite_EndYearLight;
    public TextMeshProUGUI TMP;
    public LocalizedString Localstr_EndRound;
    public LocalizedString LocalStr_EndYear;

    string str_EndRound;
    string str_EndYear;

    void Start()
    {
        KPIPunishFormat = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "EndRound-Tip");

        _originPos = transform.localPosition;

        // OnDestroy removes these listeners, matching each subscription one to one.
        Manager.EventManager.AddListener<Manager.TimeExplode>(OnTimeExplode);
        Manager.EventManager.AddListener<Manager.YearBegin>(OnYearBegin);
        Manager.EventManager.AddListener<Manager.YearEnd>(OnYearEnd);

        str_EndRound = Localstr_EndRound.GetLocalizedString();
        str_EndYear = LocalStr_EndYear.GetLocalizedString();
        UpdateBtn();
    }

    void OnDestroy()
    {
        Manager.EventManager.RemoveListener<Manager.TimeExplode>(OnTimeExplode);
        Manager.EventManager.RemoveListener<Manager.YearBegin>(OnYearBegin);
        Manager.EventManager.RemoveListener<Manager.YearEnd>(OnYearEnd);
    }

    void Update()
    {
        if (isInClickCD)
        {
            if (Time.time - lastClickTime > ClickCD)
            {
                isInClickCD = false;
            }
        }
    }

    private void OnEnable()
    {
        // Bound input goes straight to OnClick and skips the isChoosingCard check that
        // OnPointerDown makes, though TryEndRound checks it again.
        InputManager.Instance.AddListener("EndRound", OnClick);
    }

    private void OnDisable()
    {
        InputManager.Instance.RemoveListener("EndRound", OnClick);
    }

    void OnYearBegin(Manager.YearBegin evt)
    {
        isInYear = true;

    }

    void OnYearEnd(Manager.YearEnd evt)
    {
        isInYear = false;
    }

    IEnumerator WaitHarvestThenBeginRound()
    {
        // The body up to the yield runs synchronously inside StartCoroutine, so TriggerRoundBegin
        // happens before EndRound returns.
        isWaitForQueue = false;

        UnityEngine.Debug.Log($"[Round][Btn]新的一回合开始了！");
        Debug.Log("回合开始！");
        GameFlowManager.instance.TriggerRoundBegin(false);

        yield return null;
    }

    public void TryEndRound()
    {
        //不在本年或者卡牌管理器卡牌选择中
        if (!isInYear || CardManager.Instance.isChoosingCard || BagManager.Instance.IsInOtherUI || isWaitForQueue)
        {
            //调试信息
            if (!isInYear)
            {
                UnityEngine.Debug.Log($"【结束回合】不在本年！！");
            }
            if (CardManager.Instance.isChoosingCard)
            {
                UnityEngine.Debug.Log($"【结束回合】正在选牌");
            }
            if (BagManager.Instance.IsInOtherUI)
            {
                UnityEngine.Debug.Log($"【结束回合】在其他UI");
            }
            if (isWaitForQueue)
            {
                UnityEngine.Debug.Log($"【结束回合】在等待结算");
            }
            return;
        }
        EndRound();
    }

    public void EndRound()
    {
        // The card choice is cancelled even when the cooldown then rejects the press.
        CardManager.Instance.CancelChooseCard();

        if (isInClickCD) return;

        isInClickCD = true;
        lastClickTime = Time.time;

        // 广播回合结束事件
        CardManager.Instance.HandCardsToDiscard();
        // The shared RoundEnd event object is reused, and its flag is set in place before the
        // broadcast.
        Manager.RoundEnd evt = Manager.Events.RoundEnd;
        evt.IsTimeExlpode = thisRoundExplode;
        Manager.EventManager.Broadcast(evt);
        if (BuffManager.instance != null)
            BuffManager.instance.RoundEndSettle();
        //进入结算
        GameFlowManager.instance.EndThisRound(thisRoundExplode);
        // This runs after EndThisRound, so it reads PassedRounds as that call leaves it.
        UpdateBtn();
        // The flag is reset only after both RoundEnd and EndThisRound have read it, so the next
        // round starts unexploded until another TimeExplode arrives.
        thisRoundExplode = false;

        //如果不是第四回合，开始下一回合
        if (GameFlowManager.instance.PassedRounds < 4)
        {
            StartCoroutine(WaitHarvestThenBeginRound());
        }
    }

    public void OnTimeExplode(Manager.TimeExplode evt)
    {
        thisRoundExplode = true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (CardManager.Instance.isChoosingCard) return;
        // Killing the running tween first stops two moves from fighting over the position. Each
        // target is measured from _originPos, so offsets do not accumulate.
        if (MoveTweener != null && MoveTweener.IsActive())
        {
            MoveTweener.Kill();
        }

        MoveTweener = transform.DOLocalMove(_originPos + Vector3.up * moveAmount, Duration).SetEase(Ease.OutSine);
        ChangeImageColor(true);
        Tip.TipAppear();
        TMP_TipText.text = string.Format(KPIPunishFormat, GameFlowManager.instance.GoalNeedMoney);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (CardManager.Instance.isChoosingCard) return;
        if (MoveTweener != null && MoveTweener.IsActive())
        {
            MoveTweener.Kill();
        }
        
        MoveTweener = transform.DOLocalMove(_originPos, Duration).SetEase(Ease.OutSine);
        ChangeImageColor(false);
        Tip.TipDisappear();

    }

    /// <summary>
    /// The round ends on the press, not the release; OnPointerUp only restores the position and
    /// brightness.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (CardManager.Instance.isChoosingCard) return;
        OnClick();
    }

    public void OnClick()
    {
        if (MoveTweener != null && MoveTweener.IsActive())
        {
            MoveTweener.Kill();
        }

        MoveTweener = transform.DOLocalMove(_originPos + Vector3.down * moveAmount, Duration).SetEase(Ease.OutSine);
        //点击播放声音
        ChangeImageColor(false);
        GetComponent<StudioEventEmitter>().Play();
        //是否可以结束回合
        TryEndRound();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        //复原
        if (MoveTweener != null && MoveTweener.IsActive())
        {
            MoveTweener.Kill();
        }

        MoveTweener = transform.DOLocalMove(_originPos, Duration).SetEase(Ease.OutSine);
        ChangeImageColor(true);
    }

    public void ChangeImageColor(bool isLight)
    {
        // Both tweens are started together, so TMPTweener is killed whenever LightTweener is still
        // active.
        if (LightTweener != null && LightTweener.IsActive())
        {
            LightTweener.Kill();
            TMPTweener.Kill();
        }
        if (isLight)
        {
            LightTweener = LightImage.DOColor(new Color(1, 1, 1, 1), LightDuration); 
            TMPTweener = TMP_Text.DOColor(TextColor_Light, LightDuration);
        }
        else
        {
            LightTweener = LightImage.DOColor(new Color(1, 1, 1, 0), BlackDuration);
            TMPTweener = TMP_Text.DOColor(TextColor_Dark, BlackDuration);
        }
    }

    /// <summary>
    /// 根据当前年份阶段更新按钮
    /// </summary>
    public void UpdateBtn()
    {
        // At exactly 3 passed rounds the end-year sprites and text are shown; any other count
        // shows the end-round look.
        bool atLastRound = GameFlowManager.instance.PassedRounds == 3;
        Btn.sprite = atLastRound ? Sprite_EndYear : Sprite_EndRound;
        Btn_Light.sprite = atLastRound ? Sprite_EndYearLight : Sprite_EndRoundLight;
        TMP.text = atLastRound ? str_EndYear : str_EndRound;
    }

}
