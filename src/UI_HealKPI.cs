/*
 * Runs the year-end payment check. On enable it compares health with the year's required amount
 * and shows either a pay page or a game-over page. Yes pays, broadcasts the change and runs
 * year-end settlement; No broadcasts game over.
 */
using Manager;
using UnityEngine;
using TMPro;
using UnityEngine.Localization;

public class UI_HealKPI : MonoBehaviour
{
    public GameObject YesPage;
    public GameObject NoPage;
    public TextMeshProUGUI TMP_NeedHealth;
    public string Str_NeedHealthFormat;
    public LocalizedString LocalizedStr_NeedHealthFormat;
    private int needHealth;

    public void OnEnable()
    {
        Str_NeedHealthFormat = LocalizedStr_NeedHealthFormat.GetLocalizedString();
        
        needHealth = GameFlowManager.instance.GoalNeedMoney;
        TMP_NeedHealth.text = string.Format(Str_NeedHealthFormat, needHealth);
        
        // Land interaction stays blocked whichever page opens.
        LandManager.instance.CannotInteract = true;
        
        // Health must exceed the amount strictly: 10 health against 10 needed falls through to the
        // dying path.
        if (GameFlowManager.instance.Health > needHealth)
        {
            YesPage.SetActive(true);
            NoPage.SetActive(false);
            return;
        }

        EventManager.Broadcast(Events.Dying);
        if (GameFlowManager.instance.CanSubHealth == 0)
        {
            GameFlowManager.instance.CanSubHealth = 1;
            needHealth = 0;
            YesPage.SetActive(true);
            NoPage.SetActive(false);
            return;
        }
        
        YesPage.SetActive(false);
        NoPage.SetActive(true);
    }

    public void Yes()
    {
        LandManager.instance.CannotInteract = true;
        GameFlowManager.instance.ChangeHealth(-needHealth, "补充KPI", false);
        if (GameFlowManager.instance.Health == 1 && !AchivementManager.instance.IsAchUnlock("ACH_Health1")) AchivementManager.instance.UnlockAch("ACH_Health1",false);
        gameObject.SetActive(false);
        
        var e = Manager.Events.MoneyChangeEvent;
        e.ChangeValue = needHealth;
        e.Source = "[HealKPI]";
        e.SourcePos = transform.position;
        EventManager.Broadcast(e);
        
        Debug.Log("[Year]今年结束啦！");
        
        // The year-end steps run after the health change and money event, in this order: temporary
        // health handling, YearEnd broadcast, buff settlement, disaster removal, then the
        // conclusion display.
        GameFlowManager.instance.HandleHealthTempYearChange();
        
        var e2 = Manager.Events.YearEnd;
        e2.IsBoss=false;
        EventManager.Broadcast(e2);
        
        if (BuffManager.instance != null) BuffManager.instance.YearEndSettle();
        GameFlowManager.instance.RemoveDisaster();
        if (Disp_Conclusion.instance != null) Disp_Conclusion.instance.HandleDisplayConclusion();
    }

    public void No()
    {
        Debug.Log("GameOver!");
        EventManager.Broadcast(Events.GameOver);
    }
}
