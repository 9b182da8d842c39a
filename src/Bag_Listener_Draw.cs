using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;
using Common;
using Manager;

/// <summary>
/// Tutorial steps tied to the bag click, picked by how many draws have already happened.
/// </summary>
public class Bag_Listener_Draw : MonoBehaviour, IPointerClickHandler
{
    private int drawTimes;
    public bool isActive;

    [Header("第一次抽牌")]
    public GameObject Page_Bag;
    public RectTransform Tip_TimeLabel;
    public GameObject Page_TimeScale;
    public GameObject Tip_Play;
    public GameObject Tip_Growth;
    public GameObject Page_EndRound;
    public Button Btn_EndRound;

    [Header("第二次抽牌")]
    public GameObject Tip_TimeExplode;
    public GameObject Tip_AutoDraw;

    [Header("第三次抽牌")]
    public GameObject Page_Health;
    public GameObject Page_TimeExplode;
    public UnityEngine.UI.Button Btn_Allplay;
    [Header("第四次抽牌")]
    public GameObject Page_KPI;
    public void OnPointerClick(PointerEventData eventData)
    {
        // The 0.1 second delay lets the draw finish first, so HandCards is filled when OnClick
        // runs.
        this.Invoke("OnClick", 0.1f);
    }
    public void OnClick()
    {
        if (isActive)
        {

        }
        else
        {
            return;
        }
        // First draw attaches the time label tip to the first hand card and blocks play for 1.5
        // seconds.
        if (drawTimes == 0)
        {
            CardManager.Instance.CannotPlayCard = 1;
            var temp = CardManager.Instance.HandCards[0];
            // The tip follows the card because it sits under the card's grandchild transform.
            this.Tip_TimeLabel.parent = temp.transform.GetChild(0).GetChild(0);
            Tip_TimeLabel.anchoredPosition = new Vector2(-150,105);
            this.Page_TimeScale.SetActive(true);
            Page_Bag.SetActive(false);
            Tip_Play.SetActive(true);
            DOVirtual.DelayedCall(1.5f, () =>
            {
                CardManager.Instance.CannotPlayCard = 0;
            });
            temp.gameObject.AddComponent<TimeScale_Listener_PlayCard>().SetPage(Tip_Growth,Page_EndRound,Page_TimeScale,Btn_EndRound, Tip_TimeLabel.gameObject);
            BagManager.Instance.IsInOtherUI = true;
            // isActive, not the component, gates later steps: a disabled component gets no clicks,
            // and the mushroom lesson turns isActive on again for the second draw.
            this.isActive = false;
        }
        else if (drawTimes == 1)
        {
            Tip_AutoDraw.SetActive(false);
            CardManager.Instance.CannotPlayCard = 1;
            Tip_TimeExplode.SetActive(true);
        }
        else if (drawTimes == 2)
        {
            Page_Health.SetActive(true);
            Page_TimeExplode.SetActive(false);
           
            Btn_Allplay.interactable=true;
        }
        // Counts only active clicks; counts of 3 or more change nothing.
        drawTimes++;
    }
}
