/*
 * Shows the input binding for actionName in a label. It refreshes that text and shows or hides the
 * label by alpha whenever InputManager raises its shortcut display event.
 */
using UnityEngine;
using TMPro;


public class Display_Shortcut:MonoBehaviour
{
    public string actionName = "";
    public TextMeshProUGUI TMP;
    public CanvasGroup canvasGroup;


    private void Start()
    {
        TMP.text = InputManager.Instance.GetBindingDisplay(actionName);
        InputManager.Instance.AddShowShortListener(UpdateView);
    }
    private void OnDestroy()
    {
        // Unsubscribes so the manager stops calling UpdateView on a destroyed label.
        InputManager.Instance.RemoveShowShortListener(UpdateView);
    }
    public void UpdateView(bool active)
    {
        TMP.text = InputManager.Instance.GetBindingDisplay(actionName);
        canvasGroup.alpha = active ? 1 : 0;
    }
    
    
}
