/*
 * Toggles a GLOW_ON shader keyword on this object's Image while the pointer is over it. Start
 * gives the Image its own material copy, so the keyword change affects only this image and not
 * others sharing the original material.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Display_Hover_Glow : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Image Image;

    private Material material;

    private void Start()
    {
        Image = GetComponent<Image>();
        if (Image != null)
        {
            material = Instantiate(Image.material);
            Image.material = material;
        }
    }

    public void SetGlow(bool enable)
    {
        if (enable)
        {
            material.EnableKeyword("GLOW_ON");
        }
        else
        {
            material.DisableKeyword("GLOW_ON");
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SetGlow(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SetGlow(false);
    }
}
