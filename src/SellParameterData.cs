/*
 * Inspector-set settings only: per-level base prices for cards, pendants and derivatives, plus a
 * harvest price bonus and the harvest count it needs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Data/SellParameter", order = 2)]
public class SellParameterData : ScriptableObject
{
    [Tooltip("每个等级的基础价格")]
    public int[] BasePrices;
    [Tooltip("每个等级的基础价格")]
    public int[] BasePendantPrices;
    [Tooltip("每个等级的基础价格")]
    public int[] BaseDerivativePrices;
    [Tooltip("植物收成的价格增量")]
    public int HarvestPlus;
    [Tooltip("植物收成的价格增加所需收成次数")]
    public int HarvestPlusNeedTimes;
}
