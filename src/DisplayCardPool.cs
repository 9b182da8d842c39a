/*
 * Reuses card previews instead of destroying them, through a queue reached by the static Instance
 * that Awake sets. GetFromPool hands out an active preview and ReturnToPool deactivates and
 * requeues it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 卡牌展示的对象池：悬停时弹出的卡牌预览（事件选项、出售界面等）从这里取出，消失时放回
/// </summary>
public class DisplayCardPool : MonoBehaviour
{
    public static DisplayCardPool Instance;

    [Header("对象池")]
    public Disp_Card Prefab_Card;
    public Transform Parent_Card;

    private Queue<Disp_Card> pool = new Queue<Disp_Card>();

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 从对象池获取卡牌显示，对象池中没有时新建一个；取出的对象已激活
    /// </summary>
    public Disp_Card GetFromPool()
    {
        if (pool.Count == 0)
        {
            // A new preview is queued first so that the dequeue below serves both the empty and
            // the non-empty case.
            pool.Enqueue(Instantiate(Prefab_Card, Parent_Card));
        }
        Disp_Card card = pool.Dequeue();
        card.gameObject.SetActive(true);
        return card;
    }

    /// <summary>
    /// 将卡牌显示放回对象池
    /// </summary>
    public void ReturnToPool(Disp_Card objectToReturn)
    {
        objectToReturn.gameObject.SetActive(false);
        pool.Enqueue(objectToReturn);
    }
}
