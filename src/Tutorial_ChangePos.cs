/*
 * Plays four tutorial sequences, each a list of GameObjects shown one after another by a
 * coroutine. Every step activates its object, then waits until its time from the matching
 * wait-time list has passed or a left click in Tutorial_Unit.Update clears isWaiting. Enabling the
 * component starts the change-position sequence; the others are started by outside calls, such as
 * Tutorial_ChangePosListener starting the sell sequence once an item moves. All sequences share
 * the one isWaiting flag inherited from Tutorial_Unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class Tutorial_ChangePos:Tutorial_Unit
{
    #region 交换位置及衍生物
    [Header("交换位置")]
    public List<GameObject> ChangePos;
    private int ChangePos_currentIndex = 0;
    public List<float> ChangePosWaitTimeList;
    /// <summary>
    /// Indexed by the current step, so ChangePosWaitTimeList needs at least as many entries as
    /// ChangePos or the lookup throws once the step passes the list's end.
    /// </summary>
    public float ChangePos_waitTime {
        get
        {
            return ChangePosWaitTimeList[ChangePos_currentIndex];
        }
    }

    #endregion
    #region 出售物品的衍生物


    [Header("出售物品")]
    public List<GameObject> SellItem;
    private int SellItem_currentIndex = 0;
    public List<float> SellItemWaitTimeList;
    public float SellItem_waitTime {
        get
        {
            return SellItemWaitTimeList[SellItem_currentIndex];
        }
    }

    #endregion
    #region 放置新物品的衍生物


    [Header("放置新物品")]
    public List<GameObject> PlaceNewItem;
    private int PlaceNewItem_currentIndex = 0;
    public List<float> PlaceNewItemWaitTimeList;
    public float PlaceNewItem_waitTime {
        get
        {
            return PlaceNewItemWaitTimeList[PlaceNewItem_currentIndex];
        }
    }

    #endregion
    #region 庆祝衍生物
    [Header("庆祝")]
    public List<GameObject> Celebration;
    private int Celebration_currentIndex = 0;
    public List<float> CelebrationWaitTimeList;
    public float Celebration_waitTime {
        get
        {
            return CelebrationWaitTimeList[Celebration_currentIndex];
        }
    }

    #endregion


    void OnEnable()
    {
        BeginChangePos();
    }
    #region 交换位置及衍生物

    [Button()]
    public void BeginChangePos()
    {
        // Resetting isWaiting also ends the current wait of any sequence already running on this
        // component, because all of them share the flag.
        ChangePos_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlayChangePos());
    }
    private IEnumerator PlayChangePos()
    {
        // An empty list ends the coroutine at once; objects shown earlier are never deactivated
        // here, so they stay active as later ones appear.
        while(ChangePos_currentIndex < ChangePos.Count)
        {
            ChangePos[ChangePos_currentIndex].SetActive(true);
            // Set after activation so the next left click, seen in Tutorial_Unit.Update, ends this
            // step's wait.
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            // A wait time of 0 skips the loop without yielding, so the next object activates in
            // the same frame; with 3 seconds at 60 frames per second the step lasts about 180
            // frames unless a click ends it first.
            while (timer < ChangePos_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            ChangePos_currentIndex = ChangePos_currentIndex + 1;
        }
    }
    #endregion
    #region 出售物品

    [Button()]
    public void BeginSellItem()
    {
        SellItem_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlaySellItem());
    }
    private IEnumerator PlaySellItem()
    {
        while(SellItem_currentIndex < SellItem.Count)
        {
            SellItem[SellItem_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            while (timer < SellItem_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            SellItem_currentIndex = SellItem_currentIndex + 1;
        }
    }

    #endregion
    #region 放置新物品

    [Button()]
    public void BeginPlaceNewItem()
    {
        PlaceNewItem_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlayPlaceNewItem());
    }
    private IEnumerator PlayPlaceNewItem()
    {
        while(PlaceNewItem_currentIndex < PlaceNewItem.Count)
        {
            PlaceNewItem[PlaceNewItem_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            while (timer < PlaceNewItem_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            PlaceNewItem_currentIndex = PlaceNewItem_currentIndex + 1;
        }
    }
    #endregion
    #region 庆祝衍生物

    [Button()]
    public void BeginCelebration()
    {
        Celebration_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlayCelebration());
    }
    private IEnumerator PlayCelebration()
    {
        while(Celebration_currentIndex < Celebration.Count)
        {
            Celebration[Celebration_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            while (timer < Celebration_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            Celebration_currentIndex = Celebration_currentIndex + 1;
        }
    }
    #endregion
}
