/*
 * Shows money, the yearly KPI target, the year count and a last-round warning. Money and KPI
 * labels roll toward new targets with DOTween sequences, and a float text shows each change.
 * UpdateMoney first spends added money on the remaining KPI and adds only the rest to the shown
 * money. SetKPIGoal plays the Out or Finish animator state when the remaining goal leaves or
 * reaches zero, and KPIOut tracks which state is current.
 */
using DG.Tweening;
using Manager;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using static Common.CommonFunc;
using Debug = UnityEngine.Debug;

public class UI_ShowGlobalValue : MonoBehaviour
{
    [Header("金币reference")]
    public TextMeshProUGUI TMP_Money;
    public Slider Slider_TimeLabel;
    [Tooltip("金币滚动时长")]
    public float MoneyScrollDuration;
    [Tooltip("KPI滚动时长")]
    public float KPIScrollDuration;
    [Tooltip("金币变化显示")]
    public Display_FloatText MoneyFloatText;
    [Tooltip("KPI变化显示")]
    public Display_FloatText KPIFloatText;

    /// <summary>
    /// A sequence that is still playing is killed before its replacement starts, so each value has
    /// at most one roll running.
    /// </summary>
    private Sequence Seq_MoneyScroll;
    private Sequence Seq_KPIScroll;

    /// <summary>
    /// 上一次的金币缓存
    /// </summary>
    [SerializeField]
    private int _lastMoney = 0;
    /// <summary>
    /// 滚动金币的值
    /// </summary>
    private long _moneyValue = 0;
    /// <summary>
    /// 现在的金币缓存
    /// </summary>
    private long _nowMoney = 0;

    /// <summary>
    /// 今年的KPI
    /// </summary>
    [SerializeField]
    private long _thisYearKPI = 0;
    /// <summary>
    /// 上一次的KPI缓存
    /// </summary>
    private long _lastKPI = 0;
    /// <summary>
    /// 现在的KPI缓存
    /// </summary>
    private long _nowKPI = 0;
    /// <summary>
    /// 滚动KPI的值
    /// </summary>
    [SerializeField]
    private long _kpiValue = 0;

    public GameFlowManager _gameFlowManager
    {
        get
        {
            return GameFlowManager.instance;
        }
    }
    [Header("回合reference")]
    public Animator KPIGoalAni;
    public TextMeshProUGUI TMP_KPIGoal;
    public TextMeshProUGUI TMP_KPI;
    public TextMeshProUGUI TMP_YearCount;
    /// <summary>
    /// Localized year format, fetched in Start before the YearBegin listener is added, so
    /// UpdateYear always has a format to use.
    /// </summary>
    string Str_PassedYear;
    [Tooltip("最后一个回合KPI未达成时的扣除提示")]
    public GameObject Tip_Exclaimination;
    public MoreMountains.Tools.MMProgressBar DisplayBar_KPI;

    // Start is called before the first frame update
    void Start()
    {
        GetLocalization();
        EventManager.AddListener<Manager.MoneySetEvent>(SetMoney);
        EventManager.AddListener<Manager.RoundBegin>(UpdateRound);
        EventManager.AddListener<Manager.YearBegin>(UpdateYear);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<Manager.MoneySetEvent>(SetMoney);
        EventManager.RemoveListener<Manager.RoundBegin>(UpdateRound);
        EventManager.RemoveListener<Manager.YearBegin>(UpdateYear);
    }

    private void GetLocalization()
    {
        Str_PassedYear = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "YearCount");
    }

    /// <summary>
    /// nowNeedMoney is the year's full KPI target set by UpdateKPIGoal and used as the progress
    /// bar's divisor. KPIOut is true while the goal is unmet and its display is in the Out state.
    /// </summary>
    int nowNeedMoney = 10;
    bool KPIOut = true;
    public void UpdateMoney(long num)
    {
        // Added money is used against the remaining KPI first. With _nowKPI at 30, adding 20
        // leaves 10 still to go and returns without changing the money. Adding 50 zeroes the KPI
        // and rolls only the other 20 into money. Zero or negative amounts skip both branches.
        long addMoney = num;

        if (_nowKPI >= addMoney && addMoney > 0)
        {
            _nowKPI -= addMoney;
            SetKPIGoal(_nowKPI);
            return;
        }
        else if (_nowKPI < addMoney && _nowKPI != 0 && addMoney > 0)
        {
            SetKPIGoal(0);
            addMoney -= _nowKPI;
            _nowKPI = 0;

        }

        if (Seq_MoneyScroll != null && Seq_MoneyScroll.IsPlaying())
        {
            Seq_MoneyScroll.Kill();
        }

        // The tween drives t from 0 to 1 and interpolates from the currently shown value, so an
        // interrupted roll resumes from where it stopped. OnComplete writes the exact target.
        Seq_MoneyScroll = DOTween.Sequence();

        _nowMoney = SafeAddInt((int)_nowMoney, (int)addMoney);
        long startValue = _moneyValue;
        long endValue = _nowMoney;


        // 利用DOTween的动画来触发计数器方法
        Seq_MoneyScroll.Append(DOTween.To(() => 0d, (t) =>
        {
            _moneyValue = LerpLong(startValue, endValue, t);
            TMP_Money.text = _moneyValue.ToString("0");
        }, 1d, MoneyScrollDuration).OnComplete(() => { TMP_Money.text = _nowMoney.ToString("0"); }
        ));

        //显示改变
        MoneyFloatText.UpdateText((int)addMoney, true);
    }

    void SetKPIGoal(long goal)
    {
        // addKPI is how far the goal dropped since the last call; for example, 100 down to 60
        // shows 40.
        long addKPI = _lastKPI - goal;
        _lastKPI = goal;
        KPIFloatText.UpdateText((int)addKPI, true);

        // Reaching zero plays Finish only once, because KPIOut turns false. Later zero calls
        // update only the float text and the bar until a non-zero goal plays Out again.
        if (goal == 0)
        {
            Tip_Exclaimination.SetActive(false);
            if (KPIOut)
            {
                _lastKPI = 0;
                KPIGoalAni.enabled = true;
                KPIGoalAni.Play("Finish", 0, 0);
                if (Seq_KPIScroll != null && Seq_KPIScroll.IsPlaying())
                {
                    Seq_KPIScroll.Kill();
                }

                Seq_KPIScroll = DOTween.Sequence();
                long startValue = _kpiValue;
                long endValue = goal;

                Seq_KPIScroll.Append(DOTween.To(() => 0d, (t) =>
                {
                    _kpiValue = LerpLong(startValue, endValue, t);
                    // The label shows achieved over target; with a target of 100 and 40 left, it
                    // rolls to 60/100.
                    TMP_KPIGoal.text = (_thisYearKPI - _kpiValue).ToString("0") + "/" + _thisYearKPI.ToString("0");
                }, 1d, KPIScrollDuration));
                KPIOut = false;
            }
        }
        else
        {
            if (!KPIOut)
            {
                KPIGoalAni.enabled = true;
                KPIGoalAni.Play("Out", 0, 0);
                KPIOut = true;
            }
            if (Seq_KPIScroll != null && Seq_KPIScroll.IsPlaying())
            {
                Seq_KPIScroll.Kill();
            }

            Seq_KPIScroll = DOTween.Sequence();
            long startValue = _kpiValue;
            long endValue = goal;

            Seq_KPIScroll.Append(DOTween.To(() => 0d, (t) =>
            {
                _kpiValue = LerpLong(startValue, endValue, t);
                TMP_KPIGoal.text = (_thisYearKPI - _kpiValue).ToString("0") + "/" + _thisYearKPI.ToString("0");
            }, 1d, KPIScrollDuration));
        }

        //目标需要金币为0时无法在UpdateBar中计算为Nan
        if (nowNeedMoney != 0)
        {
            Debug.Log("KPI需要" + goal + "金币" + "   原本需要" + nowNeedMoney + "金币");
            // The bar fills by the share already paid; with a target of 100 and a goal of 40, it
            // fills to 0.6.
            DisplayBar_KPI.UpdateBar((float)(nowNeedMoney - goal) / (float)nowNeedMoney, 0f, 1f);
        }

    }

    /// <summary>
    /// 设置金币
    /// </summary>
    public void SetMoney(Manager.MoneySetEvent evt)
    {
        // Takes the money and remaining goal directly from GameFlowManager and writes the money
        // text at once, without a roll.
        TMP_Money.text = _gameFlowManager.Money.ToString();
        SetKPIGoal(_gameFlowManager.GoalNeedMoney);
    }

    public void LoadMoney(int money)
    {
        // Sets both the target and the rolling value, so the next roll starts from the loaded
        // amount.
        _nowMoney = money;
        _moneyValue = money;
        TMP_Money.text = money.ToString();
    }

    public void UpdateRound(RoundBegin roundBegin)
    {
        // The condition holds when PassedRounds is 3. If money is still owed, the warning shows
        // unless this is a boss year whose BossYear is not 3.
        if (4 - _gameFlowManager.PassedRounds == 1 && _gameFlowManager.GoalNeedMoney > 0)
        {
            if (!_gameFlowManager.isBoss || (_gameFlowManager.isBoss && _gameFlowManager.BossYear == 3))
            {
                //最后一年必须达到KPI才能进入下一年
                Tip_Exclaimination.SetActive(true);
                return;
            }

        }
        //今年KPI达成or非最后一年，则取消提示
        Tip_Exclaimination.SetActive(false);
    }
    private void UpdateYear(YearBegin begin)
    {
        TMP_YearCount.text = string.Format(Str_PassedYear,_gameFlowManager.PassedYears);
    }

    public void UpdateKPIGoal(bool forceUpdate = false)
    {
        // Without forceUpdate, nothing happens once the goal is met (KPIOut is false). Otherwise
        // every KPI field is reset to ThisYearNeedMoney, so the float text shows a change of 0.
        if (!forceUpdate && !KPIOut)
            return;
        nowNeedMoney = _gameFlowManager.ThisYearNeedMoney;
        _lastKPI = _gameFlowManager.ThisYearNeedMoney;
        _thisYearKPI = _lastKPI;
        _nowKPI = _lastKPI;
        SetKPIGoal(_lastKPI);
    }

    public void SetKPIFinish()
    {
        // Marks the goal as met without rolling the label. Zeroing _nowKPI sends later UpdateMoney
        // amounts straight to money, and KPIOut false makes UpdateKPIGoal require forceUpdate.
        Tip_Exclaimination.SetActive(false);
        TMP_YearCount.text = string.Format(Str_PassedYear, _gameFlowManager.PassedYears);
        KPIOut = false;
        _nowKPI = 0;
        KPIGoalAni.Play("Finish", 0, 0);
    }

    [Button]
    public void TestMoneyFloatText()
    {
        MoneyFloatText.UpdateText(10, true);
    }
}
