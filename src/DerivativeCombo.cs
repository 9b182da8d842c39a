/*
 * Manages the cards shown in a derivative combo display. Cards are taken from a queue-based pool.
 * New cards take one of a fixed set of main positions, and the least recently used free slot is
 * chosen. Repeat draws of a card already on screen either add to its count directly or launch a
 * sub card that moves to it. Slot times are reset to zero at each RoundEnd event. Cards go back to
 * the pool through ReturnDerivativeToPool. That method uses the slot index to decide which list to
 * remove them from.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Manager;
using UnityEngine;

public class DerivativeCombo : MonoBehaviour
{
    public static DerivativeCombo instance;
    public List<Disp_DerivativeComboCard> MainComboDerivative;
    public List<Vector3> Pos_MainDerivative;
    /// <summary>
    /// Runs parallel to Pos_MainDerivative and posUseTime, with one entry per main slot.
    /// </summary>
    public List<bool> isPosUsed;
    /// <summary>
    /// Holds the Time.time at which each slot was last filled and decides which free slot is picked
    /// next.
    /// </summary>
    public List<float> posUseTime;
    public List<Disp_DerivativeComboCard> SubComboDerivative;
    public Transform ParentTransform;
    public Disp_DerivativeComboCard Prefab;
    public int Capacity;
    int _Count;

    Queue<Disp_DerivativeComboCard> Pool=new Queue<Disp_DerivativeComboCard>();
    void Awake()
    {
        instance=this;
    }
    void  Start()
    {
        EventManager.AddListener<RoundEnd>(RestPosTime);
        
    }
    void OnDestroy()
    {
        EventManager.RemoveListener<RoundEnd>(RestPosTime);
    }
    /// <summary>
    /// With every time set to zero, FindPosIndex has a tie, and the stable OrderBy picks the lowest
    /// free index.
    /// </summary>
    public void RestPosTime(RoundEnd evt)
    {
        for(int i=0;i<posUseTime.Count;i++)
        {
            posUseTime[i]=0;
        }
    }

    public void AllUpdateView()
    {
        foreach(var item in MainComboDerivative)
        {
            item.UpdateText();
        }
    }

    public void HandleDraw(CardInfo card,int times)
    {
        if(times<=0)
        {
            return;
        }
        // Matching is by card name, so two CardInfo objects with the same name count as one combo.
        var item=MainComboDerivative.FirstOrDefault(c=>c.thisCardInfo.Name==card.Name);
        if(item!=null)//已经存在于主combo，无视是哪种类型
        {
            if(GameManager.instance.CloseVFXDerivativeSub)
            {
                item.AddCombo(times);
            }
            else
            {
                // The sub card gets slot -1 and carries the whole repeat count to the main card it
                // moves toward.
                Disp_DerivativeComboCard temp2=GetDerivativeFromPool();
                temp2.gameObject.SetActive(true);   
                temp2.SetData(card,false,-1,new Vector3(),times);
                temp2.SubMove(item);
                SubComboDerivative.Add(temp2);
            }
        }            
        else
        {
            Disp_DerivativeComboCard temp=GetDerivativeFromPool();
            temp.gameObject.SetActive(true);
            
            
            int index=FindPosIndex();
            if(index == -1)//数量满了，找到第一个淡出
            {
                //一定会淡出一个
                MainComboDerivative.OrderBy(l=>l.lastComboTime).FirstOrDefault().Fade();
            }
            //淡出之后选择
            index=FindPosIndex();
            Vector3 Pos=Pos_MainDerivative[index];

            temp.SetData(card,true,index,Pos,1);
            temp.MainMove();
            isPosUsed[index]=true;
            posUseTime[index]=Time.time;
            MainComboDerivative.Add(temp); 
            // The recursion hands the remaining draws to the branch for existing cards, because
            // this card is now in the main list. For times=3 this adds one main card with count 1,
            // then adds 2 through AddCombo or a sub card.
            HandleDraw(card,times-1);
        }
    }
    //找到一个可用的Pos
    public int FindPosIndex()
    {
        // Pairs each flag with its index, so the result holds the indices of the free slots.
        var unusedPositions = isPosUsed.Select((used, index) => new { used, index })
                                      .Where(x => !x.used)
                                      .Select(x => x.index)
                                      .ToList();
        int index=-1;
    
        if (unusedPositions.Count > 0)
        {
            // 根据posUseTime找到最早使用的index
            index = unusedPositions
                .OrderBy(i => posUseTime[i])
                .First();
        }
        return index;
    }
    public void RemoveMainDerivative(CardInfo card)
    {
        var item=MainComboDerivative.FirstOrDefault(c=>c.thisCardInfo.Name==card.Name);

        if(item!=null)
        {
            item.Fade();
            // This is removed at once, so a later HandleDraw for the same name creates a new main
            // card.
            MainComboDerivative.Remove(item);   
        }
    }
    
    public List<CardInfo> GetNowComboDerivativeList()
    {
        List<CardInfo> list=new List<CardInfo>();
        // This is a new list of the cards' CardInfo references, so changing it does not change
        // MainComboDerivative.
        list.AddRange(MainComboDerivative.ConvertAll<CardInfo>
            (card=>card.thisCardInfo));
        return list;
    }
    //对象池
    public Disp_DerivativeComboCard GetDerivativeFromPool()
    {
        // The pool grows one object at a time whenever it is empty; _Count tracks how many were made.
        if(Pool.Count==0)
        {
        // Only one object is made at a time, because the queue is empty here and only one object
        // is needed.
        AddDerivativeObjects(1);

            _Count++;
        }
        return Pool.Dequeue();
    }

    public void AddDerivativeObjects(int count)
    {
        for (int i = 0; i < count; i++)
        {
            var newObject = Instantiate(Prefab,ParentTransform);
            Pool.Enqueue(newObject);
        }
    }

    public void ReturnDerivativeToPool(Disp_DerivativeComboCard objectToReturn,int posIndex)
    {
        // Indices 0 to 4 count as main slots; any other value, such as the -1 given to sub cards,
        // sends the removal to SubComboDerivative.
        if(posIndex>=0 && posIndex<5)
        {
            if(MainComboDerivative.Contains(objectToReturn))
            {
                MainComboDerivative.Remove(objectToReturn);
            }
        }
        else
        {
            SubComboDerivative.Remove(objectToReturn);
        }
        objectToReturn.gameObject.SetActive(false);
        Pool.Enqueue(objectToReturn);
    }
}
