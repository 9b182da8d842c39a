/*
 * Splits signed change events into separate increase and decrease events. Each handler receives a
 * change event through EventManager. If the amount is above zero, it re-broadcasts the matching
 * Plus event with that amount; otherwise it re-broadcasts the matching Sub event with the amount's
 * sign flipped. Awake subscribes all 42 handlers and OnDestroy unsubscribes the same 42, so
 * changes are relayed only while this component exists. The outgoing event objects are read from
 * members of GlobalDataEvents and have their Value written just before each broadcast, so Plus and
 * Sub listeners get the size of the change rather than a signed number.
 */
using UnityEngine;
using Manager;

/// <summary>
/// 全局数据监听者与分发者
/// </summary>
public class GlobalDataListener : MonoBehaviour
{
    /// <summary>
    /// Handlers are registered only here, so a change event broadcast before this component's Awake
    /// runs is not split into Plus or Sub. Each AddListener is paired with a RemoveListener of the
    /// same type and handler in OnDestroy. A new tracked quantity needs a line in both blocks plus
    /// a handler; otherwise it is either never relayed or left registered after the object is gone.
    /// </summary>
    private void Awake()
    {
        // MoneyChangeEvent and TimeLabelChangeEvent are the only subscribed types whose handlers
        // read ChangeValue; every other handler in this class reads Value.
        EventManager.AddListener<MoneyChangeEvent>(OnMoneyChange);
        EventManager.AddListener<TimeLabelChangeEvent>(OnTimeLabelChange);
        EventManager.AddListener<OnTimeLabelLimitChange>(OnTimeLabelLimitChange);
        EventManager.AddListener<OnTempTimeLabelLimitChange>(OnTempTimeLabelLimitChange);
        EventManager.AddListener<OnHealthChange>(OnHealthChange);
        EventManager.AddListener<OnTimeExplodeShieldChange>(OnTimeExplodeShieldChange);
        EventManager.AddListener<OnRemainTempTimeLabelLimitChange>(OnRemainTempTimeLabelLimitChange);
        EventManager.AddListener<OnThisRoundPlacedItemNumChange>(OnThisRoundPlacedItemNumChange);
        EventManager.AddListener<OnThisRoundConsumeNumChange>(OnThisRoundConsumeNumChange);
        EventManager.AddListener<OnPlacedItemNumChange>(OnPlacedItemNumChange);
        EventManager.AddListener<OnTransferedInsectsNumChange>(OnTransferedInsectsNumChange);
        EventManager.AddListener<OnThisRoundInsectANDFungiNumChange>(OnThisRoundInsectANDFungiNumChange);
        EventManager.AddListener<OnInsectANDFungiNumChange>(OnInsectANDFungiNumChange);
        EventManager.AddListener<OnTimeExplodeNumChange>(OnTimeExplodeNumChange);
        EventManager.AddListener<OnThisRoundActivatedTimeLabelChange>(OnThisRoundActivatedTimeLabelChange);
        EventManager.AddListener<OnPulledCounterLabel0Change>(OnPulledCounterLabel0Change);
        EventManager.AddListener<OnPulledCounterLabel1Change>(OnPulledCounterLabel1Change);
        EventManager.AddListener<OnPulledCounterLabel2Change>(OnPulledCounterLabel2Change);
        EventManager.AddListener<OnPulledCounterLabel3Change>(OnPulledCounterLabel3Change);
        EventManager.AddListener<OnPulledCounterLabel4Change>(OnPulledCounterLabel4Change);
        EventManager.AddListener<OnPulledCounterLabel5Change>(OnPulledCounterLabel5Change);
        EventManager.AddListener<OnHealNeedRoundChange>(OnHealNeedRoundChange);
        EventManager.AddListener<OnDrawTimesChange>(OnDrawTimesChange);
        EventManager.AddListener<OnPlayTimesChange>(OnPlayTimesChange);
        EventManager.AddListener<OnConsumeTimesChange>(OnConsumeTimesChange);
        EventManager.AddListener<OnRoundEndTimesChange>(OnRoundEndTimesChange);
        EventManager.AddListener<OnTimeExplodeTimesChange>(OnTimeExplodeTimesChange);
        EventManager.AddListener<OnPlaceTimesChange>(OnPlaceTimesChange);
        EventManager.AddListener<OnDestroyTimesChange>(OnDestroyTimesChange);
        EventManager.AddListener<OnGrowTimesChange>(OnGrowTimesChange);
        EventManager.AddListener<OnHarvestTimesChange>(OnHarvestTimesChange);
        EventManager.AddListener<OnYearBeginTimesChange>(OnYearBeginTimesChange);
        EventManager.AddListener<OnLandEmptyNumChange>(OnLandEmptyNumChange);
        EventManager.AddListener<OnThisRoundSpellNumChange>(OnThisRoundSpellNumChange);
        EventManager.AddListener<OnRoundBeginTimesChange>(OnRoundBeginTimesChange);
        EventManager.AddListener<OnYearEndTimesChange>(OnYearEndTimesChange);

        // These six follow the same pattern as the block above, so a multiplier that drops is
        // reported as a Sub event carrying the size of the drop, not a negative number.
        EventManager.AddListener<OnKPIMultiplierChange>(OnKPIMultiplierChange);
        EventManager.AddListener<OnCannotPlayCardChange>(OnCannotPlayCardChange);
        EventManager.AddListener<OnAllGrowMultiplierChange>(OnAllGrowMultiplierChange);
        EventManager.AddListener<OnThisRoundHealthSubChange>(OnThisRoundHealthSubChange);
        EventManager.AddListener<OnThisYearHealthAddChange>(OnThisYearHealthAddChange);
        EventManager.AddListener<OnThisRoundDerivativeNumChange>(OnThisRoundDerivativeNumChange);
    }

    /// <summary>
    /// Unity calls OnDestroy when this component or its GameObject is destroyed. Removing each
    /// handler here keeps EventManager from calling methods on a destroyed object, which would
    /// otherwise keep broadcasting Plus and Sub events for it.
    /// </summary>
    private void OnDestroy()
    {
        // Each removal uses the same type argument and handler as the matching AddListener in
        // Awake, in the same order, so the two blocks can be checked against each other line by
        // line.
        EventManager.RemoveListener<MoneyChangeEvent>(OnMoneyChange);
        EventManager.RemoveListener<TimeLabelChangeEvent>(OnTimeLabelChange);
        EventManager.RemoveListener<OnTimeLabelLimitChange>(OnTimeLabelLimitChange);
        EventManager.RemoveListener<OnTempTimeLabelLimitChange>(OnTempTimeLabelLimitChange);
        EventManager.RemoveListener<OnHealthChange>(OnHealthChange);
        EventManager.RemoveListener<OnTimeExplodeShieldChange>(OnTimeExplodeShieldChange);
        EventManager.RemoveListener<OnRemainTempTimeLabelLimitChange>(OnRemainTempTimeLabelLimitChange);
        EventManager.RemoveListener<OnThisRoundPlacedItemNumChange>(OnThisRoundPlacedItemNumChange);
        EventManager.RemoveListener<OnThisRoundConsumeNumChange>(OnThisRoundConsumeNumChange);
        EventManager.RemoveListener<OnPlacedItemNumChange>(OnPlacedItemNumChange);
        EventManager.RemoveListener<OnTransferedInsectsNumChange>(OnTransferedInsectsNumChange);
        EventManager.RemoveListener<OnThisRoundInsectANDFungiNumChange>(OnThisRoundInsectANDFungiNumChange);
        EventManager.RemoveListener<OnInsectANDFungiNumChange>(OnInsectANDFungiNumChange);
        EventManager.RemoveListener<OnTimeExplodeNumChange>(OnTimeExplodeNumChange);
        EventManager.RemoveListener<OnThisRoundActivatedTimeLabelChange>(OnThisRoundActivatedTimeLabelChange);
        EventManager.RemoveListener<OnPulledCounterLabel0Change>(OnPulledCounterLabel0Change);
        EventManager.RemoveListener<OnPulledCounterLabel1Change>(OnPulledCounterLabel1Change);
        EventManager.RemoveListener<OnPulledCounterLabel2Change>(OnPulledCounterLabel2Change);
        EventManager.RemoveListener<OnPulledCounterLabel3Change>(OnPulledCounterLabel3Change);
        EventManager.RemoveListener<OnPulledCounterLabel4Change>(OnPulledCounterLabel4Change);
        EventManager.RemoveListener<OnPulledCounterLabel5Change>(OnPulledCounterLabel5Change);
        EventManager.RemoveListener<OnHealNeedRoundChange>(OnHealNeedRoundChange);
        EventManager.RemoveListener<OnDrawTimesChange>(OnDrawTimesChange);
        EventManager.RemoveListener<OnPlayTimesChange>(OnPlayTimesChange);
        EventManager.RemoveListener<OnConsumeTimesChange>(OnConsumeTimesChange);
        EventManager.RemoveListener<OnRoundEndTimesChange>(OnRoundEndTimesChange);
        EventManager.RemoveListener<OnTimeExplodeTimesChange>(OnTimeExplodeTimesChange);
        EventManager.RemoveListener<OnPlaceTimesChange>(OnPlaceTimesChange);
        EventManager.RemoveListener<OnDestroyTimesChange>(OnDestroyTimesChange);
        EventManager.RemoveListener<OnGrowTimesChange>(OnGrowTimesChange);
        EventManager.RemoveListener<OnHarvestTimesChange>(OnHarvestTimesChange);
        EventManager.RemoveListener<OnYearBeginTimesChange>(OnYearBeginTimesChange);
        EventManager.RemoveListener<OnLandEmptyNumChange>(OnLandEmptyNumChange);
        EventManager.RemoveListener<OnThisRoundSpellNumChange>(OnThisRoundSpellNumChange);
        EventManager.RemoveListener<OnRoundBeginTimesChange>(OnRoundBeginTimesChange);
        EventManager.RemoveListener<OnYearEndTimesChange>(OnYearEndTimesChange);

        // The second group mirrors the six registrations after the blank line in Awake.
        EventManager.RemoveListener<OnKPIMultiplierChange>(OnKPIMultiplierChange);
        EventManager.RemoveListener<OnCannotPlayCardChange>(OnCannotPlayCardChange);
        EventManager.RemoveListener<OnAllGrowMultiplierChange>(OnAllGrowMultiplierChange);
        EventManager.RemoveListener<OnThisRoundHealthSubChange>(OnThisRoundHealthSubChange);
        EventManager.RemoveListener<OnThisYearHealthAddChange>(OnThisYearHealthAddChange);
        EventManager.RemoveListener<OnThisRoundDerivativeNumChange>(OnThisRoundDerivativeNumChange);
    }

    /// <summary>
    /// A ChangeValue of 20 broadcasts MoneyPlusEvent with Value 20. A ChangeValue of -15 broadcasts
    /// MoneySubEvent with Value 15, so Sub subscribers see the amount lost as a positive number.
    /// </summary>
    public void OnMoneyChange(MoneyChangeEvent e)
    {
        // The test is strictly greater than zero, so a change of 0 falls into the else branch and
        // still broadcasts MoneySubEvent, with Value 0.
        if (e.ChangeValue > 0)
        {
            // The event object is taken from GlobalDataEvents instead of being constructed here.
            // Only Value is written before broadcasting, so any other fields keep whatever
            // GlobalDataEvents holds.
            MoneyPlusEvent newE = GlobalDataEvents.MoneyPlusEvent;
            newE.Value = e.ChangeValue;
            EventManager.Broadcast(newE);
        }
        else
        {
            MoneySubEvent newE = GlobalDataEvents.MoneySubEvent;
            newE.Value = -e.ChangeValue;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Same split as money, also reading ChangeValue: a change of +2 goes out as TimeLabelPlusEvent
    /// with Value 2, and -1 as TimeLabelSubEvent with Value 1.
    /// </summary>
    public void OnTimeLabelChange(TimeLabelChangeEvent e)
    {
        if (e.ChangeValue > 0)
        {
            TimeLabelPlusEvent newE = GlobalDataEvents.TimeLabelPlusEvent;
            newE.Value = e.ChangeValue;
            EventManager.Broadcast(newE);
        }
        else
        {
            TimeLabelSubEvent newE = GlobalDataEvents.TimeLabelSubEvent;
            newE.Value = -e.ChangeValue;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// From this handler on, the amount is read from Value. Raising the limit by 1 broadcasts
    /// OnTimeLabelLimitPlus with 1; lowering it by 3 broadcasts OnTimeLabelLimitSub with 3.
    /// </summary>
    public void OnTimeLabelLimitChange(OnTimeLabelLimitChange e)
    {
        if (e.Value > 0)
        {
            OnTimeLabelLimitPlus newE = GlobalDataEvents.OnTimeLabelLimitPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnTimeLabelLimitSub newE = GlobalDataEvents.OnTimeLabelLimitSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// A temporary limit change of +2 reaches OnTempTimeLabelLimitPlus listeners with 2, and -2
    /// reaches OnTempTimeLabelLimitSub listeners with 2; the two never fire for the same incoming
    /// event.
    /// </summary>
    public void OnTempTimeLabelLimitChange(OnTempTimeLabelLimitChange e)
    {
        if (e.Value > 0)
        {
            OnTempTimeLabelLimitPlus newE = GlobalDataEvents.OnTempTimeLabelLimitPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnTempTimeLabelLimitSub newE = GlobalDataEvents.OnTempTimeLabelLimitSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Most handlers share their name with the event type they take. Inside the generic brackets in
    /// Awake the name means the type; as the argument it means this method.
    /// </summary>
    public void OnHealthChange(OnHealthChange e)
    {
        // A health change of 0 reports OnHealthSub with Value 0, so Sub listeners can run even
        // when no health was lost.
        if (e.Value > 0)
        {
            OnHealthPlus newE = GlobalDataEvents.OnHealthPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnHealthSub newE = GlobalDataEvents.OnHealthSub;
            // Negating turns a loss into its size: a change of -4 leaves here as OnHealthSub with
            // Value 4.
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// A shield change of +1 broadcasts OnTimeExplodeShieldPlus with 1; using up two shields, if
    /// sent as -2, broadcasts OnTimeExplodeShieldSub with 2.
    /// </summary>
    public void OnTimeExplodeShieldChange(OnTimeExplodeShieldChange e)
    {
        if (e.Value > 0)
        {
            OnTimeExplodeShieldPlus newE = GlobalDataEvents.OnTimeExplodeShieldPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnTimeExplodeShieldSub newE = GlobalDataEvents.OnTimeExplodeShieldSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// The remaining temporary limit is relayed on its own Plus and Sub pair, separate from the
    /// temporary limit itself, so listeners of one do not hear changes to the other.
    /// </summary>
    public void OnRemainTempTimeLabelLimitChange(OnRemainTempTimeLabelLimitChange e)
    {
        if (e.Value > 0)
        {
            OnRemainTempTimeLabelLimitPlus newE = GlobalDataEvents.OnRemainTempTimeLabelLimitPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnRemainTempTimeLabelLimitSub newE = GlobalDataEvents.OnRemainTempTimeLabelLimitSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// A change of +1 to this round's placed-item count broadcasts OnThisRoundPlacedItemNumPlus
    /// with 1; -3 broadcasts OnThisRoundPlacedItemNumSub with 3.
    /// </summary>
    public void OnThisRoundPlacedItemNumChange(OnThisRoundPlacedItemNumChange e)
    {
        if (e.Value > 0)
        {
            OnThisRoundPlacedItemNumPlus newE = GlobalDataEvents.OnThisRoundPlacedItemNumPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnThisRoundPlacedItemNumSub newE = GlobalDataEvents.OnThisRoundPlacedItemNumSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// This round's consume count follows the same split: +2 gives OnThisRoundConsumeNumPlus with
    /// 2, and -2 gives OnThisRoundConsumeNumSub with 2.
    /// </summary>
    public void OnThisRoundConsumeNumChange(OnThisRoundConsumeNumChange e)
    {
        if (e.Value > 0)
        {
            OnThisRoundConsumeNumPlus newE = GlobalDataEvents.OnThisRoundConsumeNumPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnThisRoundConsumeNumSub newE = GlobalDataEvents.OnThisRoundConsumeNumSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// The overall placed-item count has its own event pair, distinct from the per-round one above,
    /// so a single placement sent to both reaches listeners twice through two event types.
    /// </summary>
    public void OnPlacedItemNumChange(OnPlacedItemNumChange e)
    {
        if (e.Value > 0)
        {
            OnPlacedItemNumPlus newE = GlobalDataEvents.OnPlacedItemNumPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnPlacedItemNumSub newE = GlobalDataEvents.OnPlacedItemNumSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// A change of +5 transferred insects broadcasts OnTransferedInsectsNumPlus with 5; the Sub
    /// branch carries the size of any decrease.
    /// </summary>
    public void OnTransferedInsectsNumChange(OnTransferedInsectsNumChange e)
    {
        if (e.Value > 0)
        {
            OnTransferedInsectsNumPlus newE = GlobalDataEvents.OnTransferedInsectsNumPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnTransferedInsectsNumSub newE = GlobalDataEvents.OnTransferedInsectsNumSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    // 这一轮的虫菌卡已消耗数量变化
    public void OnThisRoundInsectANDFungiNumChange(OnThisRoundInsectANDFungiNumChange e)
    {
        // +1 broadcasts OnThisRoundInsectANDFungiNumPlus with 1. A change of -4 broadcasts
        // OnThisRoundInsectANDFungiNumSub with 4.
        if (e.Value > 0)
        {
            OnThisRoundInsectANDFungiNumPlus newE = GlobalDataEvents.OnThisRoundInsectANDFungiNumPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnThisRoundInsectANDFungiNumSub newE = GlobalDataEvents.OnThisRoundInsectANDFungiNumSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// The overall insect and fungi count is split separately from the per-round count above: +1
    /// gives OnInsectANDFungiNumPlus with 1, and -1 gives OnInsectANDFungiNumSub with 1.
    /// </summary>
    public void OnInsectANDFungiNumChange(OnInsectANDFungiNumChange e)
    {
        if (e.Value > 0)
        {
            OnInsectANDFungiNumPlus newE = GlobalDataEvents.OnInsectANDFungiNumPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnInsectANDFungiNumSub newE = GlobalDataEvents.OnInsectANDFungiNumSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// A time explode count change of +1 broadcasts OnTimeExplodeNumPlus with 1; a change of 0
    /// still goes out as OnTimeExplodeNumSub with 0.
    /// </summary>
    public void OnTimeExplodeNumChange(OnTimeExplodeNumChange e)
    {
        if (e.Value > 0)
        {
            OnTimeExplodeNumPlus newE = GlobalDataEvents.OnTimeExplodeNumPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnTimeExplodeNumSub newE = GlobalDataEvents.OnTimeExplodeNumSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// This round's activated time label count: +3 reaches OnThisRoundActivatedTimeLabelPlus with
    /// 3, and -3 reaches OnThisRoundActivatedTimeLabelSub with 3.
    /// </summary>
    public void OnThisRoundActivatedTimeLabelChange(OnThisRoundActivatedTimeLabelChange e)
    {
        if (e.Value > 0)
        {
            OnThisRoundActivatedTimeLabelPlus newE = GlobalDataEvents.OnThisRoundActivatedTimeLabelPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnThisRoundActivatedTimeLabelSub newE = GlobalDataEvents.OnThisRoundActivatedTimeLabelSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Each of the six pulled counter labels, 0 through 5, has its own Change, Plus and Sub types,
    /// so label 0 rising by 1 reaches only OnPulledCounterLabel0Plus listeners.
    /// </summary>
    public void OnPulledCounterLabel0Change(OnPulledCounterLabel0Change e)
    {
        if (e.Value > 0)
        {
            OnPulledCounterLabel0Plus newE = GlobalDataEvents.OnPulledCounterLabel0Plus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnPulledCounterLabel0Sub newE = GlobalDataEvents.OnPulledCounterLabel0Sub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Label 1 falling by 2 broadcasts OnPulledCounterLabel1Sub with Value 2 and nothing on the
    /// other labels' events.
    /// </summary>
    public void OnPulledCounterLabel1Change(OnPulledCounterLabel1Change e)
    {
        if (e.Value > 0)
        {
            OnPulledCounterLabel1Plus newE = GlobalDataEvents.OnPulledCounterLabel1Plus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnPulledCounterLabel1Sub newE = GlobalDataEvents.OnPulledCounterLabel1Sub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Label 2 follows the same rule: +1 gives OnPulledCounterLabel2Plus with 1.
    /// </summary>
    public void OnPulledCounterLabel2Change(OnPulledCounterLabel2Change e)
    {
        if (e.Value > 0)
        {
            OnPulledCounterLabel2Plus newE = GlobalDataEvents.OnPulledCounterLabel2Plus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnPulledCounterLabel2Sub newE = GlobalDataEvents.OnPulledCounterLabel2Sub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Label 3: a change of -1 gives OnPulledCounterLabel3Sub with 1.
    /// </summary>
    public void OnPulledCounterLabel3Change(OnPulledCounterLabel3Change e)
    {
        if (e.Value > 0)
        {
            OnPulledCounterLabel3Plus newE = GlobalDataEvents.OnPulledCounterLabel3Plus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnPulledCounterLabel3Sub newE = GlobalDataEvents.OnPulledCounterLabel3Sub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Label 4: a change of +4 gives OnPulledCounterLabel4Plus with 4.
    /// </summary>
    public void OnPulledCounterLabel4Change(OnPulledCounterLabel4Change e)
    {
        if (e.Value > 0)
        {
            OnPulledCounterLabel4Plus newE = GlobalDataEvents.OnPulledCounterLabel4Plus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnPulledCounterLabel4Sub newE = GlobalDataEvents.OnPulledCounterLabel4Sub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Label 5, the last of the six: a change of 0 gives OnPulledCounterLabel5Sub with 0, because
    /// zero is not above zero.
    /// </summary>
    public void OnPulledCounterLabel5Change(OnPulledCounterLabel5Change e)
    {
        if (e.Value > 0)
        {
            OnPulledCounterLabel5Plus newE = GlobalDataEvents.OnPulledCounterLabel5Plus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnPulledCounterLabel5Sub newE = GlobalDataEvents.OnPulledCounterLabel5Sub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// A heal-need-round change of +1 broadcasts OnHealNeedRoundPlus with 1; -1 broadcasts
    /// OnHealNeedRoundSub with 1, so listeners learn the direction only from which event they
    /// receive.
    /// </summary>
    public void OnHealNeedRoundChange(OnHealNeedRoundChange e)
    {
        if (e.Value > 0)
        {
            OnHealNeedRoundPlus newE = GlobalDataEvents.OnHealNeedRoundPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnHealNeedRoundSub newE = GlobalDataEvents.OnHealNeedRoundSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// The Times counters from here through OnYearEndTimesChange use the same split; a draw count
    /// change of +1 gives OnDrawTimesPlus with 1.
    /// </summary>
    public void OnDrawTimesChange(OnDrawTimesChange e)
    {
        if (e.Value > 0)
        {
            OnDrawTimesPlus newE = GlobalDataEvents.OnDrawTimesPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnDrawTimesSub newE = GlobalDataEvents.OnDrawTimesSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// A play count change of +2 gives OnPlayTimesPlus with 2; a change of -2 gives OnPlayTimesSub
    /// with 2.
    /// </summary>
    public void OnPlayTimesChange(OnPlayTimesChange e)
    {
        if (e.Value > 0)
        {
            OnPlayTimesPlus newE = GlobalDataEvents.OnPlayTimesPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnPlayTimesSub newE = GlobalDataEvents.OnPlayTimesSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Consume count: +1 goes out as OnConsumeTimesPlus with 1, and -1 as OnConsumeTimesSub with 1.
    /// </summary>
    public void OnConsumeTimesChange(OnConsumeTimesChange e)
    {
        if (e.Value > 0)
        {
            OnConsumeTimesPlus newE = GlobalDataEvents.OnConsumeTimesPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnConsumeTimesSub newE = GlobalDataEvents.OnConsumeTimesSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Round-end count: +1 reaches OnRoundEndTimesPlus with 1; a change of 0 reaches
    /// OnRoundEndTimesSub with 0.
    /// </summary>
    public void OnRoundEndTimesChange(OnRoundEndTimesChange e)
    {
        if (e.Value > 0)
        {
            OnRoundEndTimesPlus newE = GlobalDataEvents.OnRoundEndTimesPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnRoundEndTimesSub newE = GlobalDataEvents.OnRoundEndTimesSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Time explode count: +1 gives OnTimeExplodeTimesPlus with 1; this is a separate pair from
    /// OnTimeExplodeNum above.
    /// </summary>
    public void OnTimeExplodeTimesChange(OnTimeExplodeTimesChange e)
    {
        if (e.Value > 0)
        {
            OnTimeExplodeTimesPlus newE = GlobalDataEvents.OnTimeExplodeTimesPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnTimeExplodeTimesSub newE = GlobalDataEvents.OnTimeExplodeTimesSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Place count: +3 gives OnPlaceTimesPlus with 3, and -3 gives OnPlaceTimesSub with 3.
    /// </summary>
    public void OnPlaceTimesChange(OnPlaceTimesChange e)
    {
        if (e.Value > 0)
        {
            OnPlaceTimesPlus newE = GlobalDataEvents.OnPlaceTimesPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnPlaceTimesSub newE = GlobalDataEvents.OnPlaceTimesSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Destroy count: +1 gives OnDestroyTimesPlus with 1; -1 gives OnDestroyTimesSub with 1.
    /// </summary>
    public void OnDestroyTimesChange(OnDestroyTimesChange e)
    {
        if (e.Value > 0)
        {
            OnDestroyTimesPlus newE = GlobalDataEvents.OnDestroyTimesPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnDestroyTimesSub newE = GlobalDataEvents.OnDestroyTimesSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Grow count: +2 gives OnGrowTimesPlus with 2, and -2 gives OnGrowTimesSub with 2.
    /// </summary>
    public void OnGrowTimesChange(OnGrowTimesChange e)
    {
        if (e.Value > 0)
        {
            OnGrowTimesPlus newE = GlobalDataEvents.OnGrowTimesPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnGrowTimesSub newE = GlobalDataEvents.OnGrowTimesSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Harvest count: +1 reaches OnHarvestTimesPlus with 1, and a negative change reaches
    /// OnHarvestTimesSub with its size.
    /// </summary>
    public void OnHarvestTimesChange(OnHarvestTimesChange e)
    {
        if (e.Value > 0)
        {
            OnHarvestTimesPlus newE = GlobalDataEvents.OnHarvestTimesPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnHarvestTimesSub newE = GlobalDataEvents.OnHarvestTimesSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Year-begin count: +1 gives OnYearBeginTimesPlus with 1; -1 gives OnYearBeginTimesSub with 1.
    /// </summary>
    public void OnYearBeginTimesChange(OnYearBeginTimesChange e)
    {
        if (e.Value > 0)
        {
            OnYearBeginTimesPlus newE = GlobalDataEvents.OnYearBeginTimesPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnYearBeginTimesSub newE = GlobalDataEvents.OnYearBeginTimesSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Empty land count: if two plots are filled and this arrives as -2, OnLandEmptyNumSub is
    /// broadcast with 2; freeing one plot as +1 gives OnLandEmptyNumPlus with 1.
    /// </summary>
    public void OnLandEmptyNumChange(OnLandEmptyNumChange e)
    {
        if (e.Value > 0)
        {
            OnLandEmptyNumPlus newE = GlobalDataEvents.OnLandEmptyNumPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnLandEmptyNumSub newE = GlobalDataEvents.OnLandEmptyNumSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// This round's spell count: +1 gives OnThisRoundSpellNumPlus with 1; -1 gives
    /// OnThisRoundSpellNumSub with 1.
    /// </summary>
    public void OnThisRoundSpellNumChange(OnThisRoundSpellNumChange e)
    {
        if (e.Value > 0)
        {
            OnThisRoundSpellNumPlus newE = GlobalDataEvents.OnThisRoundSpellNumPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnThisRoundSpellNumSub newE = GlobalDataEvents.OnThisRoundSpellNumSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Round-begin count: +1 gives OnRoundBeginTimesPlus with 1; 0 gives OnRoundBeginTimesSub with
    /// 0.
    /// </summary>
    public void OnRoundBeginTimesChange(OnRoundBeginTimesChange e)
    {
        if (e.Value > 0)
        {
            OnRoundBeginTimesPlus newE = GlobalDataEvents.OnRoundBeginTimesPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnRoundBeginTimesSub newE = GlobalDataEvents.OnRoundBeginTimesSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Year-end count, the last of the first registration group: +1 gives OnYearEndTimesPlus with
    /// 1, and -1 gives OnYearEndTimesSub with 1.
    /// </summary>
    public void OnYearEndTimesChange(OnYearEndTimesChange e)
    {
        if (e.Value > 0)
        {
            OnYearEndTimesPlus newE = GlobalDataEvents.OnYearEndTimesPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnYearEndTimesSub newE = GlobalDataEvents.OnYearEndTimesSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }

    /// <summary>
    /// A KPI multiplier change of +2 broadcasts OnKPIMultiplierPlus with 2; -1 broadcasts
    /// OnKPIMultiplierSub with 1. Only the change is relayed, not the resulting multiplier.
    /// </summary>
    public void OnKPIMultiplierChange(OnKPIMultiplierChange e)
    {
        if (e.Value > 0)
        {
            OnKPIMultiplierPlus newE = GlobalDataEvents.OnKPIMultiplierPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnKPIMultiplierSub newE = GlobalDataEvents.OnKPIMultiplierSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }

    /// <summary>
    /// A change of +1 goes out as OnCannotPlayCardPlus with 1, and -1 as OnCannotPlayCardSub with
    /// 1. Neither event carries a sign, so listeners must tell the direction by event type.
    /// </summary>
    public void OnCannotPlayCardChange(OnCannotPlayCardChange e)
    {
        if (e.Value > 0)
        {
            OnCannotPlayCardPlus newE = GlobalDataEvents.OnCannotPlayCardPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnCannotPlayCardSub newE = GlobalDataEvents.OnCannotPlayCardSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// The all-grow multiplier change is relayed the same way as the KPI one: +3 gives
    /// OnAllGrowMultiplierPlus with 3, and -3 gives OnAllGrowMultiplierSub with 3.
    /// </summary>
    public void OnAllGrowMultiplierChange(OnAllGrowMultiplierChange e)
    {
        if (e.Value > 0)
        {
            OnAllGrowMultiplierPlus newE = GlobalDataEvents.OnAllGrowMultiplierPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnAllGrowMultiplierSub newE = GlobalDataEvents.OnAllGrowMultiplierSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// Here Sub is part of the tracked quantity's name, so a drop in it is broadcast as
    /// OnThisRoundHealthSubSub; a change of -3 gives Value 3, and +3 gives OnThisRoundHealthSubPlus
    /// with 3.
    /// </summary>
    public void OnThisRoundHealthSubChange(OnThisRoundHealthSubChange e)
    {
        if (e.Value > 0)
        {
            OnThisRoundHealthSubPlus newE = GlobalDataEvents.OnThisRoundHealthSubPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnThisRoundHealthSubSub newE = GlobalDataEvents.OnThisRoundHealthSubSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    // 当年健康+
    public void OnThisYearHealthAddChange(OnThisYearHealthAddChange e)
    {
        // A change of +2 broadcasts OnThisYearHealthAddPlus with 2; -2 broadcasts
        // OnThisYearHealthAddSub with 2.
        if (e.Value > 0)
        {
            OnThisYearHealthAddPlus newE = GlobalDataEvents.OnThisYearHealthAddPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnThisYearHealthAddSub newE = GlobalDataEvents.OnThisYearHealthAddSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
    /// <summary>
    /// This round's derivative count, the last handler: +1 gives OnThisRoundDerivativeNumPlus with
    /// 1, and -1 gives OnThisRoundDerivativeNumSub with 1; its registration is the final line of
    /// each block in Awake and OnDestroy.
    /// </summary>
    public void OnThisRoundDerivativeNumChange(OnThisRoundDerivativeNumChange e)
    {
        if (e.Value > 0)
        {
            OnThisRoundDerivativeNumPlus newE = GlobalDataEvents.OnThisRoundDerivativeNumPlus;
            newE.Value = e.Value;
            EventManager.Broadcast(newE);
        }
        else
        {
            OnThisRoundDerivativeNumSub newE = GlobalDataEvents.OnThisRoundDerivativeNumSub;
            newE.Value = -e.Value;
            EventManager.Broadcast(newE);
        }
    }
}
