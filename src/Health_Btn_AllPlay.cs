/*
 * Acts on the first click only: it zeroes CardManager's CannotPlayCard, swaps the health tip for
 * the end-round tip and enables the end-round button, and times blocks every later click.
 */
using UnityEngine;
using UnityEngine.UI;

public class Health_Btn_AllPlay : MonoBehaviour
{
    public GameObject Tip_HealthSub;
    public GameObject Tip_EndRound;
    public Button Btn_EndRound;
    private int times = 0;
    void Start()
    {

    }

    public void OnClick()
    {
        if (times != 0)
        {
            return;
        }
        times++;
        Debug.Log("Set");
        CardManager.Instance.CannotPlayCard = 0;
        Tip_HealthSub.SetActive(false);
        Tip_EndRound.SetActive(true);
        Btn_EndRound.interactable = true;
    }




}
