/*
 * Runs the pendant award screen, from showing a card pack to the player keeping or selling some of
 * the offered pendants. AwardPendant stores the sizes for this award and shows the pack.
 * OpenPendantPack then rolls NowChoiceNums pendants, forcing enough of them up to
 * NowGuaranteeLevel, lays them out and animates them in through DOVirtual delayed calls.
 * ChooseChoice and CancelChoice maintain a selection capped at NowNeedChooseNums; Take adds the
 * selection to PendantManager, Sell broadcasts its money value, and Skip closes the screen for
 * SkipMoney. Level rolls come from nowPendantPossibility, a percentage table that
 * AdjustPossibility nudges toward levels 3 and 4 after low rolls and resets after high ones. Start
 * must run before any award to allocate that table and the choices list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using DG.Tweening;
using FMODUnity;
using Manager;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Award_PendantCollection : MonoBehaviour
{
        public int SkipMoney; // 跳过可以获得的补偿金额

        [Header("Pos")]
        public float MaxPosX; // 最大X坐标
        public float MinPosX; // 最小X坐标
        public Vector3 ChoiceUpPos; // 抽完卡包卡片向上移动的位置
        public float Interval; // 挂件间距
        public float UpTime; // 卡片向上移动的时间
        public float ExpandTime; // 卡片展开的时间
        public float WaitTime; // 卡包消失的时间


        [Header("引用")]
        public CardPack Pack; // 卡包显示
        public GameObject AwardPage; 
        public Choice_Pendant Prefab_Choice;
        public Transform Parent_Choice;
        public GameObject Btns;
        public GameObject Btn_Update;

        [Header("SFX")]
        public StudioEventEmitter SFX_CardOut;
        public StudioEventEmitter SFX_Take;

        [Header("挂件概率")]
        public int HighLevelPendantBeginYear; // 挂件概率调整开始的年份
        [Tooltip("层数的概率系数")]public float StageMultiplier; // 层数的概率系数
        public float[] OriginPendantPossibility; // 挂件随机的原始概率

        /// <summary>
        /// Added to the level-3 weight, multiplied by StageFactor, each time AdjustPossibility sees
        /// a level 1 or 2 roll; half of it is taken from each of levels 1 and 2.
        /// </summary>
        [Tooltip("没有抽到三级挂件时，三级挂件的概率变化（平均从1、2扣）")]public float Level3Guarantee; // 如果没有抽到三级，增加的概率
        /// <summary>
        /// Level-3 weight ceiling, multiplied by StageFactor: the level-3 raise is applied only
        /// while the current weight is below this product.
        /// </summary>
        public float Level3Limit;
        /// <summary>
        /// Amount removed from the level-3 weight after a level-3 roll, but never below
        /// OriginPendantPossibility[2].
        /// </summary>
        public float Level3Substract; // 如果抽到了三级，减少的概率

        [Tooltip("没有抽到四级挂件时，四级挂件的概率变化（从1扣）")]public float Level4Guarantee; // 没有抽到四级，增加的概率
        /// <summary>
        /// Level-4 weight ceiling, multiplied by StageFactor, checked before each level-4 raise.
        /// </summary>
        public float Level4Limit;
        
        /// <summary>
        /// Percent weights for levels 1 to 4 at indices 0 to 3; Start overwrites it with a copy of
        /// OriginPendantPossibility, so inspector values here do not survive into play.
        /// </summary>
        public float[] nowPendantPossibility; // 挂件随机的现在概率
        
        /// <summary>
        /// Minimum level the guarantee forces; the value 5 switches to a mode where every choice is
        /// held to it and Btn_Update is shown.
        /// </summary>
        private int NowGuaranteeLevel = 1; // 保底挂件等级
        private int NowChoiceNums = 5; // 本次选择挂件的数量
        /// <summary>
        /// Picks still owed in this award; Take and Sell subtract the picks they consume, and
        /// reaching 0 closes the screen.
        /// </summary>
        private int NowNeedChooseNums = 1; // 本次抽卡包选择整体挂件的数量
        
        /// <summary>
        /// IDs already rolled during the current award, starting with NowChoiceNums empty strings;
        /// RandomPendantInfo and the reroll loops read it to avoid duplicates of non-repeatable
        /// pendants.
        /// </summary>
        [SerializeField] List<string> HaveIndex;
        
        private List<Choice_Pendant> choices; // 挂件选择列表
        /// <summary>
        /// World position of the most recently instantiated choice, used to put reused choices back
        /// at the spawn point before they animate again.
        /// </summary>
        private Vector3 pendantOriginPos; // 挂件初始位置

        [Header("按钮和显示相关")]
        List<Choice_Pendant> chosenPendants = new List<Choice_Pendant>();
        public TextMeshProUGUI TMP_Take; // 购买流程显示的文本组件
        public Transform Btn_Skip;
        public Transform Btn_Take;
        public TextMeshProUGUI TMP_NowPrice;

        public TextMeshProUGUI TMP_Sell;
        public Transform Btn_Sell;
        /// <summary>
        /// Sum of the chosen pendants' SellPrice, kept in step by ChooseChoice and CancelChoice and
        /// reset to 0 by AwardPendant, Take and Sell.
        /// </summary>
        private int SellPrice;

        /// <summary>
        /// Scales the guarantee amounts and limits by depth in the run, e.g. StageMultiplier 0.5 at
        /// GameStage 2 gives 0.5 × 3 = 1.5; the +1 keeps stage 0 from zeroing every adjustment.
        /// </summary>
        private float StageFactor => StageMultiplier * (GameFlowManager.instance.GameStage + 1);

        private void Start()
        {
                // ChangeChoiceInteractive turns the choice colliders off when passed true, so the
                // deck page's activity state decides whether pendants can be clicked.
                Disp_DeckPage.instance.OnActiveChange += ChangeChoiceInteractive;

                Pack.isCard = false;
                // The working table is a separate copy because AdjustPossibility keeps reading
                // OriginPendantPossibility as the baseline to restore toward.
                nowPendantPossibility = new float[OriginPendantPossibility.Length];
                Array.Copy(OriginPendantPossibility, nowPendantPossibility, OriginPendantPossibility.Length);
                HaveIndex = new List<string>(NowChoiceNums);
                int count = AwardManager.instance.PendantNum;
                for (int i = 0; i < NowChoiceNums; i++)
                {
                        HaveIndex.Add("");
                }

                // Starting empty means the first OpenPendantPack takes the instantiate branch,
                // since the count differs from NowChoiceNums.
                choices = new List<Choice_Pendant>();
        }

        private void OnDestroy()
        {
                // Unsubscribes so the deck page event no longer reaches this component after it is
                // destroyed.
                Disp_DeckPage.instance.OnActiveChange -= ChangeChoiceInteractive;
        }

        [Button("Award")]
        public void AwardPendant(int choiceNum, int needChooseNum, int guaranteeLevel = 1)
        {
                Btn_Sell.gameObject.SetActive(false);
                Btn_Take.gameObject.SetActive(false);
                NowGuaranteeLevel = guaranteeLevel;
                NowChoiceNums = choiceNum;
                NowNeedChooseNums = needChooseNum;
                HaveIndex = new List<string>(NowChoiceNums);
                for (int i = 0; i < NowChoiceNums; i++)
                {
                        HaveIndex.Add("");
                }

                // Undoes what Disappear did, which faded the CanvasGroup to 0 and hid the first
                // child.
                transform.GetChild(0).gameObject.SetActive(true);
                GetComponent<CanvasGroup>().alpha = 1;
                // The award page and buttons stay hidden until OpenPendantPack's first delayed
                // call shows them.
                AwardPage.SetActive(false);
                Btns.SetActive(false);
                // The second argument is true only when this award offers exactly AwardManager's
                // BigPendantNum choices.
                Pack.SetData(NowGuaranteeLevel,choiceNum==AwardManager.instance.BigPendantNum);
                Pack.gameObject.SetActive(true);
                // Runs backwards so the index stays in range even if ChangeChoose(false) removes
                // the entry from chosenPendants; the list is cleared right after either way.
                for (int i = chosenPendants.Count-1; i >= 0; i--)
                {
                        chosenPendants[i].ChangeChoose(false);
                }
                chosenPendants.Clear();
                SellPrice = 0;
                // The pick counter starts from an empty selection.
                TMP_Take.text = string.Format( "({0}/{1})", chosenPendants.Count, NowNeedChooseNums);

        }

        /// <summary>
        /// Fills the choices and starts their entrance animation, returning the highest level
        /// rolled at once, before any animation runs (-1 if nothing was rolled). With level -1 each
        /// pendant rolls its own level through RandomLevel; any other value fixes the level for the
        /// normal rolls.
        /// </summary>
        public int OpenPendantPack(int level = -1)
        {
                // Runs before any rebuild, so it enables colliders only on choices that already
                // exist; freshly instantiated items keep the prefab's collider state.
                ChangeChoiceInteractive(false);
                int maxLevel = -1;
                // Number of choices that must reach NowGuaranteeLevel: the picks owed normally, or
                // every choice in level-5 mode.
                int remindGuarantee = NowNeedChooseNums;
                Btn_Update.SetActive(NowGuaranteeLevel==5);
                if (NowGuaranteeLevel == 5)
                {
                        remindGuarantee = NowChoiceNums;
                }

                string txt = "";
                // Choice objects are recreated only when the count changed; otherwise the existing
                // ones are reused in the else branch.
                if (choices.Count != NowChoiceNums)
                {
                        foreach (var choice in choices)
                        {
                                Destroy(choice.gameObject);
                        }

                        choices.Clear();
                        for (int i = 0; i < NowChoiceNums; i++)
                        {
                                var item = Instantiate(Prefab_Choice, Parent_Choice);
                                pendantOriginPos = item.transform.position;

                                PendantInfo info = RandomPendantInfo(level, HaveIndex);
                                // Keeps rerolling while the result is an already-offered,
                                // non-repeatable pendant.
                                while (HaveIndex.Contains(info.ID) && info.Repeat == false)
                                {
                                        info = RandomPendantInfo(level, HaveIndex);
                                }

                                // A natural roll at or above the guarantee level uses up one
                                // guaranteed slot.
                                if (info.Level >= NowGuaranteeLevel)
                                {
                                        remindGuarantee--;
                                }

                                if (remindGuarantee > 0 && info.Level < NowGuaranteeLevel)
                                {
                                        // Forcing happens only in the last slots. Example: 5
                                        // choices and 1 pick give i ≥ 3. If slots 0 to 2 were all
                                        // low, slot 3's low roll is replaced by a guarantee-level
                                        // pendant and remindGuarantee drops to 0, so slot 4 rolls
                                        // freely.
                                        if (i >= NowChoiceNums - 1 - NowNeedChooseNums || NowGuaranteeLevel ==5)
                                        {
                                                info = RandomPendantInfo(NowGuaranteeLevel, HaveIndex);
                                                while (HaveIndex.Contains(info.ID) && info.Repeat == false)
                                                {
                                                        info = RandomPendantInfo(NowGuaranteeLevel, HaveIndex);
                                                }

                                                remindGuarantee--;
                                        }
                                }

                                maxLevel=info.Level>maxLevel ? info.Level : maxLevel;
                                // Adjusts with the final level of each pendant, so later slots of
                                // the same pack already roll with shifted weights.
                                AdjustPossibility(info.Level);

                                // Recording the ID here lets the later slots of this pack exclude
                                // it.
                                HaveIndex.Add(info.ID);
                                item.SetData(info, i, this);
                                choices.Add(item);
                                txt = txt + info.Name + " ";
                        }
                }
                else
                {
                        // Resort
                        for (int i = 0; i < NowChoiceNums; i++)
                        {
                                PendantInfo info = RandomPendantInfo(level,HaveIndex);
                                while (HaveIndex.Contains(info.ID) && info.Repeat == false)
                                {
                                        info = RandomPendantInfo(level, HaveIndex);
                                }

                                if (info.Level >= NowGuaranteeLevel)
                                {
                                        remindGuarantee--;
                                }

                                if (remindGuarantee > 0 && info.Level < NowGuaranteeLevel)
                                {
                                        if (i >= NowChoiceNums - 1 - NowNeedChooseNums || NowGuaranteeLevel ==5)
                                        {
                                                info = RandomPendantInfo(NowGuaranteeLevel, HaveIndex);
                                                while (HaveIndex.Contains(info.ID) && info.Repeat == false)
                                                {
                                                        info = RandomPendantInfo(NowGuaranteeLevel, HaveIndex);
                                                }

                                                remindGuarantee--;
                                        }
                                }
                                maxLevel=info.Level>maxLevel ? info.Level : maxLevel;
                                AdjustPossibility(info.Level);
                                HaveIndex.Add(info.ID);
                                // Reused choices are returned to the spawn point so the delayed
                                // LocalMove calls animate them out from the same start as new
                                // ones.
                                choices[i].transform.position = pendantOriginPos;
                                choices[i].SetData(info, i, this);
                                txt = txt + info.Name + " ";

                        }
                }

                MapManager.instance.AppendNodeLog("开挂件包出现了"+txt);
                // Moves the skip button to the end of its parent's child list, which in UI
                // ordering draws it after its siblings.
                Btn_Skip.SetAsLastSibling();
                Vector3[] allPos = new Vector3[NowChoiceNums];
                // Spacing is the smaller of the span-based gap and Interval, centred on x = 0.
                // Example: span 12, 5 choices, Interval 2.5 gives min(3, 2.5) = 2.5 and x = -5,
                // -2.5, 0, 2.5, 5. With one choice the division by zero gives infinity for a
                // positive span, so Interval wins and the item sits at 0.
                var interval = Mathf.Min((MaxPosX-MinPosX) / (NowChoiceNums - 1), Interval);
                var minPosX = -((NowChoiceNums - 1) * interval) / 2;
                for (int i = 0; i < NowChoiceNums; i++)
                {
                        allPos[i] = new Vector3(minPosX + i * interval, ChoiceUpPos.y, -2);
                }

                // After WaitTime the pack is replaced by the choices, which rise to ChoiceUpPos
                // over UpTime. The second call starts when that rise ends and spreads them to
                // their slots.
                DOVirtual.DelayedCall(WaitTime, () =>
                {
                        AwardPage.SetActive(true);
                        Btns.SetActive(true);
                        SFX_CardOut.Play();
                        for (int i = 0; i < choices.Count; i++)
                        {
                                choices[i].UpdateView();
                                choices[i].LocalMove(ChoiceUpPos, UpTime, false);
                                choices[i].LocalScale(UpTime);
                        }
                        Pack.gameObject.SetActive(false);
                });
                DOVirtual.DelayedCall(WaitTime + UpTime, () =>
                {
                        for (int i = 0; i < choices.Count; i++)
                        {
                                choices[i].LocalMove(allPos[i], ExpandTime, true);
                        }
                });
                // Returned immediately; the animations scheduled above have not run yet.
                return maxLevel;
        }

        [Button]
        public void Refresh()
        {
                for (int i = chosenPendants.Count-1; i >= 0; i--)
                {
                        chosenPendants[i].ChangeChoose(false);
                }
                chosenPendants.Clear();
                string txt = "";
                int remindGuarantee = NowNeedChooseNums;
                int maxLevel = -1;
                if (NowGuaranteeLevel == 5)
                {
                        remindGuarantee = NowChoiceNums;
                }

                for (int i = 0; i < choices.Count; i++)
                {
                        PendantInfo info = RandomPendantInfo(NowGuaranteeLevel, HaveIndex);
                        while (HaveIndex.Contains(info.ID) && info.Repeat == false)
                        {
                                info = RandomPendantInfo(NowGuaranteeLevel, HaveIndex);
                        }

                        if (info.Level >= NowGuaranteeLevel)
                        {
                                remindGuarantee--;
                        }

                        // Every roll here is already at the guarantee level, so this branch only
                        // repeats the roll at the same level while slots remain to count down. In
                        // level-5 mode that happens on alternating choices.
                        if (remindGuarantee > 0)
                        {
                                if (i >= NowChoiceNums - 1 - NowNeedChooseNums || NowGuaranteeLevel ==5)
                                {
                                        info = RandomPendantInfo(NowGuaranteeLevel, HaveIndex);
                                        while (HaveIndex.Contains(info.ID) && info.Repeat == false)
                                        {
                                                info = RandomPendantInfo(NowGuaranteeLevel, HaveIndex);
                                        }

                                        remindGuarantee--;
                                }
                        }
                        maxLevel=info.Level>maxLevel ? info.Level : maxLevel;
                        AdjustPossibility(info.Level);

                        HaveIndex.Add(info.ID);
                        // The replaced choices are flagged as not mouse-interactable; the flag
                        // itself is handled in Choice_Pendant.
                        choices[i].canMouseInteract = false;
                        choices[i].SetData(info, i, this);
                        choices[i].UpdateView();
                        choices[i].DetailPage.AlphaTween(1, 0.2f); 
                        choices[i].LocalScale(UpTime);
                        txt = txt + info.Name + " ";

                }
        }

        /// <summary>
        /// Closes the screen first; the money event is broadcast only when SkipMoney is non-zero.
        /// </summary>
        public void Skip()
        {
                Disappear();
                if (SkipMoney == 0)
                {
                        return;
                }

                var evt = Events.MoneyChangeEvent;
                evt.SourceCard = null;
                evt.ChangeValue = SkipMoney;
                evt.Source = "[Award]Skip Pendant Award";
                EventManager.Broadcast(evt);
        }

        /// <summary>
        /// Gives every selected pendant to PendantManager, removes it from the screen and reduces
        /// the picks owed. The screen closes once nothing is owed; otherwise the remaining choices
        /// close ranks.
        /// </summary>
        public void Take()
        {
                if (chosenPendants.Count == 0) return;
                SFX_Take.Play();
                foreach (var item in chosenPendants)
                {
                        PendantManager.instance.AddPendant(item.Info);
                        MapManager.instance.AppendNodeLog("开挂件包获得了"+item.Info.Name);
                        choices.Remove(item);
                        item.Destroy();
                }

                // The counter label is formatted before the selection is cleared, so it shows the
                // count just taken over the new number owed.
                NowNeedChooseNums -= chosenPendants.Count;
                TMP_Take.text = string.Format( "({0}/{1})", chosenPendants.Count, NowNeedChooseNums);
                SellPrice = 0;
                TMP_NowPrice.text = SellPrice.ToString() + "<sprite=0>";
                chosenPendants.Clear();
                if (NowNeedChooseNums == 0)
                {
                        Disappear();
                        return;
                }
                UpdatePos();
        }

        /// <summary>
        /// Re-spaces the remaining choices with the layout formula used by OpenPendantPack.
        /// Example: span 12, 4 left, Interval 2.5 gives min(4, 2.5) = 2.5 and x = -3.75, -1.25,
        /// 1.25, 3.75.
        /// </summary>
        public void UpdatePos()
        {
                var interval = Mathf.Min((MaxPosX-MinPosX) / (choices.Count - 1), Interval);
                Vector3[] allPos = new Vector3[choices.Count];
                var minPosX = -((choices.Count - 1) * interval) / 2;
                for (int i = 0; i < choices.Count; i++)
                {
                        allPos[i] = new Vector3(minPosX + i * interval, ChoiceUpPos.y, -2);
                }

                for (int i = 0; i < choices.Count; i++)
                {
                        choices[i].LocalMove(allPos[i], ExpandTime, true);
                }
        }

        /// <summary>
        /// Picks a level by walking the percentage table cumulatively. Example: weights 60, 30, 8,
        /// 2 and draw 95.37: 95.37 &gt; 60 leaves 35.4 after rounding, 35.4 &gt; 30 leaves 5.4, and
        /// 5.4 ≤ 8 gives level 3. If the draw exceeds the total of the four weights, 0 is returned.
        /// </summary>
        int RandomLevel()
        {
                float level1 = nowPendantPossibility[0];
                float level2 = nowPendantPossibility[1];
                float level3 = nowPendantPossibility[2];
                float level4 = nowPendantPossibility[3];
                // Scales the integer draw to a two-decimal percentage, the same scale as the
                // weights.
                float totalValue = Common.CommonFunc.RandomInt(1, 10000) / 100f;
                Debug.Log($"[开包]开挂件包  随机次数：{GameFlowManager.instance.RandomCounter} 随机数为:{totalValue}  概率为：{nowPendantPossibility[0]}  {nowPendantPossibility[1]}  {nowPendantPossibility[2]} {nowPendantPossibility[3]}");

                int ret = 0;
                for (int i = 0; i < 4; i++)
                {
                        if (totalValue <= nowPendantPossibility[i])
                        {
                                ret = i + 1;
                                break;
                        }
                        else
                        {
                                totalValue -= nowPendantPossibility[i];
                                // Rounding the remainder to one decimal matches AdjustPossibility,
                                // which keeps every weight at one decimal.
                                totalValue = MathF.Round(totalValue, 1);
                        }
                }
                // The draw above is consumed before this override, so one random number is used
                // even when the level is forced to 1.
                if (GameFlowManager.instance.PassedYears == 1)
                {
                        ret = 1;
                }
                return ret;
        }

        /// <summary>
        /// Shifts weight toward levels 3 and 4 after low rolls and returns it after high rolls,
        /// with no effect before HighLevelPendantBeginYear. Example for a level 1 roll with
        /// Level3Guarantee 2 and StageFactor 1.5: level 3 gains 3 while levels 1 and 2 each lose
        /// 1.5, provided level 3 is below Level3Limit × 1.5.
        /// </summary>
        public void AdjustPossibility(int level)
        {
                // Rounds to one decimal place: 12.345 becomes 12.3.
                float RoundToTwoDecimalPlaces(float value) {
                return Mathf.Round(value * 10) / 10f;
                }
                
                if(GameFlowManager.instance.PassedYears < HighLevelPendantBeginYear)
                        return;
                
                         Debug.Log($"[开挂件包]概率调整开始  概率为：{nowPendantPossibility[0]}  {nowPendantPossibility[1]}  {nowPendantPossibility[2]} {nowPendantPossibility[3]}");
                if (level == 1 || level == 2)
                {
                        if (nowPendantPossibility[2] < Level3Limit * StageFactor)
                        {
                                nowPendantPossibility[2] = RoundToTwoDecimalPlaces(nowPendantPossibility[2] + Level3Guarantee * StageFactor);
                                nowPendantPossibility[0] = RoundToTwoDecimalPlaces(nowPendantPossibility[0] - Level3Guarantee / 2f * StageFactor);
                                nowPendantPossibility[1] = RoundToTwoDecimalPlaces(nowPendantPossibility[1] - Level3Guarantee / 2f * StageFactor);
                                Debug.Log($"[开挂件包]增加3级概率，下调1、2级  概率为：{nowPendantPossibility[0]}  {nowPendantPossibility[1]}  {nowPendantPossibility[2]} {nowPendantPossibility[3]}");
                        }

                        if (nowPendantPossibility[3] < Level4Limit * StageFactor)
                        {
                                // While the level-4 weight is still 0, the first raise takes
                                // nothing from level 1, so the table's total grows by that amount.
                                if (nowPendantPossibility[3] > 0)
                                {
                                        nowPendantPossibility[0] = RoundToTwoDecimalPlaces(nowPendantPossibility[0] - Level4Guarantee * StageFactor);
                                }
                                nowPendantPossibility[3] = RoundToTwoDecimalPlaces(nowPendantPossibility[3] + Level4Guarantee * StageFactor);
                                Debug.Log($"[开挂件包]增加4级概率，下调1级  概率为：{nowPendantPossibility[0]}  {nowPendantPossibility[1]}  {nowPendantPossibility[2]} {nowPendantPossibility[3]}");
                        }
                }
                else if (level == 3)
                {
                        // Subtracts the full step only if that keeps level 3 at or above its
                        // origin. Otherwise the else branch snaps it back to the origin: with
                        // origin 5, step 4 and current 7, x = 2, so level 3 returns to 5 and
                        // levels 1 and 2 gain 1 each.
                        if (nowPendantPossibility[2] >= OriginPendantPossibility[2]  + Level3Substract)
                        {
                                nowPendantPossibility[2] = RoundToTwoDecimalPlaces(nowPendantPossibility[2] - Level3Substract);
                                nowPendantPossibility[0] = RoundToTwoDecimalPlaces(nowPendantPossibility[0] + Level3Substract / 2);
                                nowPendantPossibility[1] = RoundToTwoDecimalPlaces(nowPendantPossibility[1] + Level3Substract / 2);
                                Debug.Log($"[开挂件包]清空3级概率，归还1、2级  概率为：{nowPendantPossibility[0]}  {nowPendantPossibility[1]}  {nowPendantPossibility[2]} {nowPendantPossibility[3]}");
                        }
                        else
                        {
                                var x = nowPendantPossibility[2] - OriginPendantPossibility[2];
                                nowPendantPossibility[2] = RoundToTwoDecimalPlaces(nowPendantPossibility[2] - x);
                                nowPendantPossibility[0] = RoundToTwoDecimalPlaces(nowPendantPossibility[0] + x / 2);
                                nowPendantPossibility[1] = RoundToTwoDecimalPlaces(nowPendantPossibility[1] + x / 2);
                                Debug.Log($"[开挂件包]清空3级概率，归还1、2级  概率为：{nowPendantPossibility[0]}  {nowPendantPossibility[1]}  {nowPendantPossibility[2]} {nowPendantPossibility[3]}");
                        }
                }
                else if (level == 4)
                {
                        // A level-4 roll resets level 4 to its origin and credits the whole excess
                        // to level 1 only.
                        nowPendantPossibility[0] = RoundToTwoDecimalPlaces(nowPendantPossibility[0]  + nowPendantPossibility[3] - OriginPendantPossibility[3]);
                        nowPendantPossibility[3] = RoundToTwoDecimalPlaces(OriginPendantPossibility[3]);
                        Debug.Log($"[开挂件包]清空4级概率，归还1级  概率为：{nowPendantPossibility[0]}  {nowPendantPossibility[1]}  {nowPendantPossibility[2]} {nowPendantPossibility[3]}");
                }
                Debug.Log($"[开挂件包]概率调整结束  概率为：{nowPendantPossibility[0]}  {nowPendantPossibility[1]}  {nowPendantPossibility[2]} {nowPendantPossibility[3]}");
        }

        /// <summary>
        /// Returns a random pendant of the given level, or of a RandomLevel result when level is
        /// -1. New pendants that are not in haveIndex are preferred. The repeatable pool is used
        /// when PendantManager reports that level fully collected, or when filtering leaves
        /// nothing.
        /// </summary>
        public PendantInfo RandomPendantInfo(int level = -1,List<string> haveIndex = null)
        {
                List<PendantInfo> retPendants = new List<PendantInfo>();
                if (level==-1)
                {
                    level = RandomLevel();
                }
                if (PendantManager.instance.isAllGet(level))
                {
                        retPendants = DataManager.instance.GetRepeatPendantByLevel(level);
                }
                else
                {
                        retPendants = DataManager.instance.GetPendantByLevel(level);
                        retPendants.RemoveAll(pendant => haveIndex.Contains(pendant.ID));
                        if (retPendants.Count == 0)
                        {
                                retPendants = DataManager.instance.GetRepeatPendantByLevel(level);
                        }
                }
                // The index is drawn across the whole list, with Count - 1 passed as the upper
                // bound.
                int randomValue = CommonFunc.RandomInt(0, retPendants.Count - 1);
                Debug.Log($"[开包]随机次数：{GameFlowManager.instance.RandomCounter} 随机的等级为:{level}   开挂件包随机值为：{randomValue}");
                return retPendants[randomValue];
        }

        /// <summary>
        /// Closes the screen: map interaction is restored if the award holds the map, choice
        /// colliders are disabled, and the canvas fades over 0.5 s before its first child is
        /// hidden. AwardPendant reverses the fade and hide.
        /// </summary>
        public void Disappear()
        {
                if (AwardManager.instance.hasControlMap)
                {
                        MapManager.instance.MapCanInteract = true;
                }

                ChangeChoiceInteractive(true);

                GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() =>
                {
                        transform.GetChild(0).gameObject.SetActive(false);
                });
                // Leaves the pack animator in its keep state and hides the keep VFX for the next
                // opening.
                Pack.Animator_CardPack.Play("OpenPackBGKeep");
                Pack.VFX_Keep.SetActive(false);
        }

        /// <summary>
        /// 获奖卡片被选中
        /// </summary>
        /// <param name="choice"></param>
        public void ChooseChoice(Choice_Pendant choice)
        {
                // Adds the choice while below the cap and shows Sell and Take. At the cap, the
                // earliest pick is deselected and the call retried. The retry succeeds only if
                // ChangeChoose(false) removed that entry from chosenPendants, which CancelChoice
                // does. With 0 owed, neither branch runs.
                if (chosenPendants.Count < NowNeedChooseNums)
                {
                        chosenPendants.Add(choice);
                        SellPrice += choice.Info.SellPrice;
                        TMP_Sell.text =string.Format("({0}/{1})", chosenPendants.Count, NowNeedChooseNums);
                        TMP_Take.text = TMP_Sell.text;
                        TMP_NowPrice.text = SellPrice.ToString()+"<sprite=0>";
                        Btn_Sell.gameObject.SetActive(true);
                        Btn_Take.gameObject.SetActive(true);
                }
                else
                {
                        if (chosenPendants.Count > 0)
                        {
                                Debug.Log("chosenPendants的大小是："+chosenPendants.Count);
                                chosenPendants[0].ChangeChoose(false);
                                ChooseChoice(choice);
                        }
                }
        }

        /// <summary>
        /// Needs a non-zero price and a selection. The sold choices are faded and dropped from
        /// choices, then the money event is broadcast from the Sell button's position. Picks owed
        /// drop as in Take, closing or re-spacing the screen the same way.
        /// </summary>
        public void Sell()
        {
                if (SellPrice == 0||chosenPendants.Count==0)
                {
                        return;
                }
                foreach (var item in chosenPendants)
                {
                        item.Fade();
                        MapManager.instance.AppendNodeLog("开挂件包出售了"+item.Info.Name);
                        choices.Remove(item);
                }
                var evt = Events.MoneyChangeEvent;
                evt.ChangeValue = SellPrice;
                evt.Source = "[Award]Sell Card Award";
                evt.SourcePos = Btn_Sell.position;
                evt.SourceCard = null;
                EventManager.Broadcast(evt);
                MapManager.instance.AppendNodeLog($"开挂件包出售获得了{SellPrice}");
                NowNeedChooseNums -= chosenPendants.Count;
                chosenPendants.Clear();
                TMP_Sell.text = string.Format("({0}/{1})", chosenPendants.Count, NowNeedChooseNums);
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
        /// <summary>
        /// Ignores choices that are not selected. Otherwise it removes the choice, subtracts its
        /// price, and hides Sell and Take once the selection is empty.
        /// </summary>
        public void CancelChoice(Choice_Pendant choice)
        {
                if (!chosenPendants.Contains(choice))
                {
                        return;
                }
                chosenPendants.Remove(choice);
                SellPrice -= choice.Info.SellPrice;
                TMP_Sell.text =string.Format("({0}/{1})", chosenPendants.Count, NowNeedChooseNums);
                TMP_Take.text = TMP_Sell.text;
                TMP_NowPrice.text = SellPrice.ToString()+"<sprite=0>";
                if (chosenPendants.Count == 0)
                {
                        Btn_Sell.gameObject.SetActive(false);
                        Btn_Take.gameObject.SetActive(false);
                }
                TMP_Take.text =string.Format("({0}/{1})", chosenPendants.Count, NowNeedChooseNums);
                if (chosenPendants.Count == 0)
                {
                        Btn_Take.gameObject.SetActive(false);
                }
        }

        public void TestAward()
        {
        }

        // 禁用或启用所有的选择物体
        public void ChangeChoiceInteractive(bool notActive)
        {
                foreach (var item in choices)
                {
                        item.GetComponent<BoxCollider2D>().enabled =!notActive;
                }
        }
}
