/*
 * A confirm button moves the conclusion screen on to the shop: a click calls ConfirmToShop and
 * plays a sound, and hovering plays a sound. SetInteract toggles clickability and turns the
 * background gray while it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FMODUnity;

public class Btn_ConfirmToShop : Display_Btn_ScaleAppear, IPointerEnterHandler
{
    public StudioEventEmitter SFX_Enter;
    public StudioEventEmitter SFX_Click;
    public Disp_Conclusion Conclusion;

    [Header("不可交互时应该变灰的物件")]
    public Image BG;
    public Material Mat_Gray;
    public override void Start()
    {
        base.Start();
        button.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        if (!button.interactable)
            return;
        Conclusion.ConfirmToShop();
        SFX_Click.Play();
    }

    public void SetInteract(bool active)
    {
        button.interactable = active;
        // Null restores the Image's default material.
        BG.material = active ? null : Mat_Gray;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!button.interactable)
            return;
        SFX_Enter.Play();
    }
}
