/*
 * Reuses coin effects through a queue reached by the static instance that Awake sets. Each coin is
 * bound to the shared force field and wallet rectangle once, when it is created, and a requeued
 * coin keeps that binding. ReturnToPool deactivates a coin for the next GetFromPool.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 金币粒子的对象池：新建的金币粒子被力场吸向钱包，碰到钱包区域后消失
/// </summary>
public class Display_MoneyCoinPool : MonoBehaviour
{
    public static Display_MoneyCoinPool instance;

    [Header("金币粒子")]
    [Tooltip("把金币吸向钱包的力场")]
    public ParticleSystemForceField ForceField;
    [Tooltip("钱包区域，金币碰到后消失")]
    public RectTransform Collider;

    [Header("对象池")]
    public Display_MoneyCoin Prefab_Coin;
    public Transform Parent_Coin;

    private Queue<Display_MoneyCoin> pool = new Queue<Display_MoneyCoin>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 从对象池获取金币粒子，对象池中没有时新建一个；OriginSet会激活它
    /// </summary>
    public Display_MoneyCoin GetFromPool()
    {
        if (pool.Count == 0)
        {
            Display_MoneyCoin coin = Instantiate(Prefab_Coin, Parent_Coin);
            // Init runs only on creation; reused coins are not bound again.
            coin.Init(ForceField, Collider);
            pool.Enqueue(coin);
        }
        return pool.Dequeue();
    }

    /// <summary>
    /// 粒子播放完毕后放回对象池
    /// </summary>
    public void ReturnToPool(Display_MoneyCoin objectToReturn)
    {
        objectToReturn.gameObject.SetActive(false);
        pool.Enqueue(objectToReturn);
    }
}
