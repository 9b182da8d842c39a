using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Feedbacks;
using Unity.Services.Analytics;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Common;
using NaughtyAttributes;
using TMPro;
using UnityEngine;

public class GameFlowManager : MonoBehaviour
{
    public static GameFlowManager instance;

    public bool NeedRandomSeed = true;
    private bool _startGame;
    public int Seed;
    public int RandomCounter;
    [Tooltip("游戏阶段")]
    public int GameStage = 0;

    public int EndlessStage = 0;
    public bool isPassed = false;
    public int Money = 0;
    [ReadOnly]
    [Tooltip("连续时间安全回合")]
    public int ContinuousSaftyRound = 0;


    
    public int _timeLabelLimit = 3;
    /// <summary>
    /// 游戏中默认设置的时间刻度上限，不包括临时时间刻度上限
    /// </summary>
    [Tooltip("时间刻度上限")]
    public int TimeLabelLimit
    {
        get => Mathf.Max(_timeLabelLimit, 0);
        set => _timeLabelLimit = value;
    }  //时间刻度上限 
    [Tooltip("临时时间刻度上限")]
    public int TempTimeLabelLimit = 0;
    [Tooltip("当前时间刻度")]
    public int NowRoundTimeLabel = 0;   //时间刻度 


    public bool isYearTimeExplodeShiled = false;
    [Tooltip("时间爆炸保护有无")]
    public int ProtectTimeExplode = 0;   //下回合开始之前时间爆炸的次数保护
    [Tooltip("临时时间刻度保留回合")]
    public int RemainTempTimeLabelLimit = 0;
    private bool thisRoundHasTimeExplode = false;

    [Tooltip("时间刻度表现管理")]
    public UI_Disp_TimeScale TimeScaleDisplay;
    private bool hasProtected = false;
    
    [Header("生命值")]
    public UI_Disp_HealthBar HealthSlider;
    public GameObject HealKPI;   //补交KPI文本
    public int HealthLimit = 100;
    [Tooltip("生命值")]
    public int Health = 100;
    public int HealthPunish = 0;     //时间标签玩出界惩罚
    public bool IsHealthLimitTempChange = false;
    public int HealthLimitOffset = 0;     //生命值上限的修改值（用于临时修改后的恢复）
    public int HealthTempOffset = 0;    //临时生命值增量
    public int CanSubHealth = 1;
    [Tooltip("Display 非时间爆炸引发的生命值减少")]
    public UI_Disp_HealthSub Display_HealthSub;
    private int TempRoundNum = 0;               //临时变化持续的回合数（过了就恢复）
    private int TempYearNum = 0;                //临时变化持续的年数（过了就恢复）
    public bool HaveHealthShield = true;    //生命值变动防止死亡

    [Header("回合、年、KPI")]
    public int PassedRounds = 0;            //已经过的回合数
    public int PassedYears = 0;               //已经过的年数
    public int NowStageYear = 0;             //正在进行的年数，每个阶段重置
    public int BaseKPI = 0;                //年终基础KPI
    public float KPIMultiplier = 1f;
    public float EndlessKPIMultiplier;
    public int GoalNeedMoney = 0;

    public float WholeGameKPIMultiplier;
    public float WholeGameKPIDisasterMultiplier;
    [Tooltip("各个阶段灾年KPI乘数")]
    public List<float> KPIDisasterMultiplier;
    [Tooltip("各个阶段灾年起点增值")]
    public List<float> KPIVerStageMultiplier; 
    public int BossNeedYears = 3;

    public UI_ShowGlobalValue UI_KPIDisplay;
    public bool isInYear = false;
    public GameObject GameEndAni;

    [Header("无尽模式")]
    public GameObject GO_IsEnterEndlessMode;
    public GameObject GO_IsEndEndlessMode;
    public bool isEndlessMode = false;

    #region 记录相关
    [Header("记录相关")]
    public int[] PulledCounterLabel = new int[6];
    public int ThisRoundDerivativeNum_WaitBroadcast = 0;
    [ReadOnly]
    public int ThisRoundInsectANDFungiNum = 0;
    [ReadOnly]
    public int TimeExplodeNum = 0;
    public int DerivativeNum = 0;
    public int ThisYearDerivativeNum = 0;
    public int ThisRoundEggNum = 0;
    public int ThisRoundMineralNum = 0;
    public int ThisYearDewNum = 0;
    public int TimeExplodeResultTimes = 0;
    public int ThisRoundMushroomHarvest = 0;
    public int ThisRoundHealthSubTimes = 0;
    public int ThisRoundExcessHeal = 0;
    #region 现阶段的效果生效次数

    [Header("效果生效次数")]
    [Tooltip("抽出")]
    public int DrawTimes = 1;
    [Tooltip("打出")]
    public int PlayTimes = 1;
    [Tooltip("消耗")]
    public int ConsumeTimes = 1;
    [Tooltip("回合结束")]
    public int RoundEndTimes = 1;
    [Tooltip("回合开始")]
    public int RoundBeginTimes = 1;
    [Tooltip("时间爆炸")]
    public int TimeExplodeTimes = 1;
    [Tooltip("时间安全")]
    public int TimeSafeTimes = 1;
    [Tooltip("放置")]
    public int PlaceTimes = 1;
    [Tooltip("销毁")]
    public int DestroyTimes = 1;
    [Tooltip("生长")]
    public int GrowTimes = 1;
    [Tooltip("收成")]
    public int HarvestTimes = 1;
    [Tooltip("年开始")]
    public int YearBeginTimes = 1;
    [Tooltip("年结束")]
    public int YearEndTimes = 1;
    #endregion
    #endregion

    [Header("灾年和大灾变")]
    public PendantInfo Disaster = null;
    public bool isDisasterYear;
    public bool isBoss;
    public int BossYear;
    public bool hasDisaster = false;

    public Display_Disaster Display_Disaster;

    void Awake()
    {
        instance = this;

        if (NeedRandomSeed && !SaveManager._instance.NeedLoad)
        {
            Seed = Random.Range(0, int.MaxValue);
            string encoded = IntObfuscator.Encode(Seed);
            Debug.Log($"Before Save: NowChosenArchiveIndex = {SaveManager._instance.NowChosenArchiveIndex}");
            ES3.Save("Seed", encoded, SaveManager._instance.ArchiveSavePath);
            Debug.Log($"After Save: NowChosenArchiveIndex = {SaveManager._instance.NowChosenArchiveIndex}");
        }
    }

    private void Start()
    {
        Manager.EventManager.AddListener<Manager.MoneyChangeEvent>(ChangeMoney); //监听钱的变化
        Manager.EventManager.AddListener<Manager.MoneySetEvent>(SetMoney); //监听钱的设置
        Manager.EventManager.AddListener<Manager.TimeLabelChangeEvent>(ChangeTimeLabel); //监听时间标签的变化
        Manager.EventManager.AddListener<Manager.PlaceItem>(CountPlacedNum); //统计摆放数量
        Manager.EventManager.AddListener<Manager.PlayCard>(CountPlayCard); //统计打出数量
        Manager.EventManager.AddListener<Manager.TransferInsect>(CountTransferedInsects); //统计转移虫数量
        Manager.EventManager.AddListener<Manager.TimeExplode>(CountTimeExplode); //统计时间爆炸数量
        Manager.EventManager.AddListener<Manager.YearBegin>(ClearYearRecord); //清空年记录
        Manager.EventManager.AddListener<Manager.RoundBegin>(ClearRoundRecord); //清空回合记录
        Manager.EventManager.AddListener<Manager.RoundBegin>(OnRoundBegin); //回合开始
        Manager.EventManager.AddListener<Manager.DrawCard>(CountDrawCard); //统计抽牌数量
        Manager.EventManager.AddListener<Manager.GameSave>(Save); //存档
        Manager.EventManager.AddListener<Manager.GameLoad>(Load); //读档
        Manager.EventManager.AddListener<Manager.HarvestEvt>(CountHarvest); //统计收获数量
        Manager.TimeLimitSet setTimeLimitEvt = Manager.Events.TimeLimitSet;
        setTimeLimitEvt.Value = TimeLabelLimit;
        Manager.EventManager.Broadcast(setTimeLimitEvt);
        UpdateHealthView();
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        Manager.EventManager.RemoveListener<Manager.MoneyChangeEvent>(ChangeMoney); //监听钱的变化
        Manager.EventManager.RemoveListener<Manager.MoneySetEvent>(SetMoney); //监听钱的设置
        Manager.EventManager.RemoveListener<Manager.TimeLabelChangeEvent>(ChangeTimeLabel); //监听时间标签的变化
        Manager.EventManager.RemoveListener<Manager.PlaceItem>(CountPlacedNum); //统计摆放数量
        Manager.EventManager.RemoveListener<Manager.PlayCard>(CountPlayCard); //统计打出数量
        Manager.EventManager.RemoveListener<Manager.TransferInsect>(CountTransferedInsects); //统计转移虫数量
        Manager.EventManager.RemoveListener<Manager.TimeExplode>(CountTimeExplode); //统计时间爆炸数量
        Manager.EventManager.RemoveListener<Manager.YearBegin>(ClearYearRecord); //清空年记录
        Manager.EventManager.RemoveListener<Manager.RoundBegin>(ClearRoundRecord); //清空回合记录
        Manager.EventManager.RemoveListener<Manager.RoundBegin>(OnRoundBegin); //回合开始
        Manager.EventManager.RemoveListener<Manager.DrawCard>(CountDrawCard); //统计抽牌数量
        Manager.EventManager.RemoveListener<Manager.GameSave>(Save); //存档
        Manager.EventManager.RemoveListener<Manager.GameLoad>(Load); //读档
        Manager.EventManager.RemoveListener<Manager.HarvestEvt>(CountHarvest); //统计收获数量
    }

    public void PlusRandomCounter()
    {
        RandomCounter++;
        Manager.EventManager.Broadcast(Manager.Events.RandomProceed);
    }

    public void ChangeMoney(Manager.MoneyChangeEvent evt)
    {
        //如果有因为债太多而需要先补交的KPI，则先补交
        if (GoalNeedMoney > 0 && evt.ChangeValue > 0)
        {
            if (evt.ChangeValue > GoalNeedMoney)
            {
                Money = Common.CommonFunc.SafeAddInt(Money, evt.ChangeValue - GoalNeedMoney);
                GoalNeedMoney = 0;
            }
            else
            {
                GoalNeedMoney -= evt.ChangeValue;
            }
        }
        else
        {
            Money = CommonFunc.SafeAddInt(Money, evt.ChangeValue);
        }
        if(evt.ChangeValue != 0){
            Debug.Log($"[Money] 因为{evt.Source},金币变化了{evt.ChangeValue}!");
        }

        if(Money <= -200){
            if(!AchivementManager.instance.IsAchUnlock("ACH_Owe200")){
                AchivementManager.instance.UnlockAch("ACH_Owe200", false);
            }
        }
    }

    public void SetMoney(Manager.MoneySetEvent evt)
    {
        int changeValue = evt.GoalValue - Money;
        //如果有因为债太多而需要先补交的KPI，则先补交
        if (GoalNeedMoney > 0)
        {
            if (changeValue > GoalNeedMoney)
            {
                Money = CommonFunc.SafeAddInt(Money, changeValue - GoalNeedMoney);
                GoalNeedMoney = 0;
            }
            else
            {
                GoalNeedMoney -= changeValue;
            }
        }
        else
        {
            Money = CommonFunc.SafeAddInt(Money, changeValue);
        }
        Debug.Log($"[Money]因为{evt.Source},金币设置为{evt.GoalValue}!");
    }


    /// <summary>
    /// 时间标签上升和达到上限把多余时间标签转为生命值增加的逻辑
    /// </summary>
    /// <param name="change"></param>
    public void ChangeTimeLabel(Manager.TimeLabelChangeEvent evt)
    {
        NowRoundTimeLabel += evt.ChangeValue;
        if (evt.ChangeValue > 0)
        {
            ThisRoundActivatedTimeLabel += evt.ChangeValue;
            Manager.OnThisRoundActivatedTimeLabelChange valueEvt = Manager.GlobalDataEvents.OnThisRoundActivatedTimeLabelChange;
            valueEvt.Value = evt.ChangeValue;
            Manager.EventManager.Broadcast(valueEvt);
        }
        Debug.Log($"[TimeLabel] 因为{evt.Source},激活了{evt.ChangeValue}时间值!");
        Manager.TimeLabelSetEvent setEvt = Manager.Events.TimeLabelSetEvent;
        setEvt.GoalValue = NowRoundTimeLabel;
        Manager.EventManager.Broadcast(setEvt);

        if (NowRoundTimeLabel > TimeLabelLimit)
        {
            if (NowRoundTimeLabel <= TimeLabelLimit + TempTimeLabelLimit)
            {
                ChangeTempTimeLimit(TimeLabelLimit - NowRoundTimeLabel, false);
                NowRoundTimeLabel -= (NowRoundTimeLabel - TimeLabelLimit);
            }
            else
            {
                ChangeTempTimeLimit(-TempTimeLabelLimit, false);
            }
        }

        if (NowRoundTimeLabel > TimeLabelLimit + TempTimeLabelLimit)
        {
            TimeExplode();
        }
    }

    public void TimeExplode()
    {
        if (thisRoundHasTimeExplode)
        {
            return;
        }
        thisRoundHasTimeExplode = true;
        

        Manager.EventManager.Broadcast(Manager.Events.TimeExplode);
        FMODUnity.RuntimeManager.PlayOneShot("event:/TimeExplode");
        Debug.Log("[TimeLabel]时间标签超过上限！");

        if (ProtectTimeExplode > 0)
        {
            Debug.Log("[TimeLabel]时间护盾生效，不进行惩罚！");
            ProtectTimeExplode--;

            Manager.OnTimeExplodeShieldChange evt = Manager.GlobalDataEvents.OnTimeExplodeShieldChange;
            evt.Value = -1;
            Manager.EventManager.Broadcast(evt);

            hasProtected = true;
            return;
        }

        if (isYearTimeExplodeShiled)
        {
            Debug.Log("[TimeLabel]每年的时间护盾生效，不进行惩罚！");
            isYearTimeExplodeShiled = false;
            Message.instance.OnTimeShieldBreak();

            hasProtected = true;
            HealthSlider.HealthShieldSetState(false);

            return;
        }
        Debug.Log("[TimeLabel]时间爆炸！进行惩罚！");
        PunishForTimeExplode();

        hasProtected = false;
    }

    /// <summary>
    /// 时间标签爆炸的惩罚
    /// </summary>
    public void PunishForTimeExplode()
    {
        ChangeHealth(-HealthPunish, LocalizationSettings.StringDatabase.GetLocalizedString("Entry","Entry-5"), true);
    }

    /// <summary>
    /// 改变持久时间刻度上限
    /// </summary>
    /// <param name="value"></param>
    public void ChangeTimeLimit(int value)
    {
        if (value == 0)
        {
            return;
        }
        var oldValue = _timeLabelLimit;
        _timeLabelLimit += value;
        var changedValue = _timeLabelLimit - oldValue;
        Manager.OnTimeLabelLimitChange evt = Manager.GlobalDataEvents.OnTimeLabelLimitChange;
        evt.Value = changedValue;
        Manager.EventManager.Broadcast(evt);
        Manager.TimeLimitSet setTimeLimitEvt = Manager.Events.TimeLimitSet;
        setTimeLimitEvt.Value = TimeLabelLimit;
        Manager.EventManager.Broadcast(setTimeLimitEvt);
        BagManager.Instance.SetUpdateViewDirty();
    }

    /// <summary>
    /// 设定持久时间刻度上限
    /// </summary>
    /// <param name="value"></param>
    public void SetTimeLimit(int value)
    {
        if (TimeLabelLimit == value)
        {
            return;
        }
        TimeLabelLimit = Mathf.Clamp(value, 0, 999);
        Manager.TimeLimitSet setTimeLimitEvt = Manager.Events.TimeLimitSet;
        setTimeLimitEvt.Value = TimeLabelLimit;
        Manager.EventManager.Broadcast(setTimeLimitEvt);
        BagManager.Instance.SetUpdateViewDirty();
    }

    public void ChangeTempTimeLimit(int value, bool needTriggerTimeLabel = true)
    {
        if (value == 0)
        {
            return;
        }
        if (value < 0 & needTriggerTimeLabel)
        {
            ThisRoundActivatedTimeLabel += -value;
            Manager.OnThisRoundActivatedTimeLabelChange valueEvt = Manager.GlobalDataEvents.OnThisRoundActivatedTimeLabelChange;
            valueEvt.Value = -value;
            Manager.EventManager.Broadcast(valueEvt);
        }
        var oldValue = TempTimeLabelLimit;
        TempTimeLabelLimit = Mathf.Clamp(TempTimeLabelLimit + value, 0, 999);
        var changedValue = TempTimeLabelLimit - oldValue;
        Manager.OnTempTimeLabelLimitChange evt = Manager.GlobalDataEvents.OnTempTimeLabelLimitChange;
        evt.Value = changedValue;
        Manager.EventManager.Broadcast(evt);
        Manager.TempTimeLimitSet setTimeLimitEvt = Manager.Events.TempTimeLimitSet;
        setTimeLimitEvt.Value = TempTimeLabelLimit;
        Manager.EventManager.Broadcast(setTimeLimitEvt);
        BagManager.Instance.SetUpdateViewDirty();
    }

    public void SetTempTimeLimit(int value)
    {
        if (TempTimeLabelLimit == value)
        {
            return;
        }
        TempTimeLabelLimit = Mathf.Clamp(value, 0, 999);
        Manager.TempTimeLimitSet setTimeLimitEvt = Manager.Events.TempTimeLimitSet;
        setTimeLimitEvt.Value = TempTimeLabelLimit;
        Manager.EventManager.Broadcast(setTimeLimitEvt);
        BagManager.Instance.SetUpdateViewDirty();
    }

    public void ChangeHealth(int change, string source, bool isTimeExplode = false)
    {
        if (change == 0 || CanSubHealth <= 0 || Health <= 0)
        {
            return;
        }
        else if (change < 0)
        {
            ThisRoundHealthSub += -change;
            ThisRoundHealthSubTimes++;
            if (ThisRoundHealthSub >= 100)
            {
                if (!AchivementManager.instance.IsAchUnlock("ACH_100SubHealth"))
                {
                    AchivementManager.instance.UnlockAch("ACH_100SubHealth", false);
                }
            }
            if (ThisRoundHealthSubTimes >= 50)
            {
                if (!AchivementManager.instance.IsAchUnlock("ACH_50TimesSubHealth"))
                {
                    AchivementManager.instance.UnlockAch("ACH_50TimesSubHealth", false);
                }
            }
            if (!isTimeExplode)
            {
                Display_HealthSub.Play();
                FMODUnity.RuntimeManager.PlayOneShot("event:/HealthSub");
            }
        }
        else
        {
            ThisYearHealthAdd += change;
        }

        int oldValue = Health;
        if (Health + change > HealthLimit)
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/HealthExcessive");
            Manager.OnExcessiveHealPlus evt = Manager.GlobalDataEvents.OnExcessiveHealPlus;
            ThisRoundExcessHeal += Health + change - HealthLimit;
            if (ThisRoundExcessHeal >= 100)
            {
                if (!AchivementManager.instance.IsAchUnlock("ACH_100ExcessHealth"))
                {
                    AchivementManager.instance.UnlockAch("ACH_100ExcessHealth", false);
                }
            }
            evt.Value = Health + change - HealthLimit;
            evt.Source = source;
            Manager.EventManager.Broadcast(evt);
        }
        else if(change > 0)
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/HealthAdd");
        }

        Health = Mathf.Clamp(Health + change, 0, HealthLimit);
        
        int changedValue = Health - oldValue;
        if (changedValue == 0)
        {
            return; // 不需要执行后续逻辑
        }


        UpdateHealthView();

        if (Health <= 0)
        {
            Debug.Log("死亡，游戏结束!");
            Manager.EventManager.Broadcast(Manager.Events.Dying);
            if (CanSubHealth == 0)
            {
                CanSubHealth = 1;
                Health = oldValue;
                UpdateHealthView();
            }
            else
            {
                Manager.EventManager.Broadcast(Manager.Events.GameOver);
                Message.instance.OnHealthSub(new Manager.OnHealthSub() { Value = -changedValue });
            }
        }
        else
        {
            Manager.OnHealthChange healthChangeEvt = Manager.GlobalDataEvents.OnHealthChange;
            healthChangeEvt.Value = changedValue;
            healthChangeEvt.Source = source;
            Manager.EventManager.Broadcast(healthChangeEvt);
        }
    }

    /// <summary>
    /// 设定生命值数值
    /// </summary>
    /// <param name="health"></param>
    /// <param name="source"></param>
    public void SetHealth(int health, string source)
    {
        int oldValue = Health;
        Health = Mathf.Clamp(health, 0, HealthLimit);
        
        int changedValue = Health - oldValue;
        if (changedValue == 0)
        {
            return; // 不需要执行后续逻辑
        }
        
        if (changedValue < 0)
        {
            ThisRoundHealthSub += -changedValue;
        }
        Manager.OnHealthChange healthChangeEvt = Manager.GlobalDataEvents.OnHealthChange;
        healthChangeEvt.Value = changedValue;
        healthChangeEvt.Source = source;
        Manager.EventManager.Broadcast(healthChangeEvt);
        UpdateHealthView();

        if (Health <= 0)
        {
            Debug.Log("GameOver!");
            Manager.EventManager.Broadcast(Manager.Events.GameOver);
        }
    }

    /// <summary>
    /// 增加生命值上限
    /// </summary>
    /// <param name="change"></param>
    /// <param name="source"></param>
    /// <param name="alsoChangeHealth">是否也增加生命值</param>
    public void ChangeHealthLimit(int change, string source, bool alsoChangeHealth = true)
    {
        Debug.Log("修改生命值上限" + change.ToString());
        int oldValue = HealthLimit;
        HealthLimit = Mathf.Clamp(HealthLimit + change, 1, 99999999);
        int changedValue = HealthLimit - oldValue;
        Manager.OnHealthLimitChange evt = Manager.GlobalDataEvents.OnHealthLimitChange;
        evt.Value = changedValue;
        evt.Source = source;
        Manager.EventManager.Broadcast(evt);
        
        if (changedValue > 0)
        {
            if (alsoChangeHealth)
            {
                ChangeHealth(changedValue, LocalizationSettings.StringDatabase.GetLocalizedString("ValueANDEventName"
                    ,"HealthLimit"), false);
            }
        }
        else
        {
            if (Health > HealthLimit)
            {
                ChangeHealth(HealthLimit - Health, LocalizationSettings.StringDatabase.GetLocalizedString("ValueANDEventName"
                    ,"HealthLimit"), false);
            }
        }
        UpdateHealthView();
    }

    /// <summary>
    /// 设定生命值上限
    /// </summary>
    /// <param name="limit"></param>
    /// <param name="source"></param>
    /// 
    public void SetHealthLimit(int limit, string source)
    {
        Debug.Log("设置生命值上限" + limit.ToString());
        int oldValue = HealthLimit;
        HealthLimit = Mathf.Clamp(limit, 1, 1000000);
        int changedValue = HealthLimit - oldValue;
        Manager.OnHealthLimitChange evt = Manager.GlobalDataEvents.OnHealthLimitChange;
        evt.Value = changedValue;
        evt.Source = source;
        Manager.EventManager.Broadcast(evt);
        
        if (Health > HealthLimit) {
            ChangeHealth(HealthLimit - Health, source, false);
        }
        UpdateHealthView();
    }

    public void UpdateHealthView()
    {
        //血条视觉部分更新
        HealthSlider.SetFillValue(Health, HealthLimit);

        // 生命值视觉更新
        if (Health <= HealthPunish)
        {
            DisplayManager.instance.ChangePostProcess("ThisRoundExplodeDie", 1);
            DisplayManager.instance.CancelPostProcess("HealthDown30");
        }
        else if ((float)(Health) / (float)(HealthLimit) <= 0.3f)
        {
            DisplayManager.instance.CancelPostProcess("ThisRoundExplodeDie");
            DisplayManager.instance.ChangePostProcess("HealthDown30", 1);
        }
        else
        {
            DisplayManager.instance.CancelPostProcess("ThisRoundExplodeDie");
            DisplayManager.instance.CancelPostProcess("HealthDown30");
            DisplayManager.instance.ChangePostProcess("Game", 1);
        }
    }

    /// <summary>
    /// 临时设定生命值上限(若isOnlyLimit为false，那么则不仅设置生命值上限，也让当前生命值增加至设定的最大值)
    /// </summary>
    /// <param name="healthlimit"></param>
    /// <param name="source"></param>
    /// <param name="needChangeHealth"></param>
    public void TempSetHealthLimit(int healthlimit, string source, bool needChangeHealth = true)
    {
        int preHealthLimit = HealthLimit;
        ChangeHealthLimit(healthlimit - HealthLimit, source, needChangeHealth);
        if (IsHealthLimitTempChange)
        {
            HealthLimitOffset += preHealthLimit - HealthLimit;
        }
        else
        {
            HealthLimitOffset = preHealthLimit - HealthLimit;
        }
        IsHealthLimitTempChange = true;
    }

    [Button("恢复生命值上限")]
    public void RecoverTempHealthLimit()
    {
        if (!IsHealthLimitTempChange)
        {
            return;
        }
        IsHealthLimitTempChange = false;
        ChangeHealthLimit(HealthLimitOffset, "[Recover]");
    }

    /// <summary>
    /// 临时设置生命值上限number回合
    /// </summary>
    /// <param name="healthlimit"></param>
    /// <param name="roundNum"></param>
    /// <param name="source"></param>
    /// <param name="isOnlyLimit"></param>
    public void TempSetHealthLimitForRound(int healthlimit, int roundNum, string source, bool isOnlyLimit = false)
    {
        TempSetHealthLimit(healthlimit, source, !isOnlyLimit);
        TempRoundNum = roundNum;
    }
    /// <summary>
    /// 处理临时修改生命值上限随回合的恢复
    /// </summary>
    public void HandleHealthTempRoundChange()
    {
        if (TempRoundNum > 0)
        {
            TempRoundNum--;
            if (TempRoundNum == 0 && TempYearNum == 0)
            {
                RecoverTempHealthLimit();
            }
        }
    }

    /// <summary>
    /// 临时修改生命值上限number年
    /// </summary>
    /// <param name="healthLimit"></param>
    /// <param name="yearNum"></param>
    /// <param name="source"></param>
    /// <param name="isOnlyLimit"></param>
    public void TempSetHealthLimitForYear(int healthLimit, int yearNum, string source, bool isOnlyLimit = false)
    {
        TempSetHealthLimit(healthLimit, source, !isOnlyLimit);
        TempYearNum = yearNum;
    }
    /// <summary>
    /// 处理临时修改生命值上限随年的恢复
    /// </summary>
    public void HandleHealthTempYearChange()
    {
        if (TempYearNum > 0)
        {
            TempYearNum--;
            if (TempRoundNum == 0 && TempYearNum == 0)
            {
                RecoverTempHealthLimit();
            }
        }
    }

    /// <summary>
    /// 目前年的KPI
    /// </summary>
    public int ThisYearNeedMoney
    {
        get
        {
            int originKPI = BaseKPI;
            long result;

            if (isDisasterYear)
            {
                if (!isBoss)
                {
                    result = (long)(
                    originKPI *
                    WholeGameKPIMultiplier *
                    WholeGameKPIDisasterMultiplier *
                    (KPIMultiplier == 0 ? 0 : KPIMultiplier + KPIVerStageMultiplier[GameStage] + KPIDisasterMultiplier[GameStage])
                    );
                }
                else
                {
                    result = (long)(
                    originKPI *
                    WholeGameKPIMultiplier *
                    WholeGameKPIDisasterMultiplier *
                    ((KPIMultiplier == 0 ? 0 : KPIMultiplier + KPIVerStageMultiplier[GameStage])));
                }
            }
            else
            {
                result = (long)(
                originKPI *
                WholeGameKPIMultiplier *
                (KPIMultiplier == 0 ? 0 : KPIMultiplier + KPIVerStageMultiplier[GameStage])
                );
            }
            if (GameManager.instance.needPredictDraw)
            {
                result = (long)(result *
                    (DataManager.instance.PredictKPIMultiplier[GameStage] + (isBoss ? DataManager.instance.PredictBossKPIMultiplier[GameStage] : 0)));
            }
            if (result > int.MaxValue)
            {
                return int.MaxValue;
            }
            else if (result < 0)
            {
                return 0;
            }
            else
            {
                return (int)result;
            }
        }
    }

    public int GetBaseKPI(int stage, int year)
    {
        if(!isEndlessMode){
            if(stage > 2)
                return DataManager.instance.YearDatas[2][MapManager.instance.NodeNum[2] - 1];
            if (year >= DataManager.instance.YearDatas[stage].Count)
            {
                year = DataManager.instance.YearDatas[stage].Count - 1;
            }
            return DataManager.instance.YearDatas[stage][year];
        } else {
            // 无尽模式
            int originalBase = DataManager.instance.YearDatas[2][9];
            int adjustYear = PassedYears - MapManager.instance.NodeNum.Sum() - MapManager.instance.NodeNum.Count * 2 - EndlessStage * 2;
            return CommonFunc.RoundToInt(originalBase * Mathf.Pow(1.8f, adjustYear));
        }
    }

    public void AddPassedYear(int num = 1)
    {
        PassedYears += num;
        NowStageYear += num;
        if(isEndlessMode){
            RecordManager.instance.PassedTimes_Endless += num;
            MapManager.instance.EndlessModeHandler.DisplayDistanceToBosse();
        }
    }

    /// <summary>
    /// 处理boss通关
    /// </summary>
    public void HandleBossPass()
    {
        NowStageYear = 0;
        if (!isEndlessMode)
        {
            GameStage++;
        }
        else
        {
            DataManager.instance.ClearDisasterUsed();
            EndlessStage++;
        }
    }

    public void CheckYearEnd()
    {
        Debug.Log("[Year]今年结束啦！");
        Debug.Log($"一年结束啦！！！你今年有{Money}金币！！！");
        SetTempTimeLimit(0);

        //如果是boss年
        if (isBoss)
        {
            //检测判断：如果是boss年且boss没打够，就开始新的boss年
            if (BossYear < BossNeedYears)
            {
                HandleHealthTempYearChange();
                Manager.YearEnd evt = Manager.Events.YearEnd;
                evt.IsBoss = true;
                Manager.EventManager.Broadcast(evt);

                if(BuffManager.instance != null){
                    BuffManager.instance.YearEndSettle();
                }

                UpdateYearBegin();
                

                Manager.YearBegin troundEvt = Manager.Events.YearBegin;
                troundEvt.BossYear = BossYear;
                troundEvt.IsBoss = true;
                Manager.EventManager.Broadcast(troundEvt);

                instance.TriggerRoundBegin(true);

                Debug.Log("[Year]新的一年开始了！");
                return;
            }
            //如果boss打完了就抱走boss奖励
            else if (BossYear >= BossNeedYears)
            {
                HandleBossPass();
            }
        }

        isInYear = false;
        //若有金币没交的就执行死亡按钮开启
        if (GoalNeedMoney != 0)
        {
            HealKPI.SetActive(true);
        }
        else
        {
            HandleHealthTempYearChange();
            Manager.YearEnd evt = Manager.Events.YearEnd;
            evt.IsBoss = false;
            Manager.EventManager.Broadcast(evt);

            if(BuffManager.instance != null){
                BuffManager.instance.YearEndSettle();
            }

            if(GameStage >= 3 && isEndlessMode && 
                EndlessStage == 1 && Health > 0 && isBoss){
                // 无尽模式且boss存活且EndlessStage==1且一阶段Boss
                GO_IsEndEndlessMode.SetActive(true);
            } else {
                HandleConclusionAndDisaster();
            }
            
        }
    }

    /// <summary>
    /// 结算和下一年灾年判定
    /// </summary>
    public void HandleConclusionAndDisaster()
    {
        if(Health > 0 && Disp_Conclusion.instance != null)
            Disp_Conclusion.instance.HandleDisplayConclusion();

        isBoss = false;
        RemoveDisaster();
    }

    //更新BOSS是否出现，并且同时更新KPI，同时生成新灾难
    public void UpdateYearBegin()
    {
        //过年啦
        AddPassedYear();

        PassedRounds = 0;

        if (HaveHealthShield)
        {
            isYearTimeExplodeShiled = true;
        }
        HealthSlider.HealthShieldSetState(true);

        if (isBoss)
        {
            BossYear++;

            DisasterHandler();
            // 【灾年标记】决定生成新的灾年文本
            if (BossYear == 1)
            {
                isInYear = true;
                BaseKPI = GetBaseKPI(GameStage, NowStageYear - 1) * 3;
                UpdateKPIDisplay(true, true);
            }
            else
            {
                if (BossYear == 2 && GoalNeedMoney == 0 && !AchivementManager.instance.IsAchUnlock("ACH_FirstBossYear"))
                {
                    AchivementManager.instance.UnlockAch("ACH_FirstBossYear", false);
                }
            }
        }
        else
        {
            isInYear = true;
            if (DisasterHandler())
            {
                isDisasterYear = true;
                BaseKPI = GetBaseKPI(GameStage, NowStageYear - 1);
            }
            else
            {
                isDisasterYear = false;
                BaseKPI = GetBaseKPI(GameStage, NowStageYear - 1);
                Debug.Log("[Year]新的一年开始！");
            }
            UpdateKPIDisplay(true);
        }
    }

    public void UpdateKPIDisplay(bool forceUpdate, bool isBossFirst = false)  //KPI数值更新
    {
        if (!isInYear || (isBoss && isBossFirst == false))
        {
            return;
        }
        // 添加日志信息
        if(MapManager.instance != null)
            MapManager.instance.AppendNodeLog(string.Format("目标KPI为{0}金币！", ThisYearNeedMoney));
        GoalNeedMoney = ThisYearNeedMoney;
        if(Disp_Conclusion.instance != null)
            Disp_Conclusion.instance.KPI = GoalNeedMoney;

        UI_KPIDisplay.UpdateKPIGoal(forceUpdate);
    }


    public void EndThisRound(bool IsTimeExlpode)
    {
        HandleHealthTempRoundChange();
        if (TempTimeLabelLimit >= 99)
        {
            if (!AchivementManager.instance.IsAchUnlock("ACH_99TempLimit"))
            {
                AchivementManager.instance.UnlockAch("ACH_99TempLimit", false);
            }
        }
        AchivementManager.instance.UnlockAch("ACH_10Rice", true);
        if (ProtectTimeExplode > 0)
        {
            Manager.OnTimeExplodeShieldChange evt = Manager.GlobalDataEvents.OnTimeExplodeShieldChange;
            evt.Value = -ProtectTimeExplode;
            Manager.EventManager.Broadcast(evt);
        }
        ProtectTimeExplode = 0;


        PassedRounds++;

        if (!IsTimeExlpode)
        {
            Manager.EventManager.Broadcast(Manager.Events.TimeSafe);
            ContinuousSaftyRound++;
        }
        else
        {
            ContinuousSaftyRound = 0;
        }

        StartCoroutine(WaitHarvestThenCheckYear());
    }

    private IEnumerator WaitHarvestThenCheckYear()
    {
        while (!LandManager.instance.isHarvestQueueEmpty
         || !LandManager.instance.isRoundEndQueueEmpty
         || !LandManager.instance.isWatchQueueEmpty)
        {
            yield return null;  // 等待下一帧
        }
        // 所有队列都空了，执行后续
        if (PassedRounds >= 4)
        {
            CheckYearEnd();
        }
    }
    private void OnRoundBegin(Manager.RoundBegin beginEvt)
    {
        //刷新
        thisRoundHasTimeExplode = false;
        NowRoundTimeLabel = 0;
        Manager.TimeLabelSetEvent setEvt = Manager.Events.TimeLabelSetEvent;
        setEvt.GoalValue = 0;
        setEvt.Source = "本回合开始";

        Debug.Log("回合开始！");
        BagManager.Instance.SetUpdateViewDirty();
        Manager.EventManager.Broadcast(setEvt);
        if (isBoss && BossYear == 1 && PassedRounds == 1 && GoalNeedMoney == 0)
        {
            if (!AchivementManager.instance.IsAchUnlock("ACH_FirstBossRound"))
            {
                AchivementManager.instance.UnlockAch("ACH_FirstBossRound", false);
            }
        }
        if (RemainTempTimeLabelLimit <= 0)
        {
            //时间刻度恢复
            ChangeTempTimeLimit(-TempTimeLabelLimit, false);
        }
        else
        {
            RemainTempTimeLabelLimit--;
            BuffManager.instance.UpdateView();
        }
    }

    [Button]
    public void HandleGameEnd()
    {
        Debug.Log("游戏结束！");
        isPassed = true;
        MapManager.instance.AppendNodeLog("游戏结束时间:" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        MapManager.instance.AppendNodeLog($"年终奖本年总收益为{Disp_Conclusion.instance.Income}");
        int PassedTimes = 0;
        if (ES3.KeyExists("PassedTimes", SaveManager._instance.ArchiveSavePath))
        {
            PassedTimes = ES3.Load<int>("PassedTimes", SaveManager._instance.ArchiveSavePath);
        }
        PassedTimes++;
        ES3.Save<int>("PassedTimes", PassedTimes, SaveManager._instance.ArchiveSavePath);
        Manager.GameSave gameSave = Manager.Events.GameSave;
        gameSave.path = SaveManager._instance.ArchiveSavePath;
        Manager.EventManager.Broadcast(gameSave);
        AnalyticsIntergration.instance.HandleGameData(true);
        AddressableAssetManager.instance.UnloadSprites("HandleGameEnd");
        ToSceneGameEnd();
    }

    public void ToSceneGameEnd()
    {
        GameEndAni.SetActive(true);
    }

    public void TriggerRoundBegin(bool iIsFirstRound)   //开始一个回合
    {
        //先处理弃牌堆和牌库，不然到时候牌会全部无效

        CardManager.Instance.DiscardANDHandReturnToBag();

        Manager.RoundBegin roundBeginEvt = Manager.Events.RoundBegin;
        roundBeginEvt.IsFirstRound = iIsFirstRound;
        Manager.EventManager.Broadcast(roundBeginEvt);
    }
    public void HandleEnterEndlessMode()
    {
        Debug.Log("【无尽】进入无尽模式！");
        isEndlessMode = true;
        LandManager.instance.RoundMaxHarvestCount += 10;
        LandManager.instance.ExpandMapOutwardByOne();
        MapManager.instance.HandleMapEndlessMode();
        MapManager.instance.OpenMap(false);
    }

    #region 记录相关

    /// <summary>
    /// 此回合放置了多少个方块
    /// </summary>
    public int ThisRoundPlacedItemNum { get; private set; } = 0;

    /// <summary>
    /// 此回合消耗掉多少个方块
    /// </summary>
    public int ThisRoundConsumeNum { get; private set; } = 0;

    public int ThisRoundSpellNum { get; private set; } = 0;

    /// <summary>
    /// 本Run中总共放置了多少方块
    /// </summary>
    public int PlacedItemNum { get; private set; } = 0;

    /// <summary>
    /// 本Run中总共消耗掉多少方块
    /// </summary>
    public int ConsumeNum { get; private set; } = 0;

    public int ThisRoundDerivativeNum { get; private set; } = 0;

    public int TransferedInsectsNum { get; private set; } = 0;

    public int InsectANDFungiNum { get; private set; } = 0;

    public int ThisRoundHealthSub { get; private set; } = 0;

    public int ThisYearHealthAdd { get; private set; } = 0;
    public int ThisRoundActivatedTimeLabel { get; private set; } = 0;

    public void CountHarvest(Manager.HarvestEvt evt)
    {
        if (EffectHandle.CheckCardConditions(evt.card, "Name'Contain'蘑菇"))
        {
            ThisRoundMushroomHarvest++;
            if (ThisRoundMushroomHarvest >= 30)
            {
                if (!AchivementManager.instance.IsAchUnlock("ACH_Mushroom30"))
                {
                    AchivementManager.instance.UnlockAch("ACH_Mushroom30", false);
                }
            }
        }
    }
    public void ClearYearRecord(Manager.YearBegin evt)
    {
        ThisYearHealthAdd = 0;
        ThisYearDerivativeNum = 0;
        ThisYearDewNum = 0;
    }
    public void ClearRoundRecord(Manager.RoundBegin evt)
    {
        ThisRoundMushroomHarvest = 0;
        ThisRoundExcessHeal = 0;
        ThisRoundHealthSubTimes = 0;
        ThisRoundEggNum = 0;
        ThisRoundMineralNum = 0;
        ThisRoundPlacedItemNum = 0;
        ThisRoundConsumeNum = 0;
        ThisRoundInsectANDFungiNum = 0;
        ThisRoundActivatedTimeLabel = 0;
        ThisRoundSpellNum = 0;
        ThisRoundHealthSub = 0;
        ThisRoundDerivativeNum = 0;
    }

    public void CountPlacedNum(Manager.PlaceItem evt)
    {
        ThisRoundPlacedItemNum++;
        Manager.OnThisRoundPlacedItemNumChange thisRoundChangeEvt = Manager.GlobalDataEvents.OnThisRoundPlacedItemNumChange;
        thisRoundChangeEvt.Value = 1;
        Manager.EventManager.Broadcast(thisRoundChangeEvt);
        PlacedItemNum++;
        Manager.OnPlacedItemNumChange changeEvt = Manager.GlobalDataEvents.OnPlacedItemNumChange;
        changeEvt.Value = 1;
        Manager.EventManager.Broadcast(changeEvt);
    }

    public void CountPlayCard(Manager.PlayCard evt)
    {
        if (evt.Card.NeedConsumed)
        {
            ThisRoundConsumeNum++;
            Manager.OnThisRoundConsumeNumChange thisRoundChangeEvt = Manager.GlobalDataEvents.OnThisRoundConsumeNumChange;
            thisRoundChangeEvt.Value = 1;
            Manager.EventManager.Broadcast(thisRoundChangeEvt);
            ConsumeNum++;
        }
        if (evt.Card.Type == "Insect" || evt.Card.Type == "Fungi")
        {
            ThisRoundInsectANDFungiNum++;
            Manager.OnThisRoundInsectANDFungiNumChange thisRoundChangeEvt = Manager.GlobalDataEvents.OnThisRoundInsectANDFungiNumChange;
            thisRoundChangeEvt.Value = 1;
            Manager.EventManager.Broadcast(thisRoundChangeEvt);
            InsectANDFungiNum++;
            Manager.OnInsectANDFungiNumChange changeEvt = Manager.GlobalDataEvents.OnInsectANDFungiNumChange;
            changeEvt.Value = 1;
            Manager.EventManager.Broadcast(changeEvt);
        }
        if (evt.Card.Category == "Spell")
        {
            ThisRoundSpellNum++;
            Manager.OnThisRoundSpellNumChange thisRoundChangeEvt = Manager.GlobalDataEvents.OnThisRoundSpellNumChange;
            thisRoundChangeEvt.Value = 1;
            Manager.EventManager.Broadcast(thisRoundChangeEvt);
        }
        if (evt.Card.Category == "Derivative")
        {
            if (evt.Card.ID == "Chicken-2" || evt.Card.ID == "Chicken-3" || evt.Card.ID == "Chicken-4" || evt.Card.ID == "Chicken-5")
            {
                ThisRoundEggNum++;
            }
            if (evt.Card.Type == "Mineral")
            {
                ThisRoundMineralNum++;
            }
            if (evt.Card.ID == "StrongGrow-1" || evt.Card.ID == "Neutral-3" || evt.Card.ID == "Animals-3" || evt.Card.ID == "Blood-15")
            {
                ThisYearDewNum++;
            }
            ThisRoundDerivativeNum++;
            if (evt.Card.Type != "DisasterInsect")
            {
                DerivativeNum++;
            }
            ThisYearDerivativeNum++;
            if (BagManager.Instance.nowWaitConsume.Count > 0)
            {
                ThisRoundDerivativeNum_WaitBroadcast++;
            }
            else
            {
                Manager.OnThisRoundDerivativeNumChange thisRoundChangeEvt = Manager.GlobalDataEvents.OnThisRoundDerivativeNumChange;
                thisRoundChangeEvt.Value = 1;
                Manager.EventManager.Broadcast(thisRoundChangeEvt);
            }
        }
        if(evt.Card.ID == "Blood-34" && !AchivementManager.instance.IsAchUnlock("ACH_GoldenNeedle")){
            AchivementManager.instance.UnlockAch("ACH_GoldenNeedle", false);
        }
        if (ThisRoundEggNum >= 100)
        {
            if (!AchivementManager.instance.IsAchUnlock("ACH_100Egg"))
            {
                AchivementManager.instance.UnlockAch("ACH_100Egg", false);
            }
        }

        if (ThisRoundMineralNum >= 100)
        {
            if (!AchivementManager.instance.IsAchUnlock("ACH_100Mineral"))
            {
                AchivementManager.instance.UnlockAch("ACH_100Mineral", false);
            }
        }
        
        if (ThisRoundSpellNum >= 15)
        {
            if (!AchivementManager.instance.IsAchUnlock("ACH_15Spell"))
            {
                AchivementManager.instance.UnlockAch("ACH_15Spell", false);
            }
        }

        if (ThisYearDerivativeNum >= 500)
        {
            if (!AchivementManager.instance.IsAchUnlock("ACH_500Derivative"))
            {
                AchivementManager.instance.UnlockAch("ACH_500Derivative", false);
            }
        }
        if (ThisYearDerivativeNum >= 1000)
        {
            if (!AchivementManager.instance.IsAchUnlock("ACH_1000Derivative"))
            {
                AchivementManager.instance.UnlockAch("ACH_1000Derivative", false);
            }
        }
        if (ThisYearDerivativeNum >= 2000)
        {
            if (!AchivementManager.instance.IsAchUnlock("ACH_2000Derivative"))
            {
                AchivementManager.instance.UnlockAch("ACH_2000Derivative", false);
            }
        }
        if (ThisYearDewNum >= 300)
        {
            if (!AchivementManager.instance.IsAchUnlock("ACH_300Dew"))
            {
                AchivementManager.instance.UnlockAch("ACH_300Dew", false);
            }
        }
    }

    public void CountDrawCard(Manager.DrawCard evt)
    {
        if (evt.Card.TimeLabel >= PulledCounterLabel.Length)
        {
            Debug.Log(string.Format("时间标签{0}超出记录范围，不予记录", evt.Card.TimeLabel));
            return;
        }
        PulledCounterLabel[evt.Card.TimeLabel]++;
        switch (evt.Card.TimeLabel)
        {
            case 0:
                Manager.OnPulledCounterLabel0Change changeEvt0 = Manager.GlobalDataEvents.OnPulledCounterLabel0Change;
                changeEvt0.Value = 1;
                Manager.EventManager.Broadcast(changeEvt0);
                break;
            case 1:
                Manager.OnPulledCounterLabel1Change changeEvt1 = Manager.GlobalDataEvents.OnPulledCounterLabel1Change;
                changeEvt1.Value = 1;
                Manager.EventManager.Broadcast(changeEvt1);
                break;
            case 2:
                Manager.OnPulledCounterLabel2Change changeEvt2 = Manager.GlobalDataEvents.OnPulledCounterLabel2Change;
                changeEvt2.Value = 1;
                Manager.EventManager.Broadcast(changeEvt2);
                break;
            case 3:
                Manager.OnPulledCounterLabel3Change changeEvt3 = Manager.GlobalDataEvents.OnPulledCounterLabel3Change;
                changeEvt3.Value = 1;
                Manager.EventManager.Broadcast(changeEvt3);
                break;
            case 4:
                Manager.OnPulledCounterLabel4Change changeEvt4 = Manager.GlobalDataEvents.OnPulledCounterLabel4Change;
                changeEvt4.Value = 1;
                Manager.EventManager.Broadcast(changeEvt4);
                break;
            case 5:
                Manager.OnPulledCounterLabel5Change changeEvt5 = Manager.GlobalDataEvents.OnPulledCounterLabel5Change;
                changeEvt5.Value = 1;
                Manager.EventManager.Broadcast(changeEvt5);
                break;
        }
    }

    public void CountTransferedInsects(Manager.TransferInsect evt)
    {
        TransferedInsectsNum++;
        Manager.OnTransferedInsectsNumChange changeEvt = Manager.GlobalDataEvents.OnTransferedInsectsNumChange;
        changeEvt.Value = 1;
        Manager.EventManager.Broadcast(changeEvt);
    }

    public void CountTimeExplode(Manager.TimeExplode evt)
    {
        TimeExplodeNum++;
        TimeExplodeResultTimes += TimeExplodeTimes;
        if (TimeExplodeResultTimes >= 200)
        {
            if (!AchivementManager.instance.IsAchUnlock("ACH_200TimeExplode"))
            {
                AchivementManager.instance.UnlockAch("ACH_200TimeExplode", false);
            }
        }
        Manager.OnTimeExplodeNumChange changeEvt = Manager.GlobalDataEvents.OnTimeExplodeNumChange;
        changeEvt.Value = 1;
        Manager.EventManager.Broadcast(changeEvt);
    }
    #endregion
    #region 灾年词缀（玩家决定）

    public void SetDisaster(PendantInfo disaster)
    {
        Disaster = disaster;
        hasDisaster = true;
        isBoss = Disaster.Combo == "Boss" ? true : false;
        isDisasterYear = true;
        BossYear = 0;
    }

    public bool DisasterHandler()
    {
        if (!hasDisaster)
        {
            Display_Disaster.HideRoundDisplay();
            return false;
        }
        Display_Disaster.DisplayDisaster(Disaster, isBoss, BossYear, true);
        return true;
    }

    public void RemoveDisaster()
    {
        Display_Disaster.CheckRemoveDisaster();
        hasDisaster = false;
    }

    [Button]
    public void TestSetDisaster()
    {
        Disaster = DataManager.instance.GetDisasterOrBossByName(Disaster.Name);
    }


    #endregion
    #region 存档相关
    public void Save(Manager.GameSave evt)
    {
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[GameFlowManager][Save] 文件不存在：" + evt.path);
            return;
        }
        // 一、整理本脚本中要存储的信息，保存到gameFlowManagerData中
        Class_GameFlowManagerSave gameFlowManagerData = new Class_GameFlowManagerSave();
        gameFlowManagerData.GameStage = GameStage;
        gameFlowManagerData.EndlessStage = EndlessStage;
        gameFlowManagerData.isEndlessMode = isEndlessMode;

        gameFlowManagerData.Seed = Seed;
        gameFlowManagerData.NeedRandomSeed = NeedRandomSeed;
        gameFlowManagerData.IsPassed = isPassed;

        gameFlowManagerData.RandomState = CommonFunc.state;
        System.Array.Copy(CommonFunc.state, gameFlowManagerData.RandomState, CommonFunc.state.Length);

        gameFlowManagerData.isYearTimeExplodeShiled = isYearTimeExplodeShiled;

        gameFlowManagerData.RandomCounter = RandomCounter;

        gameFlowManagerData.Money = Money;
        gameFlowManagerData.ContinuousSaftyRound = ContinuousSaftyRound;

        gameFlowManagerData.TimeLabelLimit = TimeLabelLimit;
        gameFlowManagerData.TempTimeLabelLimit = TempTimeLabelLimit;
        gameFlowManagerData.ProtectTimeExplode = ProtectTimeExplode;
        gameFlowManagerData.RemainTempTimeLabelLimit = RemainTempTimeLabelLimit;

        gameFlowManagerData.HealthLimit = HealthLimit;
        gameFlowManagerData.IsHealthLimitTempChange = IsHealthLimitTempChange;
        gameFlowManagerData.HealthLimitOffset = HealthLimitOffset;
        gameFlowManagerData.HealthTempOffset = HealthTempOffset;
        gameFlowManagerData.Health = Health;
        gameFlowManagerData.TempRoundNum = TempRoundNum;
        gameFlowManagerData.TempYearNum = TempYearNum;

        gameFlowManagerData.PassedRounds = PassedRounds;
        gameFlowManagerData.PassedYears = PassedYears;
        gameFlowManagerData.NowStageYear = NowStageYear;
        gameFlowManagerData.GoalNeedMoney = GoalNeedMoney;
        gameFlowManagerData.KPIMultiplier = KPIMultiplier;

        gameFlowManagerData.PulledCounterLabel = PulledCounterLabel;
        gameFlowManagerData.ThisRoundPlacedItemNum = ThisRoundPlacedItemNum;
        gameFlowManagerData.ThisRoundDerivativeNum = ThisRoundDerivativeNum;
        gameFlowManagerData.ThisRoundConsumeNum = ThisRoundConsumeNum;
        gameFlowManagerData.ThisRoundSpellNum = ThisRoundSpellNum;

        gameFlowManagerData.TimeExplodeResultTimes = TimeExplodeResultTimes;
        gameFlowManagerData.PlacedItemNum = PlacedItemNum;
        gameFlowManagerData.ConsumeNum = ConsumeNum;
        gameFlowManagerData.TransferedInsectsNum = TransferedInsectsNum;
        gameFlowManagerData.ThisRoundInsectANDFungiNum = ThisRoundInsectANDFungiNum;
        gameFlowManagerData.InsectANDFungiNum = InsectANDFungiNum;
        gameFlowManagerData.ThisRoundHealthSub = ThisRoundHealthSub;
        gameFlowManagerData.ThisYearHealthAdd = ThisYearHealthAdd;
        gameFlowManagerData.TimeExplodeNum = TimeExplodeNum;
        gameFlowManagerData.ThisRoundActivatedTimeLabel = ThisRoundActivatedTimeLabel;

        gameFlowManagerData.DrawTimes = DrawTimes;
        gameFlowManagerData.PlayTimes = PlayTimes; ;
        gameFlowManagerData.ThisYearDerivativeNum = ThisYearDerivativeNum;
        gameFlowManagerData.DerivativeNum = DerivativeNum;
        gameFlowManagerData.ConsumeTimes = ConsumeTimes;
        gameFlowManagerData.RoundEndTimes = RoundEndTimes; ;
        gameFlowManagerData.RoundBeginTimes = RoundBeginTimes; ;
        gameFlowManagerData.TimeExplodeTimes = TimeExplodeTimes; ;
        gameFlowManagerData.TimeSafeTimes = TimeSafeTimes; ;
        gameFlowManagerData.PlaceTimes = PlaceTimes; ;
        gameFlowManagerData.DestroyTimes = DestroyTimes; ;
        gameFlowManagerData.GrowTimes = GrowTimes; ;
        gameFlowManagerData.HarvestTimes = HarvestTimes;
        gameFlowManagerData.YearBeginTimes = YearBeginTimes;
        gameFlowManagerData.YearEndTimes = YearEndTimes;
        gameFlowManagerData.Disaster = Disaster;
        gameFlowManagerData.isDisasterYear = isDisasterYear;
        gameFlowManagerData.isBoss = isBoss;
        gameFlowManagerData.WholeGameKPIMultiplier = WholeGameKPIMultiplier;
        gameFlowManagerData.WholeGameKPIDisasterMultiplier = WholeGameKPIDisasterMultiplier;
        int timeAwardNum = TimeScaleDisplay.AllTimeScaleAwards.Length;
        gameFlowManagerData.TimeScaleAward_IsUpgrade = new List<bool>(timeAwardNum);
        gameFlowManagerData.TimeScaleAward_ForbiddenRound = new List<int>(timeAwardNum);
        gameFlowManagerData.TimeScaleAward_ForbiddenYear = new List<int>(timeAwardNum);
        for (int i = 0; i < timeAwardNum; i++)
        {
            gameFlowManagerData.TimeScaleAward_IsUpgrade.Add(TimeScaleDisplay.AllTimeScaleAwards[i].IsUpgrade);
            gameFlowManagerData.TimeScaleAward_ForbiddenRound.Add(TimeScaleDisplay.AllTimeScaleAwards[i].ForbidRounds);
            gameFlowManagerData.TimeScaleAward_ForbiddenYear.Add(TimeScaleDisplay.AllTimeScaleAwards[i].ForbidYears);
        }


        // 二、将gameFlowManagerData存入存档
        ES3.Save("GameFlowManager", gameFlowManagerData, evt.path);
        Debug.Log("[Save] 全局数据存档完成！");
    }

    public void Load(Manager.GameLoad evt)
    {
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[GameFlowManager][Load] 文件不存在：" + evt.path);
            return;
        }
        // 一、读取存档的数据，保存到gameFlowManagerData中
        Class_GameFlowManagerSave gameFlowManagerData = ES3.Load<Class_GameFlowManagerSave>("GameFlowManager", evt.path);

        // 二、将gameFlowManagerData中的信息覆盖本脚本中的对应信息
        NeedRandomSeed = gameFlowManagerData.NeedRandomSeed;
        isYearTimeExplodeShiled = gameFlowManagerData.isYearTimeExplodeShiled;
        HealthSlider.HealthShieldSetState(isYearTimeExplodeShiled);
        GameStage = gameFlowManagerData.GameStage;
        EndlessStage = gameFlowManagerData.EndlessStage;
        Seed = gameFlowManagerData.Seed;
        isPassed = gameFlowManagerData.IsPassed;
        System.Array.Copy(gameFlowManagerData.RandomState, CommonFunc.state, gameFlowManagerData.RandomState.Length);
        CommonFunc.initialized = true;
        isEndlessMode = gameFlowManagerData.isEndlessMode;

        RandomCounter = gameFlowManagerData.RandomCounter;
        Money = gameFlowManagerData.Money;
        ContinuousSaftyRound = gameFlowManagerData.ContinuousSaftyRound;

        SetTimeLimit(gameFlowManagerData.TimeLabelLimit);
        SetTempTimeLimit(gameFlowManagerData.TempTimeLabelLimit);
        ProtectTimeExplode = gameFlowManagerData.ProtectTimeExplode;
        RemainTempTimeLabelLimit = gameFlowManagerData.RemainTempTimeLabelLimit;

        HealthLimit = gameFlowManagerData.HealthLimit;
        IsHealthLimitTempChange = gameFlowManagerData.IsHealthLimitTempChange;
        HealthLimitOffset = gameFlowManagerData.HealthLimitOffset;
        HealthTempOffset = gameFlowManagerData.HealthTempOffset;
        Health = gameFlowManagerData.Health;
        TempRoundNum = gameFlowManagerData.TempRoundNum;
        TempYearNum = gameFlowManagerData.TempYearNum;
        ThisYearDerivativeNum = gameFlowManagerData.ThisYearDerivativeNum;
        DerivativeNum = gameFlowManagerData.DerivativeNum;
        TimeExplodeResultTimes = gameFlowManagerData.TimeExplodeResultTimes;

        PassedRounds = gameFlowManagerData.PassedRounds;
        PassedYears = gameFlowManagerData.PassedYears;
        NowStageYear = gameFlowManagerData.NowStageYear;
        GoalNeedMoney = gameFlowManagerData.GoalNeedMoney;
        KPIMultiplier = gameFlowManagerData.KPIMultiplier;
        PulledCounterLabel = gameFlowManagerData.PulledCounterLabel;
        
        ThisRoundPlacedItemNum = gameFlowManagerData.ThisRoundPlacedItemNum;
        ThisRoundDerivativeNum = gameFlowManagerData.ThisRoundDerivativeNum;
        ThisRoundConsumeNum = gameFlowManagerData.ThisRoundConsumeNum;
        ThisRoundSpellNum = gameFlowManagerData.ThisRoundSpellNum;
        PlacedItemNum = gameFlowManagerData.PlacedItemNum;
        ConsumeNum = gameFlowManagerData.ConsumeNum;
        TransferedInsectsNum = gameFlowManagerData.TransferedInsectsNum;
        ThisRoundInsectANDFungiNum = gameFlowManagerData.ThisRoundInsectANDFungiNum;
        InsectANDFungiNum = gameFlowManagerData.InsectANDFungiNum;
        ThisRoundHealthSub = gameFlowManagerData.ThisRoundHealthSub;
        ThisYearHealthAdd = gameFlowManagerData.ThisYearHealthAdd;
        TimeExplodeNum = gameFlowManagerData.TimeExplodeNum;
        ThisRoundActivatedTimeLabel = gameFlowManagerData.ThisRoundActivatedTimeLabel;

        //效果生效次数
        DrawTimes = gameFlowManagerData.DrawTimes;
        PlayTimes = gameFlowManagerData.PlayTimes;
        ConsumeTimes = gameFlowManagerData.ConsumeTimes;
        RoundEndTimes = gameFlowManagerData.RoundEndTimes;
        RoundBeginTimes = gameFlowManagerData.RoundBeginTimes;
        TimeExplodeTimes = gameFlowManagerData.TimeExplodeTimes;
        TimeSafeTimes = gameFlowManagerData.TimeSafeTimes;
        PlaceTimes = gameFlowManagerData.PlaceTimes;
        DestroyTimes = gameFlowManagerData.DestroyTimes;
        GrowTimes = gameFlowManagerData.GrowTimes;
        HarvestTimes = gameFlowManagerData.HarvestTimes;
        YearBeginTimes = gameFlowManagerData.YearBeginTimes;
        YearEndTimes = gameFlowManagerData.YearEndTimes;

        Disaster = gameFlowManagerData.Disaster;
        isDisasterYear = gameFlowManagerData.isDisasterYear;
        isBoss = gameFlowManagerData.isBoss;
        if (ES3.Load<MapNodeType>("LastNodeType", evt.path) == MapNodeType.Normal)
        {
            isBoss = false;
        }
        WholeGameKPIMultiplier = gameFlowManagerData.WholeGameKPIMultiplier;
        WholeGameKPIDisasterMultiplier = gameFlowManagerData.WholeGameKPIDisasterMultiplier;
        int timeAwardNum = TimeScaleDisplay.AllTimeScaleAwards.Length;
        for (int i = 0; i < timeAwardNum; i++)
        {
            TimeScaleDisplay.AllTimeScaleAwards[i].SetState(gameFlowManagerData.TimeScaleAward_IsUpgrade[i]);
            if (gameFlowManagerData.TimeScaleAward_ForbiddenRound[i] > 0)
            {
                TimeScaleDisplay.AllTimeScaleAwards[i].Forbid(gameFlowManagerData.TimeScaleAward_ForbiddenRound[i], "Round");
            }
            else if (gameFlowManagerData.TimeScaleAward_ForbiddenYear[i] > 0)
            {
                TimeScaleDisplay.AllTimeScaleAwards[i].Forbid(gameFlowManagerData.TimeScaleAward_ForbiddenYear[i], "Year");
            }

        }
        if (isBoss && evt.isConclusion)
        {
            GameStage--;
        }
        if (isBoss)
        {
            // BossBase乘以3
            BaseKPI = GetBaseKPI(GameStage, NowStageYear) * 3;
        }
        else if (PassedYears > 0)
        {
            BaseKPI = GetBaseKPI(GameStage, NowStageYear);
        }

        if (isBoss && evt.isConclusion)
        {
            GameStage++;
        }
        UI_KPIDisplay.LoadMoney(Money);
        UpdateHealthView();
        Debug.Log("[Load] 全局数据读取完成！");
    }

    #endregion
    #region 测试接口
    public int Test_TempHealthLimit = 0;
    public bool Test_ChangeHealth = false;
    [Button("测试设置生命上限")]
    public void TestSetHealthLimit()
    {
        TempSetHealthLimit(Test_TempHealthLimit, "Test", Test_ChangeHealth);
    }
    #endregion
}
