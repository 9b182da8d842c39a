/*
 * Preview screen for plot scenes, chosen by index from Plots. Before a plot is activated, Reset
 * restores the shared scene state. Previous and Next wrap around the list, and a typed index is
 * checked against its bounds.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Test_Local_Plot : MonoBehaviour
{
    public int Index;
    public List<GameObject> Plots;
    public List<GameObject> ResetGO;
    public Transform Parent_Chats;
    public GameObject GO_Wa;
    public TMP_InputField InputField;
    public TextMeshProUGUI TMP_ID;
    public FrogController Frog;
    //-------------------------
    public void SetPlot(int index)
    {
        TMP_ID.text = index.ToString();
        Reset();
        Plots[index].SetActive(true);
    }

    public void Previous()
    {
        if (Index == 0)
            Index = Plots.Count-1;
        else
            Index--;
        SetPlot(Index);
    }

    public void Next()
    {
        Index = (Index + 1) % Plots.Count;
        SetPlot(Index);
    }

    public void OnShowClick()
    {
        // Only an integer between 0 and Plots.Count - 1 is accepted. Any other input is replaced
        // with a message in the input field.
        if (int.TryParse(InputField.text, out int index) && index >= 0 && index < Plots.Count)
        {
            Index = index;
            SetPlot(Index);
        }
        else
            InputField.text = "不存在该序号";
    }

    public void Reset()
    {
        GO_Wa.SetActive(true);
        Frog.SetEndPos();
        foreach (GameObject GO in ResetGO)
        {
            GO.SetActive(false);
        }

        // Unity defers Destroy to the end of the frame, so childCount stays the same during this
        // loop and every chat child is removed.
        for(int i= 0; i< Parent_Chats.childCount; i++)
        {
            Destroy(Parent_Chats.GetChild(i).gameObject);
        }
    }

}
