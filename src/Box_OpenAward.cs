using UnityEngine;

/// <summary>
/// One slot of the box-opening reel (Box_OpenDisplay.AwardList): keeps the award it is handed in Data, which
/// Box_OpenDisplay pays out for the slot the reel stops on, and shows it through the slot's Box_Award.
/// </summary>
[RequireComponent(typeof(Box_Award))]
public class Box_OpenAward : MonoBehaviour
{
    public BoxAward Data;

    public void SetData(BoxAward award)
    {
        Data = award;
        GetComponent<Box_Award>().SetDisplayByData(award);
    }
}
