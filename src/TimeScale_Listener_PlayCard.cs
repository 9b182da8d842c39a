/*
 * Waits for a hand card to be played during the time-scale step. It then shows the growth tip and
 * end-round page, enables the end-round button, hides the time-scale page and both time labels,
 * restores the normal cursor and removes itself.
 */
using UnityEngine;
using UnityEngine.UI;


public class TimeScale_Listener_PlayCard : MonoBehaviour
{
    public Drag_HandCard handcard;

    public GameObject Tip_Growth;
    public GameObject Page_EndRound;
    public GameObject Page_TimeScale;
    public Button Btn_EndRound;

    public GameObject Tip_TimeLabel;
    private GameObject Page_TimeLabel;
    void Awake()
    {
    }

    public void Destroy()
    {
        handcard.OnPlay -= OnPlayHandler;
    }

    public void SetPage(GameObject tip_growth, GameObject page_endround, GameObject page_timescale, Button btn_endround,GameObject tip_timelabel)
    {
        Tip_Growth = tip_growth;
        Tip_TimeLabel = tip_timelabel;
        Page_EndRound = page_endround;
        Page_TimeScale = page_timescale;
        Btn_EndRound = btn_endround;

        // Fixed child path: the card hierarchy must have these children or GetChild throws.
        Page_TimeLabel = transform.GetChild(0).GetChild(0).GetChild(2).gameObject;

        handcard = GetComponent<Drag_HandCard>();
        handcard.OnPlay += OnPlayHandler;
    }
    public void OnPlayHandler()
    {
        Tip_Growth.SetActive(true);
        Page_EndRound.SetActive(true);
        Btn_EndRound.interactable = true;
        Page_TimeScale.SetActive(false);
        Page_TimeLabel.SetActive(false);
        Tip_TimeLabel.SetActive(false);
        ImageManager.instance.SetCursor(CursorType.Normal);

        handcard.OnPlay -= OnPlayHandler;
        // With an argument this resolves to Object.Destroy, not the parameterless Destroy above,
        // so the component itself is removed.
        Destroy(this);
    }



}
