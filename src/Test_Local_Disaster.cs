/*
 * Preview screen that steps through disasters and bosses, or jumps to one by ID. A disaster whose
 * Combo is "Boss" is displayed in the boss style. The count is read in Awake, and nothing is shown
 * until the first navigation.
 */
using TMPro;
using UnityEngine;

public class Test_Local_Disaster : MonoBehaviour
{
    public Display_Disaster DisplayDisaster;
    public GameObject GO_Disaster;
    public int Index;
    public TMP_InputField InputField;
    public TextMeshProUGUI TMP_ID;
    private int DisasterNum;

    void Awake()
    {
        DisasterNum = DataManager.instance._disasterCollection.Pendant.Count;
    }

    public void SetDisaster(PendantInfo Disaster)
    {
        TMP_ID.text = Disaster.ID;
        DisplayDisaster.DisplayDisaster(Disaster, Disaster.Combo == "Boss", 1, false);
    }

    public void Previous()
    {
        if (Index <= 0)
            Index = DisasterNum - 1;
        else
            Index--;
        SetDisaster(DataManager.instance._disasterCollection.Pendant[Index]);
    }

    public void Close()
    {
        GO_Disaster.SetActive(false);

    }

    public void Next()
    {
        Index = (Index + 1) % DisasterNum;
        SetDisaster(DataManager.instance._disasterCollection.Pendant[Index]);
    }

    public void OnShowPendantClick()
    {
        PendantInfo disaster = DataManager.instance.GetDisasterOrBossByID(InputField.text);

        // For an ID that is not in the disaster list, IndexOf yields -1 and nothing is displayed.
        Index = DataManager.instance._disasterCollection.Pendant.IndexOf(disaster);
        if (disaster != null)
        {
            SetDisaster(disaster);
        }
    }
}
