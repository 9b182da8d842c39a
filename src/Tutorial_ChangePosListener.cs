/*
 * Watches a placed land item for its first move to another cell: after Init records the start
 * coordinate, a mouse release on an interactable item whose coordinate differs starts the sell
 * sequence, and hasChanged limits that to once.
 */
using UnityEngine;

public class Tutorial_ChangePosListener : MonoBehaviour
{

    public Drag_LandItem drag_LandItem;
    public Vector2 lastCoordinate;
    public Tutorial_ChangePos Tutorial_ChangePos;
    private bool hasChanged = false;

    public void OnMouseUp()
    {
        if (!drag_LandItem.CanInteract()) return;

        if (lastCoordinate != (Vector2)drag_LandItem.Coordinate)
        {
            ChangeItem();

        }
    }

    public void Init(Tutorial_ChangePos changePos)
    {
        drag_LandItem = GetComponent<Drag_LandItem>();
        Tutorial_ChangePos = changePos;
        lastCoordinate = (Vector2)drag_LandItem.Coordinate;
    }


    public void ChangeItem()
    {
        if (hasChanged) return;

        hasChanged = true;

        Tutorial_ChangePos.BeginSellItem();
    }
}
