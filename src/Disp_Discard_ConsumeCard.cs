/*
 * Extends the discard display with a count of how often the card was consumed; AddNum shows it as
 * text such as "x 2".
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// 用于消耗牌堆界面的卡牌显示
/// </summary>
public class Disp_Discard_ConsumeCard : Disp_DiscardCard
{
    public int ConsumeNum;
    public TextMeshProUGUI TMP_ConsumeNum;

    public void ClearNum()
    {
        ConsumeNum = 0;
    }

    public void AddNum(int num = 1)
    {
        ConsumeNum += num;
        TMP_ConsumeNum.text = "x " + ConsumeNum.ToString();
    }
}
