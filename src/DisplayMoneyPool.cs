/*
 * Reuses floating money texts through a queue reached by the static instance that Awake sets.
 * Unlike the card pool, GetDerivativeFromPool does not activate what it hands out.
 * ReturnDerivativeToPool deactivates a text and queues it again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 金币飘字的对象池，并把飘字计入的金币交给界面上的金币显示
/// </summary>
public class DisplayMoneyPool : MonoBehaviour
{
    public static DisplayMoneyPool instance;

    [Header("金币显示")]
    public UI_ShowGlobalValue UI_GlobalValue;

    [Header("对象池")]
    public Display_FloatText Prefab_FloatText;
    public Transform Parent_FloatText;

    private Queue<Display_FloatText> pool = new Queue<Display_FloatText>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 从对象池获取飘字，对象池中没有时新建一个；调用方用InitAppear显示它
    /// </summary>
    public Display_FloatText GetDerivativeFromPool()
    {
        if (pool.Count == 0)
        {
            pool.Enqueue(Instantiate(Prefab_FloatText, Parent_FloatText));
        }
        // A reused text comes back inactive, so it stays hidden until the caller shows it.
        return pool.Dequeue();
    }

    /// <summary>
    /// 飘字播放完毕后放回对象池
    /// </summary>
    public void ReturnDerivativeToPool(Display_FloatText objectToReturn)
    {
        objectToReturn.gameObject.SetActive(false);
        pool.Enqueue(objectToReturn);
    }

    /// <summary>
    /// 飘字计入金币：界面上的金币数滚动增加（先抵扣今年的KPI）
    /// </summary>
    public void UIMoneyAdd(long value)
    {
        // The amount is passed on unchanged; the assigned display decides how it is shown.
        UI_GlobalValue.UpdateMoney(value);
    }
}
