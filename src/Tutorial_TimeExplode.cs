/*
 * Plays four tutorial sequences of GameObjects, each object shown in turn until its sequence's
 * single wait time passes or a left click clears the isWaiting flag from Tutorial_Unit. Enabling
 * the component, as Tutorial_EndRoundListener does on its first click, starts the derivative-end
 * sequence; Tutorial_BagDrawListener starts the time-explode and explode-punish sequences on its
 * third and fourth active bag clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class Tutorial_TimeExplode:Tutorial_Unit
{
    #region 衍生物打出结束
    [Header("衍生物打出结束")]
    public List<GameObject> DerivativeAutoEnd;
    private int DerivativeAutoEnd_currentIndex = 0;
    /// <summary>
    /// One wait time, 3 seconds by default, applies to every object in this sequence, unlike the
    /// per-step lists in the other units.
    /// </summary>
    public float DerivativeAutoEnd_waitTime = 3f;
    #endregion
    #region 抽出卡牌


    [Header("抽出卡牌")]
    public List<GameObject> DrawCard;
    private int DrawCard_currentIndex = 0;
    public float DrawCard_waitTime = 3f;
    #endregion
    #region 时间爆炸


    [Header("时间爆炸")]
    public List<GameObject> TimeExplode;
    private int TimeExplode_currentIndex = 0;
    public float TimeExplode_waitTime = 3f;
    #endregion
    #region 爆炸惩罚

    [Header("爆炸惩罚")]
    public List<GameObject> ExplodePunish;
    private int ExplodePunish_currentIndex = 0;
    public float ExplodePunish_waitTime = 3f;
    #endregion


    void OnEnable()
    {
        BeginDerivativeAutoEnd();
    }

    #region 衍生物打出结束

    [Button()]
    public void BeginDerivativeAutoEnd()
    {
        DerivativeAutoEnd_currentIndex = 0;
        // Clearing the shared flag here also ends the current wait of any sequence still running
        // on this component.
        isWaiting = false;
        StartCoroutine(PlayDerivativeAutoEnd());
    }
    private IEnumerator PlayDerivativeAutoEnd()
    {
        // An empty list ends the coroutine immediately; shown objects are left active.
        while(DerivativeAutoEnd_currentIndex < DerivativeAutoEnd.Count)
        {
            DerivativeAutoEnd[DerivativeAutoEnd_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            // At the default 3 seconds and 60 frames per second each step holds for about 180
            // frames; a click sets isWaiting false in Update and the step ends on the next check.
            while (timer < DerivativeAutoEnd_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            DerivativeAutoEnd_currentIndex = DerivativeAutoEnd_currentIndex + 1;
        }
    }

    #endregion
    #region 抽出卡牌
    [Button()]
    public void BeginDrawCard()
    {
        DrawCard_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlayDrawCard());
    }
    private IEnumerator PlayDrawCard()
    {
        while(DrawCard_currentIndex < DrawCard.Count)
        {
            DrawCard[DrawCard_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            while (timer < DrawCard_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            DrawCard_currentIndex = DrawCard_currentIndex + 1;
        }
    }

    #endregion
    #region 时间爆炸

    [Button()]
    public void BeginTimeExplode()
    {
        TimeExplode_currentIndex = 0;
        isWaiting = false;
        // If another sequence is already running, its coroutine keeps going, so two sequences can
        // show objects at once while sharing one flag.
        StartCoroutine(PlayTimeExplode());
    }
    private IEnumerator PlayTimeExplode()
    {
        while(TimeExplode_currentIndex < TimeExplode.Count)
        {
            TimeExplode[TimeExplode_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            while (timer < TimeExplode_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            TimeExplode_currentIndex = TimeExplode_currentIndex + 1;
        }
    }
    #endregion
    #region 爆炸惩罚

    [Button()]
    public void BeginExplodePunish()
    {
        ExplodePunish_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlayExplodePunish());
    }
    private IEnumerator PlayExplodePunish()
    {
        while(ExplodePunish_currentIndex < ExplodePunish.Count)
        {
            ExplodePunish[ExplodePunish_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            // A wait time of 0 or less skips this loop, so every object in the list activates in
            // the same frame.
            while (timer < ExplodePunish_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            ExplodePunish_currentIndex = ExplodePunish_currentIndex + 1;
        }
    }
    #endregion
}
