/*
 * Shop item for a pendant pack. Hovering plays a sound and shows the shared detail panel for the
 * current guarantee level. Buying deducts the price through the base class, shows the price-up tip
 * and awards a pendant at that level. SetPrice, ChangePrice and SetLevel let outside code set the
 * price label, the pack's level and its picture.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Shop_Commodity_PendantPack : Shop_Commodity_MouseRotate
{
	[Tooltip("购买后需要关闭的物体")]
 	public GameObject[] PurchaseNeedDisactive;
    [Tooltip("生成器")]
    public Shop_Generate Generater;
    private bool IsPurchased;

    private int guaranteeLevel = 1;
    public Image Image_PendantPack;

    /// <summary>
    /// 涨价了的提示
    /// </summary>
    public GameObject PriceUpTip;

	[Header("音效")]
	private FMOD.Studio.EventInstance SFX_EnterORExit;
	private FMOD.Studio.EventInstance SFX_Purchase;
	public EventReference SFX_EnterORExitEventPath;
	public EventReference SFX_PurchaseEventPath;

	private void OnEnable ()
	{
		// FMOD instances are created once and kept across later enables.
		if (!SFX_EnterORExit.isValid())
			SFX_EnterORExit = RuntimeManager.CreateInstance(SFX_EnterORExitEventPath);
		if (!SFX_Purchase.isValid())
			SFX_Purchase = RuntimeManager.CreateInstance(SFX_PurchaseEventPath);

        for (int i = 0; i < PurchaseNeedDisactive.Length; i++)
        {
            PurchaseNeedDisactive[i].SetActive(true);
        }
        IsPurchased = false; 
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        SFX_EnterORExit.start();
        Shop_SharedItem.instance.DetailAppear(transform.position, BoxAwardType.PendantPack, guaranteeLevel);
        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        Shop_SharedItem.instance.DetailDisappear();
        base.OnPointerExit(eventData);
    }

    public override void Purchase()
    {
        if (IsPurchased)
            return;

        // The base purchase runs only when money covers Price; otherwise nothing happens,
        // including the award.
        if (GameFlowManager.instance.Money >= Price)
            base.Purchase();
        else return;

        //完成购买
        PriceUpTip.SetActive(true);//显示涨价了
        SFX_Purchase.start();
        AwardManager.instance.AwardPendant(guaranteeLevel);
    }

    public void SetPrice(int price)
    {
        Price = price;
        // Sprite 0 is drawn before the number; for example, a price of 40 shows as "<sprite=0>40".
        TMP_Price.text = "<sprite=0>" + Price.ToString();
        TMP_Price.color = Color.black;
        PriceUpTip.SetActive(false);
    }

    public void ChangePrice(int price)
    {
        // Adds a delta, so a negative value lowers the price; the tip and the text color are left
        // as they are.
        Price += price;
        TMP_Price.text = "<sprite=0>" + Price.ToString();
    }

    #region 修改图片
    public void SetLevel(int level, Sprite sprite)
    {
        guaranteeLevel = level;
        Image_PendantPack.sprite = sprite;
    }
    #endregion
}
