/*
 * Singleton that runs shared tutorial actions for the Tutorial_* steps. It forces seed-dependent
 * drawing on Awake and restores the saved setting in EndTutorial. It also fades a spotlight
 * overlay, runs '#'-separated effect commands, starts the first year and round, and attaches
 * listeners to the first hand or bag card.
 */
using System;
using System.Linq;
using DG.Tweening;
using FMODUnity;
using Manager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    public static TutorialManager instance;

    

    public Tutorial_Bag Tutorial_Bag;
    public Tutorial_ChangePos Tutorial_ChangePos;
    public Tutorial_TimeScale Tutorial_TimeScale;
    public Tutorial_Play Tutorial_Play;
    public Tutorial_TimeExplode Tutorial_TimeExplode;
    public Tutorial_KPI Tutorial_KPI;
    public GameObject EndTip;
    /// <summary>
    /// Holds the GameManager setting seen at Awake so EndTutorial can put it back.
    /// </summary>
    bool DrawBySpeed;

    [Header("聚光灯")]
    public Display_UI_SpotLight SpotLight;
    public CanvasGroup CanvasGroup_SpotLight;
    Tweener tweener_SpotLight;
    void Awake()
    {
        instance = this;
        DrawBySpeed = GameManager.instance.isDrawDependOnSeed;
        GameManager.instance.isDrawDependOnSeed = true;
    }

    public void SetLight(bool isCircle,Vector2 pos,Vector2 size)
    {
        SpotLight.SetLight(isCircle,pos,size);
        ChangeLight(true, 0.3f);
    }

    public void ChangeLight(bool isActive, float duration = 0.3f)
    {
        // Killing the running fade first keeps an earlier fade from fighting the new target alpha.
        if(tweener_SpotLight != null && tweener_SpotLight.IsActive())
        {
            tweener_SpotLight.Kill();
        }

        tweener_SpotLight = CanvasGroup_SpotLight.DOFade(isActive?1:0, duration);
    }

    /// <summary>
    /// 执行指令 用#分割每句话
    /// </summary>
    public void ExecuteCommand(string Command)
    {
        // For example "A#B" runs A then B, each through EffectHandle with the source "Editor";
        // resultCount is ignored.
        string[] coms = Command.Split("#");
        foreach(string s in coms)
        {
            EffectHandle.ExecuteResult(s, "Editor", out int resultCount);
        }
    }

    public void BeginTutorial()
    {
        // 调整资金
        Manager.MoneyStateChange moneyStateChange = Manager.Events.MoneyStateChange;
        moneyStateChange.index = 0;
        EventManager.Broadcast(moneyStateChange);

        GameFlowManager.instance.UpdateYearBegin();
        YearBegin yearBegin = Manager.Events.YearBegin;
        yearBegin.IsBoss = false;
        yearBegin.BossYear = 0;
        EventManager.Broadcast(yearBegin);
        Debug.Log("[Year]新的一年开始了！");

        Debug.Log("[Round][教学]新的一回合开始了！");
        GameFlowManager.instance.TriggerRoundBegin(true);
    }

    public void EndTutorial()
    {
        GameManager.instance.isDrawDependOnSeed = DrawBySpeed;
        EndTip.SetActive(true);
    }

    public void AddPlaceListener(Tutorial_ChangePos tutorial)
    {
        // Only the first hand card gets the listener, so at least one hand card must exist.
        CardManager.Instance.HandCards[0].gameObject.AddComponent<Tutorial_PlaceListener>().Init(() =>
        {
            tutorial.BeginCelebration();
        });
    }

    public void CloseHandCardFastDiscardANDSell()
    {
        foreach(var c in CardManager.Instance.HandCards)
        {
            // Searches inactive descendants too. Each hand card needs a FastDiscard object with at
            // least three children, and the buttons on the second and third are disabled.
            Transform fastDiscard = c.transform.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "FastDiscard");
            fastDiscard.GetChild(1).GetComponent<Button>().enabled = false;
            fastDiscard.GetChild(2).GetComponent<Button>().enabled = false;
        }
    }

    public void AddBagHoverListener(Tutorial_TimeScale tutorial)
    {
        BagManager.Instance.BagCards[0].gameObject.AddComponent<Tutorial_BagCardHoverListener>().Init(() =>
        {
            tutorial.BeginTimeLabel();
        });
    }
}
