/*
 * Declares more payload classes for EventManager, most in Change/Plus/Sub triples around one
 * counter with a single int Value. Because EventManager keys listeners by exact type, the three
 * classes of a triple are separate channels: a listener on OnHealthChange hears nothing sent as
 * OnHealthPlus. A few classes add a Source string. MoneyChangeEvent also carries a Vector3
 * position and a card, which is why UnityEngine is imported.
 */
using UnityEngine;

namespace Manager {
    /// <summary>
    /// When a shared instance is reused, any of Source, SourcePos or SourceCard that a sender
    /// leaves unset keeps the previous broadcast's value rather than resetting to null or zero.
    /// </summary>
    public class MoneyChangeEvent : GameEvent {
        public string Source;
        public int ChangeValue;
        public Vector3 SourcePos; // 源Pos
        public CardInfo SourceCard; // 源Card
    }

    /// <summary>
    /// A separate type from MoneyChangeEvent, so a listener wanting every money movement must
    /// subscribe to each type.
    /// </summary>
    public class MoneyPlusEvent : GameEvent {
        public int Value;
    }

    public class MoneySubEvent : GameEvent {
        public int Value;
    }

    /// <summary>
    /// Same shape as MoneyChangeEvent minus the position and card fields.
    /// </summary>
    public class TimeLabelChangeEvent : GameEvent {
        public string Source;
        public int ChangeValue;
    }

    public class TimeLabelPlusEvent : GameEvent {
        public int Value;
    }
    public class TimeLabelSubEvent : GameEvent {
        public int Value;
    }

    /// <summary>
    /// Value is a plain int with no range check in the payload; any bounds belong to sender and
    /// listener.
    /// </summary>
    public class OnTimeLabelLimitChange : GameEvent {
        public int Value;
    }
    public class OnTimeLabelLimitPlus : GameEvent {
        public int Value;
    }

    public class OnTimeLabelLimitSub : GameEvent {
        public int Value;
    }


    public class OnTempTimeLabelLimitChange : GameEvent {
        public int Value;
    }
    public class OnTempTimeLabelLimitPlus : GameEvent {
        public int Value;
    }

    public class OnTempTimeLabelLimitSub : GameEvent {
        public int Value;
    }


    /// <summary>
    /// Unlike most Change classes, this one carries Source alongside Value.
    /// </summary>
    public class OnHealthChange : GameEvent {
        public string Source;
        public int Value;
    }

    public class OnHealthPlus : GameEvent {
        public int Value;
    }

    public class OnHealthSub : GameEvent {
        public int Value;
    }



    /// <summary>
    /// Stands alone rather than in a triple, and carries Source like the health change class.
    /// </summary>
    public class OnExcessiveHealPlus : GameEvent {
        public int Value;
        public string Source;
    }
    /// <summary>
    /// Carries Source, while its Plus and Sub partners carry only Value.
    /// </summary>
    public class OnHealthLimitChange : GameEvent {
        public int Value;
        public string Source;
    }

    public class OnHealthLimitPlus : GameEvent {
        public int Value;
    }

    public class OnHealthLimitSub : GameEvent {
        public int Value;
    }

    public class OnTimeExplodeShieldChange : GameEvent {
        public int Value;
    }

    public class OnTimeExplodeShieldPlus : GameEvent {
        public int Value;
    }

    public class OnTimeExplodeShieldSub : GameEvent {
        public int Value;
    }


    public class OnRemainTempTimeLabelLimitChange : GameEvent {
        public int Value;
    }
    public class OnRemainTempTimeLabelLimitPlus : GameEvent {
        public int Value;
    }
    public class OnRemainTempTimeLabelLimitSub : GameEvent {
        public int Value;
    }

    /// <summary>
    /// Per-round placed item counts have their own triple, separate from the all-time
    /// OnPlacedItemNum classes further down.
    /// </summary>
    public class OnThisRoundPlacedItemNumChange : GameEvent {
        public int Value;
    }

    public class OnThisRoundPlacedItemNumPlus : GameEvent {
        public int Value;
    }

    public class OnThisRoundPlacedItemNumSub : GameEvent {
        public int Value;
    }


    public class OnThisRoundConsumeNumChange : GameEvent {
        public int Value;
    }

    public class OnThisRoundConsumeNumPlus : GameEvent {
        public int Value;
    }

    public class OnThisRoundConsumeNumSub : GameEvent {
        public int Value;
    }


    public class OnPlacedItemNumChange : GameEvent {
        public int Value;
    }

    public class OnPlacedItemNumPlus : GameEvent {
        public int Value;
    }

    public class OnPlacedItemNumSub : GameEvent {
        public int Value;
    }

    public class OnTransferedInsectsNumChange : GameEvent {
        public int Value;
    }

    public class OnTransferedInsectsNumPlus : GameEvent {
        public int Value;
    }

    public class OnTransferedInsectsNumSub : GameEvent {
        public int Value;
    }

    public class OnThisRoundInsectANDFungiNumChange : GameEvent {
        public int Value;
    }

    public class OnThisRoundInsectANDFungiNumPlus : GameEvent {
        public int Value;
    }

    public class OnThisRoundInsectANDFungiNumSub : GameEvent {
        public int Value;
    }

    public class OnInsectANDFungiNumChange : GameEvent {
        public int Value;
    }

    public class OnInsectANDFungiNumPlus : GameEvent {
        public int Value;
    }

    public class OnInsectANDFungiNumSub : GameEvent {
        public int Value;
    }

    public class OnTimeExplodeNumChange : GameEvent {
        public int Value;
    }

    public class OnTimeExplodeNumPlus : GameEvent {
        public int Value;
    }

    public class OnTimeExplodeNumSub : GameEvent {
        public int Value;
    }

    public class OnThisRoundActivatedTimeLabelChange : GameEvent {
        public int Value;
    }

    public class OnThisRoundActivatedTimeLabelPlus : GameEvent {
        public int Value;
    }

    public class OnThisRoundActivatedTimeLabelSub : GameEvent {
        public int Value;
    }


    /// <summary>
    /// Counters 0 to 5 each get a full triple, eighteen classes in all. A listener must therefore
    /// subscribe per index and per type, since no class carries an index field.
    /// </summary>
    public class OnPulledCounterLabel0Change : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel0Plus : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel0Sub : GameEvent {
        public int Value;
    }


    public class OnPulledCounterLabel1Change : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel1Plus : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel1Sub : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel2Change : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel2Plus : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel2Sub : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel3Change : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel3Plus : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel3Sub : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel4Change : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel4Plus : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel4Sub : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel5Change : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel5Plus : GameEvent {
        public int Value;
    }

    public class OnPulledCounterLabel5Sub : GameEvent {
        public int Value;
    }


    /// <summary>
    /// The heal-need-round triple follows the same pattern and is routed separately per class.
    /// </summary>
    public class OnHealNeedRoundChange : GameEvent {
        public int Value;
    }
    public class OnHealNeedRoundPlus : GameEvent {
        public int Value;
    }
    public class OnHealNeedRoundSub : GameEvent {
        public int Value;
    }

    /// <summary>
    /// Same single-Value shape as the other Change classes.
    /// </summary>
    public class OnDrawTimesChange : GameEvent {
        public int Value;
    }
}
