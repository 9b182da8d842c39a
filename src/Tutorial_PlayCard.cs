/*
 * When the hand card it is added to fires OnPlay, starts the Play unit's harvest sequence, resets
 * the cursor, unsubscribes and removes this component.
 */
using UnityEngine;

public class Tutorial_PlayCard : MonoBehaviour
{
    public Drag_HandCard handcard;

    
    public void Init()
    {
            handcard = GetComponent<Drag_HandCard>();
            handcard.OnPlay += OnPlayHandler;
    }

    public void OnPlayHandler()
    {
        TutorialManager.instance.Tutorial_Play.BeginHarvestAndAllPlay();

        ImageManager.instance.SetCursor(CursorType.Normal);
      
        
        handcard.OnPlay -= OnPlayHandler;
        Destroy(this);
    }
}
