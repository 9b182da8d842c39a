/*
 * Forwards changes in global game values from the static EventManager to the Watcher component on
 * the same GameObject. Awake caches that Watcher. AddWatch then subscribes one handler for each
 * event type whose name string appears in the Watcher's _watchValue, so a Watcher hears only the
 * changes it listed. Every handler does the same thing: it builds a key from the event's runtime
 * type name by dropping the first ten characters, then passes that key and e.Value to
 * Watcher.HandleWatchGlobalValue. RemoveWatch unsubscribes all 85 handlers whatever was
 * subscribed, and nothing in this class calls AddWatch or RemoveWatch itself, so when they run is
 * up to the caller.
 */
using Manager;
using UnityEngine;

/// <summary>
/// The only state held is the Watcher reference. The watched values live in four parallel lists:
/// the string checks in AddWatch, the removals in RemoveWatch, the handler methods and the event
/// types they take. Adding or renaming a watched value means changing all four places with matching
/// names, or the subscription, its removal and its key drift apart.
/// </summary>
public class Listener_GlobalValue : MonoBehaviour
{
    /// <summary>
    /// Public, so Unity serializes it and shows it in the Inspector, but Awake overwrites it with
    /// GetComponent, so any value assigned there is replaced. AddWatch and every handler read it
    /// without a null check.
    /// </summary>
    public Watcher Interface;

    /// <summary>
    /// Runs once when the component loads, before any Start. A script calling AddWatch from its own
    /// Start therefore finds Interface already set. A call made from another object's Awake may run
    /// before this one, because Unity does not fix Awake order across objects by default.
    /// </summary>
    private void Awake()
    {
        // Searches only this GameObject, not its parents or children. If no Watcher is attached,
        // Interface holds no usable component, and the first member access in AddWatch or a
        // handler fails.
        this.Interface = GetComponent<Watcher>();
    }

    /// <summary>
    /// Each check reads _watchValue when AddWatch runs, so entries added later take effect only if
    /// AddWatch runs again. The checks are independent ifs with no else, so one _watchValue can
    /// enable any number of subscriptions. Calling AddWatch twice without RemoveWatch in between
    /// hands the same handler to AddListener again, and whether that doubles delivery depends on
    /// EventManager.
    /// </summary>
    public void AddWatch()
    {
        // Contains follows whatever type _watchValue has. If it is a string, the test is a
        // substring match, so one entry can satisfy several checks below. If it is a collection of
        // strings, each entry must equal the tested name exactly.
        if (this.Interface._watchValue.Contains("MoneyPlus"))
        {
            // The first four event types end in Event, and the rest start with On. The strings
            // tested here match neither spelling, so a new entry needs its string, event type and
            // handler name each written out by hand.
            EventManager.AddListener<MoneyPlusEvent>(OnMoneyPlus);
        }
        if (this.Interface._watchValue.Contains("MoneySub"))
        {
            EventManager.AddListener<MoneySubEvent>(OnMoneySub);
        }
        if (this.Interface._watchValue.Contains("TimeLabelPlus"))
        {
            EventManager.AddListener<TimeLabelPlusEvent>(OnTimeLabelPlus);
        }
        if (this.Interface._watchValue.Contains("TimeLabelSub"))
        {
            EventManager.AddListener<TimeLabelSubEvent>(OnTimeLabelSub);
        }
        // With a string _watchValue, the entry TempTimeLabelLimitPlus contains TimeLabelLimitPlus,
        // and RemainTempTimeLabelLimitPlus contains both. A single RemainTempTimeLabelLimitPlus
        // entry therefore passes this check, the TempTimeLabelLimitPlus check and its own, and
        // subscribes three handlers.
        if (this.Interface._watchValue.Contains("TimeLabelLimitPlus"))
        {
            // The generic argument names the event type OnTimeLabelLimitPlus, and the plain
            // argument names this class's method of the same name. C# reads the first in a type
            // context and the second as a method group, so both can share one identifier. The same
            // holds for every On-prefixed pair below.
            EventManager.AddListener<OnTimeLabelLimitPlus>(OnTimeLabelLimitPlus);
        }
        if (this.Interface._watchValue.Contains("TimeLabelLimitSub"))
        {
            EventManager.AddListener<OnTimeLabelLimitSub>(OnTimeLabelLimitSub);
        }
        if (this.Interface._watchValue.Contains("TempTimeLabelLimitPlus"))
        {
            EventManager.AddListener<OnTempTimeLabelLimitPlus>(OnTempTimeLabelLimitPlus);
        }
        if (this.Interface._watchValue.Contains("TempTimeLabelLimitSub"))
        {
            EventManager.AddListener<OnTempTimeLabelLimitSub>(OnTempTimeLabelLimitSub);
        }
        // With a string _watchValue, the entries ThisRoundHealthSubPlus and ThisRoundHealthSubSub
        // both contain HealthSub, so they also pass the HealthSub check below. Neither contains
        // HealthPlus, and ThisYearHealthAddPlus contains neither.
        if (this.Interface._watchValue.Contains("HealthPlus"))
        {
            EventManager.AddListener<OnHealthPlus>(OnHealthPlus);
        }
        if (this.Interface._watchValue.Contains("HealthSub"))
        {
            EventManager.AddListener<OnHealthSub>(OnHealthSub);
        }
        // ExcessiveHealPlus is the only watched value with no Sub check, no Sub removal and no Sub
        // handler. That is why each of the three lists has 85 entries, an odd number, instead of
        // whole Plus/Sub pairs.
        if (this.Interface._watchValue.Contains("ExcessiveHealPlus"))
        {
            EventManager.AddListener<OnExcessiveHealPlus>(OnExcessiveHealPlus);
        }
        if (this.Interface._watchValue.Contains("TimeExplodeShieldPlus"))
        {
            EventManager.AddListener<OnTimeExplodeShieldPlus>(OnTimeExplodeShieldPlus);
        }
        if (this.Interface._watchValue.Contains("TimeExplodeShieldSub"))
        {
            EventManager.AddListener<OnTimeExplodeShieldSub>(OnTimeExplodeShieldSub);
        }
        if (this.Interface._watchValue.Contains("RemainTempTimeLabelLimitPlus"))
        {
            EventManager.AddListener<OnRemainTempTimeLabelLimitPlus>(OnRemainTempTimeLabelLimitPlus);
        }
        if (this.Interface._watchValue.Contains("RemainTempTimeLabelLimitSub"))
        {
            EventManager.AddListener<OnRemainTempTimeLabelLimitSub>(OnRemainTempTimeLabelLimitSub);
        }
        // With a string _watchValue, ThisRoundPlacedItemNumPlus contains PlacedItemNumPlus, and
        // ThisRoundInsectANDFungiNumPlus contains InsectANDFungiNumPlus, likewise for the Sub
        // forms. Each such entry also subscribes the handler for the plain value checked further
        // down.
        if (this.Interface._watchValue.Contains("ThisRoundPlacedItemNumPlus"))
        {
            EventManager.AddListener<OnThisRoundPlacedItemNumPlus>(OnThisRoundPlacedItemNumPlus);
        }
        if (this.Interface._watchValue.Contains("ThisRoundPlacedItemNumSub"))
        {
            EventManager.AddListener<OnThisRoundPlacedItemNumSub>(OnThisRoundPlacedItemNumSub);
        }
        if (this.Interface._watchValue.Contains("ThisRoundConsumeNumPlus"))
        {
            EventManager.AddListener<OnThisRoundConsumeNumPlus>(OnThisRoundConsumeNumPlus);
        }
        if (this.Interface._watchValue.Contains("ThisRoundConsumeNumSub"))
        {
            EventManager.AddListener<OnThisRoundConsumeNumSub>(OnThisRoundConsumeNumSub);
        }
        if (this.Interface._watchValue.Contains("PlacedItemNumPlus"))
        {
            EventManager.AddListener<OnPlacedItemNumPlus>(OnPlacedItemNumPlus);
        }
        if (this.Interface._watchValue.Contains("PlacedItemNumSub"))
        {
            EventManager.AddListener<OnPlacedItemNumSub>(OnPlacedItemNumSub);
        }
        if (this.Interface._watchValue.Contains("TransferedInsectsNumPlus"))
        {
            EventManager.AddListener<OnTransferedInsectsNumPlus>(OnTransferedInsectsNumPlus);
        }
        if (this.Interface._watchValue.Contains("TransferedInsectsNumSub"))
        {
            EventManager.AddListener<OnTransferedInsectsNumSub>(OnTransferedInsectsNumSub);
        }
        if (this.Interface._watchValue.Contains("ThisRoundInsectANDFungiNumPlus"))
        {
            EventManager.AddListener<OnThisRoundInsectANDFungiNumPlus>(OnThisRoundInsectANDFungiNumPlus);
        }
        if (this.Interface._watchValue.Contains("ThisRoundInsectANDFungiNumSub"))
        {
            EventManager.AddListener<OnThisRoundInsectANDFungiNumSub>(OnThisRoundInsectANDFungiNumSub);
        }
        if (this.Interface._watchValue.Contains("InsectANDFungiNumPlus"))
        {
            EventManager.AddListener<OnInsectANDFungiNumPlus>(OnInsectANDFungiNumPlus);
        }
        if (this.Interface._watchValue.Contains("InsectANDFungiNumSub"))
        {
            EventManager.AddListener<OnInsectANDFungiNumSub>(OnInsectANDFungiNumSub);
        }
        // TimeExplodeNum, TimeExplodeTimes and TimeExplodeShield are separate event types with
        // separate strings. None of their Plus or Sub names contains another, so a substring match
        // keeps them apart.
        if (this.Interface._watchValue.Contains("TimeExplodeNumPlus"))
        {
            EventManager.AddListener<OnTimeExplodeNumPlus>(OnTimeExplodeNumPlus);
        }
        if (this.Interface._watchValue.Contains("TimeExplodeNumSub"))
        {
            EventManager.AddListener<OnTimeExplodeNumSub>(OnTimeExplodeNumSub);
        }
        if (this.Interface._watchValue.Contains("ThisRoundActivatedTimeLabelPlus"))
        {
            EventManager.AddListener<OnThisRoundActivatedTimeLabelPlus>(OnThisRoundActivatedTimeLabelPlus);
        }
        if (this.Interface._watchValue.Contains("ThisRoundActivatedTimeLabelSub"))
        {
            EventManager.AddListener<OnThisRoundActivatedTimeLabelSub>(OnThisRoundActivatedTimeLabelSub);
        }
        // The six PulledCounterLabel pairs, numbered 0 to 5, are twelve distinct event types
        // rather than one type carrying an index. Each index therefore needs its own check,
        // removal and handler, and a seventh label would need all three added.
        if (this.Interface._watchValue.Contains("PulledCounterLabel0Plus"))
        {
            EventManager.AddListener<OnPulledCounterLabel0Plus>(OnPulledCounterLabel0Plus);
        }
        if (this.Interface._watchValue.Contains("PulledCounterLabel0Sub"))
        {
            EventManager.AddListener<OnPulledCounterLabel0Sub>(OnPulledCounterLabel0Sub);
        }
        if (this.Interface._watchValue.Contains("PulledCounterLabel1Plus"))
        {
            EventManager.AddListener<OnPulledCounterLabel1Plus>(OnPulledCounterLabel1Plus);
        }
        if (this.Interface._watchValue.Contains("PulledCounterLabel1Sub"))
        {
            EventManager.AddListener<OnPulledCounterLabel1Sub>(OnPulledCounterLabel1Sub);
        }
        if (this.Interface._watchValue.Contains("PulledCounterLabel2Plus"))
        {
            EventManager.AddListener<OnPulledCounterLabel2Plus>(OnPulledCounterLabel2Plus);
        }
        if (this.Interface._watchValue.Contains("PulledCounterLabel2Sub"))
        {
            EventManager.AddListener<OnPulledCounterLabel2Sub>(OnPulledCounterLabel2Sub);
        }
        if (this.Interface._watchValue.Contains("PulledCounterLabel3Plus"))
        {
            EventManager.AddListener<OnPulledCounterLabel3Plus>(OnPulledCounterLabel3Plus);
        }
        if (this.Interface._watchValue.Contains("PulledCounterLabel3Sub"))
        {
            EventManager.AddListener<OnPulledCounterLabel3Sub>(OnPulledCounterLabel3Sub);
        }
        if (this.Interface._watchValue.Contains("PulledCounterLabel4Plus"))
        {
            EventManager.AddListener<OnPulledCounterLabel4Plus>(OnPulledCounterLabel4Plus);
        }
        if (this.Interface._watchValue.Contains("PulledCounterLabel4Sub"))
        {
            EventManager.AddListener<OnPulledCounterLabel4Sub>(OnPulledCounterLabel4Sub);
        }
        if (this.Interface._watchValue.Contains("PulledCounterLabel5Plus"))
        {
            EventManager.AddListener<OnPulledCounterLabel5Plus>(OnPulledCounterLabel5Plus);
        }
        if (this.Interface._watchValue.Contains("PulledCounterLabel5Sub"))
        {
            EventManager.AddListener<OnPulledCounterLabel5Sub>(OnPulledCounterLabel5Sub);
        }
        if (this.Interface._watchValue.Contains("HealNeedRoundPlus"))
        {
            EventManager.AddListener<OnHealNeedRoundPlus>(OnHealNeedRoundPlus);
        }
        if (this.Interface._watchValue.Contains("HealNeedRoundSub"))
        {
            EventManager.AddListener<OnHealNeedRoundSub>(OnHealNeedRoundSub);
        }
        // From DrawTimes to YearEndTimes, each pair follows the pattern of one string, one event
        // type and one handler. A watcher that lists only the Plus string never hears the Sub
        // event for that value.
        if (this.Interface._watchValue.Contains("DrawTimesPlus"))
        {
            EventManager.AddListener<OnDrawTimesPlus>(OnDrawTimesPlus);
        }
        if (this.Interface._watchValue.Contains("DrawTimesSub"))
        {
            EventManager.AddListener<OnDrawTimesSub>(OnDrawTimesSub);
        }
        if (this.Interface._watchValue.Contains("PlayTimesPlus"))
        {
            EventManager.AddListener<OnPlayTimesPlus>(OnPlayTimesPlus);
        }
        if (this.Interface._watchValue.Contains("PlayTimesSub"))
        {
            EventManager.AddListener<OnPlayTimesSub>(OnPlayTimesSub);
        }
        if (this.Interface._watchValue.Contains("ConsumeTimesPlus"))
        {
            EventManager.AddListener<OnConsumeTimesPlus>(OnConsumeTimesPlus);
        }
        if (this.Interface._watchValue.Contains("ConsumeTimesSub"))
        {
            EventManager.AddListener<OnConsumeTimesSub>(OnConsumeTimesSub);
        }
        if (this.Interface._watchValue.Contains("RoundEndTimesPlus"))
        {
            EventManager.AddListener<OnRoundEndTimesPlus>(OnRoundEndTimesPlus);
        }
        if (this.Interface._watchValue.Contains("RoundEndTimesSub"))
        {
            EventManager.AddListener<OnRoundEndTimesSub>(OnRoundEndTimesSub);
        }
        if (this.Interface._watchValue.Contains("TimeExplodeTimesPlus"))
        {
            EventManager.AddListener<OnTimeExplodeTimesPlus>(OnTimeExplodeTimesPlus);
        }
        if (this.Interface._watchValue.Contains("TimeExplodeTimesSub"))
        {
            EventManager.AddListener<OnTimeExplodeTimesSub>(OnTimeExplodeTimesSub);
        }
        if (this.Interface._watchValue.Contains("PlaceTimesPlus"))
        {
            EventManager.AddListener<OnPlaceTimesPlus>(OnPlaceTimesPlus);
        }
        if (this.Interface._watchValue.Contains("PlaceTimesSub"))
        {
            EventManager.AddListener<OnPlaceTimesSub>(OnPlaceTimesSub);
        }
        if (this.Interface._watchValue.Contains("DestroyTimesPlus"))
        {
            EventManager.AddListener<OnDestroyTimesPlus>(OnDestroyTimesPlus);
        }
        if (this.Interface._watchValue.Contains("DestroyTimesSub"))
        {
            EventManager.AddListener<OnDestroyTimesSub>(OnDestroyTimesSub);
        }
        if (this.Interface._watchValue.Contains("GrowTimesPlus"))
        {
            EventManager.AddListener<OnGrowTimesPlus>(OnGrowTimesPlus);
        }
        if (this.Interface._watchValue.Contains("GrowTimesSub"))
        {
            EventManager.AddListener<OnGrowTimesSub>(OnGrowTimesSub);
        }
        if (this.Interface._watchValue.Contains("HarvestTimesPlus"))
        {
            EventManager.AddListener<OnHarvestTimesPlus>(OnHarvestTimesPlus);
        }
        if (this.Interface._watchValue.Contains("HarvestTimesSub"))
        {
            EventManager.AddListener<OnHarvestTimesSub>(OnHarvestTimesSub);
        }
        if (this.Interface._watchValue.Contains("YearBeginTimesPlus"))
        {
            EventManager.AddListener<OnYearBeginTimesPlus>(OnYearBeginTimesPlus);
        }
        if (this.Interface._watchValue.Contains("YearBeginTimesSub"))
        {
            EventManager.AddListener<OnYearBeginTimesSub>(OnYearBeginTimesSub);
        }
        if (this.Interface._watchValue.Contains("LandEmptyNumPlus"))
        {
            EventManager.AddListener<OnLandEmptyNumPlus>(OnLandEmptyNumPlus);
        }
        if (this.Interface._watchValue.Contains("LandEmptyNumSub"))
        {
            EventManager.AddListener<OnLandEmptyNumSub>(OnLandEmptyNumSub);
        }
        if (this.Interface._watchValue.Contains("ThisRoundSpellNumPlus"))
        {
            EventManager.AddListener<OnThisRoundSpellNumPlus>(OnThisRoundSpellNumPlus);
        }
        if (this.Interface._watchValue.Contains("ThisRoundSpellNumSub"))
        {
            EventManager.AddListener<OnThisRoundSpellNumSub>(OnThisRoundSpellNumSub);
        }
        if (this.Interface._watchValue.Contains("RoundBeginTimesPlus"))
        {
            EventManager.AddListener<OnRoundBeginTimesPlus>(OnRoundBeginTimesPlus);
        }
        if (this.Interface._watchValue.Contains("RoundBeginTimesSub"))
        {
            EventManager.AddListener<OnRoundBeginTimesSub>(OnRoundBeginTimesSub);
        }
        if (this.Interface._watchValue.Contains("YearEndTimesPlus"))
        {
            EventManager.AddListener<OnYearEndTimesPlus>(OnYearEndTimesPlus);
        }
        if (this.Interface._watchValue.Contains("YearEndTimesSub"))
        {
            EventManager.AddListener<OnYearEndTimesSub>(OnYearEndTimesSub);
        }
        if (this.Interface._watchValue.Contains("KPIMultiplierPlus"))
        {
            EventManager.AddListener<OnKPIMultiplierPlus>(OnKPIMultiplierPlus);
        }
        if (this.Interface._watchValue.Contains("KPIMultiplierSub"))
        {
            EventManager.AddListener<OnKPIMultiplierSub>(OnKPIMultiplierSub);
        }
        if (this.Interface._watchValue.Contains("CannotPlayCardPlus"))
        {
            EventManager.AddListener<OnCannotPlayCardPlus>(OnCannotPlayCardPlus);
        }
        if (this.Interface._watchValue.Contains("CannotPlayCardSub"))
        {
            EventManager.AddListener<OnCannotPlayCardSub>(OnCannotPlayCardSub);
        }
        if (this.Interface._watchValue.Contains("AllGrowMultiplierPlus"))
        {
            EventManager.AddListener<OnAllGrowMultiplierPlus>(OnAllGrowMultiplierPlus);
        }
        if (this.Interface._watchValue.Contains("AllGrowMultiplierSub"))
        {
            EventManager.AddListener<OnAllGrowMultiplierSub>(OnAllGrowMultiplierSub);
        }
        // ThisRoundHealthSubSub holds Sub twice. The inner Sub belongs to the value name, and the
        // final Sub selects the decrease event, so the whole string must be listed for that
        // subscription.
        if (this.Interface._watchValue.Contains("ThisRoundHealthSubPlus"))
        {
            EventManager.AddListener<OnThisRoundHealthSubPlus>(OnThisRoundHealthSubPlus);
        }
        if (this.Interface._watchValue.Contains("ThisRoundHealthSubSub"))
        {
            EventManager.AddListener<OnThisRoundHealthSubSub>(OnThisRoundHealthSubSub);
        }
        if (this.Interface._watchValue.Contains("ThisYearHealthAddPlus"))
        {
            EventManager.AddListener<OnThisYearHealthAddPlus>(OnThisYearHealthAddPlus);
        }
        if (this.Interface._watchValue.Contains("ThisYearHealthAddSub"))
        {
            EventManager.AddListener<OnThisYearHealthAddSub>(OnThisYearHealthAddSub);
        }
        if (this.Interface._watchValue.Contains("ThisRoundDerivativeNumPlus"))
        {
            EventManager.AddListener<OnThisRoundDerivativeNumPlus>(OnThisRoundDerivativeNumPlus);
        }
        // This is the last check. A value appended after it also needs a RemoveListener line in
        // RemoveWatch and a handler method below, or RemoveWatch will not take the new
        // subscription off EventManager.
        if (this.Interface._watchValue.Contains("ThisRoundDerivativeNumSub"))
        {
            EventManager.AddListener<OnThisRoundDerivativeNumSub>(OnThisRoundDerivativeNumSub);
        }
    }

    /// <summary>
    /// Ignores _watchValue and asks EventManager to drop every handler, including ones AddWatch
    /// never registered. It therefore relies on RemoveListener accepting a delegate that is not
    /// subscribed. As far as this class goes, it can run before or after AddWatch and any number of
    /// times.
    /// </summary>
    public void RemoveWatch()
    {
        // Each method group here builds a new delegate instance. Delegates compare equal when
        // their target object and method match, so this fresh delegate matches the one AddWatch
        // passed in for the same handler on this component.
        EventManager.RemoveListener<MoneyPlusEvent>(OnMoneyPlus);
        EventManager.RemoveListener<MoneySubEvent>(OnMoneySub);
        EventManager.RemoveListener<TimeLabelPlusEvent>(OnTimeLabelPlus);
        EventManager.RemoveListener<TimeLabelSubEvent>(OnTimeLabelSub);
        EventManager.RemoveListener<OnTimeLabelLimitPlus>(OnTimeLabelLimitPlus);
        EventManager.RemoveListener<OnTimeLabelLimitSub>(OnTimeLabelLimitSub);
        EventManager.RemoveListener<OnTempTimeLabelLimitPlus>(OnTempTimeLabelLimitPlus);
        EventManager.RemoveListener<OnTempTimeLabelLimitSub>(OnTempTimeLabelLimitSub);
        EventManager.RemoveListener<OnHealthPlus>(OnHealthPlus);
        EventManager.RemoveListener<OnHealthSub>(OnHealthSub);
        // No Sub removal follows, matching AddWatch and the handlers below, none of which has an
        // ExcessiveHealSub counterpart.
        EventManager.RemoveListener<OnExcessiveHealPlus>(OnExcessiveHealPlus);
        EventManager.RemoveListener<OnTimeExplodeShieldPlus>(OnTimeExplodeShieldPlus);
        EventManager.RemoveListener<OnTimeExplodeShieldSub>(OnTimeExplodeShieldSub);
        EventManager.RemoveListener<OnRemainTempTimeLabelLimitPlus>(OnRemainTempTimeLabelLimitPlus);
        EventManager.RemoveListener<OnRemainTempTimeLabelLimitSub>(OnRemainTempTimeLabelLimitSub);
        EventManager.RemoveListener<OnThisRoundPlacedItemNumPlus>(OnThisRoundPlacedItemNumPlus);
        EventManager.RemoveListener<OnThisRoundPlacedItemNumSub>(OnThisRoundPlacedItemNumSub);
        EventManager.RemoveListener<OnThisRoundConsumeNumPlus>(OnThisRoundConsumeNumPlus);
        EventManager.RemoveListener<OnThisRoundConsumeNumSub>(OnThisRoundConsumeNumSub);
        EventManager.RemoveListener<OnPlacedItemNumPlus>(OnPlacedItemNumPlus);
        EventManager.RemoveListener<OnPlacedItemNumSub>(OnPlacedItemNumSub);
        EventManager.RemoveListener<OnTransferedInsectsNumPlus>(OnTransferedInsectsNumPlus);
        EventManager.RemoveListener<OnTransferedInsectsNumSub>(OnTransferedInsectsNumSub);
        EventManager.RemoveListener<OnThisRoundInsectANDFungiNumPlus>(OnThisRoundInsectANDFungiNumPlus);
        EventManager.RemoveListener<OnThisRoundInsectANDFungiNumSub>(OnThisRoundInsectANDFungiNumSub);
        EventManager.RemoveListener<OnInsectANDFungiNumPlus>(OnInsectANDFungiNumPlus);
        EventManager.RemoveListener<OnInsectANDFungiNumSub>(OnInsectANDFungiNumSub);
        EventManager.RemoveListener<OnTimeExplodeNumPlus>(OnTimeExplodeNumPlus);
        EventManager.RemoveListener<OnTimeExplodeNumSub>(OnTimeExplodeNumSub);
        EventManager.RemoveListener<OnThisRoundActivatedTimeLabelPlus>(OnThisRoundActivatedTimeLabelPlus);
        EventManager.RemoveListener<OnThisRoundActivatedTimeLabelSub>(OnThisRoundActivatedTimeLabelSub);
        // Order here has no effect on the result. Keeping it the same as in AddWatch makes a
        // missing or extra line easy to spot by comparing the two lists.
        EventManager.RemoveListener<OnPulledCounterLabel0Plus>(OnPulledCounterLabel0Plus);
        EventManager.RemoveListener<OnPulledCounterLabel0Sub>(OnPulledCounterLabel0Sub);
        EventManager.RemoveListener<OnPulledCounterLabel1Plus>(OnPulledCounterLabel1Plus);
        EventManager.RemoveListener<OnPulledCounterLabel1Sub>(OnPulledCounterLabel1Sub);
        EventManager.RemoveListener<OnPulledCounterLabel2Plus>(OnPulledCounterLabel2Plus);
        EventManager.RemoveListener<OnPulledCounterLabel2Sub>(OnPulledCounterLabel2Sub);
        EventManager.RemoveListener<OnPulledCounterLabel3Plus>(OnPulledCounterLabel3Plus);
        EventManager.RemoveListener<OnPulledCounterLabel3Sub>(OnPulledCounterLabel3Sub);
        EventManager.RemoveListener<OnPulledCounterLabel4Plus>(OnPulledCounterLabel4Plus);
        EventManager.RemoveListener<OnPulledCounterLabel4Sub>(OnPulledCounterLabel4Sub);
        EventManager.RemoveListener<OnPulledCounterLabel5Plus>(OnPulledCounterLabel5Plus);
        EventManager.RemoveListener<OnPulledCounterLabel5Sub>(OnPulledCounterLabel5Sub);
        EventManager.RemoveListener<OnHealNeedRoundPlus>(OnHealNeedRoundPlus);
        EventManager.RemoveListener<OnHealNeedRoundSub>(OnHealNeedRoundSub);
        EventManager.RemoveListener<OnDrawTimesPlus>(OnDrawTimesPlus);
        EventManager.RemoveListener<OnDrawTimesSub>(OnDrawTimesSub);
        EventManager.RemoveListener<OnPlayTimesPlus>(OnPlayTimesPlus);
        EventManager.RemoveListener<OnPlayTimesSub>(OnPlayTimesSub);
        EventManager.RemoveListener<OnConsumeTimesPlus>(OnConsumeTimesPlus);
        EventManager.RemoveListener<OnConsumeTimesSub>(OnConsumeTimesSub);
        EventManager.RemoveListener<OnRoundEndTimesPlus>(OnRoundEndTimesPlus);
        EventManager.RemoveListener<OnRoundEndTimesSub>(OnRoundEndTimesSub);
        EventManager.RemoveListener<OnTimeExplodeTimesPlus>(OnTimeExplodeTimesPlus);
        EventManager.RemoveListener<OnTimeExplodeTimesSub>(OnTimeExplodeTimesSub);
        EventManager.RemoveListener<OnPlaceTimesPlus>(OnPlaceTimesPlus);
        EventManager.RemoveListener<OnPlaceTimesSub>(OnPlaceTimesSub);
        EventManager.RemoveListener<OnDestroyTimesPlus>(OnDestroyTimesPlus);
        EventManager.RemoveListener<OnDestroyTimesSub>(OnDestroyTimesSub);
        EventManager.RemoveListener<OnGrowTimesPlus>(OnGrowTimesPlus);
        EventManager.RemoveListener<OnGrowTimesSub>(OnGrowTimesSub);
        EventManager.RemoveListener<OnHarvestTimesPlus>(OnHarvestTimesPlus);
        EventManager.RemoveListener<OnHarvestTimesSub>(OnHarvestTimesSub);
        EventManager.RemoveListener<OnYearBeginTimesPlus>(OnYearBeginTimesPlus);
        EventManager.RemoveListener<OnYearBeginTimesSub>(OnYearBeginTimesSub);
        EventManager.RemoveListener<OnLandEmptyNumPlus>(OnLandEmptyNumPlus);
        EventManager.RemoveListener<OnLandEmptyNumSub>(OnLandEmptyNumSub);
        EventManager.RemoveListener<OnThisRoundSpellNumPlus>(OnThisRoundSpellNumPlus);
        EventManager.RemoveListener<OnThisRoundSpellNumSub>(OnThisRoundSpellNumSub);
        EventManager.RemoveListener<OnRoundBeginTimesPlus>(OnRoundBeginTimesPlus);
        EventManager.RemoveListener<OnRoundBeginTimesSub>(OnRoundBeginTimesSub);
        EventManager.RemoveListener<OnYearEndTimesPlus>(OnYearEndTimesPlus);
        EventManager.RemoveListener<OnYearEndTimesSub>(OnYearEndTimesSub);
        EventManager.RemoveListener<OnKPIMultiplierPlus>(OnKPIMultiplierPlus);
        EventManager.RemoveListener<OnKPIMultiplierSub>(OnKPIMultiplierSub);
        EventManager.RemoveListener<OnCannotPlayCardPlus>(OnCannotPlayCardPlus);
        EventManager.RemoveListener<OnCannotPlayCardSub>(OnCannotPlayCardSub);
        EventManager.RemoveListener<OnAllGrowMultiplierPlus>(OnAllGrowMultiplierPlus);
        EventManager.RemoveListener<OnAllGrowMultiplierSub>(OnAllGrowMultiplierSub);
        EventManager.RemoveListener<OnThisRoundHealthSubPlus>(OnThisRoundHealthSubPlus);
        EventManager.RemoveListener<OnThisRoundHealthSubSub>(OnThisRoundHealthSubSub);
        EventManager.RemoveListener<OnThisYearHealthAddPlus>(OnThisYearHealthAddPlus);
        EventManager.RemoveListener<OnThisYearHealthAddSub>(OnThisYearHealthAddSub);
        EventManager.RemoveListener<OnThisRoundDerivativeNumPlus>(OnThisRoundDerivativeNumPlus);
        // This is the last of the 85 removals. The count must equal the number of possible
        // AddListener calls, or some subscription survives RemoveWatch.
        EventManager.RemoveListener<OnThisRoundDerivativeNumSub>(OnThisRoundDerivativeNumSub);
    }

    /// <summary>
    /// Type.ToString gives the runtime type's namespace-qualified name, and Remove(0, 10) cuts its
    /// first ten characters to form the key. Only the front is cut, so this type's Event suffix
    /// survives: a full name of any ten characters followed by MoneyPlusEvent yields the key
    /// MoneyPlusEvent.
    /// </summary>
    public void OnMoneyPlus(MoneyPlusEvent e)
    {
        // Remove(0, 10) throws ArgumentOutOfRangeException when the full name is shorter than ten
        // characters, and returns an empty key when it is exactly ten.
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    /// <summary>
    /// Sub handlers pass e.Value exactly as received, with no negation. Only the key carries the
    /// direction, so any sign handling happens inside HandleWatchGlobalValue.
    /// </summary>
    public void OnMoneySub(MoneySubEvent e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    /// <summary>
    /// GetType returns the runtime type, not the parameter type. If an instance of a type derived
    /// from TimeLabelPlusEvent reached this handler, the key would come from the derived type's
    /// name.
    /// </summary>
    public void OnTimeLabelPlus(TimeLabelPlusEvent e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnTimeLabelSub(TimeLabelSubEvent e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    /// <summary>
    /// The key depends on the namespace as well as the type name. Moving this event type to a
    /// namespace of different length changes which characters Remove(0, 10) cuts, and so changes
    /// the key the Watcher receives.
    /// </summary>
    public void OnTimeLabelLimitPlus(OnTimeLabelLimitPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnTimeLabelLimitSub(OnTimeLabelLimitSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnTempTimeLabelLimitPlus(OnTempTimeLabelLimitPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnTempTimeLabelLimitSub(OnTempTimeLabelLimitSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    /// <summary>
    /// Nothing here filters on the key. The _watchValue test happened once in AddWatch, so this
    /// handler runs for every OnHealthPlus event until RemoveWatch takes it off.
    /// </summary>
    public void OnHealthPlus(OnHealthPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnHealthSub(OnHealthSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    /// <summary>
    /// This class has no handler for a decrease of this value, so only increases reach the Watcher
    /// under this key.
    /// </summary>
    public void OnExcessiveHealPlus(OnExcessiveHealPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnTimeExplodeShieldPlus(OnTimeExplodeShieldPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnTimeExplodeShieldSub(OnTimeExplodeShieldSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    /// <summary>
    /// The ten-character cut is the same for every handler, however long the type name is. Only the
    /// part after the cut differs, which is what tells the Watcher the events apart.
    /// </summary>
    public void OnRemainTempTimeLabelLimitPlus(OnRemainTempTimeLabelLimitPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnRemainTempTimeLabelLimitSub(OnRemainTempTimeLabelLimitSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    /// <summary>
    /// The handler is public, so other code can call it directly with an event instance. That
    /// instance reaches the Watcher the same way as one raised through EventManager.
    /// </summary>
    public void OnThisRoundPlacedItemNumPlus(OnThisRoundPlacedItemNumPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnThisRoundPlacedItemNumSub(OnThisRoundPlacedItemNumSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnThisRoundConsumeNumPlus(OnThisRoundConsumeNumPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnThisRoundConsumeNumSub(OnThisRoundConsumeNumSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPlacedItemNumPlus(OnPlacedItemNumPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPlacedItemNumSub(OnPlacedItemNumSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnTransferedInsectsNumPlus(OnTransferedInsectsNumPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnTransferedInsectsNumSub(OnTransferedInsectsNumSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnThisRoundInsectANDFungiNumPlus(OnThisRoundInsectANDFungiNumPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnThisRoundInsectANDFungiNumSub(OnThisRoundInsectANDFungiNumSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnInsectANDFungiNumPlus(OnInsectANDFungiNumPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnInsectANDFungiNumSub(OnInsectANDFungiNumSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnTimeExplodeNumPlus(OnTimeExplodeNumPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnTimeExplodeNumSub(OnTimeExplodeNumSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnThisRoundActivatedTimeLabelPlus(OnThisRoundActivatedTimeLabelPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnThisRoundActivatedTimeLabelSub(OnThisRoundActivatedTimeLabelSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    /// <summary>
    /// The six PulledCounterLabel types differ only by their digit, and the digit comes after the
    /// cut. Each label therefore arrives at the Watcher under its own key.
    /// </summary>
    public void OnPulledCounterLabel0Plus(OnPulledCounterLabel0Plus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPulledCounterLabel0Sub(OnPulledCounterLabel0Sub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPulledCounterLabel1Plus(OnPulledCounterLabel1Plus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPulledCounterLabel1Sub(OnPulledCounterLabel1Sub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPulledCounterLabel2Plus(OnPulledCounterLabel2Plus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPulledCounterLabel2Sub(OnPulledCounterLabel2Sub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPulledCounterLabel3Plus(OnPulledCounterLabel3Plus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPulledCounterLabel3Sub(OnPulledCounterLabel3Sub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPulledCounterLabel4Plus(OnPulledCounterLabel4Plus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPulledCounterLabel4Sub(OnPulledCounterLabel4Sub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPulledCounterLabel5Plus(OnPulledCounterLabel5Plus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPulledCounterLabel5Sub(OnPulledCounterLabel5Sub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnHealNeedRoundPlus(OnHealNeedRoundPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnHealNeedRoundSub(OnHealNeedRoundSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    /// <summary>
    /// e.Value goes to HandleWatchGlobalValue without conversion, so each event type's Value must
    /// fit that method's second parameter. A change to the parameter type is checked against all 85
    /// handlers at compile time.
    /// </summary>
    public void OnDrawTimesPlus(OnDrawTimesPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnDrawTimesSub(OnDrawTimesSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPlayTimesPlus(OnPlayTimesPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPlayTimesSub(OnPlayTimesSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnConsumeTimesPlus(OnConsumeTimesPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnConsumeTimesSub(OnConsumeTimesSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnRoundEndTimesPlus(OnRoundEndTimesPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnRoundEndTimesSub(OnRoundEndTimesSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnTimeExplodeTimesPlus(OnTimeExplodeTimesPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnTimeExplodeTimesSub(OnTimeExplodeTimesSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPlaceTimesPlus(OnPlaceTimesPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnPlaceTimesSub(OnPlaceTimesSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnDestroyTimesPlus(OnDestroyTimesPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnDestroyTimesSub(OnDestroyTimesSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnGrowTimesPlus(OnGrowTimesPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnGrowTimesSub(OnGrowTimesSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnHarvestTimesPlus(OnHarvestTimesPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnHarvestTimesSub(OnHarvestTimesSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnYearBeginTimesPlus(OnYearBeginTimesPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnYearBeginTimesSub(OnYearBeginTimesSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnLandEmptyNumPlus(OnLandEmptyNumPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnLandEmptyNumSub(OnLandEmptyNumSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    /// <summary>
    /// Plus and Sub for the same value reach the same Watcher method, with keys that differ only in
    /// their endings. Any per-direction logic lives in HandleWatchGlobalValue.
    /// </summary>
    public void OnThisRoundSpellNumPlus(OnThisRoundSpellNumPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnThisRoundSpellNumSub(OnThisRoundSpellNumSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnRoundBeginTimesPlus(OnRoundBeginTimesPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnRoundBeginTimesSub(OnRoundBeginTimesSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnYearEndTimesPlus(OnYearEndTimesPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnYearEndTimesSub(OnYearEndTimesSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    /// <summary>
    /// The multiplier's Value passes through unchanged, with no scaling or rounding.
    /// </summary>
    public void OnKPIMultiplierPlus(OnKPIMultiplierPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnKPIMultiplierSub(OnKPIMultiplierSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnCannotPlayCardPlus(OnCannotPlayCardPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnCannotPlayCardSub(OnCannotPlayCardSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnAllGrowMultiplierPlus(OnAllGrowMultiplierPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnAllGrowMultiplierSub(OnAllGrowMultiplierSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnThisRoundHealthSubPlus(OnThisRoundHealthSubPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnThisRoundHealthSubSub(OnThisRoundHealthSubSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnThisYearHealthAddPlus(OnThisYearHealthAddPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    public void OnThisYearHealthAddSub(OnThisYearHealthAddSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    /// <summary>
    /// A new watched value can copy this body unchanged, because the key comes from the event type.
    /// Only the parameter type and method name change, plus the matching lines in AddWatch and
    /// RemoveWatch.
    /// </summary>
    public void OnThisRoundDerivativeNumPlus(OnThisRoundDerivativeNumPlus e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }

    /// <summary>
    /// Pairs with the last check in AddWatch and the last removal in RemoveWatch, which close the
    /// three parallel lists.
    /// </summary>
    public void OnThisRoundDerivativeNumSub(OnThisRoundDerivativeNumSub e)
    {
        Interface.HandleWatchGlobalValue(e.GetType().ToString().Remove(0, 10), e.Value);
    }
}
