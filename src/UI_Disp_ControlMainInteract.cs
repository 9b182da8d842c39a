/*
 * Locks the chosen land, card, map and bag interaction while this object is enabled and unlocks it
 * on disable. For land, card and bag it records whether this component took the lock, and releases
 * only locks it took, so a lock already held elsewhere survives. The map flag is recomputed
 * outright each time.
 */
using UnityEngine;

public class UI_Disp_ControlMainInteract : MonoBehaviour
{
   

    public bool ControlLand;
    public bool ControlCard;
    public bool ControlMap;
    public bool ControlBag;
    private bool hasControlLand;
    private bool hasControlCard;
    private bool hasControlMap;
    private bool hasControlBag;
    void OnEnable()
    {
        // Claims are cleared before locking so a claim left from a previous enable cannot release
        // a lock this enable did not take.
        hasControlLand = false;
        hasControlCard = false;
        hasControlMap = false;
        hasControlBag = false;
        SetInteract(false);
    }
    private void OnDisable()
    {
        SetInteract(true);
    }

    private void SetInteract(bool interact)
    {
        if (ControlLand)
        {
            if (!interact&&!LandManager.instance.CannotInteract)
            {
                LandManager.instance.CannotInteract = !interact;
                hasControlLand = true;
            }


            else if (interact&&hasControlLand)
            {
                LandManager.instance.CannotInteract = !interact;
            }
        }

        if (ControlCard)
        {
            if (!interact&&CardManager.Instance.CanInteract)
            {
                CardManager.Instance.CanInteract = interact;
                hasControlCard = true;
            }
            else if (interact&&hasControlCard)
            {
                CardManager.Instance.CanInteract = interact;
            }
        }
        if (ControlMap)
        {
            // On enable this forces MapCanInteract false; on disable it becomes true only when
            // isForSee is false.
            MapManager.instance.MapCanInteract = interact&&!MapManager.instance.isForSee;
        }
        if (ControlBag)
        {
            if (!interact&&!BagManager.Instance.IsInOtherUI)
            {
                BagManager.Instance.IsInOtherUI = !interact;
                hasControlBag = true;
            }
            else if (interact&&hasControlBag)
            {
                BagManager.Instance.IsInOtherUI = !interact;
            }
        }
    }
}
