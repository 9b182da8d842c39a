/*
 * Collects run statistics, per-ID income sums and the set of encountered card and pendant IDs, and
 * writes an in-game text log of events to a TextMeshPro field. Event handlers subscribed in Start
 * fill cached localized templates by replacing placeholders and pass the result to AppendLine,
 * which adds a timestamped line to one StringBuilder and shows its whole content. Statistics and
 * the encountered set are saved and loaded on the GameSave and GameLoad events under separate
 * keys, and the encountered set is also read from the archive save path in Awake. PendantManager
 * feeds AddEncounterItem, while OnCardPlay and OnHarvest are not subscribed here and must be
 * called directly.
 */
using Common;
using Manager;
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

public class RecordManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake.
    /// </summary>
    public static RecordManager instance;

    [Header("记录")]
    public int PassedTimes_Disaster;
    public int PassedTimes_Boss;
    public int PassedTimes_Endless;

    /// <summary>
    /// Kept as long, unlike the other totals, and loaded through CommonFunc.LoadNum.
    /// </summary>
    public long TotalIncome;
    public int TotalKPI;
    public int TotalShopConsumeMoney;
    public int BoxNum;
    public int LandExpandNum;

    [Header("遇到过的卡牌和挂件")]
    public HashSet<string> EnconteredCardAndPendantID = new();

    /// <summary>
    /// Per-ID running sums kept by AddCardIncome and AddPendantIncome.
    /// </summary>
    public Dictionary<string, int> Dictionary_CardIncome = new();
    public Dictionary<string, int> Dictionary_PendantIncome = new();

    [Header("局内LOG")]
    public TextMeshProUGUI TMP_Log;
    public LogVirtualizer Log;

    /// <summary>
    /// Templates with placeholders such as {cardName}, {reason}, {num} and {plantName}, resolved
    /// once in Start into the str_ fields below.
    /// </summary>
    public LocalizedString LocalStr_YearBegin;
    public LocalizedString LocalStr_YearEnd;
    public LocalizedString LocalStr_RoundBegin;
    public LocalizedString LocalStr_RoundEnd;
    public LocalizedString LocalStr_CardPlay;
    public LocalizedString LocalStr_CardGain;
    public LocalizedString LocalStr_MoneyAdd;
    public LocalizedString LocalStr_MoneySub;
    public LocalizedString LocalStr_HealthAdd;
    public LocalizedString LocalStr_HealthSub;
    public LocalizedString LocalStr_HealthLimitAdd;
    public LocalizedString LocalStr_HealthLimitSub;
    public LocalizedString LocalStr_Harvest;
    public LocalizedString LocalStr_TimeExplode;
    public LocalizedString LocalStr_ExcessHeal;

    string str_YearBegin;
    string str_YearEnd;
    string str_RoundBegin;
    string str_RoundEnd;
    string str_CardPlay;
    string str_CardGain;
    string str_MoneyAdd;
    string str_MoneySub;
    string str_HealthAdd;
    string str_HealthSub;
    string str_HealthLimitAdd;
    string str_HealthLimitSub;
    string str_Harvest;
    string str_TimeExplode;
    string str_ExcessHeal;

    /// <summary>
    /// Holds the whole log text; starts at capacity 256 and grows, and only OnYearBegin clears it,
    /// for non-boss years.
    /// </summary>
    private StringBuilder sb = new StringBuilder(256);

    private void Awake()
    {
        instance = this;

        // Needs SaveManager._instance set before this Awake runs; when the archive save lacks the
        // key, the empty set stays.
        if (ES3.KeyExists("EncounterCardAndPendant", SaveManager._instance.ArchiveSavePath))
            EnconteredCardAndPendantID = ES3.Load<HashSet<string>>("EncounterCardAndPendant", SaveManager._instance.ArchiveSavePath);
    }

    void Start()
    {
        // Templates are resolved before subscribing, so the handlers never format with unset
        // strings.
        GetLogLocalization();
        EventManager.AddListener<GameSave>(Save);
        EventManager.AddListener<GameLoad>(Load);
        EventManager.AddListener<YearBegin>(OnYearBegin);
        EventManager.AddListener<YearEnd>(OnYearEnd);
        EventManager.AddListener<RoundBegin>(OnRoundBegin);
        EventManager.AddListener<RoundEnd>(OnRoundEnd);
        EventManager.AddListener<MoneyChangeEvent>(OnMoneyChange);
        EventManager.AddListener<BagIn>(OnCardGain);

        EventManager.AddListener<OnHealthChange>(OnHealthChange);
        EventManager.AddListener<OnHealthLimitChange>(OnHealthLimitChange);
        EventManager.AddListener<TimeExplode>(OnTimeExplode);
        EventManager.AddListener<OnExcessiveHealPlus>(OnExcessiveHealPlus);
    }
    public void OnDestroy()
    {
        EventManager.RemoveListener<GameSave>(Save);
        EventManager.RemoveListener<GameLoad>(Load);
        EventManager.RemoveListener<YearBegin>(OnYearBegin);
        EventManager.RemoveListener<YearEnd>(OnYearEnd);
        EventManager.RemoveListener<RoundBegin>(OnRoundBegin);
        EventManager.RemoveListener<RoundEnd>(OnRoundEnd);
        EventManager.RemoveListener<MoneyChangeEvent>(OnMoneyChange);
        EventManager.RemoveListener<BagIn>(OnCardGain);

        EventManager.RemoveListener<OnHealthChange>(OnHealthChange);
        EventManager.RemoveListener<OnHealthLimitChange>(OnHealthLimitChange);
        EventManager.RemoveListener<TimeExplode>(OnTimeExplode);
        EventManager.RemoveListener<OnExcessiveHealPlus>(OnExcessiveHealPlus);
    }

    public void AddCardIncome(string id, int num)
    {
        // Example: adding 3 and then 4 for the same id leaves 7; a negative num lowers the sum.
        if (Dictionary_CardIncome.ContainsKey(id))
        {
            Dictionary_CardIncome[id] += num;
        }
        else
        {
            Dictionary_CardIncome.Add(id, num);
        }
    }

    public void AddPendantIncome(string id, int num)
    {
        if (Dictionary_PendantIncome.ContainsKey(id))
        {
            Dictionary_PendantIncome[id] += num;
        }
        else
        {
            Dictionary_PendantIncome.Add(id, num);
        }
    }

    public void Save(GameSave evt)
    {
        // Nothing is written when the target file is missing; the method only logs.
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[RecordManager][Save] 文件不存在：" + evt.path);
            return;
        }

        // Keys are "Record-" plus the field name through nameof, so renaming a field changes the
        // key it is stored and loaded under.
        ES3.Save($"Record-{nameof(PassedTimes_Disaster)}", PassedTimes_Disaster, evt.path);
        ES3.Save($"Record-{nameof(PassedTimes_Boss)}", PassedTimes_Boss, evt.path);
        ES3.Save($"Record-{nameof(PassedTimes_Endless)}", PassedTimes_Endless, evt.path);

        ES3.Save($"Record-{nameof(TotalIncome)}", TotalIncome, evt.path);
        ES3.Save($"Record-{nameof(TotalKPI)}", TotalKPI, evt.path);
        ES3.Save($"Record-{nameof(TotalShopConsumeMoney)}", TotalShopConsumeMoney, evt.path);
        ES3.Save($"Record-{nameof(BoxNum)}", BoxNum, evt.path);
        ES3.Save($"Record-{nameof(LandExpandNum)}", LandExpandNum, evt.path);

        ES3.Save($"Record-{nameof(Dictionary_CardIncome)}", Dictionary_CardIncome, evt.path);
        ES3.Save($"Record-{nameof(Dictionary_PendantIncome)}", Dictionary_PendantIncome, evt.path);
        // Uses the same fixed key that Awake reads from the archive save path.
        ES3.Save("EncounterCardAndPendant", EnconteredCardAndPendantID, evt.path);
    }

    public void Load(GameLoad evt)
    {
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[RecordManager][Load] 文件不存在：" + evt.path);
            return;
        }

        PassedTimes_Disaster = ES3.Load<int>($"Record-{nameof(PassedTimes_Disaster)}", evt.path);
        PassedTimes_Boss = ES3.Load<int>($"Record-{nameof(PassedTimes_Boss)}", evt.path);
        PassedTimes_Endless = ES3.Load<int>($"Record-{nameof(PassedTimes_Endless)}", evt.path);

        // Read through CommonFunc.LoadNum rather than ES3.Load, matching the long field.
        TotalIncome = CommonFunc.LoadNum($"Record-{nameof(TotalIncome)}", evt.path);
        TotalKPI = ES3.Load<int>($"Record-{nameof(TotalKPI)}", evt.path);
        TotalShopConsumeMoney = ES3.Load<int>($"Record-{nameof(TotalShopConsumeMoney)}", evt.path);
        BoxNum = ES3.Load<int>($"Record-{nameof(BoxNum)}", evt.path);
        LandExpandNum = ES3.Load<int>($"Record-{nameof(LandExpandNum)}", evt.path);

        Dictionary_CardIncome = ES3.Load<Dictionary<string, int>>($"Record-{nameof(Dictionary_CardIncome)}", evt.path);
        Dictionary_PendantIncome = ES3.Load<Dictionary<string, int>>($"Record-{nameof(Dictionary_PendantIncome)}", evt.path);
        // The current set is kept when the key is absent.
        if (ES3.KeyExists("EncounterCardAndPendant", evt.path))
        {
            EnconteredCardAndPendantID = ES3.Load<HashSet<string>>("EncounterCardAndPendant", evt.path);
        }
    }

    public void AddEncounterItem(string id)
    {
        // The HashSet ignores an ID that is already present.
        EnconteredCardAndPendantID.Add(id);
    }

    private void GetLogLocalization()
    {
        str_YearBegin = LocalStr_YearBegin.GetLocalizedString();
        str_YearEnd = LocalStr_YearEnd.GetLocalizedString();
        str_RoundBegin = LocalStr_RoundBegin.GetLocalizedString();
        str_RoundEnd = LocalStr_RoundEnd.GetLocalizedString();
        str_CardPlay = LocalStr_CardPlay.GetLocalizedString();
        str_CardGain = LocalStr_CardGain.GetLocalizedString();
        str_MoneyAdd = LocalStr_MoneyAdd.GetLocalizedString();
        str_MoneySub = LocalStr_MoneySub.GetLocalizedString();
        str_HealthAdd = LocalStr_HealthAdd.GetLocalizedString();
        str_HealthSub = LocalStr_HealthSub.GetLocalizedString();
        str_Harvest = LocalStr_Harvest.GetLocalizedString();
        str_TimeExplode = LocalStr_TimeExplode.GetLocalizedString();
        str_HealthLimitAdd = LocalStr_HealthLimitAdd.GetLocalizedString();
        str_HealthLimitSub = LocalStr_HealthLimitSub.GetLocalizedString();
        str_ExcessHeal = LocalStr_ExcessHeal.GetLocalizedString();
    }

    public void AppendLine(string text)
    {
        // Local clock time, e.g. 14:05:09, prefixes each line.
        string time = DateTime.Now.ToString("HH:mm:ss");
        sb.AppendLine($"[{time}] {text}");
        // The TMP text is rebuilt from the whole builder on every call, so the cost grows with the
        // log length.
        TMP_Log.text = sb.ToString();
    }

    public void OnYearBegin(YearBegin evt)
    {
        // Boss years continue the previous log instead of clearing it.
        if (!evt.IsBoss)
        {
            sb.Clear();
        }
        AppendLine(str_YearBegin);
    }

    public void OnYearEnd(YearEnd evt)
    {
        AppendLine(str_YearEnd);
    }

    public void OnRoundBegin(RoundBegin evt)
    {
        AppendLine(str_RoundBegin);
    }

    public void OnRoundEnd(RoundEnd evt)
    {
        AppendLine(str_RoundEnd);
    }

    public void OnCardPlay(string name)
    {
        // Only {cardName} is replaced; any other placeholder in the template stays as written.
        AppendLine(str_CardPlay.Replace("{cardName}", name));
    }

    public void OnMoneyChange(MoneyChangeEvent evt)
    {
        // Zero changes produce no line.
        if (evt.ChangeValue == 0) return;

        // Strips each bracketed part, e.g. "Shop[3]" becomes "Shop"; an unclosed "[" is kept.
        string src = Regex.Replace(evt.Source, @"\[[^\]]*\]", "");
        if (evt.ChangeValue > 0)
        {
            AppendLine(str_MoneyAdd
                .Replace("{reason}", src)
                .Replace("{num}", evt.ChangeValue.ToString()));
        }
        else
        {
            // Negated so the sub template shows a positive amount; e.g. a change of -15 prints 15.
            AppendLine(str_MoneySub
                .Replace("{reason}", src)
                .Replace("{num}", (-evt.ChangeValue).ToString()));
        }
    }

    public void OnCardGain(BagIn evt)
    {
        // 获得牌和放入弃牌堆是同一个事件，没有做区分
        // 现在优先考虑获得牌
        AppendLine(str_CardGain.Replace("{cardName}", evt.card.Name));
    }

    public void OnHealthChange(OnHealthChange evt)
    {
        // Zero changes produce no line.
        if (evt.Value == 0) return;

        string src = Regex.Replace(evt.Source, @"\[[^\]]*\]", "");
        if (evt.Value > 0)
        {
            AppendLine(str_HealthAdd.Replace("{reason}", src)
                .Replace("{num}", evt.Value.ToString()));
        }
        else
        {
            // Same sign split as OnMoneyChange; e.g. a Value of -2 uses str_HealthSub with 2.
            AppendLine(str_HealthSub.Replace("{reason}", src)
                .Replace("{num}", (-evt.Value).ToString()));
        }
    }

    public void OnHarvest(string name)
    {
        // Called directly rather than through an event; replaces only {plantName}.
        AppendLine(str_Harvest.Replace("{plantName}", name));
    }

    public void OnTimeExplode(TimeExplode evt)
    {
        AppendLine(str_TimeExplode);
    }

    public void OnExcessiveHealPlus(OnExcessiveHealPlus evt)
    {
        if (evt.Value == 0) return;

        string src = Regex.Replace(evt.Source, @"\[[^\]]*\]", "");
        // No sign split here, so a negative value prints with its minus sign under the excess-heal
        // template.
        AppendLine(str_ExcessHeal.Replace("{reason}", src)
            .Replace("{num}", evt.Value.ToString()));
    }

    public void OnHealthLimitChange(OnHealthLimitChange evt)
    {
        if (evt.Value == 0) return;

        string src = Regex.Replace(evt.Source, @"\[[^\]]*\]", "");
        if (evt.Value > 0)
        {
            AppendLine(str_HealthLimitAdd.Replace("{reason}", src)
                .Replace("{num}", evt.Value.ToString()));
        }
        else
        {
            // A negative limit change is negated for the sub template; e.g. -1 prints 1.
            AppendLine(str_HealthLimitSub.Replace("{reason}", src)
                .Replace("{num}", (-evt.Value).ToString()));
        }
    }
}
