using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//衍生品的消费日志
public class ConsumeLog : MonoBehaviour
{
    public Dictionary<string, int> DerivativeNum = new Dictionary<string, int>();//记录每个衍生品的打出次数
    private Dictionary<string, ConsumeLog_Log> LogDic = new Dictionary<string, ConsumeLog_Log>();
    private List<ConsumeLog_Log> Logs = new List<ConsumeLog_Log>();

    public Queue<ConsumeLog_Log> WaitLog = new Queue<ConsumeLog_Log>();//等待流入的衍生品
    public Vector3[] LogPos;
    public Vector3 WaitPos;
    public bool[] IsUsed;

    [Header("对象池")]
    public ConsumeLog_Log Prefab_Log;
    public Transform Parent_Log;
    public int Capacity = 0;

    private Queue<ConsumeLog_Log> pool = new Queue<ConsumeLog_Log>();

    void Start()
    {
        Manager.EventManager.AddListener<Manager.PlayCard>(OnPlayCard);
    }

    void OnDestroy()
    {
        Manager.EventManager.RemoveListener<Manager.PlayCard>(OnPlayCard);
    }
    public void OnPlayCard(Manager.PlayCard card)
    {
        if (card.Card.Category == "Derivative")
            HandleDerivativePlay(card.Card);
    }
    public void HandleDerivativePlay(CardInfo derivative)
    {
        //记录衍生品的打出次数
        if (!DerivativeNum.ContainsKey(derivative.ID))
        {
            DerivativeNum.Add(derivative.ID, 0);
        }
        // The count keeps growing across plays until ClearDerivativeNum; removing a log does not
        // reset it.
        DerivativeNum[derivative.ID]++;
        //统计日志
        if (!LogDic.ContainsKey(derivative.ID))
        {
            // GetEmptyPosIndex marks the slot as used when it returns it, so it is called once per
            // log that takes a slot.
            int i = GetEmptyPosIndex();
            var log = GetFromPool();
            log.gameObject.SetActive(true);
            // No free slot: the log sits at WaitPos with index -1 and is queued, but is still
            // registered in LogDic so later plays add to it.
            if (i == -1)//放到等待区
            {
                log.SetData(derivative, i, WaitPos, this, false);
                LogDic.Add(derivative.ID, log);
                WaitLog.Enqueue(log);
            }
            else
            {
                log.SetData(derivative, i, LogPos[i], this, true);
                LogDic.Add(derivative.ID, log);
            }
        }
        else
        {
            // Repeat plays of an ID already shown or waiting only bump that log's number.
            LogDic[derivative.ID].AddNum();
        }
    }

    public int GetEmptyPosIndex()
    {
        for (int i = 0; i < IsUsed.Length; i++)
        {
            if (!IsUsed[i])
            {
                IsUsed[i] = true;
                return i;
            }
        }
        return -1;
    }

    public void RemoveLog(ConsumeLog_Log log)
    {
        // Free the slot before TryDequeue so the oldest waiting log can take it.
        IsUsed[log.PosIndex] = false;
        LogDic.Remove(log.Derivative.ID);
        ReturnToPool(log);

        TryDequeue();
    }

    private void TryDequeue()
    {
        if (WaitLog.Count == 0)
            return;
        int i = GetEmptyPosIndex();
        // Waiting logs take free slots in the order they arrived.
        while (i != -1)
        {
            var log = WaitLog.Dequeue();
            log.ActiveDisplay(i, LogPos[i]);
            i = GetEmptyPosIndex();
        }
    }

    public void ClearDerivativeNum()
    {
        DerivativeNum.Clear();
    }

    #region

    /// <summary>
    /// 从对象池获取对象，如对象池中没有对象则新建一个对象
    /// </summary>
    public ConsumeLog_Log GetFromPool()
    {
        // Returned logs are reused first; a new log is instantiated only when the pool is empty.
        if (pool.Count == 0)
        {
            AddObjects(1);
        }
        return pool.Dequeue();
    }

    /// <summary>
    /// 新增新的对象存入对象池
    /// </summary>
    public void AddObjects(int count)
    {
        for (int i = 0; i < count; i++)
        {
            var newObject = Instantiate(Prefab_Log, Parent_Log);
            pool.Enqueue(newObject);
        }
    }

    /// <summary>
    /// 将对象放入对象池
    /// </summary>
    public void ReturnToPool(ConsumeLog_Log objectToReturn)
    {
        // Deactivated here; HandleDerivativePlay reactivates it after taking it from the pool.
        objectToReturn.gameObject.SetActive(false);
        pool.Enqueue(objectToReturn);
    }

    #endregion
}
