/*
 * Plays three tutorial tip sequences, each a list of objects with a parallel list of wait times. A
 * coroutine activates the objects one by one and moves on when that object's wait time passes or
 * when isWaiting, inherited from Tutorial_Unit, is cleared elsewhere. The intro starts in
 * OnEnable; the other two start through their Begin methods. Objects are only activated here,
 * never hidden.
 */
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_Bag : Tutorial_Unit
{
    [Header("袋子简介")]
    public List<GameObject> ControductionTips;
    public float ControductionTips_waitTime
    {
        // Indexes the wait list with the current tip index, so the wait list needs an entry for
        // every tip or the List indexer throws.
        get
        {
            return ControductionTipsWaitTimeList[ControductionTips_currentIndex];
        }
    }
    private int ControductionTips_currentIndex = 0;
    public List<float> ControductionTipsWaitTimeList;

    [Header("放置花花")]
    public List<GameObject> PlaceItem;
    public float PlaceItem_waitTime
    {
        get
        {
            return PlaceItemWaitTimeList[PlaceItem_currentIndex];
        }
    }
    private int PlaceItem_currentIndex = 0;
    public List<float> PlaceItemWaitTimeList;

    [Header("袋子结束")]
    public List<GameObject> BagEnd;
    public float BagEnd_waitTime
    {
        get
        {
            return BagEndWaitTimeList[BagEnd_currentIndex];
        }
    }
    private int BagEnd_currentIndex = 0;
    public List<float> BagEndWaitTimeList;

    void OnEnable()
    {
        BeginControductionTips();
    }

    [Button]
    public void BeginControductionTips()
    {
        // isWaiting is shared by all three sequences, so clearing it cuts short the wait of
        // whichever one is running.
        ControductionTips_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlayControductionTips());
    }
    IEnumerator PlayControductionTips()
    {
        while (ControductionTips_currentIndex < ControductionTips.Count)
        {
            ControductionTips[ControductionTips_currentIndex].SetActive(true);
            isWaiting = true;
            float timer = 0f;
            // Example: with waits [2, 0.5], tip 0 shows, about 2 seconds later tip 1 shows, and
            // 0.5 seconds after that the loop ends; clearing isWaiting skips the rest of a wait.
            while (timer < ControductionTips_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }
            ControductionTips_currentIndex++;
        }
    }

    [Button]
    public void BeginPlaceItem()
    {
        PlaceItem_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlayPlaceItem());
    }
    IEnumerator PlayPlaceItem()
    {
        while (PlaceItem_currentIndex < PlaceItem.Count)
        {
            PlaceItem[PlaceItem_currentIndex].SetActive(true);
            isWaiting = true;
            float timer = 0f;
            while (timer < PlaceItem_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }
            PlaceItem_currentIndex++;
        }
    }

    [Button]
    public void BeginBagEnd()
    {
        BagEnd_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlayBagEnd());
    }
    IEnumerator PlayBagEnd()
    {
        while (BagEnd_currentIndex < BagEnd.Count)
        {
            BagEnd[BagEnd_currentIndex].SetActive(true);
            isWaiting = true;
            float timer = 0f;
            while (timer < BagEnd_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }
            BagEnd_currentIndex++;
        }
    }
}
