/*
 * Steps the tutorial forward each time the bag is clicked while the listener is active: every
 * click that reaches OnClick runs the step chosen by drawTimes and then increments it. The
 * properties read the tutorial units from TutorialManager on each access. The first step also
 * chains further listeners onto the drawn hand card and the item it places, so later steps start
 * from the player's own actions.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Tutorial_BagDrawListener : MonoBehaviour, IPointerClickHandler
{
    public int drawTimes = 0;
    public bool isActive = false;

    [Tooltip("教学-生长周期 需要附着到植物手牌上")]
    public RectTransform Tip_GrowPeriod;


    public Tutorial_Bag Tutorial_Bag
    {
        get { return TutorialManager.instance.Tutorial_Bag; }
    }
    public Tutorial_ChangePos Tutorial_ChangePos
    {
        get { return TutorialManager.instance.Tutorial_ChangePos; }
    }
    public Tutorial_TimeScale Tutorial_TimeScale
    {
        get { return TutorialManager.instance.Tutorial_TimeScale; }
    }
    public Tutorial_TimeExplode Tutorial_TimeExplode
    {
        get { return TutorialManager.instance.Tutorial_TimeExplode; }
    }


    public Tutorial_KPI Tutorial_KPI
    {
        get { return TutorialManager.instance.Tutorial_KPI; }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Invoke runs OnClick 0.1 seconds later in scaled time, so isActive is checked then, not
        // at the moment of the click.
        Invoke("OnClick", 0.1f);

    }

    public void OnClick()
    {
        if (!isActive)
        {
            return;
        }
        if (drawTimes == 0)
        {
            Tutorial_Bag.BeginPlaceItem();

            Drag_HandCard firstCard = CardManager.Instance.HandCards[0];
            // Reparenting keeps the world position, so anchoredPosition is set afterwards to place
            // the tip relative to the card's inner child.
            Tip_GrowPeriod.parent = firstCard.transform.GetChild(0).GetChild(0);
            Tip_GrowPeriod.anchoredPosition = new Vector2(322f, 32f);

            //去除内部的按钮
            Transform _fast = firstCard.transform.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "FastDiscard");

            _fast.GetChild(1).GetComponent<UnityEngine.UI.Button>().enabled = false;
            _fast.GetChild(2).GetComponent<UnityEngine.UI.Button>().enabled = false;

            firstCard.gameObject.AddComponent<Tutorial_PlaceListener>().Init(() =>
            {
                Tutorial_Bag.BeginBagEnd();

                Transform _fast1 = LandManager.instance.GetLand(2,3).thisItem.transform.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "FastDiscard");

                _fast1.GetChild(1).GetComponent<UnityEngine.UI.Button>().enabled = false;
                _fast1.GetChild(3).GetComponent<UnityEngine.UI.Button>().enabled = false;

                // This listener fires only once child 3 is enabled again, for example by
                // Tutorial_ActiveLand.ActiveFastSell.
                _fast1.GetChild(3).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
                {
                    Tutorial_ChangePos.BeginPlaceNewItem();
                });
            });
        }
        else if (drawTimes == 1)
        {
            Tutorial_TimeScale.BeginAddTimeLabel();

            //监听打出卡牌
            CardManager.Instance.HandCards[0].gameObject.AddComponent<Tutorial_PlayCard>().Init();
        }
        else if (drawTimes == 2)
        {
            Tutorial_TimeExplode.BeginTimeExplode();
         
        }
        else if (drawTimes == 3)
        {

            Tutorial_TimeExplode.BeginExplodePunish();

        }
        // Counts only active clicks; from 4 on no branch matches, so later clicks just raise the
        // count.
        drawTimes++;
    }

   

    public void SetActive(bool active)
    {
        isActive = active;
    }
}
