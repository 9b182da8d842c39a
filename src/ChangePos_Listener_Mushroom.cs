/*
 * Turns a drop of the placed mushroom into the next tutorial step. On mouse release, the attached
 * Drag_LandItem must allow interaction and the mouse must be over another occupied land or another
 * item. If so, it hides the position-change page, shows the bag page, adds a named card to the bag
 * and sets the bag draw button active. Init must run first, since it wires the pages, the button
 * and the Drag_LandItem on this same object.
 */
using UnityEngine;

public class ChangePos_Listener_Mushroom : MonoBehaviour
{
    public Bag_Listener_Draw Btn_Bagdraw;
    public Drag_LandItem drag_LandItem;

    public GameObject Page_ChangePos;
    public GameObject Page_Bag;

    public void Init(GameObject page_ChangePos, GameObject page_Bag, Bag_Listener_Draw bag_Listener_Draw)
    {
        Page_Bag = page_Bag;
        Page_ChangePos = page_ChangePos;
        Btn_Bagdraw = bag_Listener_Draw;
        drag_LandItem = GetComponent<Drag_LandItem>();
    }
    /// <summary>
    /// Makes ChangeItem run its body at most once, so repeated drops add only one card.
    /// </summary>
    bool hasChanged = false;
    public void OnMouseUp()
    {
        if (drag_LandItem.CanInteract() == false)
        {
            return;
        }

        RaycastHit2D raycastHit = Physics2D.Raycast(Common.CommonFunc.GetMousePos(), Vector2.zero);
        if (raycastHit.collider != null)
        {
            if (raycastHit.collider.CompareTag("Land"))
            {
                var nowLand = raycastHit.collider.GetComponent<Land>();
                if (raycastHit.collider.GetComponent<Land>().IsEmpty)
                {
                    return;
                }
                else
                {
                    if(nowLand.thisItem == drag_LandItem)
                    {
                        return;
                    }

                    ChangeItem();
                }
            }
            else if (raycastHit.collider.CompareTag("Item"))
            {
                if(raycastHit.collider.GetComponent<Drag_LandItem>() == drag_LandItem)
                {
                    return;
                }
                ChangeItem();
            }
        }
    }

    public void ChangeItem()
    {
        if(hasChanged == true)
        {
            return;
        }
        hasChanged = true;
        Page_ChangePos.SetActive(false);
        Page_Bag.SetActive(true);
        BagManager.Instance.AddCard(DataManager.instance.GetCardByName("丰收时刻"));
        Btn_Bagdraw.isActive = true;
    }
    
}
