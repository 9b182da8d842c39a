/*
 * Drives a loot-box screen. Box and BoxAward hold serialized award pools, and Display_Box picks a
 * pool by box type and level, then shows its awards, rarity odds and price. It charges money and
 * hands the chosen pool to Box_OpenDisplay for the roll. Control runs from SetBoxData through
 * repeated OpenBox calls, each ended by OpenBoxOver once the award is paid out, then Close and
 * Disactive. The canOpen flag blocks a second OpenBox until OpenBoxOver runs, and isFirst makes
 * the first open free and keeps the level from changing until that open happens.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using Common;
using Spine.Unity;
using TMPro;
using UnityEngine.UI;
using NaughtyAttributes;
using MoreMountains.Feedbacks;
using Manager;
using FMODUnity;
[Serializable]
public class Box
{
    /// <summary>
    /// 不同稀有度的概率
    /// </summary>
    public List<float> RarityPossibility;
    public List<BoxAward> AllBoxAwardsList;
}
/// <summary>
/// 奖励物品类型与内容
/// </summary>
[Serializable]
public struct BoxAward
{
    public BoxAwardType Type;
    public int Num;

    /// <summary>
    /// Maps an award to the rarity index used to tint its slot and to group it in RandomData: Null
    /// gives -1, Money 0, and packs Num - 1. Plain card packs are capped at 3, so a CardPack with
    /// Num 5 rates 3 while a BigCardPack with Num 5 rates 4.
    /// </summary>
    public int GetRarity()
    {
        switch (Type)
        {
            case BoxAwardType.Null:
                return -1;
            case BoxAwardType.Money:
                return 0;
            case BoxAwardType.PendantPack:
                return Num - 1;
            case BoxAwardType.BigPendantPack:
                return Num - 1;
            case BoxAwardType.CardPack:
                return Num - 1 >= 3 ? 3 : Num - 1;
            case BoxAwardType.BigCardPack:
                return Num - 1;
            default:
                break;
        }
        return 0;
    }
}

/// <summary>
/// The values are explicit, so serialized data depends on these numbers rather than on member
/// order; Money is 0 and Null is 1.
/// </summary>
public enum BoxAwardType
{
    Null = 1,
    Money = 0,
    PendantPack = 2,
    CardPack = 3,
    BigPendantPack=4,
    BigCardPack=5
}
public class Display_Box:MonoBehaviour
{
    #region 引用
    [Header("引用")]
    public SkeletonGraphic skeletonGraphic;
    public StudioEventEmitter SFX_BoxDown;
    public StudioEventEmitter SFX_BoxOpen;
    public CanvasGroup CanvasGroup_BoxLevelItem;
    public Animator animator;

    public List<Box_Award> AwardList;
    public List<TextMeshProUGUI> AwardPossibilityList;
    #endregion
    #region 配置
    [Header("配置")]
    public Box[] BoxDatas;
    public string[] BoxSkinStr;
    #endregion

    #region 数据
    [Header("数据")]
    public BoxType NowBoxType;
    public int BoxIndex;
    /// <summary>
    /// Opens since SetBoxData; OpenBox uses it as the exponent of the price growth.
    /// </summary>
    int BoxNum;
    #endregion

    #region 价格
    /// <summary>
    /// The first open is free; after that each open costs the current level's entry in NeedMoney.
    /// </summary>
    int nowPrice
    {
        get
        {
            if (isFirst) return 0;
            else return NeedMoney[BoxIndex];
        }
    }
    [Header("价格")]
    public List<int> NeedMoney;
    #endregion

    #region 箱子等级切换按钮
    [Header("箱子等级切换按钮")]
    public Box_Btns_BoxLevel Btns_BoxLevel;
    #endregion 
    public List<int> PlusInterval;
    public bool isFirst;

    /// <summary>
    /// Starting prices per level, which SetBoxData loads into NeedMoney each time a box is set up.
    /// </summary>
    public List<int> BeginMoney;
    public Box_OpenDisplay OpenDisplay;

    /// <summary>
    /// 设置对应类型
    /// </summary>
    /// <param name="boxType"></param>
    public void SetBoxData(BoxType boxType)
    {
        NowBoxType = boxType;
        canOpen = true;
        BoxNum = 0;
        NeedMoney = CommonFunc.DeepCopyByBinary(BeginMoney);

        BoxIndex = Mathf.Clamp(GameFlowManager.instance.GameStage, 0, 2);
        isFirst = true;

        SetAwardShow();
        Btns_BoxLevel.Init();

        //换皮肤
        skeletonGraphic.Skeleton.SetSkin(BoxSkinStr[BoxIndex]);
        // SetSlotsToSetupPose after SetSkin makes the new skin's attachments visible; the skeleton
        // then stays hidden until AniBoxDown shows it.
        skeletonGraphic.Skeleton.SetSlotsToSetupPose();
        skeletonGraphic.gameObject.SetActive(false);

        //播放下落动画
        animator.Rebind();
        animator.Update(0f);
        animator.Play("In", 0, 0);
        Invoke("AniBoxDown", 0.6f);
    }

    public void AniBoxDown()
    {
        SFX_BoxDown.Play();
        skeletonGraphic.gameObject.SetActive(true);
        skeletonGraphic.AnimationState.ClearTracks();
        skeletonGraphic.AnimationState.SetAnimation(0, "FallDown", false);
    }

    /// <summary>
    /// 设置显示(needChangeAward是否更改奖励池内容)
    /// </summary>
    /// <param name="needChangeAward"></param>
    public void SetAwardShow(bool needChangeAward=true)
    {
        //皮肤替换
        skeletonGraphic.Skeleton.SetSkin(BoxSkinStr[BoxIndex]);//刷新皮肤

        if (needChangeAward)
        {
            int count = BoxDatas[(int)NowBoxType * 3 + BoxIndex].AllBoxAwardsList.Count;
            for (int i = 0; i < AwardList.Count; i++)
            {
                if (i >= count)
                {
                    AwardList[i].gameObject.SetActive(false);
                    continue;
                }
                AwardList[i].SetDisplayByData(BoxDatas[(int)NowBoxType * 3 + BoxIndex].AllBoxAwardsList[i]);
            }
        }
        //更新概率显示
        for (int i = 0; i < AwardPossibilityList.Count; i++)
        {
            // Each label shows its rarity's weight as a percent, so a weight of 12.5 shows as
            // "12.5%".
            AwardPossibilityList[i].text = string.Format("{0}%", BoxDatas[(int)NowBoxType * 3 + BoxIndex].RarityPossibility[i]);
        }
        //更新价格
        TMP_Price.text = string.Format("-{0}<sprite=0>", nowPrice);
    }
    /// <summary>
    /// 设置奖池
    /// </summary>
    /// <param name="index"></param>
    public void ChangeBoxIndex(int index)
    {
        if (isFirst)
            return;
        if (BoxIndex == index) return;
        BoxIndex = index;

        //播放按钮动画
        Btns_BoxLevel.SetIndex(BoxIndex);
        //奖池内容更新
        SetAwardShow(false);
    }
    /// <summary>
    /// 开箱
    /// </summary>
    public void OpenBox()
    {
        if (!canOpen) return;
        if (!isFirst && GameFlowManager.instance.Money < NeedMoney[BoxIndex] && NeedMoney[BoxIndex] > 0)// 金币不足
        {
            Shaker_Btn_Open.Play();
            return;
        }
        CanvasGroup_BoxLevelItem.interactable = false;

        RecordManager.instance.BoxNum++;
        BoxNum++;
        MapManager.instance.AppendNodeLog(
            string.Format("Box开箱花费了{0}", nowPrice)
        );
        canOpen = false;

        //扣除金额
        if (nowPrice > 0)
        {
            MoneyChangeEvent e = Events.MoneyChangeEvent;
            e.ChangeValue = -nowPrice;
            e.Source = "[Box]OpenBox";
            EventManager.Broadcast(e);
        }

        //播放动画
        Debug.Log("播放开箱动画");
        animator.Play("OpenBox", 0, 0);
        // The lid opens 0.7 s in, and the roll screen appears at 1.4 s with the pool for the
        // current type and level. Box_OpenDisplay later calls OpenBoxOver.
        DOVirtual.DelayedCall(0.7f, () =>
        {
            SFX_BoxOpen.Play();
            skeletonGraphic.AnimationState.SetAnimation(0, "Open", false);
        });
        DOVirtual.DelayedCall(1.4f, () =>
        {
            OpenDisplay.gameObject.SetActive(true);
            OpenDisplay.Display(BoxDatas[(int)NowBoxType * 3 + BoxIndex]);
        });

        // The first open only ends the free state and highlights the level; prices start growing
        // from the second open.
        if (isFirst)
        {
            isFirst = false;
            Btns_BoxLevel.SetIndex(BoxIndex);
        }
        else
        {
            //涨价
            for (int i = 0; i < NeedMoney.Count; i++)
            {
                // Each price becomes e raised to the open count, rounded, then multiplied by a
                // factor per level. On the second open e² ≈ 7.39 gives 7, so prices become 28, 133
                // and 518. Entries past index 2 get no factor.
                NeedMoney[i] = CommonFunc.RoundToInt(Mathf.Exp(BoxNum));
                switch (i)
                {
                    case 0:
                        NeedMoney[i] *= 4;
                        break;
                    case 1:
                        NeedMoney[i] *= 19;
                        break;
                    case 2:
                        NeedMoney[i] *= 74;
                        break;
                }
            }
        }
        // Shows the grown price, or the level's full price right after the free first open.
        TMP_Price.text = string.Format("-{0}<sprite=0>", nowPrice);
    }

    /// <summary>
    /// 开箱结束
    /// </summary>
    public void OpenBoxOver()
    {
        animator.Play("OpenBoxOver", 0, 0);
        skeletonGraphic.AnimationState.SetAnimation(0, "FallDown", false);
        Btns_BoxLevel.SetState(true, 1);
        canOpen = true;
        CanvasGroup_BoxLevelItem.interactable = true;
    }

    /// <summary>
    /// 关闭箱子
    /// </summary>
    public void Close()
    {
        canOpen = false;

        Btns_BoxLevel.SetState(false, 0);
        animator.Play("Out", 0, 0);
        MapManager.instance.TryEnterEndlessMap();
    }
    /// <summary>
    /// 失活物体
    /// </summary>
    public void Disactive()
    {
        gameObject.SetActive(false);
        MapManager.instance.MapCanInteract = true;
    }
    private bool canOpen = true;

    public MMPositionShaker Shaker_Btn_Open;
    public TextMeshProUGUI TMP_Price;
}
