using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One slot of the box-opening reel (Box_OpenDisplay.AwardList): shows the award it is handed and
/// keeps it in Data, which Box_OpenDisplay pays out for the slot the reel stops on.
/// </summary>
public class Box_OpenAward : MonoBehaviour
{
    #region 设置
    [Header("设置")]
    public Color[] RarityColor;// 稀有度对应颜色
    public Sprite Rarity_Lv5;
    #endregion

    #region 引用
    [Header("引用")]
    public Image Pic_Image;
    public GameObject GO_Pack;
    public TextMeshProUGUI TMP_MoneyNum;
    public GameObject GO_Money;
    public Image Pic_Rarity;// 稀有度BG图片
    #endregion

    #region 数据
    [Header("数据")]
    public BoxAward Data;
    #endregion

    /// <summary>
    /// 设置物品数据并按类型显示
    /// </summary>
    public void SetData(BoxAward award)
    {
        Data = award;

        switch (Data.Type)
        {
            case BoxAwardType.Money:
                GO_Money.SetActive(true);
                GO_Pack.SetActive(false);
                // 每位数字一个sprite
                TMP_MoneyNum.text = "";
                foreach (char c in Data.Num.ToString())
                    TMP_MoneyNum.text += string.Format("<sprite={0}>", c);
                break;
            case BoxAwardType.PendantPack:
                ShowPack(ImageManager.instance.PendantPack[Data.Num - 1]);
                break;
            case BoxAwardType.BigPendantPack:
                ShowPack(ImageManager.instance.BigPendantPack[Data.Num - 1]);
                break;
            case BoxAwardType.CardPack:
                ShowPack(ImageManager.instance.CardPack[Data.Num - 1]);
                break;
            case BoxAwardType.BigCardPack:
                ShowPack(ImageManager.instance.BigCardPack[Data.Num - 1]);
                break;
            default:
                // 空奖励：什么都不显示
                GO_Money.SetActive(false);
                GO_Pack.SetActive(false);
                break;
        }

        // 稀有度背景：Lv5（稀有度4）用专门的图，其余只换颜色
        int rarity = Data.GetRarity();
        Pic_Rarity.sprite = rarity == 4 ? Rarity_Lv5 : null;
        if (rarity >= 0 && rarity < RarityColor.Length)
            Pic_Rarity.color = RarityColor[rarity];
    }

    void ShowPack(Sprite sprite)
    {
        GO_Money.SetActive(false);
        GO_Pack.SetActive(true);
        Pic_Image.sprite = sprite;
    }
}
