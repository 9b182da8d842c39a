/*
 * Starts Tutorial_Play.BeginAutoDerivative on the first click after SetActive; hasTrigger then
 * blocks every later click, and nothing here turns isActive back off.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Tutorial_Btn_AllPlay : MonoBehaviour,IPointerClickHandler
{
    bool isActive = false;

    public bool hasTrigger = false;

    public void SetActive()
    {
        isActive = true;
    }
    public void OnPointerClick(PointerEventData eventData)
    {
     if (hasTrigger)
            return;
        if (!isActive)
            return;

        hasTrigger = true;

        TutorialManager.instance.Tutorial_Play.BeginAutoDerivative();
        
    }
}
