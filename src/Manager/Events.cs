/*
 * Provides a static publish/subscribe hub keyed by event type, plus the event payload classes sent
 * through it. AddListener wraps each typed callback as an Action<GameEvent> and folds it into one
 * multicast delegate per type. It also remembers the wrapper so RemoveListener can subtract
 * exactly that one. Broadcast invokes the chain stored for the event's runtime type. Registrations
 * are process-wide and last until they are removed or Clear is called.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Manager {
    /// <summary>
    /// Carries no data; dispatch depends only on the concrete subclass of each instance.
    /// </summary>
    public class GameEvent {
    }
    public class EventManager {
        /// <summary>
        /// Holds one combined delegate per event type; an entry exists only while at least one
        /// listener remains.
        /// </summary>
        private static readonly Dictionary<System.Type, System.Action<GameEvent>> _events = new();
        /// <summary>
        /// Maps each original delegate to its wrapper, so removal subtracts the same wrapper
        /// instance; passing the same method on the same target again finds this entry.
        /// </summary>
        private static readonly Dictionary<System.Delegate, System.Action<GameEvent>> _eventIndexing = new();

        /// <summary>
        /// A delegate that is already indexed is ignored, so it is never invoked twice per
        /// broadcast.
        /// </summary>
        public static void AddListener<T>(System.Action<T> evt) where T : GameEvent {
            if (!_eventIndexing.ContainsKey(evt)) {
                // The cast cannot fail, since Broadcast only routes events whose runtime type is
                // exactly T to this wrapper.
                System.Action<GameEvent> action = (e) => evt((T)e);

                _eventIndexing[evt] = action;

                // Delegates are immutable, so the combined result must be written back; listeners
                // run in registration order.
                if (_events.TryGetValue(typeof(T), out System.Action<GameEvent> internalAction))
                    _events[typeof(T)] = internalAction += action;
                else
                    _events[typeof(T)] = action;
            }
        }

        public static void RemoveListener<T>(System.Action<T> evt) where T : GameEvent {
            // Unknown delegates do nothing, so removing twice or removing a never-added listener
            // has no effect.
            if (_eventIndexing.TryGetValue(evt, out System.Action<GameEvent> action)) {
                if (_events.TryGetValue(typeof(T), out System.Action<GameEvent> internalAction)) {
                    internalAction -= action;

                    // Subtracting the last wrapper yields null, and dropping the key lets
                    // AddListener start a fresh chain.
                    if (internalAction == null) {
                        _events.Remove(typeof(T));
                    } else {
                        _events[typeof(T)] = internalAction;
                    }
                }
                _eventIndexing.Remove(evt);
            }
        }

        // 接受一个GameEvent对象
        public static void Broadcast(GameEvent evt) {
            // Exact-type lookup means a listener on a base event class hears no subclass
            // instances. The chain is read before invoking, so listeners added or removed during
            // dispatch take effect next time; if one throws, the rest are skipped.
            if (_events.TryGetValue(evt.GetType(), out System.Action<GameEvent> action)) {
                action(evt);
            }
        }

        public static void Clear() {
            _events.Clear();
            _eventIndexing.Clear();
        }

    }

    public class Events : MonoBehaviour {
        /// <summary>
        /// One shared instance per type: a sender sets its fields and broadcasts it. Fields the
        /// sender leaves unset keep the previous broadcast's values, and a listener that stores the
        /// reference sees later overwrites.
        /// </summary>
        public static MoneyChangeEvent MoneyChangeEvent = new MoneyChangeEvent();
        public static MoneySetEvent MoneySetEvent = new MoneySetEvent();
        public static TimeLabelChangeEvent TimeLabelChangeEvent = new TimeLabelChangeEvent();
        public static TimeLabelSetEvent TimeLabelSetEvent = new TimeLabelSetEvent();
        public static TimeExplode TimeExplode = new TimeExplode();
        public static GameOver GameOver = new GameOver();
        public static RoundEnd RoundEnd = new RoundEnd();
        public static DrawCard DrawCard = new DrawCard();
        public static RoundBegin RoundBegin = new RoundBegin();
        public static PlaceItem PlaceItem = new PlaceItem();
        public static PlayCard PlayCard = new PlayCard();
        public static TransferInsect TransferInsect = new TransferInsect();
        public static TimeLimitSet TimeLimitSet = new TimeLimitSet();
        public static TempTimeLimitSet TempTimeLimitSet = new TempTimeLimitSet();
        public static YearBegin YearBegin = new YearBegin();
        public static YearEnd YearEnd = new YearEnd();
        public static TimeSafe TimeSafe = new TimeSafe();
        public static AllGrow AllGrow = new AllGrow();
        public static HarvestEvt HarvestEvt = new HarvestEvt();
        public static BagIn BagIn = new BagIn();
        public static MoneyStateChange MoneyStateChange = new MoneyStateChange();
        public static DestroyItem DestroyItem = new DestroyItem();
        // 保存游戏事件
        public static GameSave GameSave = new GameSave();
        public static GameLoad GameLoad = new GameLoad();
        public static RandomProceed RandomProceed = new RandomProceed();
        public static LocalizationChange LocalizationChange = new LocalizationChange();

        public static Dying Dying = new Dying();
    }

    //切换本地化语言使用的事件
    public class LocalizationChange : GameEvent {
        public int LocaleIndex;
    }

    // 抽卡使用的事件
    public class DrawCard : GameEvent {
        // 是否降低抽卡量对象
        public bool isDerivativeCombo;
        public CardInfo Card;
    }

    // 打出牌使用的事件
    public class PlayCard : GameEvent {
        public CardInfo Card;
    }

    // 放置物品使用的事件
    public class PlaceItem : GameEvent {
        public CardInfo Card;
        public Vector2Int Coordinate;
    }
    // 虫子转移使用的事件
    public class TransferInsect : GameEvent {
        public CardInfo card;
    }

    // 收获使用的事件
    public class HarvestEvt : GameEvent{
        public Vector2Int coordinate;
        public CardInfo card;
    }

    // 用于设置货币数值的事件
    public class MoneySetEvent : GameEvent {
        public string Source;
        public int GoalValue;
    }

    //用于设置时间值的事件
    public class TimeLabelSetEvent : GameEvent {
        public string Source;
        public int GoalValue;
    }

    // 时间到0的事件，但是目前还能增加值，等时间减值再引爆
    public class TimeExplode : GameEvent {
    }

    // 游戏结束的事件，直接时间设置为0的时间
    public class GameOver : GameEvent {
        public string Reason;
    }

    // 基础时限设置事件
    public class TimeLimitSet : GameEvent {
        public int Value;
    }
    // 临时时限设置事件
    public class TempTimeLimitSet : GameEvent {
        public int Value;
    }

    // 回合结束事件
    public class RoundEnd : GameEvent {
        public bool IsTimeExlpode;
    }

    // 回合开始事件
    public class RoundBegin : GameEvent {
        public bool IsFirstRound;
    }

    // 年份结束事件
    public class YearEnd : GameEvent {
        public bool IsBoss;
    }

    // 年份开始事件
    public class YearBegin : GameEvent {
        public bool IsBoss;
        public int BossYear; // 第几轮boss
    }

    // 时间贿赂器失效的事件
    public class TimeSafe : GameEvent {
    }

    // 摧毁物品事件
    public class DestroyItem : GameEvent {
        public CardInfo card;
    }

    // 游戏保存事件
    public class GameSave : GameEvent {
        public string path;
    }

    // 游戏读取事件
    public class GameLoad : GameEvent {
        public string path;
        public bool isConclusion;
    }

    // 所有活着的果实成长一轮
    // 如果值为0，则全体生长非时限事件，如果为1，则生长时限事件
    public class AllGrow : GameEvent {
        public int num;
    }

    // 直接进入下一个回合事件，不会触发任何回合相关事件，且该回合会强制不显示事件
    public class RandomProceed : GameEvent {
    }

    // 游戏Dying
    public class Dying : GameEvent {
    }

    public class MoneyStateChange : GameEvent {
        public int index;
    }
}
