/*
 * Copies the assigned TextMeshPro text to the system clipboard on click, then logs it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_ClickToCopy : MonoBehaviour, IPointerClickHandler
{
    public TextMeshProUGUI TMP;
    public void OnPointerClick(PointerEventData eventData)
    {
        GUIUtility.systemCopyBuffer = TMP.text;
        Debug.Log("内容 " + TMP.text + " 已复制到剪贴板！");
    }
    
}
