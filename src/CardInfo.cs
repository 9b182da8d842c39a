/*
 * Holds one card's table data and run-time state, and turns its effect text into parsed structures
 * and display text. Numeric stats are kept as a base field plus a Temp modifier, and are read
 * through properties that clamp or combine the two. The effect string has the form
 * Trigger<behaviour><behaviour>#Trigger<...>. It is parsed into EffectInfo and BehaviourInfo
 * records, and its digit runs become EffectParameters. The description template has its entry
 * words bolded and its {key} placeholders filled from those values, colored against origin values.
 * Init, Rebuild, ResetLocalization and CopyData rerun this pipeline with entry analysis before
 * effect parsing and the description rebuilt last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using static Common.CommonFunc;


[Serializable]
public class CardInfo
{
    [Tooltip("名称")]
    public string Name;
    [Tooltip("编号")]
    public string ID;
    [Tooltip("类型")]
    public string Category;
    /// <summary>
    /// Base time label; TimeLabel adds TempTimeLabel on read, so the setter below writes only this
    /// field and temporary changes survive a set.
    /// </summary>
    public int _timeLabel;          //时间标签，用于处理计时器相关
    /// <summary>
    /// Reads 0 whenever EffectString holds (Foresee); otherwise it is the base plus the temp,
    /// floored at 0, e.g. 3 + (-5) reads 0.
    /// </summary>
    [Tooltip("时间标签")]
    public int TimeLabel
    {
        get
        {
            if (EffectString.Contains("(Foresee)"))
            {
                return 0;
            }
            return Mathf.Max(_timeLabel + TempTimeLabel, 0);
        }
        set => _timeLabel = value;
    }
    [Tooltip("等级")]
    public int Level;
    [Tooltip("种类")]
    public string Type;
    [Tooltip("流派")]
    public string Combo;
    [Tooltip("职业")]
    public string Character;
    [Tooltip("是否失效")]
    public int Disable;
    [Tooltip("荆棘缠绕（加法）")]
    public int _thorns;
    public int TempThorns;
    /// <summary>
    /// Base plus TempThorns clamped to 0 or 1, so two stacked sources still read 1 and a negative
    /// temp can cancel the base.
    /// </summary>
    public int Thorns
    {
        get => Mathf.Clamp(_thorns + TempThorns, 0, 1);
        set => _thorns = value;
    }
    [Tooltip("生长周期-植物ONLY")]
    public int _growPeriod;        //种植物专用
    public int TempGrowPeriod;
    /// <summary>
    /// Clamped to at least 1: base 2 with TempGrowPeriod -3 reads 1.
    /// </summary>
    public int GrowPeriod
    {
        get => Mathf.Clamp(_growPeriod + TempGrowPeriod, 1, int.MaxValue);
        set => _growPeriod = value;
    }
    [Tooltip("生长系数（加法）")]
    public int _growMultiplier;      //种植物专用
    public int TempGrowMultiplier;
    /// <summary>
    /// Unclamped sum, so it can read zero or negative.
    /// </summary>
    public int GrowMultiplier
    {
        get => _growMultiplier + TempGrowMultiplier;
        set => _growMultiplier = value;
    }
    [Tooltip("收成收益-植物ONLY")]
    public int _harvestIncome;      //种植物专用
    /// <summary>
    /// Baseline captured by Init, Rebuild, ResetLocalization and CopyData; {HarvestIncome} is
    /// colored by comparing against it.
    /// </summary>
    private int originHarvestIncome;
    /// <summary>
    /// Adds in long so int.MaxValue plus a positive temp does not wrap; the sum is clamped to
    /// 0..int.MaxValue, e.g. 10 + (-15) reads 0.
    /// </summary>
    public int HarvestIncome
    {
        get
        {
            var val = (long)_harvestIncome + TempHarvestIncome;
            if (val < 0) return 0;
            else if (val > int.MaxValue) return int.MaxValue;
            else return (int)val;
        }
        set
        {
            if (value > int.MaxValue) _harvestIncome = int.MaxValue;
            else _harvestIncome = value;
        }
    }
    [Tooltip("效果描述")]
    public string EffectDescription;
    /// <summary>
    /// Source text for the rendered description: Init copies EffectDescription here, AnalyseEntry
    /// bolds entry words in it, and RebuildEffectDescription fills its placeholders into
    /// EffectDescription.
    /// </summary>
    public string TemplateEffectDescription;
    [Tooltip("简介")]
    public string Introduction;
    [Tooltip("是否可以从卡包开出")]
    public int CanGainByPack;
    [Tooltip("特殊数值 可增长收益等")]
    public int SpecialVal;          //数值 可增长收益等
    [Tooltip("统计值，通常用于主动统计次数，不会受到Trigger生效次数的影响，无法在表格预设，默认为0")]
    public int CountVal;           //统计值，通常用于主动统计次数，不会受到Trigger生效次数的影响，无法在表格预设，默认为0
    [Tooltip("记录值，通常用于灾年标记或影响标记")]
    public int LabelVal;           //记录值
    /// <summary>
    /// Baseline for coloring {SpecialVal}, set by Init and CopyData.
    /// </summary>
    private int originSpecialVal;
    /// <summary>
    /// These flags test EffectString for parenthesized markers, so they change as soon as
    /// EffectString is regenerated.
    /// </summary>
    public bool NeedConsumed => EffectString.Contains("(Consume)");
    public bool CannotPlay => EffectString.Contains("(CannotPlay)");
    public bool CannotDestroy => EffectString.Contains("(CannotDestroy)");
    public bool CannotSell => EffectString.Contains("(CannotSell)");
    public bool IsOriginCard => DataManager.instance.OriginDeckData.IsOriginCard(ID);
    public bool CannotMove => EffectString.Contains("(CannotMove)");
    public bool BackBag => EffectString.Contains("(BackBag)");           //打出后返回背包
    /// <summary>
    /// Also true for an Item whose TimeLabel reads 0, which includes a base plus temp that was
    /// clamped up from a negative sum.
    /// </summary>
    public bool Foresee => EffectString.Contains("(Foresee)") || (Category == "Item" && TimeLabel == 0);
    public bool AutoPlay => Category == "Derivative";
    [Tooltip("效果")]
    public string EffectString;
    /// <summary>
    /// Effect text whose digit runs are slots for EffectParameters; RebuildStringWithNumbers
    /// regenerates EffectString from it.
    /// </summary>
    public string TemplateEffectString;
    /// <summary>
    /// One value per digit run of EffectString, in order, filled by ExtractEffectPar; description
    /// placeholder {1} reads index 0.
    /// </summary>
    [Tooltip("效果参数")]
    public List<int> EffectParameters;
    /// <summary>
    /// Values at extraction time, used to color changed parameters; ProcessKey reads the same index
    /// here, so this list must be at least as long as EffectParameters.
    /// </summary>
    [Tooltip("初始效果参数")]
    public List<int> OriginEffectParameters;
    public List<EffectInfo> EffectInfo; //符合DM_Info定义的数据

    /// <summary>
    /// Positions in the entry name list plus one, stored as strings, filled by AnalyseEntry without
    /// duplicates.
    /// </summary>
    public List<string> EntryIDs = new List<string>();

    /// <summary>
    /// Consumed spells are worth 1; otherwise the price is looked up at Level - 1, so Level must be
    /// 1 or more and within the price table.
    /// </summary>
    public int SellPrice //售价
    {
        get
        {
            if (Category == "Spell" && NeedConsumed) return 1;
            if (Category == "Derivative") return DataManager.instance.SellParameter.BaseDerivativePrices[Level - 1];
            else return DataManager.instance.SellParameter.BasePrices[Level - 1];
        }
    }

    /// <summary>
    /// Negative results are codes checked in this order: -1 unsellable, -2 origin card outside
    /// endless mode, -3 name containing the curse sprite; a card that is both unsellable and cursed
    /// therefore gets -1.
    /// </summary>
    public int sellPriceInGame
    {
        get
        {
            if (CannotSell) return -1;                                                      //判定无法出售
            if (IsOriginCard && !GameFlowManager.instance.isEndlessMode) return -2;     //判定为初始卡
            if (Name.Contains("<sprite=2>")) return -3;                                      //判定为诅咒卡
            if (Category == "Derivative") return DataManager.instance.SellParameter.BaseDerivativePrices[Level - 1];
            if (Category == "Spell" && NeedConsumed) return 1;
            return DataManager.instance.SellParameter.BasePrices[Level - 1];
        }
    }
    public int Growth;                  //生长进度 与生长周期等级配合
    public int PlacedCounter;           //放置状态计数器 影响种植物的收益等

    public int HarvestCounter;          //植物收获计数器 用于记录植物收获次数 便于确定其他植物的生长数值
    public int TempHarvestIncome;       //临时收益 用以数值的来源展示
    
    public int TempTimeLabel;           //临时时间标签
    private string numberPlusStr = "#005B10";
    private string numberSubStr = "#982424";
    /// <summary>
    /// Buffer reused by every Colorize call.
    /// </summary>
    private StringBuilder _sb = new StringBuilder(32);

    #region KPI

    /// <summary>
    /// Set by AnalyseHealthCost and read by GetHealthCost to choose which value is the cost.
    /// </summary>
    public HealthCostType healthCostType;
    public int HealthCostNum;
    
    //标记特定植物
    public bool isMushroom;
    public bool isRaindrop;
    public bool isRice;
    public bool isRiceField;

    //储存原始对应的效果执行次数
    public int DrawTimes;
    public int PlayTimes;
    public int ConsumeTimes;
    public int RoundEndTimes;
    public int RoundBeginTimes;
    public int TimeExplodeTimes;
    public int TimeSafeTimes;
    public int PlaceTimes;
    public int DestroyTimes;
    public int GrowTimes;
    public int HarvestTimes;
    public int YearBeginTimes;
    public int YearEndTimes;

    public int Index1;  //1层坐标
    public int Index2;  //2层坐标
    public CardPos Pos;//位置

    //一些显示上的操作
    public bool needUpdate;     //需要更新
    public bool harvestMax;     //收获是否已经到达最大收益
    #endregion

    /// <summary>
    /// Parameterless construction still starts every effect counter at 1.
    /// </summary>
    public CardInfo()
    {
        InitEffectTimes();
    }

    /// <summary>
    /// MemberwiseClone copies value fields and string references. The four lists are then replaced
    /// by fresh copies, with EffectInfo copied element by element through EffectInfo.DeepClone, so
    /// edits to the clone's parameters or behaviours leave this card unchanged. Other reference
    /// fields stay shared.
    /// </summary>
    public CardInfo DeepClone()
    {
        // 先浅拷贝：值类型 + string + 引用占位
        CardInfo clone = (CardInfo)this.MemberwiseClone();

        // ---------- 1. 深拷贝 List<int> ----------
        if (this.EffectParameters != null)
            clone.EffectParameters = new List<int>(this.EffectParameters);
        else
            clone.EffectParameters = null;

        if (this.OriginEffectParameters != null)
            clone.OriginEffectParameters = new List<int>(this.OriginEffectParameters);
        else
            clone.OriginEffectParameters = null;

        // ---------- 2. 深拷贝 List<EffectInfo>，并继续递归拷贝 EffectInfo 内部的列表 ----------
        if (this.EffectInfo != null)
        {
            clone.EffectInfo = new List<EffectInfo>(this.EffectInfo.Count);
            foreach (EffectInfo item in this.EffectInfo)
            {
                clone.EffectInfo.Add(item.DeepClone());   // 使用 EffectInfo 自己的深拷贝
            }
        }
        else
        {
            clone.EffectInfo = null;
        }

        // ---------- 3. 深拷贝 List<string> ----------
        if (this.EntryIDs != null)
            clone.EntryIDs = new List<string>(this.EntryIDs);
        else
            clone.EntryIDs = null;
        return clone;
    }

    /// <summary>
    /// Writes through the property setters, so timelable, growPeriod and harvestIncome land in the
    /// base fields while the temps stay 0. InitEffectTimes runs last, so its values for the
    /// counters and the GrowMultiplier base are the ones kept.
    /// </summary>
    public CardInfo(
        string name,
        string id,
        string category,
        int timelable,
        int level,
        string type,
        string combo,
        int growPeriod,
        int harvestIncome,
        string effectDescription,
        string introduction,
        int canGainByPack,
        string effect = "",
        int specialVal = 0
    )
    {
        this.Name = name;
        this.ID = id;
        this.Category = category;
        this.TimeLabel = timelable;
        this.Level = level;
        this.Type = type;
        this.Combo = combo;
        this.GrowPeriod = growPeriod;
        this.HarvestIncome = harvestIncome;
        this.EffectDescription = effectDescription;
        this.Introduction = introduction;
        this.CanGainByPack = canGainByPack;
        this.SpecialVal = specialVal;
        this.CountVal = 0;
        this.EffectString = effect;
        this.EffectInfo = new List<EffectInfo>();
        this.Growth = 0;
        this.GrowMultiplier = 1;
        this.PlacedCounter = 0; // 初始化计数器
        this.TempHarvestIncome = 0;
        this.DrawTimes = 1;
        this.PlayTimes = 1;
        this.ConsumeTimes = 1;
        this.RoundEndTimes = 1;
        this.RoundBeginTimes = 1;
        this.TimeExplodeTimes = 1;
        this.TimeSafeTimes = 1;
        this.PlaceTimes = 1;
        this.DestroyTimes = 1;
        this.GrowTimes = 1;
        this.HarvestTimes = 1;
        InitEffectTimes();
    }
    
    /// <summary>
    /// Classifies where a health cost comes from by looking for a "Global,Health,-" clause,
    /// ignoring spaces and case; e.g. "Global,Health,-GetDataInt(SelfCard:SpecialVal)" yields
    /// SpecialVal. This method yields only None, SpecialVal, TimeLabel or EffectPar1.
    /// </summary>
    public void AnalyseHealthCost(string effectString)
    {
        if (string.IsNullOrEmpty(effectString)) return;

        var str = effectString.Replace(" ", "");              // 去空格
        const string fixedPart = "Global,Health,-";

        // 1. 找固定前缀
        int start = str.IndexOf(fixedPart, StringComparison.OrdinalIgnoreCase);
        if (start == -1)
        {
            healthCostType = HealthCostType.None;
            return;
        }

        // 2. 截取 '-' 后面的全部内容
        string expression = str.Substring(start + fixedPart.Length);
        
        if (expression.StartsWith("GetDataInt(SelfCard:SpecialVal", StringComparison.OrdinalIgnoreCase))
        {
            healthCostType = HealthCostType.SpecialVal;
            return;
        }
        if (expression.StartsWith("GetDataInt(SelfCard:TimeLabel", StringComparison.OrdinalIgnoreCase))
        {
            healthCostType = HealthCostType.TimeLabel;
            return;
        }
        // Any other expression after the minus, such as a plain number, is treated as the first
        // effect parameter.
        healthCostType = HealthCostType.EffectPar1;
    }


    /// <summary>
    /// Multiplies the chosen base cost by the total play count. Example: PlayTimes 1, global
    /// PlayTimes 2, NextSpellPlayTimesPlus 1 give 3 plays; a SpecialVal of 4 then costs 12.
    /// </summary>
    public int GetHealthCost()
    {
        int healthCost = 0;
        int playTimes = PlayTimes * GameFlowManager.instance.PlayTimes
                        + BuffManager.instance.NextSpellPlayTimesPlus;
        switch (healthCostType)
        {
            case HealthCostType.None:
                healthCost = 0;
                break;
                case HealthCostType.SpecialVal:
                healthCost = SpecialVal;
                break;
            case HealthCostType.TimeLabel:
                healthCost = TimeLabel;
                break;
            case HealthCostType.EffectPar1:
                // Requires EffectParameters to hold at least one value.
                healthCost = EffectParameters[0];
                break;
            case HealthCostType.ConstantValue:
                healthCost = HealthCostNum;
                break;
            default:
                healthCost = 0;
                break;
        }

        return healthCost * playTimes;
    }
    
    /// <summary>
    /// Captures the templates and baselines first, because AnalyseEntry rewrites
    /// TemplateEffectDescription and AnalyseEffect strips spaces from EffectString. It then parses,
    /// resets the counters and renders. EffectParameters is not extracted here and must already be
    /// filled for {n} placeholders to show values.
    /// </summary>
    public void Init()
    {
        TemplateEffectDescription = EffectDescription;
        TemplateEffectString = EffectString;
        originHarvestIncome = HarvestIncome;
        originSpecialVal = SpecialVal;
        AnalyseEntry();
        AnalyseEffect();
        InitEffectTimes();
        // Set after InitEffectTimes, which would otherwise put HarvestTimes back to 1.
        if (TemplateEffectString.Contains("(DoubleHarvest)")) HarvestTimes = 2;
        // Plant marker flags come from substrings of the card name; the rice flag excludes names
        // that also match the rice-field substring.
        isMushroom = (Type == "Plant" && Name.Contains("蘑菇"));
        isRaindrop = (Type == "Plant" && Name.Contains("雨露"));
        isRice = (Type == "Plant" && Name.Contains("稻子") && !Name.Contains("稻田"));
        isRiceField = (Type == "Plant" && Name.Contains("稻田"));      //没有稻子普通版 无需判断名称是否相等
        RebuildEffectDescription();
    }

    /// <summary>
    /// Takes the newly localized EffectDescription as the template but keeps TemplateEffectString.
    /// ExtractEffectPar refills both parameter lists from the current EffectString, so the numbers
    /// now in it become the new origins and render uncolored.
    /// </summary>
    public void ResetLocalization()
    {
        TemplateEffectDescription = EffectDescription;
        originHarvestIncome = HarvestIncome;
        AnalyseEntry();
        AnalyseEffect();
        InitEffectTimes();
        if (TemplateEffectString.Contains("(DoubleHarvest)")) HarvestTimes = 2;
        ExtractEffectPar();
        RebuildEffectDescription();
    }

    /// <summary>
    /// Same pipeline as ResetLocalization, but it keeps the existing TemplateEffectDescription. The
    /// current HarvestIncome becomes the baseline, so it renders uncolored afterwards.
    /// </summary>
    public void Rebuild()
    {
        originHarvestIncome = HarvestIncome;                //还原至模板数值
        AnalyseEntry();
        AnalyseEffect();
        InitEffectTimes();                                  //还原效果计数
        if (TemplateEffectString.Contains("(DoubleHarvest)")) HarvestTimes = 2;
        ExtractEffectPar();
        RebuildEffectDescription();
    }

    //将A#B#C#D转化为一个包含TagPacks的结构 A作为Trigger存在 B C D作为<Condition, Result>对，储存至TagPacks
    public void AnalyseEffect()
    {
        //去除所有空格
        EffectString = EffectString.Replace(" ", "");

        //首先先以‘#’将特殊Tag隔开
        string[] packs = EffectString.Split('#');

        //初始化TagPacks
        EffectInfo = new List<EffectInfo>();

        //开始解析每一个TAG
        foreach (string tagged in packs)
        {
            // Empty packs come from leading, trailing or doubled '#'.
            if (string.IsNullOrEmpty(tagged))
                continue;

            // ① 找到第一个 '<' 的下标
            int firstLt = tagged.IndexOf('<');
            // A pack with no '<' is dropped entirely rather than added as a trigger with no
            // behaviours.
            if (firstLt == -1)
            {
                Console.WriteLine("格式错误：找不到 '<'");
                continue;
            }

            // ② Trigger
            string prefix = tagged.Substring(0, firstLt);
            // Text before the first '<' is the trigger, e.g. "Play" in "Play<A><B>".
            var info = new EffectInfo(prefix);

            // ③ 主循环：从 firstLt 开始逐段解析
            int pos = firstLt + 1;                         // 跳过第一个 '<'
            // The index passed is that of the '<' itself; the result is the index of the closing
            // '>' for that segment, and -1 ends the loop.
            int gtIndex = FindMatchingBracket(tagged, pos - 1, '<', '>');

            while (gtIndex != -1)
            {
                // 得到 Behaviour 原始文本
                string behaviourStr = tagged.Substring(pos, gtIndex - pos);
                var behaviour = ParseBehaviour(behaviourStr);       // 真正干活
                info.Behaviours.Add(behaviour);

                // ④ 预取下一段的左括号，同时判空
                pos = gtIndex + 2;                 // 跳过刚才的 '>' 再 + 1
                gtIndex = FindMatchingBracket(tagged, pos - 1, '<', '>');
            }

            EffectInfo.Add(info);
        }

        // Runs on the space-free string so spacing inside the health clause does not matter.
        AnalyseHealthCost(EffectString);
    }

    //提取效果数字
    public void ExtractEffectPar()
    {
        // 使用正则表达式提取数字
        MatchCollection matches = Regex.Matches(EffectString, @"\d+");
        // Every digit run counts, wherever it appears: "Add<Gold,12>#End<3>" makes both lists [12,
        // 3]. Both lists must already exist, and the origins are overwritten too, so earlier
        // changes no longer render as colored.
        EffectParameters.Clear();
        OriginEffectParameters.Clear();
        foreach (Match match in matches)
        {
            EffectParameters.Add(int.Parse(match.Value));
            OriginEffectParameters.Add(int.Parse(match.Value));
        }
    }

    //初始化效果次数
    public void InitEffectTimes()
    {
        // Writes the GrowMultiplier base to 0 through the setter; TempGrowMultiplier is left as it
        // is.
        GrowMultiplier = 0;
        DrawTimes = 1; ;
        PlayTimes = 1; ;
        ConsumeTimes = 1;
        RoundEndTimes = 1;
        RoundBeginTimes = 1;
        TimeSafeTimes = 1;
        TimeExplodeTimes = 1;
        PlaceTimes = 1;
        DestroyTimes = 1;
        GrowTimes = 1;
        HarvestTimes = 1;
        YearBeginTimes = 1;
        YearEndTimes = 1;
        YearBeginTimes = 1;
        YearEndTimes = 1;
        //此外 放置状态计数器不能在此处进行重置
    }

    //拷贝数据 所有数据类型皆为值拷贝
    public void CopyData(CardInfo goal)
    {
        // Base fields are copied rather than the clamped properties, so the temporary modifiers
        // stay separate on this card.
        Name = goal.Name;
        ID = goal.ID;
        Category = goal.Category;
        _timeLabel = goal._timeLabel;
        TempTimeLabel = goal.TempTimeLabel;
        Level = goal.Level;
        Type = goal.Type;
        Combo = goal.Combo;
        _growPeriod = goal._growPeriod;
        TempGrowPeriod = goal.TempGrowPeriod;
        _growMultiplier = goal._growMultiplier;
        TempGrowMultiplier = goal.TempGrowMultiplier;
        _harvestIncome = goal._harvestIncome;
        TempHarvestIncome = goal.TempHarvestIncome;
        EffectDescription = goal.EffectDescription;
        Introduction = goal.Introduction;
        CanGainByPack = goal.CanGainByPack;
        SpecialVal = goal.SpecialVal;
        CountVal = goal.CountVal;
        LabelVal = goal.LabelVal;
        EffectString = goal.EffectString;
        // Shared with goal only briefly; AnalyseEffect below replaces it with a newly parsed list.
        EffectInfo = goal.EffectInfo;
        Growth = goal.Growth;
        PlacedCounter = goal.PlacedCounter;
        HarvestCounter = goal.HarvestCounter;
        DrawTimes = goal.DrawTimes;
        PlayTimes = goal.PlayTimes;
        ConsumeTimes = goal.ConsumeTimes;
        RoundEndTimes = goal.RoundEndTimes;
        RoundBeginTimes = goal.RoundBeginTimes;
        TimeExplodeTimes = goal.TimeExplodeTimes;
        PlaceTimes = goal.PlaceTimes;
        DestroyTimes = goal.DestroyTimes;
        GrowTimes = goal.GrowTimes;
        HarvestTimes = goal.HarvestTimes;
        YearBeginTimes = goal.YearBeginTimes;
        YearEndTimes = goal.YearEndTimes;
        _thorns = goal._thorns;
        TempThorns = goal.TempThorns;
        TemplateEffectDescription = goal.TemplateEffectDescription;
        TemplateEffectString = goal.TemplateEffectString;
        originHarvestIncome = goal.originHarvestIncome;
        originSpecialVal = goal.originSpecialVal;
        isMushroom = goal.isMushroom;
        isRaindrop = goal.isRaindrop;
        isRice = goal.isRice;
        isRiceField = goal.isRiceField;
        // EffectParameters are not copied: ExtractEffectPar rebuilds both lists from the copied
        // EffectString, so the copy's parameters are exactly the numbers in that string, all equal
        // to their origins.
        AnalyseEntry();
        AnalyseEffect();
        ExtractEffectPar();
        RebuildEffectDescription();
    }
    
    /// <summary>
    /// Returns the first behaviour condition, in effect order and then behaviour order, that
    /// contains "Chosen"; returns an empty string when none does.
    /// </summary>
    public string GetChosenIF()
    {
        foreach (var effect in EffectInfo)
        {
            foreach (var behaviour in effect.Behaviours)
            {
                var iff = behaviour.If;
                if (iff != null && iff.Contains("Chosen")) return iff;
            }
        }

        return "";
    }

    /// <summary>
    /// Only the temporary time label is cleared; the other Temp fields keep their values.
    /// </summary>
    public void ClearTemp()
    {
        TempTimeLabel = 0;
    }

    private void RebuildStringWithNumbers()
    {
        // Digit runs of TemplateEffectString are replaced by EffectParameters in order. Template
        // "Gain<Gold,3>,<Food,5>" with [4, 5] becomes "Gain<Gold,4>,<Food,5>".
        int numberIndex = 0;

        // 使用正则表达式匹配所有数字部分
        string result = Regex.Replace(TemplateEffectString, @"\d+", match =>
        {
            if (numberIndex < EffectParameters.Count)
            {
                return EffectParameters[numberIndex++].ToString();
            }
            return "0"; // 数字数量超出参数列表长度时，以 0 代替
        });

        //重构了效果和效果描述
        this.EffectString = result;
        // The description is rebuilt and the effect reparsed, so EffectInfo and the health cost
        // type follow the new numbers.
        RebuildEffectDescription();
        AnalyseEffect();
    }

    
    /// 分析词条并缓存id
    /// 把 {} 区域之外出现的词条加粗，并记录其 ID
    private void AnalyseEntry()
    {
        EntryIDs.Clear();
        // The ID recorded for a match is its position in DataManager's entry name list plus one.
        Regex regex = new Regex(DataManager.instance.GetEntryPattern());
        List<string> entryNames = DataManager.instance.GetEntryNames();
        StringBuilder sb = new StringBuilder();

        // A flag rather than a depth count: the first '}' ends the protected region, so
        // placeholders like {1} are never bolded.
        bool insideBraces = false;
        for (int i = 0; i < TemplateEffectDescription.Length; i++)
        {
            // 1. 进出 {} 计数
            if (TemplateEffectDescription[i] == '{')
            {
                insideBraces = true;
                sb.Append(TemplateEffectDescription[i]);
                continue;
            }

            if (TemplateEffectDescription[i] == '}')
            {
                insideBraces = false;
                sb.Append(TemplateEffectDescription[i]);
                continue;
            }

            // 2. 不在 {} 内部才替换
            if (!insideBraces)
            {
                // Match searches forward from i, so requiring m.Index == i accepts only a match
                // that starts exactly here; text before a later match is still copied one
                // character at a time.
                Match m = regex.Match(TemplateEffectDescription, i);
                if (m.Success && m.Index == i)
                {
                    string raw = m.Value;                              // 原文
                    string sensitive = raw;
                    // Words made only of ASCII letters get a capital first letter before lookup,
                    // e.g. "harvest" looks up "Harvest"; the emitted text keeps the original case.
                    if (raw.All(c => c < 128 && char.IsLetter(c)))     // 全英文入比较
                        sensitive = FirstCharToUpper(sensitive);         // 只临时改大小写

                    // IndexOf gives -1 for an unknown word, so its ID is "0", which is never
                    // stored.
                    string id = (entryNames.IndexOf(sensitive) + 1).ToString();

                    if (id != "0" && !EntryIDs.Contains(id))
                        EntryIDs.Add(id);

                    // Sprite tags are emitted as they are, without bold.
                    if (raw.Contains("<sprite="))
                        sb.Append(raw);
                    else
                        sb.Append($"<b>{raw}</b>");
                    // Minus one because the loop's i++ steps past the last matched character.
                    i+=raw.Length - 1;   // 跳过全部已匹配字符
                    continue;
                }
            }

            sb.Append(TemplateEffectDescription[i]);
        }
        // Cursed names and Nest type cards get fixed entry IDs even when no word in the text
        // matches.
        if (Name.Contains("<sprite=2>"))
            if (!EntryIDs.Contains("20"))EntryIDs.Add("20");                        //手动添加诅咒图标
        if(Type == "Nest")
            if (!EntryIDs.Contains("21"))EntryIDs.Add("21");                       //手动添加固有标签
        
        // The result replaces the template that RebuildEffectDescription reads.
        TemplateEffectDescription = sb.ToString();
    }


    /// <summary>
    /// 根据模板生成真正的效果描述：  
    /// 1. 遇到 '[' 先换行再保留  
    /// 2. 把 {1}{2}… 及 {HarvestIncome} 等占位符换成对应数值  
    /// 3. 去掉 '|' 字符  
    /// </summary>
    public void RebuildEffectDescription()
    {
        string input = TemplateEffectDescription;

        // 预分配容量，避免 2 次扩容（粗略估 input.Length*2）
        var sb = new StringBuilder(input.Length * 2);

        int len = input.Length;
        for (int i = 0; i < len; i++)
        {
            char ch = input[i];

            // -----------------------------------
            // 1. 遇到 '[' ：换行后直接保留
            if (ch == '[')
            {
                sb.Append('\n');
                sb.Append(ch);
                continue;
            }

            // -----------------------------------
            // 2. 遇到 '{' ：开始吃掉后面的占位符
            if (ch == '{')
            {
                /* ---- 先删除光标前的数字序列 ---- */
                int deleteNumStart = sb.Length - 1;
                // Digits directly before a placeholder are a literal default in the template and
                // are removed: "gain 3{1}" with EffectParameters[0] = 5 renders "gain 5".
                while (deleteNumStart >= 0 && char.IsDigit(sb[deleteNumStart]))
                    deleteNumStart--;
                if (deleteNumStart < sb.Length - 1)
                    sb.Length = deleteNumStart + 1;

                int closeIdx = -1;
                // The first '}' after the '{' closes it; braces do not nest.
                for (int j = i + 1; j < len; j++)
                    if (input[j] == '}') { closeIdx = j; break; }

                if (closeIdx == -1)          // 没有配对右大括号 · 忠实保留
                {
                    sb.Append(ch);
                    continue;
                }

                ReadOnlySpan<char> key = input.AsSpan(i + 1, closeIdx - i - 1);
                // The span excludes both braces, so "{HarvestIncome}" passes "HarvestIncome".
                sb.Append(ProcessKey(key));

                i = closeIdx;                // 跳过整段
                continue;
            }

            // -----------------------------------
            // 3. 遇到 '|' ：直接丢弃
            if (ch == '|')
                continue;

            // -----------------------------------
            // 4. 普通字符：原样追加
            sb.Append(ch);
        }

        EffectDescription = sb.ToString();   // 最终字符串
    }

    /// <summary>
    /// 把 ReadOnlySpan<char> 形式的 key 转成替换文本
    /// </summary>
    private string ProcessKey(ReadOnlySpan<char> key)
    {
        // 2-1 纯数字
        if (TryParseInt(key, out int idx))
        {
            // Placeholders are 1-based: {2} reads EffectParameters[1], while {0} or an index past
            // the end renders "0".
            idx -= 1;
            if (idx >= 0 && idx < EffectParameters.Count)
                return Colorize(EffectParameters[idx], OriginEffectParameters[idx]);
            return "0";
        }

        // 2-2 HarvestIncome
        if (key.SequenceEqual("HarvestIncome"))
            return Colorize(HarvestIncome, originHarvestIncome);

        // SpecialVal
        if (key.SequenceEqual("SpecialVal"))
            return Colorize(SpecialVal, originSpecialVal);
        
        // LabelVal
        if (key.SequenceEqual("LabelVal")) return Colorize(LabelVal, 0);

        // CountVal
        if (key.SequenceEqual("CountVal")) return CountVal.ToString();

        // 2-3 特殊前缀
        return HandleSpecialKey(key.ToString());
    }

    /// <summary>
    /// 把 ReadOnlySpan<char> → int，纯数字返回 true
    /// </summary>
    private static bool TryParseInt(ReadOnlySpan<char> span, out int value)
    {
        value = 0;
        // An empty span is not a number, and any sign, space or other character fails too, so "-1"
        // falls through to the named-key checks.
        if (span.Length == 0) return false;

        int tmp = 0;
        for (int i = 0; i < span.Length; i++)
        {
            char c = span[i];
            if (c < '0' || c > '9') return false;
            tmp = tmp * 10 + (c - '0');
        }

        value = tmp;
        return true;
    }

    /// <summary>
    /// A key like "CountVal:5" renders the remaining amount, 5 minus CountVal, e.g. 3 when CountVal
    /// is 2, and it can go negative. The text after ':' must parse as an int or int.Parse throws.
    /// </summary>
    private string HandleSpecialKey(string key)
    {
        if (key.StartsWith("CountVal:"))
        {
            var parts = key.Split(':');
            return (int.Parse(parts[1]) - CountVal).ToString();
        }
        if (key.StartsWith("SpecialVal:"))
        {
            var parts = key.Split(':');
            return (int.Parse(parts[1]) - SpecialVal).ToString();
        }

        return "0";
    }
    
    /// <summary>
    /// An unchanged value renders as plain text. A value above origin is wrapped in numberPlusStr
    /// and one below in numberSubStr, inside a bold rich-text color tag. The shared buffer is
    /// cleared first and copied out by ToString before returning.
    /// </summary>
    private string Colorize(int now, int origin)
    {
        _sb.Clear();                       // 每次迭代都先清空

        if (now == origin) return now.ToString();

        string color = now > origin ? numberPlusStr : numberSubStr;
        _sb.Append("<color=");
        _sb.Append(color);
        _sb.Append("><b>");
        _sb.Append(now);
        _sb.Append("</b></color>");

        return _sb.ToString();
    }
    
    public void ChangeEffectPar(int index, float goal, bool isSet = false, bool isMultiply = false)
    {
        // isMultiply takes precedence over isSet when both are true. Multiply mode with goal 2 on
        // a parameter of 3 stores RoundToInt(6).
        if (!isSet && !isMultiply)
            EffectParameters[index] += RoundToInt(goal);//加法模式
        else if (isMultiply)
            EffectParameters[index] = RoundToInt(goal * EffectParameters[index]);  //乘法模式
        else
            EffectParameters[index] = RoundToInt(goal);   //赋值模式
        // Every change regenerates EffectString, the description and the parsed effects, so index
        // must be valid for EffectParameters.
        RebuildStringWithNumbers();
    }

    public string GetCountBackStr()
    {
        // Reads the template rather than the rendered text, so it returns a raw key, e.g.
        // "CountVal:5" from "[{CountVal:5} left]".
        ReadOnlySpan<char> span = TemplateEffectDescription.AsSpan();

        char keyBracket = GameManager.instance.LocaleIndex switch
        {
            1 => '(',   // 中文
            2 => '[',   // 英文
            3 => '[',   // 日文
            _ => '['    // 默认
        };
        // Repeats the switch for locale 1 and for 2 or higher; locale 0 or below keeps the switch
        // default '['.
        if ((GameManager.instance.LocaleIndex) == 1)
        {
            //用小括号
            keyBracket = '(';
        }else if (GameManager.instance.LocaleIndex >= 2)
        {
            //用中括号
            keyBracket = '[';
        }
        // Only the first '{...}' after the first key bracket is used; the result is empty if the
        // bracket or either brace is missing.
        int bracket = span.IndexOf(keyBracket);
        if (bracket < 0) return "";          // 没有 CountBack

        int braceOpen = span.Slice(bracket).IndexOf('{');
        if (braceOpen < 0) return "";
        braceOpen += bracket;

        int braceClose = span.Slice(braceOpen + 1).IndexOf('}');
        if (braceClose < 0) return "";
        braceClose += braceOpen + 1;

        return new string(span.Slice(braceOpen + 1, braceClose - braceOpen - 1));
    }

    /// <summary>
    /// Single-index placement, as used for the bag view; Index2 keeps its previous value.
    /// </summary>
    public void SetPos(CardPos pos, int index)
    {
        this.Pos = pos;
        this.Index1 = index;
        
    }
    /// <summary>
    /// Land placement uses both coordinates.
    /// </summary>
    public void SetPos(CardPos pos, Vector2Int coordinate)
    {
        this.Pos = pos;
        this.Index1 = coordinate.x;
        this.Index2 = coordinate.y;
    }

    public void SetNeedUpdate(bool need)
    {
        needUpdate = need;
    }
    /// <summary>
    /// Land refreshes by (Index1, Index2), bag by Index1, and hand only sets needUpdate; other
    /// positions do nothing.
    /// </summary>
    public void UpdateView()
    {
        switch (Pos)
        {
            case CardPos.Land:
            { 
                LandManager.instance.UpdateCoordinateView(Index1, Index2);
                break;
            }
            case CardPos.Bag:
            {
                BagManager.Instance.UpdateIndexView(Index1);
                break;
            }
            case CardPos.Hand:
            {
                SetNeedUpdate(true);
                break;
            }
        }
    }

    /// <summary>
    /// Acts only on land cards, whose coordinates address the tile.
    /// </summary>
    public void ResetListener()
    {
        if (Pos == CardPos.Land){ LandManager.instance.ResetCoordinateListener(Index1, Index2); }
    }

    /// <summary>
    /// Growth is delegated to the land tile at this card's coordinates; cards elsewhere do not
    /// grow.
    /// </summary>
    public void Grow()
    {
        if (Pos == CardPos.Land){ LandManager.instance.Grow(Index1, Index2); }
    }
}



/// <summary>
/// One trigger with its ordered behaviours. As a struct, plain copies share the Behaviours list
/// unless DeepClone is used.
/// </summary>
[Serializable]
public struct EffectInfo
{
    public string Trigger;
    public List<BehaviourInfo> Behaviours;
    /// <summary>
    /// The default trigger is a single space.
    /// </summary>
    public EffectInfo(string trigger = " ")
    {
        Trigger = trigger;
        Behaviours = new List<BehaviourInfo>();
    }
    /// <summary>
    /// Always returns a new Behaviours list, which stays empty when the source list is null.
    /// </summary>
    public EffectInfo DeepClone()
    {
        var result = new EffectInfo
        {
            Trigger = this.Trigger,                     // 字符串直接拷贝
            Behaviours = new List<BehaviourInfo>()      // 新分配一个列表
        };

        if (this.Behaviours != null)
        {
            foreach (var b in Behaviours)
            {
                result.Behaviours.Add(b.DeepClone());   // 继续递归拷贝
            }
        }
        return result;
    }
}


/// <summary>
/// A condition string and the result strings it applies.
/// </summary>
[Serializable]
public struct BehaviourInfo
{
    public string If;
    public List<string> Result;
    public BehaviourInfo(string If = "")
    {
        this.If = If;
        Result = new List<string>();
    }
    
    /// <summary>
    /// 返回一个当前 BehaviourInfo 的深拷贝
    /// </summary>
    public BehaviourInfo DeepClone()
    {
        // Unlike EffectInfo.DeepClone, a null Result stays null here.
        return new BehaviourInfo
        {
            If = this.If,                                // 字符串直接拷贝
            Result = this.Result != null
                ? new List<string>(this.Result)          // 列表深拷贝
                : null                                   // 处理 null 情况
        };
    }
}
