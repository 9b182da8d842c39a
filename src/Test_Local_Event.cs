/*
 * Preview screen for map events. It opens EventPage, shows the event at Index or the event with a
 * typed ID, and steps through them with wrap-around. Close hides both the page and the event
 * screen. The event count is read once in Start.
 */
using TMPro;
using UnityEngine;

public class Test_Local_Event : MonoBehaviour
{
    public GameObject EventPage;
    public GameObject EventScreen;
    public int Index;
    public TMP_InputField InputField;
    public TextMeshProUGUI TMP_ID;
    private int eventNum;

    void Start()
    {
        eventNum = DataManager.instance._MapEvents.Count;
    }

    public void SetEvent(Class_MapEvent mapEvent)
    {
        TMP_ID.text = mapEvent.ID;
        // The second argument is true only when the event ID contains no '-'.
        MapManager.instance.UpdateEventPage(mapEvent, !mapEvent.ID.Contains("-"), false);
    }

    public void Previous()
    {
        EventPage.SetActive(true);
        if (Index <= 0)
            Index = eventNum - 1;
        else
            Index--;
        SetEvent(DataManager.instance._MapEvents[Index]);
    }

    public void Next()
    {
        EventPage.SetActive(true);
        // Index wraps around. With 3 events, Next from 2 returns to 0.
        Index = (Index + 1) % eventNum;
        SetEvent(DataManager.instance._MapEvents[Index]);
    }

    public void OnShowEventClick()
    {
        EventPage.SetActive(true);
        Class_MapEvent mapEvent = DataManager.instance.GetMapEventByID(InputField.text, false);

        // For an ID that is not found, Index becomes -1 and no event is shown. The page is already
        // active at that point.
        Index = DataManager.instance._MapEvents.IndexOf(mapEvent);
        if (mapEvent != null)
        {
            SetEvent(mapEvent);
        }
    }

    public void Close()
    {
        EventPage.SetActive(false);
        EventScreen.SetActive(false);

    }
}
