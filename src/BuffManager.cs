/*
 * Tracks the game's timed buffs and pending effects. It applies and undoes them by building
 * comma-joined strings for EffectHandle.ExecuteResult in ChangeBuffEffect. Round and year buffs
 * are queued inactive and applied when their RoundBegin or YearBegin arrives. Their counts drop at
 * each settle and the effect is reverted at zero. Draw buffs count down per SubstractDrawCount
 * call. Time-explode results move from a next-draw list to a this-round list, which runs on
 * TimeExplode or on a RoundEnd flagged as time explode. Start subscribes all event handlers,
 * OnDestroy removes them, and the collections persist through ES3 on GameSave and GameLoad.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MoreMountains.Feedbacks;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Linq;
using UnityEngine.Localization;
using Manager;
using System;

public class BuffManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so any later-awakened instance replaces the earlier one.
    /// </summary>
    public static BuffManager instance;
    public BuffDisplayHandler BuffDisplayHandler;

    private GameFlowManager _gameFlowManager
    {
        get { return GameFlowManager.instance; }
    }

    /// <summary>
    /// Each tuple holds the buff, the number of settles left and whether it is already active. An
    /// inactive entry still waits for its first YearBegin to apply.
    /// </summary>
    public List<(BuffInfo, int, bool)> YearBuffs = new List<(BuffInfo, int, bool)>();
    /// <summary>
    /// Same layout as YearBuffs, counted in rounds: buff, rounds left, active flag.
    /// </summary>
    public List<(BuffInfo, int, bool)> RoundBuffs = new List<(BuffInfo, int, bool)>();
    /// <summary>
    /// Each entry is a buff and the number of SubstractDrawCount calls left before it reverts.
    /// </summary>
    public List<(BuffInfo, int)> DrawBuffs = new List<(BuffInfo, int)>();
    /// <summary>
    /// A condition string with a count that SubstractDrawCondition lowers by one per call, with no
    /// floor.
    /// </summary>
    public (string, int) NextDrawCondition;
    /// <summary>
    /// A peak condition, whether it is a maximum, and a count lowered by SubstractDrawPeak.
    /// </summary>
    public (string, bool, int) NextDrawPeak;
    /// <summary>
    /// Held only until the next DrawCard event, which either promotes these results or discards
    /// them.
    /// </summary>
    public List<string> NextDrawTimeExplodeResults = new List<string>();
    public List<string> ThisRoundTimeExplodeResults = new List<string>();
    /// <summary>
    /// Each entry is a result string and how many RoundBegin events it still runs on.
    /// </summary>
    public List<(string, int)> NextEveryRoundResults = new List<(string, int)>();
    public string Str_Predcit;
    public string Str_This;
    public string Str_Next;
    public string Str_NextDraw;
    public string Str_NextCard;
    public string Str_Year;
    public string Str_Round;
    public LocalizedString LocalizedStr_Predcit;
    public LocalizedString LocalizedStr_This;
    public LocalizedString LocalizedStr_Next;
    public LocalizedString LocalizedStr_NextDraw;
    public LocalizedString LocalizedStr_NextCard;
    public LocalizedString LocalizedStr_Year;
    public LocalizedString LocalizedStr_Round;

    public List<BuffInfo> Buffs;
    public int NextSpellPlayTimesPlus;

    void Awake()
    {
        instance = this;
        // The Str_ fields are read once here, so they keep the text resolved at Awake.
        GetLocalzation();
    }

    void GetLocalzation()
    {
        Str_Predcit = LocalizedStr_Predcit.GetLocalizedString();
        Str_This = LocalizedStr_This.GetLocalizedString();
        Str_Next = LocalizedStr_Next.GetLocalizedString();
        Str_NextDraw = LocalizedStr_NextDraw.GetLocalizedString();
        Str_NextCard = LocalizedStr_NextCard.GetLocalizedString();
        Str_Year = LocalizedStr_Year.GetLocalizedString();
        Str_Round = LocalizedStr_Round.GetLocalizedString();
    }

    void Start()
    {
        EventManager.AddListener<RoundBegin>(RoundBeginSettle);
        EventManager.AddListener<RoundBegin>(HandleNextEveryRoundResults);
        EventManager.AddListener<DrawCard>(HandleNextDrawTimeExplodeResult);
        EventManager.AddListener<YearBegin>(YearBeginSettle);
        EventManager.AddListener<TimeExplode>(HandleThisRoundTimeExplodeResult);
        EventManager.AddListener<RoundEnd>(ClearThisRoundTimeExplodeResult);
        EventManager.AddListener<GameSave>(Save);
        EventManager.AddListener<GameLoad>(Load);
    }

    void OnDestroy()
    {
        EventManager.RemoveListener<RoundBegin>(RoundBeginSettle);
        EventManager.RemoveListener<RoundBegin>(HandleNextEveryRoundResults);
        EventManager.RemoveListener<DrawCard>(HandleNextDrawTimeExplodeResult);
        EventManager.RemoveListener<YearBegin>(YearBeginSettle);
        EventManager.RemoveListener<TimeExplode>(HandleThisRoundTimeExplodeResult);
        EventManager.RemoveListener<RoundEnd>(ClearThisRoundTimeExplodeResult);
        EventManager.RemoveListener<GameSave>(Save);
        EventManager.RemoveListener<GameLoad>(Load);
    }

    public void UpdateView()
    {
        BuffDisplayHandler.UpdateView(0);
    }

    public void AddBuff(BuffInfo buff)
    {
        Buffs.Add(buff);
        // Applies immediately in every case, while RemoveBuff only reverts Global-range buffs.
        ChangeBuffEffect(buff.BuffString.condition, buff.BuffString.valueName, buff.BuffString.goalValue, true, buff.BuffString.rangeString);
    }

    public void RemoveBuff(BuffInfo buff)
    {
        Buffs.Remove(buff);
        // A removed buff with any other range leaves its effect in place.
        if (buff.BuffString.rangeString == "Global")
        {
            ChangeBuffEffect(buff.BuffString.condition, buff.BuffString.valueName, buff.BuffString.goalValue, false, buff.BuffString.rangeString);
        }
    }

    public void AddBuffWithRoundCount(BuffInfo buff, int roundNum)
    {
        // Queued inactive; nothing is applied until RoundBeginSettle activates it, and only then
        // does RoundEndSettle start counting it down.
        RoundBuffs.Add((buff, roundNum, false));
        UpdateView();
    }

    public void AddBuffThisRound(BuffInfo buff)
    {
        // Stored with a count of one and already marked active, so the next RoundEndSettle expires
        // and reverts it.
        RoundBuffs.Add((buff, 1, true));
        ChangeBuffEffect(buff.BuffString.condition, buff.BuffString.valueName, buff.BuffString.goalValue, true, buff.BuffString.rangeString);
        UpdateView();
    }

    public void RoundBeginSettle(RoundBegin roundBegin)
    {
        RoundBeginSettle();
    }

    public void RoundBeginSettle()
    {
        // Reverse iteration keeps indices valid while tuples are rewritten in place.
        for (int i = RoundBuffs.Count - 1; i >= 0; i--)
        {
            if (!RoundBuffs[i].Item3)
            {
                ChangeBuffEffect(RoundBuffs[i].Item1.BuffString.condition, RoundBuffs[i].Item1.BuffString.valueName, RoundBuffs[i].Item1.BuffString.goalValue, true, RoundBuffs[i].Item1.BuffString.rangeString);
                RoundBuffs[i] = (RoundBuffs[i].Item1, RoundBuffs[i].Item2, true);
            }
        }
        UpdateView();
    }

    /// <summary>
    /// Example: AddBuffWithRoundCount(buff, 2), then a RoundBegin applies it. The first call leaves
    /// 1, and the second reaches 0, reverts it through RevertExpiredBuff and removes it. Pending
    /// entries are skipped.
    /// </summary>
    public void RoundEndSettle()
    {
        for (int i = RoundBuffs.Count - 1; i >= 0; i--)
        {
            if (RoundBuffs[i].Item3)
            {
                RoundBuffs[i] = (RoundBuffs[i].Item1, RoundBuffs[i].Item2 - 1, RoundBuffs[i].Item3);
                if (RoundBuffs[i].Item2 == 0)
                {
                    RevertExpiredBuff(RoundBuffs[i].Item1);
                    RoundBuffs.RemoveAt(i);
                }
            }
        }
        UpdateView();
    }

    /// <summary>
    /// Merges the countdown of RoundEndSettle with the activation of RoundBeginSettle. It then
    /// waits 0.1 seconds after refreshing the view.
    /// </summary>
    public IEnumerator RoundBeginSettleCoroutinue()
    {
        // Expiry runs before activation, so buffs activated in this call are not decremented in
        // the same call.
        for (int i = RoundBuffs.Count - 1; i >= 0; i--)
        {
            if (RoundBuffs[i].Item3)
            {
                RoundBuffs[i] = (RoundBuffs[i].Item1, RoundBuffs[i].Item2 - 1, RoundBuffs[i].Item3);
                if (RoundBuffs[i].Item2 == 0)
                {
                    if (RoundBuffs[i].Item1.IsChangeVal && RoundBuffs[i].Item1.BuffString.valueName != "TempTimeLabelLimit")
                    {
                        ChangeBuffEffect(RoundBuffs[i].Item1.BuffString.condition, RoundBuffs[i].Item1.BuffString.valueName, RoundBuffs[i].Item1.BuffString.goalValue, false, RoundBuffs[i].Item1.BuffString.rangeString);
                    }
                    RoundBuffs.RemoveAt(i);
                }
            }
        }
        for (int i = RoundBuffs.Count - 1; i >= 0; i--)
        {
            if (!RoundBuffs[i].Item3)
            {
                ChangeBuffEffect(RoundBuffs[i].Item1.BuffString.condition, RoundBuffs[i].Item1.BuffString.valueName, RoundBuffs[i].Item1.BuffString.goalValue, true, RoundBuffs[i].Item1.BuffString.rangeString);
                RoundBuffs[i] = (RoundBuffs[i].Item1, RoundBuffs[i].Item2, true);
            }
        }
        UpdateView();
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Queued inactive like AddBuffWithRoundCount; YearBeginSettle applies it and YearEndSettle
    /// counts it down.
    /// </summary>
    public void AddBuffWithYearCount(BuffInfo buff, int yearNum)
    {
        YearBuffs.Add((buff, yearNum, false));
        UpdateView();
    }

    public void AddBuffThisYear(BuffInfo buff)
    {
        YearBuffs.Add((buff, 1, true));
        ChangeBuffEffect(buff.BuffString.condition, buff.BuffString.valueName, buff.BuffString.goalValue, true, buff.BuffString.rangeString);
        UpdateView();
    }

    public void YearBeginSettle(YearBegin yearBegin)
    {
        for (int i = YearBuffs.Count - 1; i >= 0; i--)
        {
            if (!YearBuffs[i].Item3)
            {
                ChangeBuffEffect(YearBuffs[i].Item1.BuffString.condition, YearBuffs[i].Item1.BuffString.valueName, YearBuffs[i].Item1.BuffString.goalValue, true, YearBuffs[i].Item1.BuffString.rangeString);
                YearBuffs[i] = (YearBuffs[i].Item1, YearBuffs[i].Item2, true);
            }
        }
        UpdateView();
    }

    /// <summary>
    /// Unlike RevertExpiredBuff, the IsChangeVal check here does not exclude TempTimeLabelLimit, so
    /// a year buff on that value is reverted on expiry.
    /// </summary>
    public void YearEndSettle()
    {
        for (int i = YearBuffs.Count - 1; i >= 0; i--)
        {
            if (YearBuffs[i].Item3)
            {
                YearBuffs[i] = (YearBuffs[i].Item1, YearBuffs[i].Item2 - 1, YearBuffs[i].Item3);
                if (YearBuffs[i].Item2 == 0)
                {

                    if (YearBuffs[i].Item1.IsChangeVal)
                    {
                        ChangeBuffEffect(YearBuffs[i].Item1.BuffString.condition, YearBuffs[i].Item1.BuffString.valueName, YearBuffs[i].Item1.BuffString.goalValue, false, YearBuffs[i].Item1.BuffString.rangeString);
                    }
                    YearBuffs.RemoveAt(i);
                }
            }
        }
        UpdateView();
    }

    /// <summary>
    /// Applied at once, as AddBuffThisRound is; the effect lasts until its draws are counted down.
    /// </summary>
    public void AddBuffWithDrawCount(BuffInfo buff, int drawCount)
    {
        // Drops any draw buff with the same valueName, so a new count replaces the old one instead
        // of stacking; the dropped buff's effect is reverted.
        for (int i = DrawBuffs.Count - 1; i >= 0; i--)
        {
            // Matching is by valueName alone, whatever the condition or range.
            if (DrawBuffs[i].Item1.BuffString.valueName == buff.BuffString.valueName)
            {
                RevertExpiredBuff(DrawBuffs[i].Item1);
                DrawBuffs.RemoveAt(i);
            }
        }
        DrawBuffs.Add((buff, drawCount));
        ChangeBuffEffect(buff.BuffString.condition, buff.BuffString.valueName, buff.BuffString.goalValue, true, buff.BuffString.rangeString);
        UpdateView();
    }

    /// <summary>
    /// Every draw buff is decremented on each call. Example: a count of 1 expires on the first
    /// call, and a count of 3 reverts on the third.
    /// </summary>
    public void SubstractDrawCount()
    {
        for (int i = DrawBuffs.Count - 1; i >= 0; i--)
        {
            DrawBuffs[i] = (DrawBuffs[i].Item1, DrawBuffs[i].Item2 - 1);
            if (DrawBuffs[i].Item2 == 0)
            {
                RevertExpiredBuff(DrawBuffs[i].Item1);
                DrawBuffs.RemoveAt(i);
            }
        }
        UpdateView();
    }

    /// <summary>
    /// Undoes an expiring round or draw buff. Only IsChangeVal buffs are reverted on expiry. A
    /// TempTimeLabelLimit change is dropped without undoing it here.
    /// </summary>
    private void RevertExpiredBuff(BuffInfo buff)
    {
        if (buff.IsChangeVal && buff.BuffString.valueName != "TempTimeLabelLimit")
        {
            ChangeBuffEffect(buff.BuffString.condition, buff.BuffString.valueName, buff.BuffString.goalValue, false, buff.BuffString.rangeString);
        }
    }

    /// <summary>
    /// Replaces any earlier condition and count instead of adding a second one.
    /// </summary>
    public void AddNextDrawCondition(string condition, int num)
    {
        NextDrawCondition = (condition, num);
        UpdateView();
        // Each change to the condition or peak is followed by SetPredictDirty on BagManager.
        BagManager.Instance.SetPredictDirty();
    }

    public void SubstractDrawCondition()
    {
        NextDrawCondition = (NextDrawCondition.Item1, NextDrawCondition.Item2 - 1);
        UpdateView();
        BagManager.Instance.SetPredictDirty();
    }

    public void AddNextDrawPeak(string peakCondition, bool isMax, int num)
    {
        NextDrawPeak = (peakCondition, isMax, num);
        UpdateView();
        BagManager.Instance.SetPredictDirty();
    }

    public void SubstractDrawPeak()
    {
        NextDrawPeak = (NextDrawPeak.Item1, NextDrawPeak.Item2, NextDrawPeak.Item3 - 1);
        UpdateView();
        BagManager.Instance.SetPredictDirty();
    }

    public void AddNextDrawTimeExplodeResult(string result)
    {
        NextDrawTimeExplodeResults.Add(result);
        UpdateView();
    }

    public void HandleNextDrawTimeExplodeResult(DrawCard drawCard)
    {
        // Example: a card TimeLabel of 3 with NowRoundTimeLabel 8 exceeds a limit of 10 plus a
        // TempTimeLabelLimit of 0 (11 > 10), so the queued results are promoted. At a total of
        // exactly 10 they are dropped.
        if (drawCard.Card.TimeLabel + GameFlowManager.instance.NowRoundTimeLabel > GameFlowManager.instance.TimeLabelLimit
        + GameFlowManager.instance.TempTimeLabelLimit)
        {
            for (int i = 0; i < NextDrawTimeExplodeResults.Count; i++)
            {
                ThisRoundTimeExplodeResults.Add(NextDrawTimeExplodeResults[i]);
            }
        }

        // Cleared either way, so queued results only ever apply to the single next draw.
        NextDrawTimeExplodeResults.Clear();
        UpdateView();
    }

    public void AddThisRoundTimeExplodeResult(string result)
    {
        // While drawing is still possible the result waits for a time explode; otherwise it runs
        // at once with the TimeExplode trigger.
        if (BagManager.Instance._canDraw)
        {
            ThisRoundTimeExplodeResults.Add(result);
            UpdateView();
        }
        else
        {
            int count;
            EffectHandle.ExecuteResult(result, "TimeExplode", out count);
        }

    }

    public void HandleThisRoundTimeExplodeResult(TimeExplode timeExplode)
    {
        foreach (string result in ThisRoundTimeExplodeResults)
        {
            int count;
            EffectHandle.ExecuteResult(result, "TimeExplode", out count);
        }

        ThisRoundTimeExplodeResults.Clear();
        UpdateView();
    }
    
    public void ClearThisRoundTimeExplodeResult(RoundEnd evt)
    {
        // Queued results run only when the round ended by time explode, but the list is cleared in
        // both cases, so nothing carries into the next round.
        if(evt.IsTimeExlpode)
        {
            foreach (string result in ThisRoundTimeExplodeResults)
            {
                int count;
                EffectHandle.ExecuteResult(result, "TimeExplode", out count);
            }
        }
        ThisRoundTimeExplodeResults.Clear();
        UpdateView();
    }

    public void ChangeNextSpellPlayTimesPlus(int value, bool set)
    {
        if (set)
        {
            // The clamp keeps the value at zero or above. Example: adding -5 to a current 2 gives
            // 0, not -3.
            NextSpellPlayTimesPlus = Mathf.Clamp(value, 0, int.MaxValue);
        }
        else
        {
            NextSpellPlayTimesPlus = Mathf.Clamp(NextSpellPlayTimesPlus + value, 0, int.MaxValue);
        }
        UpdateView();
    }

    public void AddNextEveryRoundResults(string result, int num)
    {
        NextEveryRoundResults.Add((result, num));
        UpdateView();
    }

    public void HandleNextEveryRoundResults(RoundBegin evt)
    {
        // Reverse order lets RemoveAt run without skipping the following entry. Example: num 3
        // runs on three RoundBegin events and is removed after the third.
        for (int i = NextEveryRoundResults.Count - 1; i >= 0; i--)
        {
            int count;
            EffectHandle.ExecuteResult(NextEveryRoundResults[i].Item1, "RoundBegin", out count);

            if (NextEveryRoundResults[i].Item2 - 1 == 0)
            {
                NextEveryRoundResults.RemoveAt(i);
            }
            else
            {
                NextEveryRoundResults[i] = (NextEveryRoundResults[i].Item1, NextEveryRoundResults[i].Item2 - 1);
            }
        }

        UpdateView();
    }

    public void ChangeBuffEffect(string condition, string valueName, string goalValue, bool isAdd = true, string range = "")
    {
        int count;
        // An empty goalValue runs the condition string itself as a BuffEvent, and the isAdd and
        // range arguments are then ignored.
        if (goalValue == "")
        {
            EffectHandle.ExecuteResult(condition, "BuffEvent", out count);
        }
        else
        {
            if (!isAdd)
            {
                // A removal aimed at TempTimeLabel does nothing.
                if (valueName == "TempTimeLabel")
                {
                    return;
                }
                // A removal negates the goal by toggling a leading minus sign: "5" becomes "-5"
                // and "-5" becomes "5".
                goalValue = goalValue.Contains("-") ? goalValue.Remove(0, 1) : "-" + goalValue;
            }
            int _count;
            // A Bag range adds a Bag-scoped call. The condition or Global call below still runs as
            // well, so a Bag buff executes twice. Example: condition None, goal 2, removed, gives
            // "Bag,valueName,-2" then "Global,valueName,-2".
            if (range == "Bag")
            {
                EffectHandle.ExecuteResult("Bag," + valueName + "," + goalValue, "Buff", out _count);
            }
            int globalCount;
            if (condition == "None")
            {
                EffectHandle.ExecuteResult("Global," + valueName + "," + goalValue, "Buff", out globalCount);
            }
            else
            {
                int _count2;
                EffectHandle.ExecuteResult(condition + "," + valueName + "," + goalValue, "Buff", out _count2);
            }

        }
    }

    public void Save(GameSave evt)
    {
        // Saving writes into an existing file only; if it is absent, the error is logged and
        // nothing is stored.
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError($"[BuffManager][Save] 文件不存在：{evt.path}");
            return;
        }

        Class_BuffManagerSave save = new Class_BuffManagerSave();

        // Assigns the live collections to the save object, which holds the same references. Buffs
        // and NextSpellPlayTimesPlus are not part of the saved data.
        save.YearBuffs = YearBuffs;
        save.RoundBuffs = RoundBuffs;
        save.DrawBuffs = DrawBuffs;
        save.NextDrawCondition = NextDrawCondition;
        save.NextDrawPeak = NextDrawPeak;
        save.NextDrawTimeExplodeResults = NextDrawTimeExplodeResults;
        save.ThisRoundTimeExplodeResults = ThisRoundTimeExplodeResults;
        save.NextEveryRoundResults = NextEveryRoundResults;
        ES3.Save<Class_BuffManagerSave>("BuffManager", save, evt.path);
        Debug.Log("[Save] Buff存档完成！");
    }

    public void Load(GameLoad evt)
    {

        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError($"[BuffManager][Load] 文件不存在：{evt.path}");
            return;
        }

        // The loaded collections replace the current ones, and ChangeBuffEffect is not called for
        // them.
        Class_BuffManagerSave save = ES3.Load<Class_BuffManagerSave>("BuffManager", evt.path);
        YearBuffs = save.YearBuffs;
        RoundBuffs = save.RoundBuffs;
        DrawBuffs = save.DrawBuffs;
        NextDrawCondition = save.NextDrawCondition;
        NextDrawPeak = save.NextDrawPeak;
        NextDrawTimeExplodeResults = save.NextDrawTimeExplodeResults;
        ThisRoundTimeExplodeResults = save.ThisRoundTimeExplodeResults;
        NextEveryRoundResults = save.NextEveryRoundResults;
        // In year and round buff conditions, every "CardCollection" is replaced with
        // "DeckExceptRepeatDerivative". Draw buffs are left unchanged.
        for (int i = YearBuffs.Count - 1; i >= 0; i--)
        {
            if (YearBuffs[i].Item1.BuffString.condition.Contains("CardCollection"))
            {
                YearBuffs[i].Item1.BuffString.condition = YearBuffs[i].Item1.BuffString.condition.Replace("CardCollection", "DeckExceptRepeatDerivative");
            }
        }
        for (int i = RoundBuffs.Count - 1; i >= 0; i--)
        {
            if (RoundBuffs[i].Item1.BuffString.condition.Contains("CardCollection"))
            {
                RoundBuffs[i].Item1.BuffString.condition = RoundBuffs[i].Item1.BuffString.condition.Replace("CardCollection", "DeckExceptRepeatDerivative");
            }
        }
        UpdateView();
        Debug.Log("[Load] Buff数据读取完成！");
    }
}
