/*
 * Plays three tutorial sequences of GameObjects, showing each object in turn for the time in its
 * wait-time list or until a left click clears the isWaiting flag inherited from Tutorial_Unit.
 * Enabling the component starts the play-card sequence; Tutorial_PlayCard starts
 * harvest-and-all-play once the hand card is played, and Tutorial_Btn_AllPlay starts the
 * auto-derivative one on its first active click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class Tutorial_Play:Tutorial_Unit
{
    #region 打出卡牌
    [Header("打出卡牌")]
    public List<GameObject> PlayCard;
    public List<float> PlayCardWaitTimeList;
    private int PlayCard_currentIndex = 0;
    /// <summary>
    /// Read with the current index, so PlayCardWaitTimeList needs an entry for every PlayCard
    /// object.
    /// </summary>
    public float PlayCard_waitTime {
        get
        {
            return PlayCardWaitTimeList[PlayCard_currentIndex];
        }
    }

    #endregion
    #region 收获和全部打出


    [Header("收获和全部打出")]
    public List<GameObject> HarvestAndAllPlay;
    public List<float> HarvestAndAllPlayWaitTimeList;
    private int HarvestAndAllPlay_currentIndex = 0;
    public float HarvestAndAllPlay_waitTime {
        get
        {
            return HarvestAndAllPlayWaitTimeList[HarvestAndAllPlay_currentIndex];
        }
    }

    #endregion
    #region 自动打出衍生物收获
    [Header("自动打出衍生物")]
    public List<GameObject> AutoDerivative;
    private int AutoDerivative_currentIndex = 0;
    public List<float> AutoDerivativeWaitTimeList;
    public float AutoDerivative_waitTime {
        get
        {
            return AutoDerivativeWaitTimeList[AutoDerivative_currentIndex];
        }
    }


    #endregion
    


    void OnEnable()
    {
        BeginPlayCard();
    }
    #region 打出卡牌

    [Button()]
    public void BeginPlayCard()
    {
        PlayCard_currentIndex = 0;
        // Starting any sequence clears the shared flag, which also ends the current wait of
        // another sequence still running here.
        isWaiting = false;
        StartCoroutine(PlayPlayCard());
    }
    private IEnumerator PlayPlayCard()
    {
        // Objects are only activated, never deactivated here; an empty list makes the coroutine
        // finish on its first check.
        while(PlayCard_currentIndex < PlayCard.Count)
        {
            PlayCard[PlayCard_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            // Example: with a wait of 2 seconds and a click at 0.5 seconds, timer reaches about
            // 0.5 before the click clears isWaiting and the next object appears; a wait of 0 moves
            // on in the same frame.
            while (timer < PlayCard_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            PlayCard_currentIndex = PlayCard_currentIndex + 1;
        }
    }
    #endregion
    #region 收获和全部打出

    [Button()]
    public void BeginHarvestAndAllPlay()
    {
        HarvestAndAllPlay_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlayHarvestAndAllPlay());
    }
    private IEnumerator PlayHarvestAndAllPlay()
    {
        while(HarvestAndAllPlay_currentIndex < HarvestAndAllPlay.Count)
        {
            HarvestAndAllPlay[HarvestAndAllPlay_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            while (timer < HarvestAndAllPlay_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            HarvestAndAllPlay_currentIndex = HarvestAndAllPlay_currentIndex + 1;
        }
    }
    #endregion
    #region 自动打出衍生物收获

    [Button()]
    public void BeginAutoDerivative()
    {
        AutoDerivative_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlayAutoDerivative());
    }
    private IEnumerator PlayAutoDerivative()
    {
        while (AutoDerivative_currentIndex < AutoDerivative.Count)
        {
            AutoDerivative[AutoDerivative_currentIndex].SetActive(true);
            // Set only after the object is active, so a click in an earlier frame cannot skip this
            // step.
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            while (timer < AutoDerivative_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            AutoDerivative_currentIndex = AutoDerivative_currentIndex + 1;
        }
    }
    #endregion
}
