/*
 * Plays the roll for an opened box. Display fills every slot of a horizontal strip with an award
 * drawn by RandomData, then tweens the strip left with a slowing ease and plays a click each time
 * a slot passes. When the tween ends, HandleAward pays out the award in slot ScrollTimes + 3 and
 * returns control to Display_Box through OpenBoxOver.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;
using DG.Tweening;
using System;
using Common;
using NaughtyAttributes;
using FMODUnity;
using Manager;

public class Box_OpenDisplay : MonoBehaviour
{
    #region 引用
    public RectTransform AwardsParent;
    public List<Box_OpenAward> AwardList;
    #endregion
    #region 数据
    public Box NowBox;//当前池子
    private Tweener tweener;
    #endregion
    #region 参数
    public int ScrollTimes = 20;//滚动次数
    public float BeginTime = 0.5f;//初始速度
    #endregion 
    #region 方法
    /// <summary>
    /// 随机池子对应物品
    /// </summary>
    /// <returns></returns>
    public BoxAward RandomData()
    {
        float possibility = CommonFunc.RandomInt(1, 10000);
        possibility /= 100;
        float rarity = 0;
        for (int i = 0; i < NowBox.RarityPossibility.Count; i++)
        {
            if (possibility <= NowBox.RarityPossibility[i])
            {
                rarity = i;
                break;
            }
            else
            {
                possibility -= NowBox.RarityPossibility[i];
            }
        }
        Debug.Log("[开箱]随机数:" + possibility + "   稀有度：" + rarity);
        BoxAward result;
        List<BoxAward> ansList = new List<BoxAward>();
        for (int i = 0; i < NowBox.AllBoxAwardsList.Count; i++)
        {
            if (NowBox.AllBoxAwardsList[i].GetRarity() == rarity)
                ansList.Add(NowBox.AllBoxAwardsList[i]);
        }
        result = ansList[CommonFunc.RandomInt(0, ansList.Count - 1)];
        return result;
    } 
    #endregion

    /// <summary>
    /// 执行开箱
    /// </summary>
    [Button]
    public void Display(Box box)
    {
        OpenPageCanvasGroup.alpha = 0;
        OpenPageCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutSine);
        NowBox = box;
        float x;
        int i;
        //重置
        AwardsParent.anchoredPosition = new Vector2(0, 0);
        // A slot whose draw throws, such as a rarity with no awards in the pool, is only logged
        // and not set by this call.
        for (int i2 = 0; i2 < AwardList.Count; i2++)
            try
            {
                AwardList[i2].SetData(RandomData());
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        if (tweener != null && tweener.IsActive())
            tweener.Kill();
        // Each roll picks a new scroll count and a random end offset of up to 310 units either
        // way.
        ScrollTimes = Common.CommonFunc.RandomInt(15, 24);
        x = UnityEngine.Random.Range(-310f, 310f);
        List<float> targetPositions = new List<float>(); // 记录目标位置
        for (i = 0; i <= ScrollTimes - 1; i++)
        {
            // Click points sit every 695 units (650 plus 45) starting at -325, so i = 2 gives
            // -1715. The strip ends at ScrollTimes * -695 + x.
            float targetX = (-650f * i) - 650f / 2f + (-15f * 3) * (i);
            targetPositions.Add(targetX);
        }
        // The duration is BeginTime per slot, so 20 slots take 10 s at the default 0.5.
        tweener = AwardsParent.DOAnchorPosX(
            ScrollTimes * -(650 + 45) + x,
            BeginTime * ScrollTimes
            ).SetEase(Ease.OutCubic).OnUpdate(() =>
            {
                // 检查是否到达目标位置
                float currentX = AwardsParent.anchoredPosition.x;

                // 移除已经到达过的目标位置
                List<float> positionsToRemove = new List<float>();
                foreach (float targetX in targetPositions)
                {
                    // Every point passed since the last frame clicks once and is removed, so one
                    // frame can play several clicks.
                    if (currentX < targetX)
                    {
                        PlayFMODSound();
                        positionsToRemove.Add(targetX);
                    }
                }
                foreach (float posToRemove in positionsToRemove)
                {
                    targetPositions.Remove(posToRemove);
                }
            }).OnComplete(() =>
            {
                Debug.Log("开箱滚动结束！");
                // AwardList must hold more than ScrollTimes + 3 slots for the largest count
                // RandomInt returns above.
                HandleAward(AwardList[ScrollTimes + 3].Data);
            });
    }

    /// <summary>
    /// 每显示一个物品就播放一次音效
    /// </summary>
    private void PlayFMODSound()
    {
        RuntimeManager.PlayOneShot("event:/Box/OpenBoxClick");
    }

    /// <summary>
    /// 开箱结果处理
    /// </summary>
    public void HandleAward(BoxAward award)
    {
        gameObject.SetActive(false);

        // Calls RandomInt(0, 5) once per level index, for example twice at level 2, and discards
        // each result.
        int index = display_Box.BoxIndex;
        for (int i = 0; i < index; i++)
        {
            CommonFunc.RandomInt(0, 5);
        }

        // Money is granted by a broadcast MoneyChangeEvent tagged with the localized box name;
        // packs go to AwardManager with Num as their level. Every type, Null included, ends in
        // OpenBoxOver.
        switch (award.Type)
        {
            case BoxAwardType.Null:
                break;
            case BoxAwardType.Money:
                MoneyChangeEvent e = Events.MoneyChangeEvent;
                e.Source = LocalizationSettings.StringDatabase.GetLocalizedString("UI","Box");
                e.SourcePos = Vector3.zero;
                e.SourceCard = null;
                e.ChangeValue = award.Num;
                EventManager.Broadcast(e);
                MapManager.instance.AppendNodeLog(string.Format("Box开箱获得了{0}金币", award.Num));
                break;
            case BoxAwardType.PendantPack:
                AwardManager.instance.AwardPendant(award.Num);
                MapManager.instance.AppendNodeLog(string.Format("Box开箱获得了{0}级挂件包", award.Num));
                break;
            case BoxAwardType.BigPendantPack:
                AwardManager.instance.AwardBigPendant(award.Num);
                MapManager.instance.AppendNodeLog(string.Format("Box开箱获得了{0}级大挂件包", award.Num));
                break;
            case BoxAwardType.CardPack:
                AwardManager.instance.AwardCard(award.Num);
                MapManager.instance.AppendNodeLog(string.Format("Box开箱获得了{0}级卡包", award.Num));
                break;
            case BoxAwardType.BigCardPack:
                AwardManager.instance.AwardBigCard(award.Num);
                MapManager.instance.AppendNodeLog(string.Format("Box开箱获得了{0}级大卡包", award.Num));
                break;
            default:
                break;
        }
        display_Box.OpenBoxOver();
    }
    [Button]
    public void TestBoxAward()
    {
        HandleAward(TestAward);
    }
    public BoxAward TestAward;

    public CanvasGroup OpenPageCanvasGroup;

    public Display_Box display_Box;
}
