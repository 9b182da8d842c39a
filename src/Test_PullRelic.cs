/*
 * Deals pendant choices by the same slider-weighted level roll as the card picker. Rerolls also
 * steer away from pendants PendantManager already holds. Slot 0 avoids owned pendants, and slot 1
 * also avoids slot 0's index. ChoosePendant adds slot 0 or 1 through PendantManager and always
 * hides the panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Common;

public class Test_PullRelic : MonoBehaviour
{
    public Slider[] sliders;
    public GameObject AlternativeCardsParent;
    public TextMeshProUGUI[] TMP_Names;

    public TextMeshProUGUI[] TMP_Levels;
    public TextMeshProUGUI[] TMP_Effects;


    /// <summary>
    /// Sized by TMP_Names, which sets how many pendants are dealt.
    /// </summary>
    private PendantInfo[] alternativeCards;
    private int index0;
    private int index1;
    public void OnClick()
    {
        this.alternativeCards = new PendantInfo[this.TMP_Names.Length];
        //计算总割点
        float sum = 0f;
        foreach (Slider item in this.sliders)
        {
            sum += item.value;
        }
        AlternativeCardsParent.SetActive(true);
        for (int i = 0; i < this.TMP_Names.Length; i++)
        {
            //概率生成目标卡牌的个数
            float val = ((float)CommonFunc.RandomInt(0, 100) / 100f) * sum;
            //分割点靠左的个数就是获得卡牌的Level
            int level = 0;
            // With weights 1 and 1 (sum 2), a roll of 0.7 gives val 1.4. That passes the first sum
            // of 1 and stops at 2, so level 2.
            float sum2 = 0;
            for (int j = 0; j < this.sliders.Length; j++)
            {
                sum2 += this.sliders[j].value;
                if (val <= sum2)
                {
                    level = j + 1;
                    break;
                }
            }
            //从卡池里取出对应级别的卡牌
            var cards = DataManager.instance.GetPendantByLevel(level);
            int index = CommonFunc.RandomInt(0, cards.Count - 1);
            // True only if the pool has a pendant that is unowned and, for slot 1, not at index0.
            // The rerolls below loop only while this holds, so a fully owned pool cannot loop
            // forever. For example, with a pool of 3 where 0 and 2 are owned and index0 is 1, slot
            // 1 finds no free entry and keeps its first roll.
            bool anyFree = false;
            for (int k = 0; k < cards.Count; k++)
            {
                if (!PendantManager.instance.Contains(cards[k]) && (i != 1 || k != this.index0)) anyFree = true;
            }
            if (i == 0)
            {
                // If every pendant of this level is owned, the reroll is skipped.
                while (anyFree && PendantManager.instance.Contains(cards[index]))
                {
                    index = CommonFunc.RandomInt(0, cards.Count - 1);
                }
                // index0 is stored after the reroll, so it matches the pendant shown.
                this.index0 = index;
            }
            else if (i == 1)
            {

                // Runs only while a free candidate exists; otherwise slot 1 keeps its first roll,
                // even if that repeats slot 0 or is owned.
                while (anyFree && (index == this.index0 || PendantManager.instance.Contains(cards[index])))
                {
                    index = CommonFunc.RandomInt(0, cards.Count - 1);
                }
                this.index1 = index;
            }

            // Slots after the second skip both checks and take the first roll as is.
            this.alternativeCards[i] = cards[index];
            this.TMP_Names[i].text = this.alternativeCards[i].Name;
            this.TMP_Levels[i].text = this.alternativeCards[i].Level.ToString();
            this.TMP_Effects[i].text = this.alternativeCards[i].EffectDescription;
        }
    }
    public void ChoosePendant(int index)
    {
        //以第三个方式进行选择
        if (index < 2)
        {
            // Adding happens only here, so dealing choices never changes what the player owns.
            PendantManager.instance.AddPendant(this.alternativeCards[index]);
        }
        AlternativeCardsParent.SetActive(false);
    }
}
