/*
 * Runs the card-pack reward screen: AwardCard resets the layout, slot list and selection state and
 * shows the pack, then OpenCardPack rolls a card for every slot, tops up low rolls to meet a
 * guaranteed level, and animates the cards up and out into a row. Card levels come from
 * RandomLevel reading nowCardPossibility, which AdjustPossibility shifts after each roll.
 * ChooseChoice and CancelChoice keep chosenCards and the running sell price in step. Sell or Take
 * then removes chosen cards until NowNeedChooseNums reaches zero, and Skip or that zero calls
 * Disappear to fade the screen out.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Common;
using DG.Tweening;
using FMODUnity;
using Manager;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Events = Manager.Events;

public class Award_CardCollection : MonoBehaviour
{
    /// <summary>
    /// Money granted by Skip; at zero, Skip only closes the screen.
    /// </summary>
    public int SkipMoney;
    /// <summary>
    /// Horizontal span the card row may use; AwardCard overwrites both ends depending on how many
    /// choices are shown.
    /// </summary>
    [Header("CardPos")]
    public float MaxPosX;
    public float MinPosX;
    
    /// <summary>
    /// Local target the cards rise to out of the pack; its y is also the y of the first row in the
    /// final layout.
    /// </summary>
    public Vector3 ChoiceUpPos;
    /// <summary>
    /// Second-row target: layout slots from index 6 use its y, and in the rise animation cards from
    /// index 7 move to it.
    /// </summary>
    public Vector3 MoreCardChoiceUpPos2;
    /// <summary>
    /// Upper bound on the horizontal spacing between neighbouring cards.
    /// </summary>
    public float Interval;
    public float UpTime;
    public float ExpandTime;

    /// <summary>
    /// Delay before the cards leave the pack; the spread starts at WaitTime + UpTime, once the rise
    /// has finished.
    /// </summary>
    public float WaitTime;
    [Header("引用")]
    public CardPack Pack;
    public GameObject AwardPage;
    public Choice_Card Prefab_Choice;
    public Transform Parent_Choice;

    public GameObject Btns;

    [Header("卡牌概率")] 
    [Tooltip("高级卡(>=3)出现年份")]
    public int HighLevelCardBeginYear;

    [Tooltip("层数的概率系数")]
    public float StageMultiplier;
    /// <summary>
    /// Grows with the stage: a multiplier of 1 gives 1 at GameStage 0 and 3 at GameStage 2, scaling
    /// both the raise amounts and the caps in AdjustPossibility.
    /// </summary>
    private float StageFactor => StageMultiplier * (GameFlowManager.instance.GameStage + 1);
    /// <summary>
    /// Percent chances for levels 1 to 4 at index 0 to 3; RandomLevel reads the first four entries
    /// of the working copy.
    /// </summary>
    public float[] OriginCardPossibility;

    [Tooltip("没有抽到三级卡牌时，三级卡牌的概率变化（平均从1、2扣）")]
    public float Level3Guarantee;
    public float Level3Limit;
    public float Level3Substract;
    
    [Tooltip("没有抽到四级卡牌时，四级卡牌的概率变化（从1扣）")]
    public float Level4Guarantee;
    public float Level4Limit;
    /// <summary>
    /// Working copy of OriginCardPossibility that AdjustPossibility changes after every rolled
    /// card; the original array is only read, as the baseline to return to.
    /// </summary>
    public float[] nowCardPossibility;

    [Header("SFX")] 
    public StudioEventEmitter SFX_CardOut;
    public StudioEventEmitter SFX_Take;
    
    [SerializeField]
    List<string> HaveIndex;

    private int NowGuaranteeLevel = 1;

    private int NowChoiceNums = 5;
    private int NowNeedChooseNums = 1;
    
    /// <summary>
    /// Card objects currently on screen; Sell and Take remove entries, so its count can fall below
    /// NowChoiceNums.
    /// </summary>
    List<Choice_Card> choices;
    private List<Choice_Card> chosenCards = new List<Choice_Card>();
    /// <summary>
    /// Spawn position of a fresh card, used to put reused cards back before their rise animation.
    /// </summary>
    private Vector3 cardOriginPos;

    [Header("Test")]
    public bool OriginPack;
    public int TestLevel;
    
    [Header("按钮和显示相关")]
    public TextMeshProUGUI TMP_NowPrice;
    public TextMeshProUGUI TMP_Sell;
    public TextMeshProUGUI TMP_Take;
    public Transform Btn_Skip;
    public Transform Btn_Take;
    public Transform Btn_Sell;
    int SellPrice = 0;
    private void Start()
    {
        // Unsubscribed in OnDestroy, so the handler does not outlive this object.
        Disp_DeckPage.instance.OnActiveChange += ChangeChoiceInteractive;
        
        Pack.isCard = true;
        // Copied rather than shared so that probability drift never changes OriginCardPossibility.
        nowCardPossibility = new float[OriginCardPossibility.Length];
        Array.Copy(OriginCardPossibility,nowCardPossibility,OriginCardPossibility.Length);
        
        int numAward = AwardManager.instance.CardNum;
        HaveIndex = new List<string>(numAward);
        for (int i = 0; i < numAward; i++)
        {
            HaveIndex.Add("");
        }
        choices = new List<Choice_Card>();
        if (OriginPack)
            AwardCard(5,2,TestLevel);
    }
    private void OnDestroy()
    {
        Disp_DeckPage.instance.OnActiveChange -= ChangeChoiceInteractive;
    }

    //测试脚本
    [Button("Award", EButtonEnableMode.Always)]
    public void AwardCard(int choiceNum,int needChooseNum,int guaranteeLevel = 1)
    {
        Btn_Sell.gameObject.SetActive(false);
        Btn_Take.gameObject.SetActive(false);

        NowGuaranteeLevel = guaranteeLevel;
        
        NowChoiceNums = choiceNum;
        NowNeedChooseNums = needChooseNum;
        // More than five choices shrink the row to 80% and widen the span to ±930 to fit; five or
        // fewer use ±700 at full scale.
        if (choiceNum > 5)
        {
            Parent_Choice.localScale = Vector3.one * 0.8f;
            MaxPosX = 930;
            MinPosX = -930;
            ChoiceUpPos = new Vector3(0, 249, 0);
        }
        else
        {
            Parent_Choice.localScale = Vector3.one;
            MaxPosX = 700;
            MinPosX = -700;
            ChoiceUpPos = new Vector3(0, -15, 0);
        }


        // One "" placeholder per slot, so OpenCardPack can write HaveIndex[i] and duplicate checks
        // start empty.
        HaveIndex = new List<string>(NowChoiceNums);
        for (int i = 0; i < NowChoiceNums; i++)
        {
            HaveIndex.Add("");
        }
        
        transform.GetChild(0).gameObject.SetActive(true);
        GetComponent<CanvasGroup>().alpha = 1;
        AwardPage.SetActive(false);
        Btns.SetActive(false);
        // The second argument is true only when this award has exactly AwardManager's big-pack
        // card count.
        Pack.SetData(NowGuaranteeLevel,choiceNum == AwardManager.instance.BigCardNum);
        Pack.gameObject.SetActive(true);

        chosenCards.Clear();
        SellPrice = 0;
        TMP_Sell.text = $"({chosenCards.Count}/{NowNeedChooseNums})";
        TMP_Take.text = TMP_Sell.text;

        TMP_NowPrice.text = SellPrice.ToString() + "<sprite=0>";
    }

    //开包
    public int OpenCardPack(string Category = "", int level = -1)
    {
        //防止开包途中打开牌组界面
        ChangeChoiceInteractive(false);
        
        int maxLevel = -1;
        // How many slots still need a card at or above NowGuaranteeLevel; guarantee level 5
        // demands it of every slot.
        int guaranteeCounter = NowNeedChooseNums;   // 最低出现n个3级以上的卡牌
        string getItem = "";

        if (NowGuaranteeLevel == 5)
        {
            guaranteeCounter = NowChoiceNums;
        }
        //随机各位置的选项 Prefab数量不够则创建新预制体
        if (choices.Count != NowChoiceNums)
        {
            foreach (var choice in choices)
            {
                Destroy(choice.gameObject);
            }
            choices.Clear();
            //创建新对象
            for (int i = 0; i < NowChoiceNums; i++)
            {
                Choice_Card newChoice = Instantiate(Prefab_Choice, Parent_Choice);
                cardOriginPos = newChoice.transform.position;
                
                CardInfo thisCardInfo = RandomCardInfo(Category, level);
                // Rerolls until the ID is not already in another slot of this pack.
                while (HaveIndex.Contains(thisCardInfo.ID))
                {
                    thisCardInfo = RandomCardInfo(Category, level);
                }

                if (thisCardInfo.Level >= NowGuaranteeLevel)
                {
                    guaranteeCounter--;
                }

                // A low roll is upgraded only near the end of the row or at guarantee level 5.
                // With 5 choices and 1 needed, slots with i >= 3 (the last two) qualify, so early
                // slots stay as rolled and only the tail makes up a shortfall.
                if (guaranteeCounter > 0 && thisCardInfo.Level < NowGuaranteeLevel)
                {
                    if (i >= NowChoiceNums - 1 - NowNeedChooseNums || NowGuaranteeLevel == 5)
                    {
                        // Passing an explicit level skips RandomLevel and draws directly from that
                        // level's cards.
                        thisCardInfo = RandomCardInfo(Category, NowGuaranteeLevel);
                        while (HaveIndex.Contains(thisCardInfo.ID))
                        {
                            thisCardInfo = RandomCardInfo(Category, NowGuaranteeLevel);
                        }

                        guaranteeCounter--;
                    }
                }
                
                //记录最大等级
                maxLevel = thisCardInfo.Level > maxLevel ? thisCardInfo.Level : maxLevel;
            
                //调整概率
                AdjustPossibility(thisCardInfo.Level);
                
                HaveIndex[i] = thisCardInfo.ID;
                newChoice.SetData(thisCardInfo, i, this);
                
                choices.Add(newChoice);
                getItem = getItem + thisCardInfo.Name + " ";
                
            }
            
        }
        else
        {
            for (int i = 0; i < NowChoiceNums; i++)
            {
                CardInfo thisCardInfo = RandomCardInfo(Category, level);
                while (HaveIndex.Contains(thisCardInfo.ID))
                {
                    thisCardInfo = RandomCardInfo(Category, level);
                }
                
                
                if (thisCardInfo.Level >= NowGuaranteeLevel)
                {
                    guaranteeCounter--;
                }

                if (guaranteeCounter > 0 && thisCardInfo.Level < NowGuaranteeLevel)
                {
                    if (i >= NowChoiceNums - 1 - NowNeedChooseNums || NowGuaranteeLevel == 5)
                    {
                        thisCardInfo = RandomCardInfo(Category, NowGuaranteeLevel);
                        while (HaveIndex.Contains(thisCardInfo.ID))
                        {
                            thisCardInfo = RandomCardInfo(Category, NowGuaranteeLevel);
                        }

                        guaranteeCounter--;
                    }
                }
                
                //记录最大等级
                maxLevel = thisCardInfo.Level > maxLevel ? thisCardInfo.Level : maxLevel;
            
                //调整概率
                AdjustPossibility(thisCardInfo.Level);
                
                HaveIndex[i] = thisCardInfo.ID;
                // Puts a reused card back at the pack's spawn point so it rises again like a new
                // one.
                choices[i].transform.position = cardOriginPos;
                choices[i].SetData(thisCardInfo, i, this);
                
                getItem = getItem + thisCardInfo.Name + " ";
            
            
            }
                
        }
        
        MapManager.instance.AppendNodeLog("开包出现了" + getItem);
        Vector3[] allPos = new Vector3[NowChoiceNums];
        // Spacing is the span divided by at most five gaps, capped at Interval; e.g. span 1400
        // with 5 cards gives 1400/4 = 350 unless Interval is smaller. With a single card the
        // divisor is 0, the float division gives infinity, and Mathf.Min picks Interval.
        var offset = Mathf.Min((MaxPosX - MinPosX) / Mathf.Clamp(NowChoiceNums - 1, 0, 5), Interval);
        // Starts half the row width left of zero so the row is centred; e.g. 4 gaps of 350 give a
        // start of -700.
        float offsetStart = -(Mathf.Clamp(NowChoiceNums - 1, 0, 5) * offset) / 2;
        
        for (int i = 0; i < NowChoiceNums; i++)
        {
            // Slots from index 6 restart at offsetStart on a second row.
            if (i >= 6)
            {
                allPos[i] = new Vector3(offsetStart + (i - 6) * offset,MoreCardChoiceUpPos2.y,-2);
            }
            else
            {
                allPos[i] = new Vector3(offsetStart + i * offset, ChoiceUpPos.y,-2);
            }
        }
        
        // First the cards rise together out of the pack after WaitTime, then once UpTime has
        // passed they spread to their row positions.
        DOVirtual.DelayedCall(WaitTime,() =>
        {
            AwardPage.SetActive(true);
            Btns.SetActive(true);
            SFX_CardOut.Play();
            for (int i = 0; i < choices.Count; i++)
            {
                if (i >= 7)
                {
                    choices[i].LocalMove(MoreCardChoiceUpPos2,UpTime);
                }
                else
                {
                    choices[i].LocalMove(ChoiceUpPos,UpTime);
                }
                
                choices[i].LocalScale(UpTime);
            }
            Pack.gameObject.SetActive(false);
        });
        DOVirtual.DelayedCall(WaitTime + UpTime,() =>{
            for (int i = 0; i < choices.Count; i++)
            {
                choices[i].LocalMove(allPos[i],ExpandTime,true);
            }
        });
        
        return maxLevel;

    }

    //点击抽卡
    public void ChooseChoice(Choice_Card choice)
    {
        // Below the limit the card is added and its price counted; at the limit the oldest pick is
        // unselected through ChangeChoose(false) and the call retried, and the retry adds the card
        // only once chosenCards has dropped below the limit.
        if (chosenCards.Count < NowNeedChooseNums)
        {
            chosenCards.Add(choice);
            SellPrice += choice.thisCardInfo.SellPrice;
            TMP_Sell.text = $"({chosenCards.Count}/{NowNeedChooseNums})";
            TMP_Take.text = TMP_Sell.text;
            TMP_NowPrice.text = SellPrice.ToString() + "<sprite=0>";
            Btn_Sell.gameObject.SetActive(true);
            Btn_Take.gameObject.SetActive(true);
        }
        else
        {
            if (chosenCards.Count > 0)
            {
                chosenCards[0].ChangeChoose(false);
                ChooseChoice(choice);
            }
        }
        
        
    }

    public void CancelChoice(Choice_Card choice)
    {
        chosenCards.Remove(choice);
        // Mirrors ChooseChoice so SellPrice stays the sum of the chosen cards' prices.
        SellPrice -= choice.thisCardInfo.SellPrice;
        TMP_Sell.text = $"({chosenCards.Count}/{NowNeedChooseNums})";
        TMP_Take.text = TMP_Sell.text;
        TMP_NowPrice.text = SellPrice.ToString() + "<sprite=0>";
        
        if (chosenCards.Count == 0)
        {
            Btn_Sell.gameObject.SetActive(false);
            Btn_Take.gameObject.SetActive(false);
        }
    }

    //跳过卡牌抽取，拿钱
    public void Skip()
    {
        // Closes first, so the screen shuts even when there is no money to grant.
        Disappear();
        if (SkipMoney == 0)
        {
            return;
        }
        MoneyChangeEvent skipmoneyEvent = Events.MoneyChangeEvent;
            skipmoneyEvent.ChangeValue = SkipMoney;
            skipmoneyEvent.Source = "[Award]Skip Card Award";
            skipmoneyEvent.SourceCard = null;
            EventManager.Broadcast(skipmoneyEvent);
    }
    //卖卡牌
    public void Sell()
    {
        // Nothing is sold while nothing is chosen or the chosen cards are worth 0 in total.
        if (SellPrice == 0 || chosenCards.Count == 0)
        {
            return;
        }

        foreach (var choice in chosenCards)
        {
            choice.Fade();
            MapManager.instance.AppendNodeLog("开包出售了卡牌[" + choice.thisCardInfo.Name + "]");
            // Only removed from choices here; chosenCards is still needed to reduce the remaining
            // pick count below.
            choices.Remove(choice);
        }

        MoneyChangeEvent moneyChange = Events.MoneyChangeEvent;
            moneyChange.ChangeValue = SellPrice;
            moneyChange.Source = "[Award]Sell Card Award";
            moneyChange.SourcePos = Btn_Sell.position;
            moneyChange.SourceCard = null;
            EventManager.Broadcast(moneyChange);
        
        MapManager.instance.AppendNodeLog(string.Format("开包出售获得了{0}", SellPrice)); 
        
        // Selling uses up picks just like taking; the screen closes once no picks remain, and
        // otherwise the remaining cards close ranks.
        NowNeedChooseNums -= chosenCards.Count;
        chosenCards.Clear();
        TMP_Sell.text = $"({chosenCards.Count}/{NowNeedChooseNums})";
        TMP_Take.text = TMP_Sell.text;
        SellPrice = 0;
        TMP_NowPrice.text = SellPrice.ToString() + "<sprite=0>";
        if (NowNeedChooseNums == 0)
        {
            Disappear();
            return;
        }
        UpdatePos();
    }

    //拿卡牌
    public void Take()
    {
        if (chosenCards.Count == 0)
        {
            return;
        }
        SFX_Take.Play();
        foreach (var choice in chosenCards)
        {
            // Each taken card goes into the bag, then leaves the on-screen list and is destroyed.
            BagManager.Instance.AddCard(choice.thisCardInfo);
            MapManager.instance.AppendNodeLog("开包获取了卡牌[" + choice.thisCardInfo.Name + "]");
            choices.Remove(choice);
            choice.Destroy();
        }
        // Reduces the remaining picks by the cards just taken; the labels are rebuilt here and
        // chosenCards is cleared afterwards.
        NowNeedChooseNums -= chosenCards.Count;
        TMP_Sell.text = $"({chosenCards.Count}/{NowNeedChooseNums})";
        TMP_Take.text = TMP_Sell.text;
        SellPrice = 0;
        TMP_NowPrice.text = SellPrice.ToString() + "<sprite=0>";
        chosenCards.Clear();
        if (NowNeedChooseNums == 0)
        {
            Disappear();
            return;
        }
        UpdatePos();
    }

    public void UpdatePos()
    {
        // Same centred layout as OpenCardPack, but sized to the cards that remain after a sell or
        // take.
        Vector3[] allPos = new Vector3[choices.Count];
        var offset = Mathf.Min((MaxPosX - MinPosX) / Mathf.Clamp(choices.Count - 1, 0, 5), Interval);
        float offsetStart = -(Mathf.Clamp(choices.Count - 1, 0, 5) * offset) / 2;
        for (int i = 0; i < choices.Count; i++)
        {
            if (i >= 6)
            {
                allPos[i] = new Vector3(offsetStart + (i - 6) * offset,MoreCardChoiceUpPos2.y,-2);
            }
            else
            {
                allPos[i] = new Vector3(offsetStart + i * offset,ChoiceUpPos.y,-2);
            }
        }
        for (int i = 0; i < choices.Count; i++)
        {
            choices[i].LocalMove(allPos[i],ExpandTime);
        }
        
    }
    
    //随机概率 返回等级
    public int RandomLevel()
    {
        // Rolls 1 to 10000 and divides by 100 to get a percentage roll comparable with
        // nowCardPossibility.
        float probility = CommonFunc.RandomInt(1, 10000);
        probility /= 100;
        Debug.Log($"[开包]开卡牌包  随机次数：{GameFlowManager.instance.RandomCounter} 随机数为:{probility}  概率为：{nowCardPossibility[0]}  {nowCardPossibility[1]}  {nowCardPossibility[2]} {nowCardPossibility[3]}");
        int level = 0;
        // Walks the cumulative chances: with [60,30,8,2] a roll of 95.5 passes level 1 (leaving
        // 35.5) and level 2 (leaving 5.5), then lands in level 3. A roll past all four buckets
        // leaves level 0.
        for (int i = 0; i < 4; i++)
        {
            //注意：因为是按触发时候的概率来的，所以在调整概率前一定要延迟
            if (probility <= nowCardPossibility[i] + Mathf.Epsilon)
            {
                level = i + 1;
                break;
            }
            probility -= nowCardPossibility[i];
            // Rounds the remainder to one decimal after each step, matching the one-decimal values
            // AdjustPossibility stores.
            probility = MathF.Round(probility, 1);
        }
        
        //第一次跃迁一定是出1星卡牌
        if (GameFlowManager.instance.PassedYears == 1)
        {
            // Overrides whatever was rolled whenever PassedYears is 1.
            level = 1;
        }
        return level;
    }

    //调整概率
    public void AdjustPossibility(int level)
    {
        // Rounds to one decimal place (value times 10, rounded, divided by 10), despite its name.
        static float RoundToTwoDecimalPlaces(float value) => Mathf.Round(value * 10f) / 10f;
        
        //高级词条年份未到
        if (GameFlowManager.instance.PassedYears < HighLevelCardBeginYear)
            return;
        
        Debug.Log($"[开包]概率调整开始  概率为：{nowCardPossibility[0]}  {nowCardPossibility[1]}  {nowCardPossibility[2]} {nowCardPossibility[3]}");
        // A level 1 or 2 roll raises the level-3 chance while it is under Level3Limit *
        // StageFactor, taking half from level 1 and half from level 2 so the total stays the same.
        // E.g. Level3Guarantee 2 and factor 1 turn [60,30,8,2] into [59,29,10,2].
        if (level == 1 || level == 2)
        {
            if (nowCardPossibility[2] < Level3Limit * StageFactor)
            {
                nowCardPossibility[2] = RoundToTwoDecimalPlaces(nowCardPossibility[2] + Level3Guarantee * StageFactor);
                nowCardPossibility[0] = RoundToTwoDecimalPlaces(nowCardPossibility[0] - Level3Guarantee / 2 * StageFactor);
                nowCardPossibility[1] = RoundToTwoDecimalPlaces(nowCardPossibility[1] - Level3Guarantee / 2 * StageFactor);
                Debug.Log($"[开包]增加3级概率，下调1、2级  概率为：{nowCardPossibility[0]}  {nowCardPossibility[1]}  {nowCardPossibility[2]} {nowCardPossibility[3]}"); 
            }
            if (nowCardPossibility[3] < Level4Limit * StageFactor)
            {
                // The first raise from a zero level-4 chance is not taken from level 1; later
                // raises are.
                if (nowCardPossibility[3] > 0)
                    nowCardPossibility[0] = RoundToTwoDecimalPlaces(nowCardPossibility[0] - Level4Guarantee* StageFactor);
                
                nowCardPossibility[3] = RoundToTwoDecimalPlaces(nowCardPossibility[3] + Level4Guarantee* StageFactor);
                Debug.Log($"[开包]增加4级概率，下调1级  概率为：{nowCardPossibility[0]}  {nowCardPossibility[1]}  {nowCardPossibility[2]} {nowCardPossibility[3]}");
            }
        }

        if (level == 3)
        {
            // A level-3 roll gives back up to Level3Substract, split evenly into levels 1 and 2,
            // but never takes level 3 below its original value; a smaller excess is returned in
            // full instead.
            if (nowCardPossibility[2] >= OriginCardPossibility[2] + Level3Substract)
            {
                nowCardPossibility[2] = RoundToTwoDecimalPlaces(nowCardPossibility[2] - Level3Substract);
                nowCardPossibility[0] = RoundToTwoDecimalPlaces(nowCardPossibility[0] + Level3Substract / 2);
                nowCardPossibility[1] = RoundToTwoDecimalPlaces(nowCardPossibility[1] + Level3Substract / 2);
            }
            else
            {
                float diff = nowCardPossibility[2] - OriginCardPossibility[2];
                nowCardPossibility[2] = RoundToTwoDecimalPlaces(nowCardPossibility[2] - diff);
                nowCardPossibility[0] = RoundToTwoDecimalPlaces(nowCardPossibility[0] + diff / 2);
                nowCardPossibility[1] = RoundToTwoDecimalPlaces(nowCardPossibility[1] + diff / 2);
            }
            Debug.Log($"[开包]清空3级概率，归还1、2级  概率为：{nowCardPossibility[0]}  {nowCardPossibility[1]}  {nowCardPossibility[2]} {nowCardPossibility[3]}");
        }

        if (level == 4)
        {
            // A level-4 roll returns all of the accumulated level-4 excess to level 1 and resets
            // level 4 to its original chance.
            nowCardPossibility[0] = RoundToTwoDecimalPlaces(nowCardPossibility[0] + nowCardPossibility[3] - OriginCardPossibility[3]);
            nowCardPossibility[3] = RoundToTwoDecimalPlaces(OriginCardPossibility[3]);
            Debug.Log($"[开包]清空4级概率，归还1级  概率为：{nowCardPossibility[0]}  {nowCardPossibility[1]}  {nowCardPossibility[2]} {nowCardPossibility[3]}");
        }
        Debug.Log($"[开包]概率调整结束  概率为：{nowCardPossibility[0]}  {nowCardPossibility[1]}  {nowCardPossibility[2]} {nowCardPossibility[3]}");
        
    }
    
    //随机将一张卡
    public CardInfo RandomCardInfo(string Category = "", int level = -1)
    {
        List<CardInfo> tempCards = new List<CardInfo>();
        int tempLevel = -1;
        // Without a level, one is rolled through RandomLevel, which also makes the reported
        // tempLevel meaningful only in this case.
        if (level == -1)
        {
            tempLevel = RandomLevel();
            tempCards = DataManager.instance.GetCardsByLevel(tempLevel);
        }

        if (level != -1 && Category == "")
        {
            tempCards = DataManager.instance.GetCardsByLevel(level);

        }
        // A category filter replaces any level-only list and is queried with the level as passed,
        // including -1.
        if (Category != "")
        {
            tempCards = DataManager.instance.GetCardsByLevelANDCategory(level, Category);
        }

        // Picks a random index into the chosen level's (or level and category's) card list.
        int index = CommonFunc.RandomInt(0, tempCards.Count - 1);
        Debug.Log($"[开包]开卡牌包 随机次数：{GameFlowManager.instance.RandomCounter}  随机的等级为:{tempLevel}  随机值为：{index}" +
                  $"   Card的大小为：{tempCards.Count}");
        
        return tempCards[index];
    }
    
    public void Disappear()
    {
        // Gives map interaction back only when AwardManager's hasControlMap is set.
        if(AwardManager.instance.hasControlMap)
            MapManager.instance.MapCanInteract = true;
        foreach (var choice in choices)
        {
            choice.Mask.SetActive(false);
        }
        // Re-enables the card colliders that OpenCardPack disabled while the pack was opening.
        ChangeChoiceInteractive(true);
        // Fades the screen out over 0.3 s and only then hides its first child, so the fade stays
        // visible.
        GetComponent<CanvasGroup>().DOFade(0, 0.3f).SetDelay(0).OnComplete(() =>
        {
            transform.GetChild(0).gameObject.SetActive(false);
        });
        Pack.Animator_CardPack.Play("OpenPackBGKeep");
        Pack.VFX_Keep.SetActive(false);
    }

    /// <summary>
    /// True disables every on-screen card's collider so no card can be clicked; false enables them
    /// again.
    /// </summary>
    public void ChangeChoiceInteractive(bool notActive)
    {
        foreach (var choice in choices)
        {
            choice.GetComponent<BoxCollider2D>().enabled = !notActive;
        }
    }
    
}
