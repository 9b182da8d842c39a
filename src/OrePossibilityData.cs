/*
 * Holds ore weights for each mine level and picks an ore card by rolling a number and walking the
 * cumulative weights.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Data/OreProbability", order = 2)]
public class OrePossibilityData : ScriptableObject
{
    /// <summary>
    /// Indexed by level - 1, so mine level 1 uses the first entry; the weights are compared against
    /// a roll from RandomInt(1, 100).
    /// </summary>
    public List<OreData> data;
    [System.Serializable]
    public class OreData
    {
        public float Stone;
        public float Iron;
        public float Copper;
        public float Silver;
        public float Gold;
        public float Diamond;
    }

    public int GetOreLevel(int level)
    {
        //首先判断为谁
        int type = Common.CommonFunc.RandomInt(1, 100);

        Debug.Log("[矿石包]随机值：" + type);
        //然后根据配置判断序号
        float num = 0f;
        num += data[level - 1].Stone;
        if (type <= num)//符合条件
        {
            return 1;
        }
        num += data[level - 1].Iron;
        if (type <= num)//符合条件
        {
            return 2;
        }
        num += data[level - 1].Copper;
        if (type <= num)//符合条件
        {
            return 3;
        }
        num += data[level - 1].Silver;
        if (type <= num)//符合条件
        {
            return 4;
        }
        num += data[level - 1].Gold;
        if (type <= num)//符合条件
        {
            return 5;
        }
        return 6;
    }

    public CardInfo GetOre(int MineLevel = 1)
    {
        int level = GetOreLevel(MineLevel);
        switch (level)
        {
            case 1: return DataManager.instance.GetCardByName("石头");
            case 2: return DataManager.instance.GetCardByName("铁矿石");
            case 3: return DataManager.instance.GetCardByName("铜矿石");
            case 4: return DataManager.instance.GetCardByName("银矿石");
            case 5: return DataManager.instance.GetCardByName("金矿石");
            default: return DataManager.instance.GetCardByName("钻矿石");
        }
    }
}
