/*
 * Advances the tutorial when a hand card is played; SetPage must be called first to grab the
 * Drag_HandCard on this object, store the pages and subscribe to OnPlay.
 */
using DG.Tweening;
using UnityEngine;



public class Place_Listener_FlowerPlace : MonoBehaviour
{
    public Drag_HandCard handcard;
    public GameObject Page_Place;
    public GameObject Page_ChangePos;
    public GameObject Page_Bag;
    public Bag_Listener_Draw Btn_Bagdraw;


    void Awake()
    {
    }

    public void Destroy()
    {
        handcard.OnPlay -= OnPlaceHandler;
    }

    public void SetPage(GameObject page_Place, GameObject page_ChangePos, GameObject page_Bag, Bag_Listener_Draw bag_Listener_Draw)
    {
        handcard = GetComponent<Drag_HandCard>();

        Page_Bag = page_Bag;
        Page_Place = page_Place;
        Page_ChangePos = page_ChangePos;
        Btn_Bagdraw = bag_Listener_Draw;

        handcard.OnPlay += OnPlaceHandler;
    }

    public void OnPlaceHandler()
    {
        // The placement runs 0.3 seconds after play through DOTween, while the handler
        // unsubscribes at once, so one SetPage yields one placement.
        DOVirtual.DelayedCall(0.3f, () => { NewLandAndItem(); });
        handcard.OnPlay -= OnPlaceHandler;
    }

    public void NewLandAndItem()
    {
        LandManager.instance.GetLand(2, 4).Active();


        CardInfo cardInfo = DataManager.instance.GetCardByName("右边蘑菇");
        LandManager.instance.PlaceItem(new Vector2Int(2, 4), cardInfo);

        // The mushroom listener is added to the item just placed on land (2, 4) and given the same
        // pages and button, so dropping it can finish the next step.
        LandManager.instance.GetLand(2, 4).thisItem.gameObject.AddComponent<ChangePos_Listener_Mushroom>();
        LandManager.instance.GetLand(2, 4).thisItem.GetComponent<ChangePos_Listener_Mushroom>().Init(Page_ChangePos, Page_Bag, Btn_Bagdraw);

        Page_Place.SetActive(false);
        Page_ChangePos.SetActive(true);
    }
}
