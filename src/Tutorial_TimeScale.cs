/*
 * Plays four tutorial sequences of GameObjects, each object shown in turn for the time at the same
 * index of its wait-time list or until a left click clears the isWaiting flag from Tutorial_Unit.
 * Enabling the component starts the time-scale sequence; Tutorial_BagDrawListener starts the
 * add-time-label one on its second active bag click, and the bag-detail and time-label sequences
 * start through their Begin methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class Tutorial_TimeScale:Tutorial_Unit
{
    #region 时间压力表
    [Header("时间压力表")]
    public List<GameObject> TimeScale;
    private int TimeScale_currentIndex = 0;
    public List<float> TimeScaleWaitTimeList;
    /// <summary>
    /// Reads the list at the current step, so TimeScaleWaitTimeList needs at least as many entries
    /// as TimeScale; a shorter list throws when the coroutine reaches the missing index.
    /// </summary>
    public float TimeScale_waitTime {
        get
        {
            return TimeScaleWaitTimeList[TimeScale_currentIndex];
        }
    }

    #endregion
    #region 背包详情


    [Header("背包详情")]
    public List<GameObject> BagDetail;
    private int BagDetail_currentIndex = 0;
    public List<float> BagDetailWaitTimeList;
    public float BagDetail_waitTime {
        get
        {
            return BagDetailWaitTimeList[BagDetail_currentIndex];
        }
    }
    #endregion
    #region 时间标签


    [Header("时间标签")]
    public List<GameObject> TimeLabel;
    private int TimeLabel_currentIndex = 0;
    public List<float> TimeLabelWaitTimeList;
    public float TimeLabel_waitTime {
        get
        {
            return TimeLabelWaitTimeList[TimeLabel_currentIndex];
        }
    }
    #endregion
    #region 增加时间压力


    [Header("增加时间压力")]
    public List<GameObject> AddTimeLabel;
    private int AddTimeLabel_currentIndex = 0;
    public List<float> AddTimeLabelWaitTimeList;
    public float AddTimeLabel_waitTime {
        get
        {
            return AddTimeLabelWaitTimeList[AddTimeLabel_currentIndex];
        }
    }
    #endregion


    void OnEnable()
    {
        BeginTimeScale();
    }
    #region 时间压力表

    [Button()]
    public void BeginTimeScale()
    {
        TimeScale_currentIndex = 0;
        // Clearing the shared flag also ends the current wait of any other sequence still running
        // on this component.
        isWaiting = false;
        StartCoroutine(PlayTimeScale());
    }
    private IEnumerator PlayTimeScale()
    {
        // Each pass activates one object and leaves earlier ones active; an empty list finishes
        // the coroutine without showing anything.
        while(TimeScale_currentIndex < TimeScale.Count)
        {
            TimeScale[TimeScale_currentIndex].SetActive(true);
            // Raised only after the object appears, so only a click from the next frame on can cut
            // this step short.
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            // Example: with 1.5 seconds and no click, timer adds Time.deltaTime each frame and the
            // step ends on the first frame it reaches 1.5; with 0 the next object shows in the
            // same frame.
            while (timer < TimeScale_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            TimeScale_currentIndex = TimeScale_currentIndex + 1;
        }
    }

    #endregion
    #region 背包详情

    [Button()]
    public void BeginBagDetail()
    {
        BagDetail_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlayBagDetail());
    }
    private IEnumerator PlayBagDetail()
    {
        while(BagDetail_currentIndex < BagDetail.Count)
        {
            BagDetail[BagDetail_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            while (timer < BagDetail_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            BagDetail_currentIndex = BagDetail_currentIndex + 1;
        }
    }
    #endregion
    #region 时间标签

    [Button()]
    public void BeginTimeLabel()
    {
        TimeLabel_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlayTimeLabel());
    }
    private IEnumerator PlayTimeLabel()
    {
        while(TimeLabel_currentIndex < TimeLabel.Count)
        {
            TimeLabel[TimeLabel_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            while (timer < TimeLabel_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            TimeLabel_currentIndex = TimeLabel_currentIndex + 1;
        }
    }
    #endregion
    #region 增加时间压力
    [Button()]
    public void BeginAddTimeLabel()
    {
        AddTimeLabel_currentIndex = 0;
        isWaiting = false;
        // Starting while another sequence runs leaves both coroutines going, both ending their
        // waits on the same click.
        StartCoroutine(PlayAddTimeLabel());
    }
    private IEnumerator PlayAddTimeLabel()
    {
        while(AddTimeLabel_currentIndex < AddTimeLabel.Count)
        {
            AddTimeLabel[AddTimeLabel_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            while (timer < AddTimeLabel_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            AddTimeLabel_currentIndex = AddTimeLabel_currentIndex + 1;
        }
    }
    #endregion
}
