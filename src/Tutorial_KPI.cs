/*
 * Plays two sequences of GameObjects, KPI and Profit, each object shown in turn for the time in
 * its wait-time list or until a left click clears the shared isWaiting flag. Enabling the
 * component starts KPI; Profit starts only through BeginProfit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class Tutorial_KPI:Tutorial_Unit
{
    #region KPI
    [Header("KPI")]
    public List<GameObject> KPI;
    private int KPI_currentIndex = 0;
    public List<float> KPIWaitTimeList;
    /// <summary>
    /// The wait-time list must hold at least as many entries as KPI, since the current index reads
    /// it directly.
    /// </summary>
    public float KPI_waitTime {
        get
        {
            return KPIWaitTimeList[KPI_currentIndex];
        }
    }

    #endregion
    
    #region Profit


    [Header("Profit")]
    public List<GameObject> Profit;
    private int Profit_currentIndex = 0;
    public List<float> ProfitWaitTimeList;
    public float Profit_waitTime {
        get
        {
            return ProfitWaitTimeList[Profit_currentIndex];
        }
    }

    #endregion

    private void OnEnable()
    {
        BeginKPI();
    }
    #region  KPI

    [Button()]
    public void BeginKPI()
    {
        KPI_currentIndex = 0;
        // Clearing isWaiting also ends the wait of a Profit sequence still running, as both share
        // the flag.
        isWaiting = false;
        StartCoroutine(PlayKPI());
    }
    private IEnumerator PlayKPI()
    {
        while (KPI_currentIndex < KPI.Count)
        {
            KPI[KPI_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            // A zero wait skips the loop and activates the next object in the same frame.
            while (timer < KPI_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            KPI_currentIndex = KPI_currentIndex + 1;
        }
    }
    #endregion
    #region Profit

    [Button()]
    public void BeginProfit()
    {
        Profit_currentIndex = 0;
        isWaiting = false;
        StartCoroutine(PlayProfit());
    }
    private IEnumerator PlayProfit()
    {
        while (Profit_currentIndex < Profit.Count)
        {
            Profit[Profit_currentIndex].SetActive(true);
            isWaiting = true;
            // 等待直到经过 waitTime 秒
            float timer = 0f;
            while (timer < Profit_waitTime && isWaiting)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            // 切换到下一张图片
            Profit_currentIndex = Profit_currentIndex + 1;
        }
    }

    #endregion
}
