/*
 * Appends a text log of game state while BeginRecord is set. It writes on each YearEnd and
 * RoundBegin event and on application quit. Each entry has money, the year's KPI, the card on each
 * land, pendants, bag contents and the discard pile. Listeners are added in Start and removed in
 * OnDestroy. Every fragment goes through AppendToFile, which opens the file, appends and closes it
 * again.
 */
using System.IO;
using UnityEngine;
using Common;
using Manager;
public class Test_OutputGame : MonoBehaviour
{
    /// <summary>
    /// Checked on every write, so switching it mid-game starts or stops logging at once and keeps
    /// the earlier text.
    /// </summary>
    public bool BeginRecord;
    public string path;

    void Start()
    {
        EventManager.AddListener<YearEnd>(OnYearEnd);
        EventManager.AddListener<RoundBegin>(OnRoundBegin);
    }

    void OnDestroy()
    {
        EventManager.RemoveListener<YearEnd>(OnYearEnd);
        EventManager.RemoveListener<RoundBegin>(OnRoundBegin);
    }

    public void AppendToFile(string content)
    {
        if (BeginRecord == false)
        {
            return;
        }
        // 追加内容到文件
        if (string.IsNullOrEmpty(path))
        {
            // Falls back to Test_OutputGame.txt in persistentDataPath; the field then keeps that
            // path for later writes.
            path = Path.Combine(Application.persistentDataPath, "Test_OutputGame.txt");
        }
        // The append flag keeps earlier runs' text, and disposing the writer flushes each fragment
        // before the next call.
        using (StreamWriter writer = new StreamWriter(path, true)) // true 表示追加模式
        {
            writer.Write(content);
        }
    }

    public void OnYearEnd(YearEnd evt)
    {
        // Section headings start with "\n" and items end in spaces, so each section is one line,
        // e.g. an empty land then a filled one gives "Null  <name>  ".
        this.AppendToFile($"\n-------第{GameFlowManager.instance.PassedYears}年结束有{GameFlowManager.instance.Money}金币-------");
        this.AppendToFile($"\n当年KPI:{GameFlowManager.instance.ThisYearNeedMoney}");
        this.AppendToFile($"\n土地内容:");
        foreach (var land in LandManager.instance.GetAllLands())
        {
            // Empty lands print Null so the order of the filled ones still shows each land's
            // position.
            if (land.thisItem != null)
            {
                this.AppendToFile($"{land.thisItem.thisCardInfo.Name}  ");
            }
            else
            {
                this.AppendToFile($"Null  ");
            }
        }
        AppendToFile($"\n挂件内容:");
        foreach (var item in PendantManager.instance.allPendant)
        {
            this.AppendToFile($"{item.Name}  ");
        }
        this.AppendToFile($"\n袋子内容:");
        // The bag is written as one preformatted string from BagManager.
        this.AppendToFile(BagManager.Instance.GetBagCardsString());
        AppendToFile($"\n弃牌堆内容:");
        foreach (var item in CardManager.Instance.DiscardCards)
        {            
            this.AppendToFile($"{item.Name}   ");
        }
    }
    public void OnRoundBegin(RoundBegin evt)
    {
        // Same sections as OnYearEnd, but the header carries PassedRounds instead of PassedYears.
        this.AppendToFile($"\n---第{GameFlowManager.instance.PassedRounds}回合结束有{GameFlowManager.instance.Money}金币---");
        this.AppendToFile($"\n当年KPI:{GameFlowManager.instance.ThisYearNeedMoney}");
        this.AppendToFile($"\n土地内容:");
        foreach (var land in LandManager.instance.GetAllLands())
        {
            if (land.thisItem != null)
            {
                this.AppendToFile($"{land.thisItem.thisCardInfo.Name}  ");
            }
            else
            {
                this.AppendToFile($"Null  ");
            }
        }
        AppendToFile($"\n挂件内容:");
        foreach (var item in PendantManager.instance.allPendant)
        {
            this.AppendToFile($"{item.Name}  ");
        }
        this.AppendToFile($"\n袋子内容:");
        this.AppendToFile(BagManager.Instance.GetBagCardsString());
        AppendToFile($"\n弃牌堆内容:");
        foreach (var item in CardManager.Instance.DiscardCards)
        {
            this.AppendToFile($"{item.Name}   ");
        }
    }

    private void OnApplicationQuit()
    {
        this.AppendToFile($"\n----------游戏结束时金币{GameFlowManager.instance.Money}----------");
        this.AppendToFile($"\n土地内容:");
        // At quit the lands come from GetLands("Land", Vector2Int.zero), not the GetAllLands list
        // the event handlers use.
        foreach (var land in LandManager.instance.GetLands("Land",Vector2Int.zero))
        {
            if (land.thisItem != null)
            {
                this.AppendToFile($"{land.thisItem.thisCardInfo.Name}  ");
            }
            else
            {
                this.AppendToFile($"Null  ");
            }
        }
        AppendToFile($"\n挂件内容:");
        foreach (var item in PendantManager.instance.allPendant)
        {
            this.AppendToFile($"{item.Name}  ");
        }
        this.AppendToFile($"\n袋子内容:");
        this.AppendToFile(BagManager.Instance.GetBagCardsString());
        AppendToFile($"\n弃牌堆内容:");
        foreach (var item in CardManager.Instance.DiscardCards)
        {
            this.AppendToFile($"{item.Name}   ");
        }
        // The closing banner separates runs, since each session appends to the same file.
        this.AppendToFile("\n\n##############【游戏结束】##############\n");
        this.AppendToFile("#######################################");
    }
 
}
