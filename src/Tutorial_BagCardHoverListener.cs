/*
 * Runs the callback given to Init the first time the pointer enters this UI object; hasHovered is
 * public, so clearing it re-arms the listener.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Tutorial_BagCardHoverListener : MonoBehaviour, IPointerEnterHandler
{
    public UnityAction action;
    public bool hasHovered = false; // 只触发一次

    public void Init(UnityAction callback)
    {
        action = callback;
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (hasHovered) return;

        hasHovered = true;

        // 鼠标悬浮逻辑
        action?.Invoke();
    }
}
