/*
 * Runs the Init callback once when the hand card fires OnPlay, then unsubscribes; OnDestroy
 * removes the handler again in case the card was never played.
 */
using UnityEngine;
using UnityEngine.Events;

public class Tutorial_PlaceListener : MonoBehaviour
{
    public Drag_HandCard handcard;

    public UnityAction action;

    public void OnDestroy()
    {
        handcard.OnPlay -= OnPlaceHandler;
    }

    public void Init(UnityAction callback)
    {
        handcard = GetComponent<Drag_HandCard>();
        handcard.OnPlay += OnPlaceHandler;
        action = callback;
    }

    public void OnPlaceHandler()
    {
        action?.Invoke();
        handcard.OnPlay -= OnPlaceHandler;
    }
}
