/*
 * Fills the shop's pendant and card slots with random stock and keeps the level weights that
 * decide which item levels appear. Generate runs on shop entry: it shows the commodity root,
 * resets the shared frog and turnover state, restores the health price and then calls RefreshShop.
 * RefreshShop first draws fresh data into the nextUpdate lists, then pushes that data onto the
 * slots by index. Each slot gets a level from stage-indexed weight lists, then an item of that
 * level whose ID is not already on sale. Card pack levels come from a separate integer percentage
 * table that AdjustPossibility shifts after each draw as a pity system.
 */
using Common;
using DG.Tweening;
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Shop_Generate : MonoBehaviour
{
    public GameObject AllCommodity;
    public Btn_UpdateShop Btn_UpdateShop;

    /// <summary>
    /// Each stage list holds weights for item levels 1 to 4 in order. Only the first four entries
    /// are read, and the weights need not sum to 100 because the roll is scaled by their sum.
    /// </summary>
    [Header("刷新挂件的概率")]
    public List<float> Stage1PendantPossibility;
    public List<float> Stage2PendantPossibility;
    public List<float> Stage3PendantPossibility;
    [Header("刷新卡牌的概率")]
    public List<float> Stage1CardPossibility;
    public List<float> Stage2CardPossibility;
    public List<float> Stage3CardPossibility;

    public Shop_Commodity_Health Commodity_Health;

    [Space(10f)]
    [Header("卡牌")]
    public Award_CardCollection Award_CardCollection;
    public List<Shop_Commodity_Card> Commodity_Cards;
    public Sprite[] CardHanging;
    public int[] CardPrice;

    [Space(10f)]
    [Header("挂件")]
    public Award_PendantCollection Award_PendantCollection;
    public List<Shop_Commodity_Pendant> Commodity_Pendants;

    [Space(10f)]
    [Header("卡包")]
    public List<Shop_Commodity_CardPack> Commodity_CardPacks;
    public Sprite[] CardPackGuarantee;
    [Header("保底卡包生成概率")]
    public int HighLevelCardPackBeginYear;
    /// <summary>
    /// Percentages for pack levels 1 to 4, read against a 1 to 100 roll. They stay untouched as the
    /// baseline that AdjustPossibility returns level 3 and level 4 to.
    /// </summary>
    public int[] OriginCardPackPossibility;
    [Tooltip("没有抽到三级卡牌时，三级卡牌的概率变化（平均从1、2扣）")]
    public int Level3Guarantee;
    public int Level3Limit;
    public int Level3Substract;
    [Tooltip("没有抽到四级卡牌时，四级卡牌的概率变化（从1扣）")]
    public int Level4Guarantee;
    public int Level4Limit;
    /// <summary>
    /// Working copy of the card pack table, rebuilt in Awake and then changed only by
    /// AdjustPossibility.
    /// </summary>
    public int[] nowCardPackPossibility;

    [Space(10f)]
    [Header("挂件包")]
    public List<Shop_Commodity_PendantPack> Commodity_PendantPacks;
    public Sprite[] PendantPackGuarantee;
    [Header("保底挂件包生成概率")]
    public int HighLevelPendantPackBeginYear;
    public int[] OriginPendantPackPossibility;
    [Tooltip("没有抽到三级卡牌时，三级卡牌的概率变化（平均从1、2扣）")]
    public int PendantLevel3Guarantee;
    public int PendantLevel3Limit;
    public int PendantLevel3Substract;
    [Tooltip("没有抽到四级卡牌时，四级卡牌的概率变化（从1扣）")]
    public int PendantLevel4Guarantee;
    public int PendantLevel4Limit;
    public int[] nowPendantPackPossibility;

    /// <summary>
    /// The working tables are copied into new arrays so that pity changes never write back into the
    /// inspector baselines.
    /// </summary>
    private void Awake()
    {
        nowPendantPackPossibility = new int[OriginPendantPackPossibility.Length];
        Array.Copy(OriginPendantPackPossibility, nowPendantPackPossibility, OriginPendantPackPossibility.Length);

        nowCardPackPossibility = new int[OriginCardPackPossibility.Length];
        Array.Copy(OriginCardPackPossibility, nowCardPackPossibility, OriginCardPackPossibility.Length);
    }

    [Button]
    public void Generate(bool needSet = true, bool isUpdate = false)
    {
        if (needSet)
        {
            if(!AllCommodity.activeInHierarchy)
            {
                AllCommodity.SetActive(true);
            }

            Shop_SharedItem.instance.ChangeFrogState("Enter");
            Shop_SharedItem.instance.SetTurnover(0);
            MapManager.instance.AppendNodeLog("进入商店");

            Btn_UpdateShop.Init();

            // 价格还原
            OriginSetHealth();
            // 信息重置 & 新货物生成
            RefreshShop();
        }
    }

    public void RefreshShop()
    {
        // 把之前保存的数据的商品摆上，然后生成new数据
        GenerateNextUpdateData();
        GenerateNextUpdatePendantData();
        GenerateNextUpdateCardData();

        MapManager.instance.AppendNodeLog($"刷新商店");
    }

    /// <summary>
    /// Indexed by GameStage. Index 3 reuses the stage 3 list, so stages 0 to 3 are valid and any
    /// higher stage is out of range.
    /// </summary>
    private List<List<float>> PendantPossibility
    {
        get
        {
            List<List<float>> list = new();
            list.Add(Stage1PendantPossibility);
            list.Add(Stage2PendantPossibility);
            list.Add(Stage3PendantPossibility);
            list.Add(Stage3PendantPossibility);
            return list;
        }
    }

    private List<List<float>> CardPossibility
    {
        get
        {
            List<List<float>> list = new();
            list.Add(Stage1CardPossibility);
            list.Add(Stage2CardPossibility);
            list.Add(Stage3CardPossibility);
            list.Add(Stage3CardPossibility);
            return list;
        }
    }

    // 第一次备份
    bool firstBackUp = true;

    List<string> nowCardID = new();
    List<CardInfo> nextUpdateCardData = new();

    List<string> nowPendantID = new();
    List<PendantInfo> nextUpdatePendantData = new();

    public void GenerateNextUpdateData()
    {
        if(firstBackUp)
        {
            // Only the capacity is set here. The lists start empty, so the first pass must Add one
            // entry per slot.
            nextUpdatePendantData = new(Commodity_Pendants.Count);
            nextUpdateCardData = new(Commodity_Cards.Count);
        }

        nowPendantID.Clear();
        nowCardID.Clear();

        for (int i = 0; i < Commodity_Pendants.Count; i++)
        {
            int level = RandomPendantLevel();
            PendantInfo data = Award_PendantCollection.RandomPendantInfo(level, nowPendantID);
            // The draw is retried while the ID is already on sale, unless that pendant is flagged
            // Repeat. The current ID list is also passed to the collection on each draw.
            while(nowPendantID.Contains(data.ID) && !data.Repeat)
            {
                data = Award_PendantCollection.RandomPendantInfo(level, nowPendantID);
            }
            nowPendantID.Add(data.ID);
            if (firstBackUp)
            {
                nextUpdatePendantData.Add(data);
            }
            else
            {
                // Later passes overwrite in place, so the slot counts must not change after the
                // first fill.
                nextUpdatePendantData[i] = data;
            }
        }

        for (int i = 0; i < Commodity_Cards.Count; i++)
        {
            int level = RandomCardLevel();
            CardInfo data = Award_CardCollection.RandomCardInfo("", level);
            // Cards have no repeat flag, so a duplicate card ID is always redrawn.
            while (nowCardID.Contains(data.ID))
            {
                data = Award_CardCollection.RandomCardInfo("", level);
            }
            nowCardID.Add(data.ID);
            if (firstBackUp)
            {
                nextUpdateCardData.Add(data);
            }
            else
            {
                nextUpdateCardData[i] = data;
            }
        }

        firstBackUp = false;
    }

    /// <summary>
    /// Each level's weight is its stage weight times the number of pendants of that level still
    /// remaining, or times 0.1 when none remain. Example: weights [50,30,15,5] and remaining counts
    /// [2,0,1,3] give [100,3,15,15], which sum to 133. A draw of 8000 becomes 80% of 133, which is
    /// 106.4. The running totals are 100, 103 and 118, so the result is level 3.
    /// </summary>
    private int RandomPendantLevel()
    {
        List<float> possibilityList = PendantPossibility[GameFlowManager.instance.GameStage];

        // 0 -> 1级挂件 1 -> 2级挂件 2 -> 3级挂件 ……
        int[] remainCount = new int[5];
        remainCount[1] = PendantManager.instance.GetLevelRemain(1);
        remainCount[2] = PendantManager.instance.GetLevelRemain(2);
        remainCount[3] = PendantManager.instance.GetLevelRemain(3);
        remainCount[4] = PendantManager.instance.GetLevelRemain(4);

        float[] temp = new float[4];
        for (int i = 0; i < 4; i++)
        {
            if (remainCount[i + 1] > 0)
            {
                temp[i] = possibilityList[i] * remainCount[i + 1];
            }
            else temp[i] = possibilityList[i] * 0.1f;
        }

        float sum = temp.Sum(); // 概率总和
        float temp_RandomNumber = CommonFunc.RandomInt(1, 10000) / 100f * sum / 100f; // 随机概率值
        Debug.Log($"[商店]挂件刷新 动态等级抽取值：{temp_RandomNumber}");

        float countNow = 0f;
        for (int i = 0; i < 4; i++)
        {
            countNow += temp[i];
            if (temp_RandomNumber <= countNow)
            {
                return i + 1;
            }
        }

        // Reached only if float rounding puts the roll past the last running total.
        return 1;
    }

    /// <summary>
    /// Works the same way as the pendant roll, but uses the raw stage weights with no scaling by
    /// remaining stock.
    /// </summary>
    private int RandomCardLevel()
    {
        List<float> possibilityList = CardPossibility[GameFlowManager.instance.GameStage];

        float sum = possibilityList.Sum(); // 概率总和
        float temp_RandomNumber = CommonFunc.RandomInt(1, 10000) / 100f * sum / 100f; // 随机概率值
        Debug.Log($"[商店]卡牌刷新 动态等级抽取值：{temp_RandomNumber}");

        float countNow = 0f;
        for (int i = 0; i < 4; i++)
        {
            countNow += possibilityList[i];
            if (temp_RandomNumber <= countNow)
            {
                return i + 1;
            }
        }

        return 1;
    }

    public void OriginSetHealth()
    {
        Commodity_Health.OriginSet();
    }

    /// <summary>
    /// Expects nextUpdateCardData to hold one entry per card slot, so GenerateNextUpdateData must
    /// have run first.
    /// </summary>
    public void GenerateNextUpdateCardData()
    {
        for (int i = 0; i < Commodity_Cards.Count; i++)
        {
            Commodity_Cards[i].SetCard(nextUpdateCardData[i], true);
        }
    }

    public void GenerateNextUpdatePendantData()
    {
        for (int i = 0; i < Commodity_Pendants.Count; i++)
        {
            Commodity_Pendants[i].SetPendant(nextUpdatePendantData[i], true);
        }
    }

    /// <summary>
    /// The roll is reduced by each level's percentage until it fits. Example: with [50,30,15,5], a
    /// roll of 85 becomes 35, then 5, and 5 ≤ 15 gives level 3. If the table sums below the roll,
    /// the result stays 0. During year 1 the result is forced to level 1.
    /// </summary>
    private int RandomCardPackLevel()
    {
        int temp_RandomNumber = CommonFunc.RandomInt(1, 100); //随机概率值
        int level = 0;

        for (int i = 0; i < 4; i++)
        {
            if (temp_RandomNumber <= nowCardPackPossibility[i])
            {
                level = i + 1;
                break;
            }
            temp_RandomNumber -= nowCardPackPossibility[i];
        }

        if(GameFlowManager.instance.PassedYears == 1)
        {
            level = 1;
        }

        return level;
    }

    /// <summary>
    /// Does nothing before HighLevelCardPackBeginYear. After a level 1 or 2 draw, level 3 gains
    /// Level3Guarantee (half taken from each of levels 1 and 2, using integer halves) while below
    /// Level3Limit. Level 4 gains Level4Guarantee while below Level4Limit, taken from level 1 only
    /// when level 4 is already above 0.
    /// </summary>
    public void AdjustPossibility(int level)
    {
        if(GameFlowManager.instance.PassedYears < HighLevelCardPackBeginYear)
        {
            return;
        }

        if (level == 1 || level == 2)
        {
            if (nowCardPackPossibility[2] < Level3Limit)
            {
                nowCardPackPossibility[2] += Level3Guarantee;
                nowCardPackPossibility[0] -= Level3Guarantee / 2; // 扣除Level3Guarantee的概率
                nowCardPackPossibility[1] -= Level3Guarantee / 2; // 扣除Level3Guarantee的概率
            }

            if (nowCardPackPossibility[3] < Level4Limit)
            {
                if(nowCardPackPossibility[3] > 0)
                {
                    nowCardPackPossibility[0] -= Level4Guarantee;
                }
                nowCardPackPossibility[3] += Level4Guarantee;
            }
        }
        else if (level == 3)
        {
            // A level 3 draw pulls level 3 back toward its baseline by Level3Substract, or by the
            // whole excess if that is smaller, and returns half to each of levels 1 and 2.
            // Example: baseline 15, now 18, Level3Substract 6: 18 < 21, so temp is 3, level 3 goes
            // to 15, and levels 1 and 2 gain 1 each.
            if (nowCardPackPossibility[2] >= OriginCardPackPossibility[2] + Level3Substract)
            {
                nowCardPackPossibility[2] -= Level3Substract;
                nowCardPackPossibility[0] += Level3Substract / 2;
                nowCardPackPossibility[1] += Level3Substract / 2;
            }
            else
            {
                int temp = nowCardPackPossibility[2] - OriginCardPackPossibility[2];
                nowCardPackPossibility[2] -= temp;
                nowCardPackPossibility[0] += temp / 2;
                nowCardPackPossibility[1] += temp / 2;
            }
        }
        else if (level == 4)
        {
            // After a level 4 draw, level 1 gains all of level 4's current weight, and level 4
            // returns to its baseline.
            nowCardPackPossibility[0] += nowCardPackPossibility[3];
            nowCardPackPossibility[3] = OriginCardPackPossibility[3];
        }
    }

    /// <summary>
    /// Packs get levels 1, 2, 3 and so on in list order. PendantPackGuarantee and the shared
    /// PendantPrice table need at least as many entries as there are packs.
    /// </summary>
    public void OriginSetPendantPackPrice()
    {
        int level = 1;
        foreach (var pendantPack in Commodity_PendantPacks)
        {
            pendantPack.SetPrice(Shop_SharedItem.instance.GetPendantPrice(level));
            pendantPack.SetLevel(level, PendantPackGuarantee[level - 1]);
            level++;
        }
    }
}
