using UnityEngine;

/// <summary>
/// Puts PackSprite on the pack slot of the award pack's skeleton (CardPack.SlotChanger), so one
/// pack animation shows the art of each guarantee level; the slot change itself is SpineSlotChange's.
/// </summary>
public class Award_ChangeSpineSlot : SpineSlotChange
{
    public Sprite PackSprite
    {
        get { return NewSprite; }
        set { NewSprite = value; }
    }
}
