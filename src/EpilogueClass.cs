/*
 * Defines award nodes that order by goal, and an asset that fills a 60-entry list of award types
 * and maps a number to an amount through range tiers. GenerateNodes is run from an editor button
 * and rebuilds KPINodeTypes according to GenerateMethod. The two tier lookups scan their own lists
 * in order.
 */
using System;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

[Serializable]
public struct ConclusionNode : IComparable<ConclusionNode>
{
    public int goal;
    public ConclusionAwardType type;
    public int money;
    public int garaunteeLevel;

    public ConclusionNode(int goal, ConclusionAwardType type, int money, int garauntee)
    {
        this.goal = goal;
        this.type = type;
        this.money = money;
        this.garaunteeLevel = garauntee;
    }
    
    /// <summary>
    /// Orders by goal alone, so sorting puts lower goals first; type, money and guarantee level
    /// play no part.
    /// </summary>
    public int CompareTo(ConclusionNode other)
    {
        return goal.CompareTo(other.goal);
    }
}

[CreateAssetMenu(fileName = "Data", menuName = "Data/ConclusionProgress", order = 2)]
public class ConclusionProgressData : ScriptableObject
{
    public List<ConclusionAwardType> KPINodeTypes; //生成的类型列表
    public ConclusionAwardType Generate_Type; // 要生成的类型1
    public ConclusionAwardType Generate_Type2; // 要生成的类型2

    [Tooltip("生成方式 0：60年全部  1：隔一年生成  2：全部金币")]
        public int GenerateMethod;
    public List<ConclusionMoneyAwardTier> AwardTiers; // 奖励章术层数
    public List<ConclusionMoneyAwardTier> HealthTiers; // 健康章术层数

    [Button("生成数据", EButtonEnableMode.Always)]
    public void GenerateNodes()
    {
        KPINodeTypes = new List<ConclusionAwardType>();
        // The list is replaced before the switch, so a GenerateMethod other than 0, 1 or 2 leaves
        // it empty.
        switch(GenerateMethod)
        {
            case 0:
                for(int i = 0; i < 60; i++)
                {
                    KPINodeTypes.Add(Generate_Type);
                }
                break;
            case 1:
                for(int i = 0; i < 60; i++)
                {
                    // Indices 1, 4, 7 … 58 take the second type, so 20 of the 60 entries are
                    // Generate_Type2 and 40 are Generate_Type.
                    if(i % 3 ==  1)
                    {
                        KPINodeTypes.Add(Generate_Type2);
                    }
                    else
                    {
                        KPINodeTypes.Add(Generate_Type);
                    }
                }
                break;
            case 2:
                for(int i = 0; i < 60; i++){
                    KPINodeTypes.Add(ConclusionAwardType.Money);
                }
                break;
        }
        
    }

    public int GetAwardTier(int num)
    {
        // Returns the Money of the first tier whose inclusive MinLimit–Maxlimt range holds num, so
        // with overlapping tiers the earlier one wins; no match gives 0.
        foreach(ConclusionMoneyAwardTier tier in AwardTiers)
        {
            if(num >= tier.MinLimit && num <= tier.Maxlimt)
            {
                return tier.Money;
            }
        }
        return 0;
    }

    public int GetAwardHealthTier(int num)
    {
        // Same first-match inclusive lookup, run over HealthTiers.
        foreach(ConclusionMoneyAwardTier tier in HealthTiers)
        {
            if(num >= tier.MinLimit && num <= tier.Maxlimt)
            {
                return tier.Money;
            }
        }
        return 0;
    }
}
