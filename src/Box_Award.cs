/*
 * Shows one award slot in the pool preview. SetDisplayByData draws money as a row of digit sprites
 * and a pack as its picture, then tints the background by rarity. Hovering a non-money slot shows
 * the shared Box_AwardDetail tooltip at the slot's position, and leaving hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using Manager;
public class Box_Award : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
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
    // 物品数据
    public BoxAward data;

    [HideInInspector]
    public Box_AwardDetail box_AwardDetail;
    #endregion

    public bool NeedDebugScale;

    private void Start()
    {
        // The tooltip component must sit on the slot's parent object.
        box_AwardDetail = transform.parent.GetComponent<Box_AwardDetail>();
    }

    private void Update()
    {
        if (NeedDebugScale)
        {
            Debug.Log("Scale: " + transform.localScale.ToString());
        }
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        if (data.Type != BoxAwardType.Money)
        {
            box_AwardDetail.SetData(transform.position, data.Type, data.Num);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        box_AwardDetail.Disappear();
    }

    /// <summary>
    /// 根据数据显示样式
    /// </summary>
    /// <param name="award"></param>
    public void SetDisplayByData(BoxAward award)
    {
        data = award;

        gameObject.SetActive(true);
        // 不同物品类型设置不同样式
        switch (data.Type)
        {
            case BoxAwardType.Money:
                GO_Money.SetActive(true);
                GO_Pack.SetActive(false);
                TMP_MoneyNum.text = "";

                // Each digit becomes a sprite tag, so 120 renders as
                // <sprite=1><sprite=2><sprite=0>.
                foreach (char c in data.Num.ToString())
                    TMP_MoneyNum.text += string.Format("<sprite={0}>", c);
                break;
            case BoxAwardType.PendantPack:
                GO_Money.SetActive(false);
                GO_Pack.SetActive(true);
                // The pack art arrays are indexed by Num - 1, so Num starts at 1 for every pack
                // type.
                Pic_Image.sprite = ImageManager.instance.PendantPack[data.Num - 1];
                break;
            case BoxAwardType.BigPendantPack:
                GO_Money.SetActive(false);
                GO_Pack.SetActive(true);
                Pic_Image.sprite = ImageManager.instance.BigPendantPack[data.Num - 1];
                break;
            case BoxAwardType.CardPack:
                GO_Money.SetActive(false);
                GO_Pack.SetActive(true);
                Pic_Image.sprite = ImageManager.instance.CardPack[data.Num - 1];
                break;
            case BoxAwardType.BigCardPack:
                GO_Money.SetActive(false);
                GO_Pack.SetActive(true);
                Pic_Image.sprite = ImageManager.instance.BigCardPack[data.Num - 1];
                break;
        }
        // 稀有度为4（即Lv5）特殊处理
        if (data.GetRarity() == 4)
        {
            Pic_Rarity.sprite = Rarity_Lv5;
        }
        else
        {
            Pic_Rarity.sprite = null;
        }
        // 设置奖励BG颜色
        Pic_Rarity.color = RarityColor[data.GetRarity()];
    }
}
