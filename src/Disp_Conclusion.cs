/*
 * Runs the end-of-year conclusion screen. It adds positive money changes into Income over a year,
 * or over a span of boss years, and saves the year's totals. It then shows the page, fills an
 * income log and counts up KPI, profit and income in that order while one number at a time pulses.
 * DisplayView picks the awards from the year type and game stage, and GenerateAward merges money
 * and health into one button each. Awards leave the list through TakeAward, and ConfirmToShop then
 * claims leftovers or shows a reminder before GoToShop clears the year's data and moves on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using DG.Tweening;
using FMODUnity;
using Manager;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

public class Disp_Conclusion : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if a second instance awakes, it overwrites this one.
    /// </summary>
    public static Disp_Conclusion instance;
    public UI_Shop Shop;
    public Animator ConclusionPage;
    public RawImage BlurBG;
    public Display_Btn_ScaleAppear Btn_ExpandLand;
    public Display_Btn_ScaleAppear Btn_SellCard;
    public Btn_ConfirmToShop Btn_Confirm;

    /// <summary>
    /// Indexed by GameStage - 1 in boss years, so it needs an entry for every stage from 1 upward.
    /// </summary>
    public int[] BossAwardMoney;
    /// <summary>
    /// Indexed by GameStage in disaster years; an entry of 0 or less gives no year-bonus money
    /// award.
    /// </summary>
    public int[] DisasterAwardMoney;
    /// <summary>
    /// Indexed by GameStage in normal years; an entry of 0 or less gives no money award.
    /// </summary>
    public int[] NormalAwardMoney;
    public int DisasterHealNum;

    [Header("音效")]
    public StudioEventEmitter SFX_ConclusionAppear;

    [Header("Award相关文字引用")]
    public string[] Str_Origins;
    /// <summary>
    /// Paired by index with Str_Origins, and a null entry leaves the inspector string in place. The
    /// loop is bounded by Str_Origins.Length, so this array must be at least that long.
    /// </summary>
    public LocalizedString[] LocalStr_Origins;
    public string[] Str_PackLevels;
    /// <summary>
    /// Bounds the second loop in GetLocalzation, so Str_PackLevels must be at least as long as this
    /// array.
    /// </summary>
    public LocalizedString[] LocalStr_PackLevels;
    private void Awake()
    {
        instance = this;
        GetLocalzation();
    }
    /// <summary>
    /// Compared with Time.time in Update: two left clicks no more than doubleClickTimeLimit seconds
    /// apart (0.3 s by default) set isDoubleClick.
    /// </summary>
    private float lastClickTime = 0f;
    public float doubleClickTimeLimit = 0.3f;

    /// <summary>
    /// Reacts only while the count-up runs. Any left click sets every sequence to time scale 8, so
    /// a 3 s count-up ends in about 0.375 s.
    /// </summary>
    private void Update()
    {
        if (!isConclude)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0)) // 左键点击
        {
            AniSpeed = 8;
            SetAniSpeed(8);
            if (Time.time - lastClickTime <= doubleClickTimeLimit)
            {
                isDoubleClick = true;
            }
            lastClickTime = Time.time;
        }

    }
    /// <summary>
    /// Replaces the inspector strings with localized text once, from Awake.
    /// </summary>
    private void GetLocalzation()
    {
        for (int i = 0; i < Str_Origins.Length; i++)
        {
            if (LocalStr_Origins[i] != null)
            {
                Str_Origins[i] = LocalStr_Origins[i].GetLocalizedString();
            }
        }
        for (int i = 0; i < LocalStr_PackLevels.Length; i++)
        {
            if (LocalStr_PackLevels[i] != null)
            {
                Str_PackLevels[i] = LocalStr_PackLevels[i].GetLocalizedString();
            }
        }
    }
    /// <summary>
    /// Registered in Start and removed in OnDestroy, so Income accumulates only while this object
    /// exists.
    /// </summary>
    private void Start()
    {
        EventManager.AddListener<MoneyChangeEvent>(OnMoneyChange);
        EventManager.AddListener<YearBegin>(OnYearBegin);
    }
    private void OnDestroy()
    {
        EventManager.RemoveListener<MoneyChangeEvent>(OnMoneyChange);
        EventManager.RemoveListener<YearBegin>(OnYearBegin);
    }
    /// <summary>
    /// Saves before displaying, so the archive already holds the conclusion state and this year's
    /// totals while the page is open.
    /// </summary>
    public void HandleDisplayConclusion()
    {
        SaveConclusionData();
        Display(Income);
    }
    public void SaveConclusionData()
    {
        //记录年终奖
        MapManager.instance.AppendNodeLog($"年终奖本年总收益为{Income}");
        // Adds to lifetime records, so each call counts this year's income and KPI again.
        RecordManager.instance.TotalIncome += Income;
        RecordManager.instance.TotalKPI += KPI;
        // Land buffs are cleared around the GameSave broadcast and restored afterwards, so the
        // broadcast save sees the land without them.
        LandManager.instance.ClearLandBuffs();
        GameSave GameSave = Events.GameSave;
        GameSave.path = SaveManager._instance.ArchiveSavePath;
        EventManager.Broadcast(GameSave);
        // IsConclusion marks the save as taken on the conclusion screen; the dictionaries go under
        // the Total_ keys that LoadDictionary reads back.
        ES3.Save<bool>("IsConclusion", true, GameSave.path);
        ES3.Save<int>("ConclusionKPI", KPI, GameSave.path);
        ES3.Save<long>("ConclusionIncome", Income, GameSave.path);
        ES3.Save<Dictionary<string, int>>("Total_CardIncome", Dictionary_CardIncome, GameSave.path);
        ES3.Save<Dictionary<string, int>>("Total_PendantIncome", Dictionary_PendantIncome, GameSave.path);
        ES3.Save<Dictionary<string, int>>("Total_CardNum", Dictionary_SpellAndDerivativeNum, GameSave.path);
        LandManager.instance.RestoreLandBuffs();
    }
    /// <summary>
    /// Reads the three dictionaries and KPI from the same archive path and keys that
    /// SaveConclusionData writes. ES3.Load without a default throws on a missing key, so use it
    /// only on a save that went through SaveConclusionData.
    /// </summary>
    public void LoadDictionary()
    {
        string filePath = SaveManager._instance.ArchiveSavePath;
        Dictionary_CardIncome = ES3.Load<Dictionary<string, int>>("Total_CardIncome", filePath);
        Dictionary_PendantIncome = ES3.Load<Dictionary<string, int>>("Total_PendantIncome", filePath);
        Dictionary_SpellAndDerivativeNum = ES3.Load<Dictionary<string, int>>("Total_CardNum", filePath);
        KPI = ES3.Load<int>("ConclusionKPI", filePath);
    }
    public void Display(long income)
    {
        IncomeLog.SetScrollPos();
        Income = income;
        // Enables the click handling in Update until the DelayedCall at the end of DisplayView
        // clears it.
        isConclude = true;
        Btn_Confirm.SetDisappear();
        LandManager.instance.CannotInteract = true; Debug.Log("设置背包状态为不可以抽卡！");
        BagManager.Instance.IsInOtherUI = true;
        CardManager.Instance.CanInteract = false;
        ConclusionPage.Play("Conclusion_In");
        CreateIncomeLog();
        SFX_ConclusionAppear.Play();
        TMP_KPI.text = "0";
        TMP_Income.text = "0";
        TMP_Profit.text = "0";
        BlurBG.gameObject.SetActive(true);
        BlurBG.DOFade(0.8f, 0.75f);
        // Reset removes the previous awards and nulls MoneyAward before DisplayView creates new
        // ones. DisplayView relies on that null to start a fresh money button.
        Reset();
        DisplayView();
    }
    public void Reset()
    {
        MoneyAward = null;
        foreach (var item in Awards)
        {
            item.Disappear();
        }
        Awards.Clear();
    }
    /// <summary>
    /// Only gains count. A +50 change adds 50 to Income, while a -30 purchase leaves it unchanged.
    /// </summary>
    public void OnMoneyChange(MoneyChangeEvent evt)
    {
        if (evt.ChangeValue > 0)
        {
            Income += evt.ChangeValue;
        }
    }
    /// <summary>
    /// Normal years always restart Income at 0. In boss years only BossYear 0 restarts it, so
    /// income from BossYear 0, 1, ... adds into one total.
    /// </summary>
    public void OnYearBegin(YearBegin evt)
    {
        if (evt.IsBoss)
        {
            if (evt.BossYear == 0)
            {
                Income = 0;
            }
        }
        else
        {
            Income = 0;
        }
    }
    /// <summary>
    /// Builds the award buttons, then chains three count-up tweens on seq: KPI, then profit (Income
    /// - KPI), then Income.
    /// </summary>
    [Button]
    public void DisplayView()
    {
        if (GameFlowManager.instance.isDisasterYear)
        {
            // The boss check sits inside isDisasterYear, so a year counts as a boss year only when
            // it is also flagged as a disaster.
            if (GameFlowManager.instance.isBoss)
            {
                RecordManager.instance.PassedTimes_Boss += 1;
                GenerateAward(ConclusionAwardType.PendantPack, ConclusionAwardOrigin.Cataclysm, 0, 5);
                if (LandManager.instance.CanExpandLand)
                {
                    GenerateAward(ConclusionAwardType.ExpandLand, ConclusionAwardOrigin.Cataclysm);
                }
                else
                {
                     // When land cannot grow, 100 money replaces the expansion. It merges with the
                     // boss money below into one money button.
                     GenerateAward(ConclusionAwardType.Money, ConclusionAwardOrigin.Cataclysm,100);
                }
                GenerateAward(ConclusionAwardType.Health, ConclusionAwardOrigin.Cataclysm, 30);
                // Needs GameStage of at least 1, because the array is read at GameStage - 1.
                GenerateAward(ConclusionAwardType.Money, ConclusionAwardOrigin.Cataclysm, BossAwardMoney[GameFlowManager.instance.GameStage - 1]);
                CheckAch_Boss();
            }
            else
            {
                RecordManager.instance.PassedTimes_Disaster += 1;
                // The pendant pack guarantee rises with stage: 2 at stage 0, 3 at stage 1, 4 at
                // stages 2 and 3. Any other stage gives no pack.
                switch (GameFlowManager.instance.GameStage)
                {
                    case 0:
                        GenerateAward(ConclusionAwardType.PendantPack, ConclusionAwardOrigin.Disaster, 0, 2);
                        break;
                    case 1:
                        GenerateAward(ConclusionAwardType.PendantPack, ConclusionAwardOrigin.Disaster, 0, 3);
                        break;
                    case 2:
                    case 3:
                        GenerateAward(ConclusionAwardType.PendantPack, ConclusionAwardOrigin.Disaster, 0, 4);
                        break;
                }
                // Example: at stage 1 with DisasterAwardMoney[1] = 50 and no land to expand, this
                // creates the money button with 50. The 100 below then goes through AddMoney onto
                // that same button.
                if (DisasterAwardMoney[GameFlowManager.instance.GameStage] > 0)
                {
                    GenerateAward(ConclusionAwardType.Money, ConclusionAwardOrigin.YearBonus, DisasterAwardMoney[GameFlowManager.instance.GameStage]);
                }
                if (LandManager.instance.CanExpandLand)
                {
                    GenerateAward(ConclusionAwardType.ExpandLand, ConclusionAwardOrigin.Disaster);
                }
                else
                {
                    GenerateAward(ConclusionAwardType.Money, ConclusionAwardOrigin.Disaster, 100);
                }
                GenerateAward(ConclusionAwardType.Health, ConclusionAwardOrigin.Disaster, 10);
            }
        }
        else
        {
            if (NormalAwardMoney[GameFlowManager.instance.GameStage] > 0)
            {
                GenerateAward(ConclusionAwardType.Money, ConclusionAwardOrigin.YearBonus, NormalAwardMoney[GameFlowManager.instance.GameStage]);
            }
            // The card pack guarantee is 1 (the default) at stage 0, 2 at stage 1 and 3 at stages
            // 2 and 3.
            switch (GameFlowManager.instance.GameStage)
            {
                case 0:
                    GenerateAward(ConclusionAwardType.CardPack, ConclusionAwardOrigin.YearBonus);
                    break;
                case 1:
                    GenerateAward(ConclusionAwardType.CardPack, ConclusionAwardOrigin.YearBonus, 0, 2);
                    break;
                case 2:
                case 3:
                    GenerateAward(ConclusionAwardType.CardPack, ConclusionAwardOrigin.YearBonus, 0, 3);
                    break;
            }
        }
        // Kills a count-up still running from an earlier display, so two sequences never write the
        // same texts.
        if (seq != null && seq.IsActive())
        {
            seq.Kill();
        }
        seq = DOTween.Sequence();
        // Pulses the KPI text between scale 1.2 and 1 on an endless loop until the count-up
        // reaches KPI.
        seq_KPI = DOTween.Sequence().Append(TMP_KPI.rectTransform.DOScale(Vector3.one * 1.2f, 0.1f).SetEase(Ease.InOutSine))
                    .Append(TMP_KPI.rectTransform.DOScale(Vector3.one, 0.1f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Restart);
        // Counts from 0 to KPI over KPI/30 seconds, capped at MaxNumberUpTime: KPI 45 takes 1.5 s
        // and KPI 300 takes 3 s. When the shown value reaches KPI, the pulse passes from the KPI
        // text to the profit text.
        seq.Append(DOTween.To(() => 0, x => TMP_KPI.text = x.ToString(), KPI, Mathf.Clamp(KPI / 30f, 0, MaxNumberUpTime)).SetEase(Ease.InSine).OnUpdate(() =>
     {
         if (int.Parse(TMP_KPI.text) >= KPI)
         {
             if (seq_KPI.IsPlaying())
             {
                 seq_KPI.Kill(true);
                 TMP_KPI.rectTransform.localScale = Vector3.one;
                 seq_Profit = DOTween.Sequence().Append(TMP_Profit.rectTransform.DOScale(Vector3.one * 1.2f, 0.1f).SetEase(Ease.InOutSine))
                       .Append(TMP_Profit.rectTransform.DOScale(Vector3.one, 0.1f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Restart);
             }
         }
     }).OnComplete(() =>
        {
            // Runs the same handoff at completion. The IsPlaying check lets only the first of the
            // two callbacks start seq_Profit.
            if (int.Parse(TMP_KPI.text) >= KPI)
            {
                if (seq_KPI.IsPlaying())
                {
                    Debug.Log("1");
                    seq_KPI.Kill(true);
                    TMP_KPI.rectTransform.localScale = Vector3.one;
                    seq_Profit = DOTween.Sequence().Append(TMP_Profit.rectTransform.DOScale(Vector3.one * 1.2f, 0.1f).SetEase(Ease.InOutSine))
                       .Append(TMP_Profit.rectTransform.DOScale(Vector3.one, 0.1f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Restart);
                }
            }
        }));
        // Profit is Income - KPI; with Income 500 and KPI 200 it counts to 300, capped at 3 s. A
        // negative profit gets a zero duration from Clamp.
        seq.Append(DOTween.To(() => 0, x => TMP_Profit.text = x.ToString(), (Income - KPI), Mathf.Clamp((Income - KPI) / 30f, 0, MaxNumberUpTime)).SetEase(Ease.InSine).OnUpdate(() =>
         {
             if (int.Parse(TMP_Profit.text) >= (Income - KPI))
             {
                 if (seq_Profit.IsPlaying())
                 {
                     seq_Profit.Kill(true);
                     TMP_Profit.rectTransform.localScale = Vector3.one;
                     seq_Income = DOTween.Sequence().Append(TMP_Income.rectTransform.DOScale(Vector3.one * 1.2f, 0.1f).SetEase(Ease.InOutSine))
                          .Append(TMP_Income.rectTransform.DOScale(Vector3.one, 0.1f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Restart);
                 }
             }
         }).OnComplete(() =>
        {
            if (int.Parse(TMP_Profit.text) >= (Income - KPI))
            {
                if (seq_Profit.IsPlaying())
                {
                    seq_Profit.Kill(true);
                    TMP_Profit.rectTransform.localScale = Vector3.one;
                    seq_Income = DOTween.Sequence().Append(TMP_Income.rectTransform.DOScale(Vector3.one * 1.2f, 0.1f).SetEase(Ease.InOutSine))
                         .Append(TMP_Income.rectTransform.DOScale(Vector3.one, 0.1f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Restart);
                }
            }
        }));
        // These OnUpdate and OnComplete calls are chained after Append, so they attach to seq
        // itself. They run on every update of the whole sequence and when it ends, stopping the
        // income pulse.
        seq.Append(DOTween.To(() => 0, x => TMP_Income.text = x.ToString(), Income, Mathf.Clamp(Income / 30f, 0, MaxNumberUpTime)).SetEase(Ease.InSine)).OnUpdate(() =>
         {
             if (int.Parse(TMP_Income.text) >= Income)
             {
                 if (seq_Income.IsPlaying())
                 {
                     seq_Income.Kill(true);
                     TMP_Income.rectTransform.localScale = Vector3.one;
                 }
             }
         }).OnComplete(() =>
        {
            if (int.Parse(TMP_Income.text) >= Income)
            {
                if (seq_Income.IsPlaying())
                {
                    seq_Income.Kill(true);
                    TMP_Income.rectTransform.localScale = Vector3.one;
                }
            }
        });
        // Join places this zero-delay call at the start of the last appended tween. Controls
        // unlock, and all three pulses are completed and killed, as the income count-up begins.
        seq.Join(DOVirtual.DelayedCall(0f, () =>
       {
           isConclude = false;
           AniSpeed = 2;
           Btn_Confirm.Appear();
           foreach (var item in Awards)
           {
               item.SetInteract(true);
           }
           seq_Income.Kill(true);
           seq_KPI.Kill(true);
           seq_Profit.Kill(true);
       }));
    }

    /// <summary>
    /// Money and Health get one button each per conclusion. The first call instantiates it, and
    /// later calls add to it through AddMoney while keeping the first call's origin. Other types
    /// always get a new button carrying garaunteeLevel, and for Health the money argument carries
    /// the amount.
    /// </summary>
    public void GenerateAward(ConclusionAwardType type, ConclusionAwardOrigin origin,  int money = 0, int garaunteeLevel = 1)
    {
        if (type == ConclusionAwardType.Money)
        {
            if(MoneyAward == null)
            {
                Btn_ConclusionAward award = Instantiate(Prefab_Award, Parent_Award);
                award.SetData(this, type, origin, money);
                MoneyAward = award;
                Awards.Add(award);
            }
            else
            {
                MoneyAward.AddMoney(money);
            }
        }
        else if(type == ConclusionAwardType.Health)
        {
            if(HealthAward == null)
            {
                Btn_ConclusionAward award = Instantiate(Prefab_Award, Parent_Award);
                award.SetData(this, type, origin, money);
                HealthAward = award;
                Awards.Add(award);
            }
            else
            {
                HealthAward.AddMoney(money);
            }
        }
        else
        {
            Btn_ConclusionAward award = Instantiate(Prefab_Award, Parent_Award);
            award.SetData(this, type, origin, money, garaunteeLevel);
            Awards.Add(award);

        }

    }
    /// <summary>
    /// Removing the award from Awards is what lets ConfirmToShop treat it as claimed.
    /// </summary>
    public void TakeAward(Btn_ConclusionAward award)
    {
        Awards.Remove(award);
    }
    /// <summary>
    /// Leftovers are claimed automatically only when they are the money button alone, the health
    /// button alone, or exactly those two. Any other leftover opens Page_Reamin and the player
    /// stays on the page.
    /// </summary>
    public void ConfirmToShop()
    {
        if (Awards.Count > 0)
        {
            if (Awards.Count == 1)
            {
                if(MoneyAward != null)
                {
                     MoneyAward.OnClick();
                    GoToShop();
                    return;
                }
                if(HealthAward != null)
                {
                    HealthAward.OnClick();
                    GoToShop();
                    return;
                }
            }
            else if(Awards.Count == 2 && MoneyAward != null && HealthAward != null)
            {
                MoneyAward.OnClick();
                HealthAward.OnClick();
                GoToShop();
                return;
            }

            Page_Reamin.SetActive(true);
        }
        else
        {
            GoToShop();
        }

    }
    /// <summary>
    /// Clears this year's dictionaries before leaving, so the next year's log starts empty. From
    /// stage 3 on, outside endless mode, the endless-mode prompt opens instead of the map.
    /// </summary>
    public void GoToShop()
    {
        ClearDerivativeAndCardIncome();
        ConclusionPage.Play("Conclusion_Out");
        IncomeLog.Disappear();
        // The blur object is deactivated only after the 0.75 s fade-out finishes.
        BlurBG.DOFade(0, 0.75f).OnComplete(() =>
        {
            BlurBG.gameObject.SetActive(false);
        });
        if (GameFlowManager.instance.GameStage >= 3 && !GameFlowManager.instance.isEndlessMode)
        {
            GameFlowManager.instance.GO_IsEnterEndlessMode.SetActive(true);
        }
        else
        {
            MapManager.instance.OpenMap(false);
        }
    }
    /// <summary>
    /// Keyed by card id. The first income for an id is stored as given, and later ones are combined
    /// through CommonFunc.SafeAddInt.
    /// </summary>
    public void AddCardIncome(string id, int money)
    {
        if (Dictionary_CardIncome.ContainsKey(id))
        {
            Dictionary_CardIncome[id] = CommonFunc.SafeAddInt(Dictionary_CardIncome[id], money);
        }
        else
        {
            Dictionary_CardIncome.Add(id, money);
        }
    }
    /// <summary>
    /// Counts are combined with plain +=, unlike the two income adders.
    /// </summary>
    public void AddCardNum(string id, int num = 1)
    {
        if (Dictionary_SpellAndDerivativeNum.ContainsKey(id))
        {
            Dictionary_SpellAndDerivativeNum[id] += num;
        }
        else
        {
            Dictionary_SpellAndDerivativeNum.Add(id, num);
        }
    }
    public void AddPendantIncome(string id, int money)
    {
        if (Dictionary_PendantIncome.ContainsKey(id))
        {
            Dictionary_PendantIncome[id] = CommonFunc.SafeAddInt(Dictionary_PendantIncome[id], money);
        }
        else
        {
            Dictionary_PendantIncome.Add(id, money);
        }
    }
    /// <summary>
    /// Also resets ConsumeLog's derivative count, so both logs restart together.
    /// </summary>
    public void ClearDerivativeAndCardIncome()
    {
        Dictionary_CardIncome.Clear();
        Dictionary_PendantIncome.Clear();
        Dictionary_SpellAndDerivativeNum.Clear();
        ConsumeLog.ClearDerivativeNum();
    }
    /// <summary>
    /// Upper bound in seconds for each of the three count-ups.
    /// </summary>
    public float MaxNumberUpTime = 3;
    /// <summary>
    /// Fills the income log from the three dictionaries and adds card and pendant income into
    /// RecordManager's totals. Each call adds them again, so it runs once per Display.
    /// </summary>
    [Button]
    public void CreateIncomeLog()
    {
        IncomeLog.Clear();
        IncomeLog.Display(Dictionary_CardIncome, Dictionary_PendantIncome, Dictionary_SpellAndDerivativeNum);
        foreach (var item in Dictionary_CardIncome)
        {
            RecordManager.instance.AddCardIncome(item.Key, item.Value);
        }
        foreach (var item in Dictionary_PendantIncome)
        {
            RecordManager.instance.AddPendantIncome(item.Key, item.Value);
        }
    }
    /// <summary>
    /// Sets timeScale on each sequence that has been created. A killed sequence keeps its
    /// reference, so the null checks only skip ones that were never built.
    /// </summary>
    public void SetAniSpeed(float speed)
    {
        if (seq != null)
        {
            seq.timeScale = speed;
        }
        if (seq_Income != null)
        {
            seq_Income.timeScale = speed;
        }
        if (seq_KPI != null)
        {
            seq_KPI.timeScale = speed;
        }
        if (seq_Profit != null)
        {
            seq_Profit.timeScale = speed;
        }
    }
    /// <summary>
    /// Matches by substring: the disaster ID only has to contain a key. The first match in the
    /// dictionary's enumeration unlocks its achievement and stops the loop; an ID containing no key
    /// unlocks nothing.
    /// </summary>
    public void CheckAch_Boss()
    {
        string DisasterID = GameFlowManager.instance.Disaster.ID;
        Dictionary<string, string> AchMap = new Dictionary<string, string>
        {
            { "Miasma", "ACH_Miasma" },
            { "Meteorite", "ACH_Meteorite" },
            { "Twilight", "ACH_Twilight" },
            { "Adrenaline", "ACH_Adrenaline" },
            { "Machine", "ACH_Machine" },
            { "Slime", "ACH_Slime" },
            { "Prison", "ACH_Prison" },
            { "Stone", "ACH_Stone" },
            { "Sour", "ACH_Sour" },
            { "DayNight", "ACH_DayNight" },
            { "Rabbit", "ACH_Rabbit" },
            { "Golden", "ACH_Golden" },
        };
        foreach (var kvp in AchMap)
        {
            if (DisasterID.Contains(kvp.Key))
            {
                AchivementManager.instance.UnlockAch(kvp.Value, false);
                break;
            }
        }
    }
    /// <summary>
    /// Set to 8 by a click in Update and to 2 when the count-up's DelayedCall runs.
    /// </summary>
    float AniSpeed = 3;
    /// <summary>
    /// Per-year totals filled by the Add methods, saved with the conclusion and cleared in
    /// GoToShop.
    /// </summary>
    public Dictionary<string, int> Dictionary_CardIncome = new Dictionary<string, int>();
    public Dictionary<string, int> Dictionary_PendantIncome = new Dictionary<string, int>();
    public Dictionary<string, int> Dictionary_SpellAndDerivativeNum = new Dictionary<string, int>();

    /// <summary>
    /// seq is the main count-up. The other three are endless pulse loops on the KPI, profit and
    /// income texts, each started and killed in turn.
    /// </summary>
    private DG.Tweening.Sequence seq;
    private DG.Tweening.Sequence seq_KPI;
    private DG.Tweening.Sequence seq_Profit;
    private DG.Tweening.Sequence seq_Income;
    bool isDoubleClick = false;
    /// <summary>
    /// True from Display until the DelayedCall in DisplayView, and it gates Update.
    /// </summary>
    bool isConclude = false;
    [Header("收入统计")]
    public int KPI;
    /// <summary>
    /// Reset by OnYearBegin, grown by OnMoneyChange and overwritten by the argument to Display.
    /// </summary>
    public long Income;
    public TextMeshProUGUI TMP_KPI;
    public TextMeshProUGUI TMP_Income;
    public TextMeshProUGUI TMP_Profit;
    public List<Btn_ConclusionAward> Awards = new List<Btn_ConclusionAward>();
    public Btn_ConclusionAward Prefab_Award;
    public Transform Parent_Award;
    /// <summary>
    /// Points to the single money button in Awards; it is null until the first money award of a
    /// conclusion.
    /// </summary>
    [ReadOnly]
    public Btn_ConclusionAward MoneyAward = null;
    [ReadOnly]
    public Btn_ConclusionAward HealthAward = null;

    /// <summary>
    /// Shown by ConfirmToShop when awards remain that cannot be claimed automatically.
    /// </summary>
    public GameObject Page_Reamin;
    public ConsumeLog ConsumeLog;
    public Disp_IncomeLog IncomeLog;
}
