/*
 * Matches game events against watch entries and hands each match to overridable hooks as a trigger
 * string such as Watch(Type,X). Each entry is a type/value pair held at the same index of two
 * parallel lists. Fill the lists before calling AddWatchListener, because it reads _watchType once
 * to decide which EventManager events to subscribe to; it also starts watching on the required
 * Listener_GlobalValue. RemoveWatchListener unsubscribes every handler, empties both lists and
 * runs on destroy. The base ExecuteWatch and ExecuteAroundHarvest do nothing, so a subclass
 * overrides them to act on triggers.
 */
using System;
using System.Collections.Generic;
using Manager;
using NaughtyAttributes;
using UnityEngine;


[RequireComponent(typeof(Listener_GlobalValue))]
public class Watcher : MonoBehaviour
{
    /// <summary>
    /// Set to true in OnDestroy just before the listeners are removed.
    /// </summary>
    public bool isDestroyed = false;
    
    /// <summary>
    /// Fetched lazily in AddWatchListener, so it stays null if RemoveWatchListener runs without a
    /// prior add.
    /// </summary>
    private Listener_GlobalValue listener_GlobalValue;
    
    /// <summary>
    /// Entry i of _watchValue pairs with entry i of _watchType. Loops run to _watchValue.Count and
    /// index _watchType with the same i, so _watchType must be at least as long.
    /// </summary>
    public List<string> _watchValue = new List<string>();
    public List<string> _watchType = new List<string>();
    
    /// <summary>
    /// 添加卡牌事件监听
    /// </summary>
    public void AddWatchListener()
    {
        if(listener_GlobalValue == null) listener_GlobalValue = GetComponent<Listener_GlobalValue>();
        
        // 根据watchType决定添加哪些监听器
        bool needPlayListener = _watchType.Contains("Type") || _watchType.Contains("Name") || 
                                _watchType.Contains("Condition") || _watchType.Contains("Category");
        // One HarvestEvt subscription serves three watch types; OnCardHarvest tells them apart per
        // entry.
        bool needHarvestListener = _watchType.Contains("Harvest") || _watchType.Contains("Around") ||
                                   _watchType.Contains("AroundHarvest");
        bool needBagInListener = _watchType.Contains("BagIn");
        bool needDrawListener = _watchType.Contains("DrawCondition");
        bool needDestroyListener = _watchType.Contains("ConditionDestroy");
        bool needGlobalEventListener = _watchType.Contains("GlobalEvent");
        
        // These flags come from _watchType as it is now, so types added later subscribe nothing
        // until this method runs again.
        if (needPlayListener)
        {
            // PlayCard and PlaceItem both route to HandleWatch, so Type, Name, Condition and
            // Category watches fire for either event.
            EventManager.AddListener<PlayCard>(OnCardPlay);
            EventManager.AddListener<PlaceItem>(OnItemPlace);
        }
        if (needHarvestListener)
        {
            EventManager.AddListener<HarvestEvt>(OnCardHarvest);
        }
        if (needBagInListener) EventManager.AddListener<BagIn>(OnBagIn);
        if (needDrawListener) EventManager.AddListener<DrawCard>(OnCardDraw);
        if (needDestroyListener) EventManager.AddListener<DestroyItem>(OnDestroyItem);
        if (needGlobalEventListener) EventManager.AddListener<AllGrow>(OnAllGrow);
        
        // This runs whatever the types are, so global value watching is switched on by every call.
        listener_GlobalValue.AddWatch();
    }
    
    /// <summary>
    /// 移除卡牌事件监听
    /// </summary>
    public void RemoveWatchListener()
    {
        // 无条件移除所有监听器
        EventManager.RemoveListener<PlayCard>(OnCardPlay);
        EventManager.RemoveListener<PlaceItem>(OnItemPlace);
        EventManager.RemoveListener<HarvestEvt>(OnCardHarvest);
        EventManager.RemoveListener<BagIn>(OnBagIn);
        EventManager.RemoveListener<DrawCard>(OnCardDraw);
        EventManager.RemoveListener<DestroyItem>(OnDestroyItem);
        EventManager.RemoveListener<AllGrow>(OnAllGrow);
        // After removal both lists are empty, so the watch entries must be refilled before
        // AddWatchListener is useful again.
        _watchValue.Clear();
        _watchType.Clear();
        // The null check covers removal before any add, for example an object destroyed without
        // ever calling AddWatchListener.
        if (listener_GlobalValue != null)
        {
            listener_GlobalValue.RemoveWatch();
        }
    }
    
    public virtual void OnDestroy()
    {
        isDestroyed = true;
        // Unsubscribing here means the EventManager no longer holds handlers of a destroyed
        // object.
        RemoveWatchListener();
    }
    
    // 绑定全局事件监听
    public void OnAllGrow(AllGrow evt)
    {
       // Only AllGrow is subscribed, so GlobalEvent watches with other values match only when
       // HandleGlobalEvent is called directly.
       HandleGlobalEvent("AllGrow");
    }
    //绑定销毁监听
    public void OnDestroyItem(DestroyItem evt)
    {
        // One trigger per matching entry: two ConditionDestroy entries that both accept the card
        // produce two ExecuteWatch calls.
        for (int i = 0; i < _watchValue.Count; i++)
        {
            if (_watchType[i] == "ConditionDestroy" && 
                EffectHandle.CheckCardConditions(evt.card, _watchValue[i]))
            {
                ExecuteWatch($"Watch(ConditionDestroy,{_watchValue[i]})");
            }
        }
    }
    
    public void OnCardPlay(PlayCard evt)
    {
        HandleWatch(evt.Card);
    }
    
    public void OnItemPlace(PlaceItem evt)
    {
        HandleWatch(evt.Card);
    }
    // 绑定收获全局事件
    public void OnCardHarvest(HarvestEvt evt)
    {
        for (int i = 0; i < _watchValue.Count; i++)
        {
            if (_watchType[i] == "Harvest")
            {
                // "None" fires on every harvest, whatever the card is.
                if (_watchValue[i] == "None")
                {
                    ExecuteWatch($"Watch(Harvest,None)");
                }
                else
                {
                    // Values have the form Key:Arg. For example, "Type:Fruit" splits into
                    // ["Type","Fruit"] and fires Watch(Harvest,Type:Fruit) only when the card's
                    // Type equals "Fruit". An unrecognised key fires nothing.
                    string[] split = _watchValue[i].Split(':');
                    if (split[0] == "Type")
                    {
                        if (evt.card.Type == split[1])
                        {
                            ExecuteWatch($"Watch(Harvest,Type:{split[1]})");
                        }
                    }
                    else if (split[0] == "Name")
                    {
                        // Name and ID must equal the string returned by
                        // EffectStringHelper.GetEnStr exactly, compared character by character as
                        // spans.
                        if (evt.card.Name.AsSpan().SequenceEqual(EffectStringHelper.GetEnStr(split[1])))
                        {
                            ExecuteWatch($"Watch(Harvest,Name:{split[1]})");
                        }
                    }
                    else if (split[0] == "ID")
                    {
                        if (evt.card.ID.AsSpan().SequenceEqual(EffectStringHelper.GetEnStr(split[1])))
                        {
                            ExecuteWatch($"Watch(Harvest,ID:{split[1]})");
                        }
                    }
                    else if (split[0] == "NameContain")
                    {
                        // NameContain fires when the converted string appears anywhere in the card
                        // name.
                        if (evt.card.Name.AsSpan().IndexOf(EffectStringHelper.GetEnStr(split[1])) >= 0)
                        {
                            ExecuteWatch($"Watch(Harvest,NameContain:{split[1]})");
                        }
                    }
                }
            }
            else  if (_watchType[i] == "Around" && _watchValue[i] == "Harvest")
            {
                // Around with value Harvest fires on every harvest and passes the harvest
                // coordinate to the override.
                ExecuteAroundHarvest($"Watch(Around,Harvest)",evt.coordinate);
            }
            else  if (_watchType[i] == "AroundHarvest" )
            {
                // Uses the same keys as Harvest but has no None case, and matches go to
                // ExecuteAroundHarvest together with the coordinate.
                string[] split = _watchValue[i].Split(':');
                if (split[0] == "Type")
                {
                    if (evt.card.Type == split[1])
                    {
                        ExecuteAroundHarvest($"Watch(AroundHarvest,Type:{split[1]})",evt.coordinate);
                    }
                }
                else if (split[0] == "Name")
                {
                    if (evt.card.Name.AsSpan().SequenceEqual(EffectStringHelper.GetEnStr(split[1])))
                    {
                        ExecuteAroundHarvest($"Watch(AroundHarvest,Name:{split[1]})",evt.coordinate);
                    }
                }
                else if (split[0] == "ID")
                {
                    if (evt.card.ID.AsSpan().SequenceEqual(EffectStringHelper.GetEnStr(split[1])))
                    {
                        ExecuteAroundHarvest($"Watch(AroundHarvest,ID:{split[1]})",evt.coordinate);
                    }
                }
                else if (split[0] == "NameContain")
                {
                    if (evt.card.Name.AsSpan().IndexOf(EffectStringHelper.GetEnStr(split[1])) >= 0)
                    {
                        ExecuteAroundHarvest($"Watch(AroundHarvest,NameContain:{split[1]})",evt.coordinate);
                    }
                }
            }
        }
    }
    // 绑定入袋全局事件
    public void OnBagIn(BagIn evt)
    {
        for (int i = 0; i < _watchValue.Count; i++)
        {
            if (_watchType[i] == "BagIn")
            {
                if (_watchValue[i] == "None")
                {
                    ExecuteWatch($"Watch(BagIn,None)");
                }
                else
                {
                    // BagIn accepts Type, Name, NameContain and Category keys but no ID, unlike
                    // the harvest watches.
                    string[] split = _watchValue[i].Split(':');
                    if (split[0] == "Type")
                    {
                        if (evt.card.Type == split[1])
                        {
                            ExecuteWatch($"Watch(BagIn,Type:{split[1]})");
                        }
                    }
                    else if (split[0] == "Name")
                    {
                        if (evt.card.Name.AsSpan().SequenceEqual(EffectStringHelper.GetEnStr(split[1])))
                        {
                            ExecuteWatch($"Watch(BagIn,Name:{split[1]})");
                        }
                    }
                    else if (split[0] == "NameContain")
                    {
                        if ((evt.card.Name.AsSpan().IndexOf(EffectStringHelper.GetEnStr(split[1]))) >= 0)
                        {
                            ExecuteWatch($"Watch(BagIn,NameContain:{split[1]})");
                        }
                    }
                    else if (split[0] == "Category")
                    {
                        if (evt.card.Category == split[1])
                        {
                            ExecuteWatch($"Watch(BagIn,Category:{split[1]})");
                        }
                    }
                }
            }
        }
    }
    // 绑定选择卡牌事件
    public void OnCardDraw(DrawCard evt)
    {
        HandleDrawWatch(evt.Card);
    }
    // 处理全局事件
    public void HandleGlobalEvent(string eventName)
    {
        for (int i = 0; i < _watchValue.Count; i++)
        {
            // Both the type and the value must match; the trigger embeds the event name, for
            // example Watch(GlobalEvent,AllGrow).
            if (_watchType[i] == "GlobalEvent" && _watchValue[i] == eventName)
            {
                ExecuteWatch($"Watch(GlobalEvent,{eventName})");
            }
        }
    }
    
    // 处理全局变量赋值的监听
    public virtual void HandleWatchGlobalValue(string parameter, float value)
    {
        for (int i = 0; i < _watchValue.Count; i++)
        {
            // Matching starts from the value, which is the global parameter name, and then the
            // type chooses the trigger kind.
            if (_watchValue[i] == parameter)
            {
                if (_watchType[i] == "GlobalTimes")
                {
                    ExecuteWatch($"Watch(GlobalTimes,{_watchValue[i]})");
                }
                else if (_watchType[i] == "GlobalNum")
                {
                    // GlobalNum passes the new value, truncated to int, as specialNum; for example
                    // 3.7 becomes 3. GlobalTimes keeps the default of 1.
                    ExecuteWatch($"Watch(GlobalNum,{_watchValue[i]})",(int)value);
                }
            }
        }
    }

    public void HandleDrawWatch(CardInfo card)
    {
        for (int i = 0; i < _watchValue.Count; i++)
        {
            //判断DrawCard
            if (_watchType[i] == "DrawCondition" && EffectHandle.CheckCardConditions(card, _watchValue[i]))
            {
                ExecuteWatch($"Watch(DrawCondition,{_watchValue[i]})");
            }
        }
    }
    // 处理卡牌观察状态和对应的动作执行
    public virtual void HandleWatch(CardInfo card)
    {
        for (int i = 0; i < _watchValue.Count; i++)
        {
            // A single card can fire several triggers in one pass if several entries match it.
            switch (_watchType[i])
            {
                //判断Type
                case "Type":
                    if (card.Type == _watchValue[i])
                    {

                        ExecuteWatch($"Watch(Type,{_watchValue[i]})");
                    }
                    break;
                //判断Name
                case "Name":
                    // Name compares the card name with the GetEnStr conversion of the watched
                    // value, while Type and Category compare the raw strings.
                    if (card.Name.AsSpan().SequenceEqual( EffectStringHelper.GetEnStr(_watchValue[i])))
                    {
                        ExecuteWatch($"Watch(Name,{_watchValue[i]})");
                    }
                    break;
                case "Category":
                    if (card.Category == _watchValue[i])
                    {
                        ExecuteWatch($"Watch(Category,{_watchValue[i]})");
                    }
                    break;
                //判断Condition
                case "Condition":
                    if (EffectHandle.CheckCardConditions(card,_watchValue[i]))
                    {
                        ExecuteWatch($"Watch(Condition,{_watchValue[i]})");
                    }
                    break;
                default:
                    // Entry types meant for other events, such as Harvest or BagIn, are skipped
                    // here; continue behaves like break because nothing follows the switch.
                    continue;
            }
        }
    }

    // 执行观察动作的虚拟方法
    public virtual void ExecuteWatch(string trigger, int specialNum=1)
    {
        // 基类默认实现为空，需要在子类中重写
    }
    
    // 周围收获时执行，需要传入收获事件坐标
    public virtual void ExecuteAroundHarvest(string trigger,Vector2Int pos)
    {
        // 基础实现为空
    }
}
