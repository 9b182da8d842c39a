/*
 * Shop item for a scratch card that can be bought once per enable. A successful purchase hides the
 * listed objects, and the next OnEnable shows them again and allows buying.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Shop_Commodity_ScratchCard : Shop_Commodity_MouseRotate
{
 	public GameObject[] PurchaseNeedDisactive;
    private bool IsPurchased ;

    private void OnEnable()
    {
        for (int i = 0; i < PurchaseNeedDisactive.Length; i++)
        {
            PurchaseNeedDisactive[i].SetActive(true);
        }
        IsPurchased = false; 
    }

    public override void Purchase()
    {
        if (IsPurchased)
            return;

        // Money is checked here before the base purchase runs.
        if (GameFlowManager.instance.Money >= Price)
            base.Purchase();
        else return;

        //完成购买
        IsPurchased = true;
        //关闭显示
        for (int i = 0; i < PurchaseNeedDisactive.Length; i++)
        {
            PurchaseNeedDisactive[i].SetActive(false);
        }
    }
}
