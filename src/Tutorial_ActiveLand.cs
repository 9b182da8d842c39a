/*
 * Sets up one grid cell for the tutorial: x and y pick the land through LandManager, and Name
 * picks the card placed there. The FastDiscard methods reach into the item on that land and toggle
 * single child buttons, so they need an item already placed on the cell.
 */
using System.Linq;
using UnityEngine;

public class Tutorial_ActiveLand:MonoBehaviour
{
    public int x;
    public int y;

    public string Name;
    public void ActiveLand()
    {
        LandManager.instance.GetLand(x, y).Active();
    }

    public void PlaceLand()
    {
        CardInfo _card = DataManager.instance.GetCardByName(Name, false);
        LandManager.instance.PlaceItem(new Vector2Int(x,y),_card,true);
    }

    public void PlaceAndListenChangePos(Tutorial_ChangePos tutorial_changePos)
    {
        CardInfo _card = DataManager.instance.GetCardByName(Name, false);
        LandManager.instance.PlaceItem(new Vector2Int(x,y),_card,true);
        // Read after PlaceItem, so it needs the item just placed; the listener's Init looks for a
        // Drag_LandItem on this same object.
        Transform _item = LandManager.instance.GetLand(x, y).thisItem.transform;
        Tutorial_ChangePosListener changePosListener = _item.gameObject.AddComponent<Tutorial_ChangePosListener>();

        // 获取内部 FastDiscard
        Transform _fast = _item.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "FastDiscard");

        // Disabling the Button component, not its GameObject, keeps the child visible but
        // unclickable; indexes 1 and 3 rely on the child order under FastDiscard.
        _fast.GetChild(1).GetComponent<UnityEngine.UI.Button>().enabled = false;
        _fast.GetChild(3).GetComponent<UnityEngine.UI.Button>().enabled = false;
        changePosListener.Init(tutorial_changePos);
    }

    public void CloseFastDiscardFalse()
    {
        Transform myTransform = LandManager.instance.GetLand(x, y).thisItem.transform;
        // 获取内部 FastDiscard
        Transform _fast = myTransform.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "FastDiscard");
        
        _fast.GetChild(1).GetComponent<UnityEngine.UI.Button>().enabled = false;
        _fast.GetChild(3).GetComponent<UnityEngine.UI.Button>().enabled = false;
    }

    public void ActiveFastSell()
    {
        Transform myTransform = LandManager.instance.GetLand(x, y).thisItem.transform;
        // 获取内部 FastDiscard
        Transform _fast = myTransform.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "FastDiscard");
        _fast.GetChild(3).GetComponent<UnityEngine.UI.Button>().enabled = true;
    }
}
