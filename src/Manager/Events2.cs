/*
 * Declares payload types for the game's event bus. Every class here derives from GameEvent and
 * carries one public int Value and nothing else. A publisher creates an instance, sets Value and
 * raises it. A listener subscribes by class type through EventManager.AddListener<T>, as Message
 * does for OnHealthSub, and unsubscribes with RemoveListener<T>. The classes hold no constructors
 * or logic, so whether Value is a new total or an amount added or removed is settled only between
 * publisher and listener.
 */
namespace Manager {
    // Change/Plus/Sub trios of the global values that GlobalDataEvents publishes; same shape as Events1.cs.

    public class OnDrawTimesPlus : GameEvent {
        /// <summary>
        /// An instance raised without setting Value carries the int default, 0.
        /// </summary>
        public int Value;
    }
    /// <summary>
    /// Message reads OnHealthSub.Value as a positive amount and ignores 0 or less. Nothing in these
    /// classes enforces a sign, so a listener of a Sub event has to check it itself.
    /// </summary>
    public class OnDrawTimesSub : GameEvent {
        public int Value;
    }

    /// <summary>
    /// The Change, Plus and Sub classes of one value share no base beyond GameEvent, so a listener
    /// that wants all three registers once per type.
    /// </summary>
    public class OnPlayTimesChange : GameEvent {
        public int Value;
    }
    public class OnPlayTimesPlus : GameEvent {
        public int Value;
    }
    public class OnPlayTimesSub : GameEvent {
        public int Value;
    }

    public class OnConsumeTimesChange : GameEvent {
        public int Value;
    }
    public class OnConsumeTimesPlus : GameEvent {
        public int Value;
    }
    public class OnConsumeTimesSub : GameEvent {
        public int Value;
    }

    public class OnRoundEndTimesChange : GameEvent {
        public int Value;
    }
    public class OnRoundEndTimesPlus : GameEvent {
        public int Value;
    }
    public class OnRoundEndTimesSub : GameEvent {
        public int Value;
    }

    public class OnTimeExplodeTimesChange : GameEvent {
        public int Value;
    }
    public class OnTimeExplodeTimesPlus : GameEvent {
        public int Value;
    }
    public class OnTimeExplodeTimesSub : GameEvent {
        public int Value;
    }

    public class OnPlaceTimesChange : GameEvent {
        public int Value;
    }
    public class OnPlaceTimesPlus : GameEvent {
        public int Value;
    }
    public class OnPlaceTimesSub : GameEvent {
        public int Value;
    }

    public class OnDestroyTimesChange : GameEvent {
        public int Value;
    }
    public class OnDestroyTimesPlus : GameEvent {
        public int Value;
    }
    public class OnDestroyTimesSub : GameEvent {
        public int Value;
    }

    public class OnGrowTimesChange : GameEvent {
        public int Value;
    }
    public class OnGrowTimesPlus : GameEvent {
        public int Value;
    }
    public class OnGrowTimesSub : GameEvent {
        public int Value;
    }

    public class OnHarvestTimesChange : GameEvent {
        public int Value;
    }
    public class OnHarvestTimesPlus : GameEvent {
        public int Value;
    }
    public class OnHarvestTimesSub : GameEvent {
        public int Value;
    }

    public class OnYearBeginTimesChange : GameEvent {
        public int Value;
    }
    public class OnYearBeginTimesPlus : GameEvent {
        public int Value;
    }
    public class OnYearBeginTimesSub : GameEvent {
        public int Value;
    }

    /// <summary>
    /// Value has no range check here, so a count such as this one can arrive negative if a
    /// publisher sends that.
    /// </summary>
    public class OnLandEmptyNumChange : GameEvent {
        public int Value;
    }
    public class OnLandEmptyNumPlus : GameEvent {
        public int Value;
    }
    public class OnLandEmptyNumSub : GameEvent {
        public int Value;
    }

    public class OnThisRoundSpellNumChange : GameEvent {
        public int Value;
    }
    public class OnThisRoundSpellNumPlus : GameEvent {
        public int Value;
    }
    public class OnThisRoundSpellNumSub : GameEvent {
        public int Value;
    }

    public class OnRoundBeginTimesChange : GameEvent {
        public int Value;
    }
    public class OnRoundBeginTimesPlus : GameEvent {
        public int Value;
    }
    public class OnRoundBeginTimesSub : GameEvent {
        public int Value;
    }

    public class OnYearEndTimesChange : GameEvent {
        public int Value;
    }
    public class OnYearEndTimesPlus : GameEvent {
        public int Value;
    }
    public class OnYearEndTimesSub : GameEvent {
        public int Value;
    }

    /// <summary>
    /// Value is int here as in every class of the file, so a multiplier travels as a whole number
    /// and a value like 1.5 cannot be sent.
    /// </summary>
    public class OnKPIMultiplierChange : GameEvent {
        public int Value;
    }
    public class OnKPIMultiplierPlus : GameEvent {
        public int Value;
    }
    public class OnKPIMultiplierSub : GameEvent {
        public int Value;
    }

    public class OnCannotPlayCardChange : GameEvent {
        public int Value;
    }
    public class OnCannotPlayCardPlus : GameEvent {
        public int Value;
    }
    public class OnCannotPlayCardSub : GameEvent {
        public int Value;
    }

    public class OnAllGrowMultiplierChange : GameEvent {
        public int Value;
    }
    public class OnAllGrowMultiplierPlus : GameEvent {
        public int Value;
    }
    public class OnAllGrowMultiplierSub : GameEvent {
        public int Value;
    }

    public class OnThisRoundHealthSubChange : GameEvent {
        public int Value;
    }
    public class OnThisRoundHealthSubPlus : GameEvent {
        public int Value;
    }
    public class OnThisRoundHealthSubSub : GameEvent {
        public int Value;
    }

    public class OnThisYearHealthAddChange : GameEvent {
        public int Value;
    }
    public class OnThisYearHealthAddPlus : GameEvent {
        public int Value;
    }
    public class OnThisYearHealthAddSub : GameEvent {
        public int Value;
    }

    /// <summary>
    /// Listeners name these classes as type arguments, so renaming or removing one breaks every
    /// AddListener&lt;T&gt; and RemoveListener&lt;T&gt; that refers to it at compile time.
    /// </summary>
    public class OnThisRoundDerivativeNumChange : GameEvent {
        public int Value;
    }
    public class OnThisRoundDerivativeNumPlus : GameEvent {
        public int Value;
    }
    public class OnThisRoundDerivativeNumSub : GameEvent {
        public int Value;
    }
}
