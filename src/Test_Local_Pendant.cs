/*
 * Preview screen for pendants. Start records the count and shows the pendant at Index. Previous
 * and Next wrap around, and a pendant can be chosen by ID. Each display refreshes the Pendant view
 * and reopens the detail popup at the pendant's position.
 */
using System;
using TMPro;
using UnityEngine;

public class Test_Local_Pendant : MonoBehaviour
{
    public Pendant Pendant;
    public int Index;
    public TMP_InputField InputField;
    public TextMeshProUGUI TMP_ID;
    private int PendantNum;

    void Start()
    {
        PendantNum = DataManager.instance._pendantCollection.Pendant.Count;
        SetPendant(DataManager.instance._pendantCollection.Pendant[Index]);

    }
    public void SetPendant(PendantInfo pendant)
    {
        TMP_ID.text = pendant.ID;
        Pendant.SetData(pendant);
        // The open detail panel is closed first, so the popup shown next belongs only to the new
        // pendant.
        PendantManager.instance.CloseDisplayPendantDetail();
        PendantManager.instance.DisplayPendantDetail(pendant, Pendant.transform.position, false);

    }

    public void Previous()
    {
        if (Index <= 0)
            Index = PendantNum - 1;
        else
            Index--;
        SetPendant(DataManager.instance._pendantCollection.Pendant[Index]);
    }

    public void Next()
    {
        // Index wraps around, and Previous from 0 goes to the last pendant.
        Index = (Index + 1) % PendantNum;
        SetPendant(DataManager.instance._pendantCollection.Pendant[Index]);
    }

    public void OnShowPendantClick()
    {
        PendantInfo disaster = DataManager.instance.GetPendantByID(InputField.text);

        // IndexOf gives -1 for an unknown ID, and the pendant view stays unchanged.
        Index = DataManager.instance._pendantCollection.Pendant.IndexOf(disaster);
        if (disaster != null)
        {
            SetPendant(disaster);
        }
    }


}
