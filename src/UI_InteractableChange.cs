/*
 * Switches one UI control's interactable state and mirrors it in the visuals around it. Type picks
 * which of the button, toggle or dropdown fields is used. When value is true, ActiveObj objects
 * are shown and DisactiveObj objects hidden, and the reverse when it is false; the canvas group
 * alpha switches between ActiveAlpha and DisactiveAlpha.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NaughtyAttributes;
using Manager;

public class UI_InteractableChange : MonoBehaviour
{
    public UIInteractType Type;
    [ShowIf("Type", UIInteractType.Button)]
    public Button button;
    [ShowIf("Type", UIInteractType.Toggle)]
    public Toggle toggle;
    [ShowIf("Type", UIInteractType.Dropdown)]
    public TMP_Dropdown dropdown;

    public GameObject[] ActiveObj;
    public GameObject[] DisactiveObj;
    public CanvasGroup canvasGroup;
    public float ActiveAlpha;
    public float DisactiveAlpha;
    public void ChangeInteractable(bool value)
    {
        // Only the field matching Type is touched, so the other two may be left unassigned.
        switch (Type)
        {
            case UIInteractType.Button:
                button.interactable = value;
                break;
            
            case UIInteractType.Toggle:
                toggle.interactable = value;
                break;
            
            case UIInteractType.Dropdown:
                dropdown.interactable = value;
                break;

            // Any other Type value still updates the objects and alpha below.
            default:
                break;
        }

        foreach (var item in ActiveObj)
        {
            item.SetActive(value);
        }
        foreach (var item in DisactiveObj)
        {
            item.SetActive(!value);
        }
        canvasGroup.alpha = value ? ActiveAlpha : DisactiveAlpha;
    }
}
