/*
 * A one-time shop item: enabling resets it and shows the PurchaseNeedDisactive objects, and a
 * successful purchase hides them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Shop_Commodity_BingoCard : Shop_Commodity_MouseRotate
{
    public GameObject[] PurchaseNeedDisactive;
    private bool IsPurchased;

    private void OnEnable()
    {
        foreach (GameObject go in PurchaseNeedDisactive)
        {
            go.SetActive(true);
        }

        IsPurchased = false;
    }

    public override void Purchase()
    {
        // Short money returns quietly, so the cannot-afford reaction in the base Purchase is not
        // shown for this item.
        if (IsPurchased || GameFlowManager.instance.Money < Price) return;
        
        base.Purchase();
        IsPurchased = true;
        foreach (GameObject go in PurchaseNeedDisactive)
        {
            go.SetActive(false);
        }
    }
    
}
