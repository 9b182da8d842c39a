/*
 * Deals random card choices for a test. Slider values act as weights per level. For each slot a
 * weighted roll picks a level, then a random card is taken from that level's pool and its name,
 * time label, level and effect are shown. The second slot rerolls so its index differs from the
 * first's. ChooseCard adds slot 0 or 1 to the bag and always hides the panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Common;

public class Test_PullCard : MonoBehaviour
{
    public Slider[] sliders;
    public GameObject AlternativeCardsParent;
    public TextMeshProUGUI[] TMP_Names;
    public TextMeshProUGUI[] TMP_TimeLabels;
    public TextMeshProUGUI[] TMP_Levels;
    public TextMeshProUGUI[] TMP_Effects;

    /// <summary>
    /// Sized by the number of time-label texts, which sets how many choices are dealt.
    /// </summary>
    private CardInfo[] alternativeCards;
    private int index0;
    private int index1;
    public void OnClick()
    {
        this.alternativeCards = new CardInfo[this.TMP_TimeLabels.Length]; 
        //计算总割点
        float sum = 0f;
        // The slider total scales the roll so the weights need not add up to any fixed value.
        foreach (Slider item in this.sliders)
        {
            sum += item.value;
        }
        AlternativeCardsParent.SetActive(true);
        for (int i = 0; i< this.TMP_TimeLabels.Length; i++)
        {
            //概率生成目标卡牌的个数
            float val = ((float)CommonFunc.RandomInt(0, 100) / 100f) * sum;
            //分割点靠左的个数就是获得卡牌的Level
            int level = 0;
            // With sliders 2, 3 and 5 (sum 10), a roll of 0.4 gives val 4. sum2 becomes 2 and then
            // 5, so the level is 2. If no running sum reaches val, the level stays 0.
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
            var cards = DataManager.instance.GetCardsByLevel(level);
            int index = CommonFunc.RandomInt(0, cards.Count - 1);
            // Only raw indices are compared, and the two slots may draw from different level
            // pools.
            if(i==0)
            {
                this.index0 = index;
            }
            else if(i==1)
            {
                // The second choice rerolls until it differs from the first index; a list of one
                // keeps the drawn index.
                while (index == this.index0 && cards.Count > 1)
                {
                    index = CommonFunc.RandomInt(0, cards.Count - 1);
                }
                this.index1 = index;
            }
            // Slots after the second skip the reroll, so they can repeat earlier picks.
            this.alternativeCards[i] = cards[index];
            this.TMP_Names[i].text = this.alternativeCards[i].Name;
            this.TMP_TimeLabels[i].text = this.alternativeCards[i].TimeLabel.ToString();
            this.TMP_Levels[i].text = this.alternativeCards[i].Level.ToString();
            this.TMP_Effects[i].text = this.alternativeCards[i].EffectDescription;
        }
    }
    public void ChooseCard(int index)
    {
        //以第三个方式进行选择
        if (index < 2)
        {
            // Only the first two slots can be taken, even when more are shown.
            BagManager.Instance.AddCard(this.alternativeCards[index], 1, -1);
        }
        AlternativeCardsParent.SetActive(false);
    }
}
