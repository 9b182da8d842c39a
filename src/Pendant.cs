using System;
using System.Text.RegularExpressions;
using DG.Tweening;
using Manager;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// View of one owned pendant in the pendant bar: its picture and, for repeatable pendants, the
/// stack count. Hover opens the pendant detail page. PendantManager binds it to an entry of
/// allPendant (SetData to rebind, GainSet when the pendant is gained or loaded) and calls Start
/// after each bind. Start also registers the bound pendant's effect triggers, as a land item does:
/// the round and year events and Watch(type,value); a pendant has no tile, so the item-only
/// triggers (Place, Destroy, Grow, Harvest, Buff) and the Around watches do nothing here.
/// </summary>
public class Pendant : Watcher, IPointerEnterHandler, IPointerExitHandler
{
    public PendantInfo thisPendantInfo;

    /// <summary>
    /// Invoked by PendantManager when a repeatable pendant that is already owned is gained again.
    /// </summary>
    public Action OnGain;

    [Header("引用")]
    public Image Image_Pic;
    public GameObject GO_StackCount;
    public TextMeshProUGUI TMP_StackCount;
    [Tooltip("详情页出现的位置")] public Transform Transform_DetailPivot;

    [Header("动画")]
    public float GainDuration = 0.3f;
    public float GainPunchScale = 1.3f;

    [Header("测试")]
    public Sprite TestSprite;

    private Vector3 originScale = Vector3.one;
    private Sequence seq;

    void Awake()
    {
        originScale = transform.localScale;
    }

    /// <summary>
    /// Called by PendantManager after every SetData/GainSet. The handler is assigned, not added, so
    /// repeated calls keep a single one; the previous binding's effect listeners are removed before
    /// the current pendant's are added.
    /// </summary>
    public void Start()
    {
        OnGain = PlayGainAni;
        ClearListeners();
        AddListeners();
    }

    #region 数据

    public void SetData(PendantInfo pendant)
    {
        thisPendantInfo = pendant;
        UpdateView();
    }

    /// <summary>
    /// Binds the pendant and pops it in from zero scale, as when it has just been gained.
    /// </summary>
    public void GainSet(PendantInfo pendant)
    {
        SetData(pendant);
        KillSeq();
        transform.localScale = Vector3.zero;
        seq = DOTween.Sequence();
        seq.Append(transform.DOScale(originScale, GainDuration).SetEase(Ease.OutBack));
    }

    /// <summary>
    /// 0 hides the counter (pendants that do not stack).
    /// </summary>
    public void SetStackCount(int count)
    {
        GO_StackCount.SetActive(count > 0);
        TMP_StackCount.text = count.ToString();
    }

    private void UpdateView()
    {
        Image_Pic.sprite = ImageManager.instance.GetPictureByID(thisPendantInfo.ID);
        Image_Pic.SetNativeSize();
    }

    #endregion

    #region 效果

    public void ClearListeners()
    {
        EventManager.RemoveListener<RoundBegin>(HandleRoundBegin);
        EventManager.RemoveListener<RoundEnd>(HandleRoundEnd);
        EventManager.RemoveListener<TimeExplode>(HandleTimeExplode);
        EventManager.RemoveListener<TimeSafe>(HandleTimeSafe);
        EventManager.RemoveListener<YearBegin>(HandleYearBegin);
        EventManager.RemoveListener<YearEnd>(HandleYearEnd);
        RemoveWatchListener();
    }

    public void AddListeners()
    {
        if (thisPendantInfo == null || thisPendantInfo.EffectInfo == null)
            return;
        for (int i = 0; i < thisPendantInfo.EffectInfo.Count; i++)
        {
            string trigger = thisPendantInfo.EffectInfo[i].Trigger;
            // EventManager ignores a handler that is already added, so effects sharing a trigger
            // register it once and ExecuteEffect runs them all.
            switch (trigger)
            {
                case "RoundBegin":
                    EventManager.AddListener<RoundBegin>(HandleRoundBegin);
                    break;
                case "RoundEnd":
                    EventManager.AddListener<RoundEnd>(HandleRoundEnd);
                    break;
                case "TimeExplode":
                    EventManager.AddListener<TimeExplode>(HandleTimeExplode);
                    break;
                case "TimeSafe":
                    EventManager.AddListener<TimeSafe>(HandleTimeSafe);
                    break;
                case "YearBegin":
                    EventManager.AddListener<YearBegin>(HandleYearBegin);
                    break;
                case "YearEnd":
                    EventManager.AddListener<YearEnd>(HandleYearEnd);
                    break;
                default:
                    if (trigger.Contains("Watch"))
                    {
                        Match match = Regex.Match(trigger, @"Watch\((.*?),(.*?)\)");
                        if (match.Success)
                        {
                            _watchType.Add(match.Groups[1].Value);
                            _watchValue.Add(match.Groups[2].Value);
                            AddWatchListener();
                        }
                        else
                        {
                            throw new Exception("Watch字符串 " + trigger + " 不合规！");
                        }
                    }
                    break;
            }
        }
    }

    public void HandleRoundBegin(RoundBegin evt) { ExecuteEffect("RoundBegin"); }
    public void HandleRoundEnd(RoundEnd evt) { ExecuteEffect("RoundEnd"); }
    public void HandleTimeExplode(TimeExplode evt) { ExecuteEffect("TimeExplode"); }
    public void HandleTimeSafe(TimeSafe evt) { ExecuteEffect("TimeSafe"); }
    public void HandleYearBegin(YearBegin evt) { ExecuteEffect("YearBegin"); }
    public void HandleYearEnd(YearEnd evt) { ExecuteEffect("YearEnd"); }

    /// <summary>
    /// As for a land item: SpecialVal counts the watch at once, and the effect waits its turn in
    /// LandManager's watch queue.
    /// </summary>
    public override void ExecuteWatch(string trigger, int specialNum = 1)
    {
        thisPendantInfo.SpecialVal += specialNum;
        if (thisPendantInfo.TemplateEffectDescription != null) thisPendantInfo.RebuildEffectDescription();
        LandManager.instance.EnqueueWatch(() => ExecuteEffect(trigger));
    }

    /// <summary>
    /// Runs the results of every effect with this trigger, with the pendant as selfPendant (no card,
    /// no tile); money they bring counts as this pendant's income.
    /// </summary>
    public void ExecuteEffect(string triggerName)
    {
        if (isDestroyed || thisPendantInfo == null || thisPendantInfo.EffectInfo == null)
            return;
        foreach (EffectInfo effect in thisPendantInfo.EffectInfo)
        {
            if (effect.Trigger != triggerName)
                continue;
            foreach (BehaviourInfo behaviour in effect.Behaviours)
            {
                if (!EffectHandle.CheckIf(behaviour.If, null, default, thisPendantInfo))
                    continue;
                for (int j = 0; j < behaviour.Result.Count; j++)
                {
                    EffectHandleOptimized.ExecuteResultFast(behaviour.Result[j], "[Pendant " + triggerName + "]" + thisPendantInfo.Name, out int changedValue, null, default, transform.position, thisPendantInfo);
                    if (Disp_Conclusion.instance != null && changedValue != 0)
                    {
                        Disp_Conclusion.instance.AddPendantIncome(thisPendantInfo.ID, changedValue);
                    }
                }
            }
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        ClearListeners();
    }

    #endregion

    #region 动画

    private void PlayGainAni()
    {
        KillSeq();
        transform.localScale = originScale;
        seq = DOTween.Sequence();
        seq.Append(transform.DOScale(originScale * GainPunchScale, GainDuration / 2).SetEase(Ease.OutSine));
        seq.Append(transform.DOScale(originScale, GainDuration / 2).SetEase(Ease.InSine));
    }

    private void KillSeq()
    {
        if (seq != null && seq.IsActive())
            seq.Kill();
    }

    #endregion

    #region 交互

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (thisPendantInfo == null)
            return;
        PendantManager.instance.DisplayPendantDetail(thisPendantInfo, Transform_DetailPivot.position);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (thisPendantInfo == null)
            return;
        PendantManager.instance.CloseDisplayPendantDetail();
    }

    #endregion

    /// <summary>
    /// Removes the view; PendantManager has already taken it out of its list.
    /// </summary>
    public void Destroy()
    {
        KillSeq();
        // Listeners go at once, so an event still being broadcast this frame skips the pendant.
        OnDestroy();
        Destroy(gameObject);
    }

    [Button("测试图片")]
    public void TestPic()
    {
        Image_Pic.sprite = TestSprite;
        Image_Pic.SetNativeSize();
    }
}
