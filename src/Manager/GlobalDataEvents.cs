/*
 * Holds one shared instance of each counter event type as public static fields, mostly in
 * Change/Plus/Sub triples. A sender writes the payload on an instance and passes it to
 * EventManager.Broadcast, which routes by that instance's exact runtime type. For example,
 * broadcasting OnHealthSub with Value 3 reaches only AddListener<OnHealthSub> listeners. The
 * initializers run when the class is first accessed, so the instances exist whether or not a
 * GlobalDataEvents component is in a scene. The fields are not readonly, so assigning a new object
 * leaves listeners that cached the old one reading stale data.
 */
using UnityEngine;

namespace Manager {
    public class GlobalDataEvents : MonoBehaviour {
        // 静态事件, 方便 GlobalDataManager 使用
        public static MoneyPlusEvent MoneyPlusEvent = new MoneyPlusEvent();
        /// <summary>
        /// Money has separate Plus and Sub types here, while its Change and Set events live on
        /// Events; subscribing to one of these hears nothing from the others.
        /// </summary>
        public static MoneySubEvent MoneySubEvent = new MoneySubEvent();

        /// <summary>
        /// Time-label increments and decrements; the Change variant with Source lives on Events.
        /// </summary>
        public static TimeLabelPlusEvent TimeLabelPlusEvent = new TimeLabelPlusEvent();
        public static TimeLabelSubEvent TimeLabelSubEvent = new TimeLabelSubEvent();

        /// <summary>
        /// Change, Plus and Sub are unrelated types, so code reacting to any movement of the base
        /// time limit must subscribe to all three.
        /// </summary>
        public static OnTimeLabelLimitChange OnTimeLabelLimitChange = new OnTimeLabelLimitChange();
        public static OnTimeLabelLimitPlus OnTimeLabelLimitPlus = new OnTimeLabelLimitPlus();
        public static OnTimeLabelLimitSub OnTimeLabelLimitSub = new OnTimeLabelLimitSub();

        /// <summary>
        /// Because each field is one object, re-broadcasting it from inside its own listener
        /// overwrites the payload mid-dispatch. If a listener of OnTempTimeLabelLimitChange
        /// receiving Value 5 sets Value to 2 and broadcasts again, the listeners after it in the
        /// outer chain then read 2.
        /// </summary>
        public static OnTempTimeLabelLimitChange OnTempTimeLabelLimitChange = new OnTempTimeLabelLimitChange();
        public static OnTempTimeLabelLimitPlus OnTempTimeLabelLimitPlus = new OnTempTimeLabelLimitPlus();
        public static OnTempTimeLabelLimitSub OnTempTimeLabelLimitSub = new OnTempTimeLabelLimitSub();


        /// <summary>
        /// OnHealthChange carries Source as well as Value; a Source the sender does not set keeps
        /// the string from the previous broadcast.
        /// </summary>
        public static OnHealthChange OnHealthChange = new OnHealthChange();
        public static OnHealthPlus OnHealthPlus = new OnHealthPlus();
        public static OnHealthSub OnHealthSub = new OnHealthSub();

        /// <summary>
        /// Single instance outside any triple, with its own Source field.
        /// </summary>
        public static OnExcessiveHealPlus OnExcessiveHealPlus = new OnExcessiveHealPlus();

        /// <summary>
        /// The Change instance carries Source; the Plus and Sub instances carry only Value.
        /// </summary>
        public static OnHealthLimitChange OnHealthLimitChange = new OnHealthLimitChange();
        public static OnHealthLimitPlus OnHealthLimitPlus = new OnHealthLimitPlus();
        public static OnHealthLimitSub OnHealthLimitSub = new OnHealthLimitSub();


        /// <summary>
        /// This class creates each instance once and never replaces it, so comparing an event
        /// against these fields by reference works as long as no other code reassigns them.
        /// </summary>
        public static OnTimeExplodeShieldChange OnTimeExplodeShieldChange = new OnTimeExplodeShieldChange();
        public static OnTimeExplodeShieldPlus OnTimeExplodeShieldPlus = new OnTimeExplodeShieldPlus();
        public static OnTimeExplodeShieldSub OnTimeExplodeShieldSub = new OnTimeExplodeShieldSub();

        /// <summary>
        /// The remaining temporary time limit gets its own triple, distinct from the temporary
        /// limit triple above.
        /// </summary>
        public static OnRemainTempTimeLabelLimitChange OnRemainTempTimeLabelLimitChange = new OnRemainTempTimeLabelLimitChange();
        public static OnRemainTempTimeLabelLimitPlus OnRemainTempTimeLabelLimitPlus = new OnRemainTempTimeLabelLimitPlus();
        public static OnRemainTempTimeLabelLimitSub OnRemainTempTimeLabelLimitSub = new OnRemainTempTimeLabelLimitSub();

        /// <summary>
        /// Per-round placed item counts are separate types from the all-time placed item counts
        /// below, so a listener on one is not told about the other.
        /// </summary>
        public static OnThisRoundPlacedItemNumChange OnThisRoundPlacedItemNumChange = new OnThisRoundPlacedItemNumChange();
        public static OnThisRoundPlacedItemNumPlus OnThisRoundPlacedItemNumPlus = new OnThisRoundPlacedItemNumPlus();
        public static OnThisRoundPlacedItemNumSub OnThisRoundPlacedItemNumSub = new OnThisRoundPlacedItemNumSub();

        public static OnThisRoundConsumeNumChange OnThisRoundConsumeNumChange = new OnThisRoundConsumeNumChange();
        public static OnThisRoundConsumeNumPlus OnThisRoundConsumeNumPlus = new OnThisRoundConsumeNumPlus();
        public static OnThisRoundConsumeNumSub OnThisRoundConsumeNumSub = new OnThisRoundConsumeNumSub();

        public static OnPlacedItemNumChange OnPlacedItemNumChange = new OnPlacedItemNumChange();
        public static OnPlacedItemNumPlus OnPlacedItemNumPlus = new OnPlacedItemNumPlus();
        public static OnPlacedItemNumSub OnPlacedItemNumSub = new OnPlacedItemNumSub();

        /// <summary>
        /// Each Value here is a plain int with no bounds in the payload; clamping is left to sender
        /// and listener.
        /// </summary>
        public static OnTransferedInsectsNumChange OnTransferedInsectsNumChange = new OnTransferedInsectsNumChange();
        public static OnTransferedInsectsNumPlus OnTransferedInsectsNumPlus = new OnTransferedInsectsNumPlus();
        public static OnTransferedInsectsNumSub OnTransferedInsectsNumSub = new OnTransferedInsectsNumSub();

        /// <summary>
        /// Listeners must use the exact generic argument, for example
        /// AddListener&lt;OnThisRoundInsectANDFungiNumPlus&gt;, to receive broadcasts of this
        /// instance.
        /// </summary>
        public static OnThisRoundInsectANDFungiNumChange OnThisRoundInsectANDFungiNumChange = new OnThisRoundInsectANDFungiNumChange();
        public static OnThisRoundInsectANDFungiNumPlus OnThisRoundInsectANDFungiNumPlus = new OnThisRoundInsectANDFungiNumPlus();
        public static OnThisRoundInsectANDFungiNumSub OnThisRoundInsectANDFungiNumSub = new OnThisRoundInsectANDFungiNumSub();

        public static OnInsectANDFungiNumChange OnInsectANDFungiNumChange = new OnInsectANDFungiNumChange();
        public static OnInsectANDFungiNumPlus OnInsectANDFungiNumPlus = new OnInsectANDFungiNumPlus();
        public static OnInsectANDFungiNumSub OnInsectANDFungiNumSub = new OnInsectANDFungiNumSub();

        /// <summary>
        /// Time-explode counter triple; each instance is routed only to listeners of its own class.
        /// </summary>
        public static OnTimeExplodeNumChange OnTimeExplodeNumChange = new OnTimeExplodeNumChange();
        public static OnTimeExplodeNumPlus OnTimeExplodeNumPlus = new OnTimeExplodeNumPlus();
        public static OnTimeExplodeNumSub OnTimeExplodeNumSub = new OnTimeExplodeNumSub();

        public static OnThisRoundActivatedTimeLabelChange OnThisRoundActivatedTimeLabelChange = new OnThisRoundActivatedTimeLabelChange();
        public static OnThisRoundActivatedTimeLabelPlus OnThisRoundActivatedTimeLabelPlus = new OnThisRoundActivatedTimeLabelPlus();
        public static OnThisRoundActivatedTimeLabelSub OnThisRoundActivatedTimeLabelSub = new OnThisRoundActivatedTimeLabelSub();

        /// <summary>
        /// Six pulled-counter labels, indices 0 to 5, each with a full triple: eighteen instances
        /// in all, one per class, so nothing inside an instance tells the index apart.
        /// </summary>
        public static OnPulledCounterLabel0Change OnPulledCounterLabel0Change = new OnPulledCounterLabel0Change();
        public static OnPulledCounterLabel0Plus OnPulledCounterLabel0Plus = new OnPulledCounterLabel0Plus();
        public static OnPulledCounterLabel0Sub OnPulledCounterLabel0Sub = new OnPulledCounterLabel0Sub();


        public static OnPulledCounterLabel1Change OnPulledCounterLabel1Change = new OnPulledCounterLabel1Change();
        public static OnPulledCounterLabel1Plus OnPulledCounterLabel1Plus = new OnPulledCounterLabel1Plus();
        public static OnPulledCounterLabel1Sub OnPulledCounterLabel1Sub = new OnPulledCounterLabel1Sub();

        public static OnPulledCounterLabel2Change OnPulledCounterLabel2Change = new OnPulledCounterLabel2Change();
        public static OnPulledCounterLabel2Plus OnPulledCounterLabel2Plus = new OnPulledCounterLabel2Plus();
        public static OnPulledCounterLabel2Sub OnPulledCounterLabel2Sub = new OnPulledCounterLabel2Sub();

        public static OnPulledCounterLabel3Change OnPulledCounterLabel3Change = new OnPulledCounterLabel3Change();
        public static OnPulledCounterLabel3Plus OnPulledCounterLabel3Plus = new OnPulledCounterLabel3Plus();
        public static OnPulledCounterLabel3Sub OnPulledCounterLabel3Sub = new OnPulledCounterLabel3Sub();

        public static OnPulledCounterLabel4Change OnPulledCounterLabel4Change = new OnPulledCounterLabel4Change();
        public static OnPulledCounterLabel4Plus OnPulledCounterLabel4Plus = new OnPulledCounterLabel4Plus();
        public static OnPulledCounterLabel4Sub OnPulledCounterLabel4Sub = new OnPulledCounterLabel4Sub();

        public static OnPulledCounterLabel5Change OnPulledCounterLabel5Change = new OnPulledCounterLabel5Change();
        public static OnPulledCounterLabel5Plus OnPulledCounterLabel5Plus = new OnPulledCounterLabel5Plus();
        public static OnPulledCounterLabel5Sub OnPulledCounterLabel5Sub = new OnPulledCounterLabel5Sub();

        /// <summary>
        /// Heal-need-round triple, same single-Value payload shape.
        /// </summary>
        public static OnHealNeedRoundChange OnHealNeedRoundChange = new OnHealNeedRoundChange();
        public static OnHealNeedRoundPlus OnHealNeedRoundPlus = new OnHealNeedRoundPlus();
        public static OnHealNeedRoundSub OnHealNeedRoundSub = new OnHealNeedRoundSub();



        /// <summary>
        /// The triples from here on follow the same pattern for draw, play, consume, round-end,
        /// time-explode, place, destroy, grow, harvest and year-begin counts; each field is created
        /// at class initialization like those above.
        /// </summary>
        public static OnDrawTimesChange OnDrawTimesChange = new OnDrawTimesChange();
        public static OnDrawTimesPlus OnDrawTimesPlus = new OnDrawTimesPlus();
        public static OnDrawTimesSub OnDrawTimesSub = new OnDrawTimesSub();

        public static OnPlayTimesChange OnPlayTimesChange = new OnPlayTimesChange();
        public static OnPlayTimesPlus OnPlayTimesPlus = new OnPlayTimesPlus();
        public static OnPlayTimesSub OnPlayTimesSub = new OnPlayTimesSub();

        public static OnConsumeTimesChange OnConsumeTimesChange = new OnConsumeTimesChange();
        public static OnConsumeTimesPlus OnConsumeTimesPlus = new OnConsumeTimesPlus();
        public static OnConsumeTimesSub OnConsumeTimesSub = new OnConsumeTimesSub();

        public static OnRoundEndTimesChange OnRoundEndTimesChange = new OnRoundEndTimesChange();
        public static OnRoundEndTimesPlus OnRoundEndTimesPlus = new OnRoundEndTimesPlus();
        public static OnRoundEndTimesSub OnRoundEndTimesSub = new OnRoundEndTimesSub();

        public static OnTimeExplodeTimesChange OnTimeExplodeTimesChange = new OnTimeExplodeTimesChange();
        public static OnTimeExplodeTimesPlus OnTimeExplodeTimesPlus = new OnTimeExplodeTimesPlus();
        public static OnTimeExplodeTimesSub OnTimeExplodeTimesSub = new OnTimeExplodeTimesSub();

        public static OnPlaceTimesChange OnPlaceTimesChange = new OnPlaceTimesChange();
        public static OnPlaceTimesPlus OnPlaceTimesPlus = new OnPlaceTimesPlus();
        public static OnPlaceTimesSub OnPlaceTimesSub = new OnPlaceTimesSub();

        public static OnDestroyTimesChange OnDestroyTimesChange = new OnDestroyTimesChange();
        public static OnDestroyTimesPlus OnDestroyTimesPlus = new OnDestroyTimesPlus();
        public static OnDestroyTimesSub OnDestroyTimesSub = new OnDestroyTimesSub();

        public static OnGrowTimesChange OnGrowTimesChange = new OnGrowTimesChange();
        public static OnGrowTimesPlus OnGrowTimesPlus = new OnGrowTimesPlus();
        public static OnGrowTimesSub OnGrowTimesSub = new OnGrowTimesSub();

        public static OnHarvestTimesChange OnHarvestTimesChange = new OnHarvestTimesChange();
        public static OnHarvestTimesPlus OnHarvestTimesPlus = new OnHarvestTimesPlus();
        public static OnHarvestTimesSub OnHarvestTimesSub = new OnHarvestTimesSub();

        public static OnYearBeginTimesChange OnYearBeginTimesChange = new OnYearBeginTimesChange();
        public static OnYearBeginTimesPlus OnYearBeginTimesPlus = new OnYearBeginTimesPlus();
        public static OnYearBeginTimesSub OnYearBeginTimesSub = new OnYearBeginTimesSub();

        /// <summary>
        /// Empty land and per-round spell counts also use one shared instance per class, so two
        /// senders filling the same instance before broadcasting overwrite each other's payload.
        /// </summary>
        public static OnLandEmptyNumChange OnLandEmptyNumChange = new OnLandEmptyNumChange();
        public static OnLandEmptyNumPlus OnLandEmptyNumPlus = new OnLandEmptyNumPlus();
        public static OnLandEmptyNumSub OnLandEmptyNumSub = new OnLandEmptyNumSub();

        public static OnThisRoundSpellNumChange OnThisRoundSpellNumChange = new OnThisRoundSpellNumChange();
        public static OnThisRoundSpellNumPlus OnThisRoundSpellNumPlus = new OnThisRoundSpellNumPlus();
        public static OnThisRoundSpellNumSub OnThisRoundSpellNumSub = new OnThisRoundSpellNumSub();

        public static OnRoundBeginTimesChange OnRoundBeginTimesChange = new OnRoundBeginTimesChange();
        public static OnRoundBeginTimesPlus OnRoundBeginTimesPlus = new OnRoundBeginTimesPlus();
        public static OnRoundBeginTimesSub OnRoundBeginTimesSub = new OnRoundBeginTimesSub();

        public static OnYearEndTimesChange OnYearEndTimesChange = new OnYearEndTimesChange();
        public static OnYearEndTimesPlus OnYearEndTimesPlus = new OnYearEndTimesPlus();
        public static OnYearEndTimesSub OnYearEndTimesSub = new OnYearEndTimesSub();

        /// <summary>
        /// Multiplier triples are routed exactly like counter triples; EventManager does not look
        /// at field values, only at the instance's runtime type.
        /// </summary>
        public static OnKPIMultiplierChange OnKPIMultiplierChange = new OnKPIMultiplierChange();
        public static OnKPIMultiplierPlus OnKPIMultiplierPlus = new OnKPIMultiplierPlus();
        public static OnKPIMultiplierSub OnKPIMultiplierSub = new OnKPIMultiplierSub();

        public static OnCannotPlayCardChange OnCannotPlayCardChange = new OnCannotPlayCardChange();
        public static OnCannotPlayCardPlus OnCannotPlayCardPlus = new OnCannotPlayCardPlus();
        public static OnCannotPlayCardSub OnCannotPlayCardSub = new OnCannotPlayCardSub();

        public static OnAllGrowMultiplierChange OnAllGrowMultiplierChange = new OnAllGrowMultiplierChange();
        public static OnAllGrowMultiplierPlus OnAllGrowMultiplierPlus = new OnAllGrowMultiplierPlus();
        public static OnAllGrowMultiplierSub OnAllGrowMultiplierSub = new OnAllGrowMultiplierSub();

        /// <summary>
        /// Per-round health loss and per-year health gain each get a triple, with Sub or Add in the
        /// base name before the Change, Plus or Sub suffix.
        /// </summary>
        public static OnThisRoundHealthSubChange OnThisRoundHealthSubChange = new OnThisRoundHealthSubChange();
        public static OnThisRoundHealthSubPlus OnThisRoundHealthSubPlus = new OnThisRoundHealthSubPlus();
        public static OnThisRoundHealthSubSub OnThisRoundHealthSubSub = new OnThisRoundHealthSubSub();

        public static OnThisYearHealthAddChange OnThisYearHealthAddChange = new OnThisYearHealthAddChange();
        public static OnThisYearHealthAddPlus OnThisYearHealthAddPlus = new OnThisYearHealthAddPlus();
        public static OnThisYearHealthAddSub OnThisYearHealthAddSub = new OnThisYearHealthAddSub();

        /// <summary>
        /// Last triple; adding a new tracked value means declaring its payload classes, adding one
        /// static field per class here, and subscribing with the exact class as the generic
        /// argument.
        /// </summary>
        public static OnThisRoundDerivativeNumChange OnThisRoundDerivativeNumChange = new OnThisRoundDerivativeNumChange();
        public static OnThisRoundDerivativeNumPlus OnThisRoundDerivativeNumPlus = new OnThisRoundDerivativeNumPlus();
        public static OnThisRoundDerivativeNumSub OnThisRoundDerivativeNumSub = new OnThisRoundDerivativeNumSub();
    }
}
