/*
 * Drives one start-of-run effect card. SetData receives an effect record and its
 * BeginEffectDisplay owner, prepares the card, and paints it as locked (grey, unlock panel shown)
 * or unlocked (green, or yellow when chosen). ToggleChosen reports each choice to the owner, which
 * unchecks the previously chosen card. HandleUnlock spends stars to unlock a locked card. Both
 * paths check the owner's CanInteract and then ask the owner to re-render its camera through
 * UpdateCamera.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NaughtyAttributes;
using FMODUnity;

public class BeginEffect : MonoBehaviour, IPointerEnterHandler
{
    public Class_BeginEffect EffectData;
    public BeginEffectDisplay ParentDisplay;

    [Header("前端显示")]
    public TextMeshProUGUI TMP_EffectDescription;
    public Image Image_TMPFrame;
    public GameObject GO_CheckMark;
    public Image Image_CheckFrame;
    public Material Mat_CheckFrame; //浅蓝框
    public GameObject GO_Choose;
    public GameObject GO_Unlock;
    public TextMeshProUGUI TMP_Unlock;
    [Header("数据设置")]
    public Color Color_TMPFrame_Green;
    public Color Color_TMPFrame_Yellow;
    public Color Color_TMPFrame_Grey;
    public Color Color_TMP_Green;
    public Color Color_TMP_Yellow;
    public Color Color_TMP_Grey;
    [Header("交互GO")]
    public List<Display_UI_Hover_RefreshCamera> HoverGos;
    public Display_UI_Hover_RefreshCamera UnlockHover;
    [Header("音效")]
    public StudioEventEmitter SFX_Hover;
    public StudioEventEmitter SFX_Choose;
    public StudioEventEmitter SFX_Unlock;

    public bool isChosen = false;

    #region 基础

    //Start执行过早，不传引用情况下只能手动调用
    void Init()
    {
        // Copies the check frame's material and keeps the copy in Mat_CheckFrame, so
        // UpdateChosenDisplay can switch this one card between the copy and no material without
        // touching the shared asset.
        Mat_CheckFrame = new Material(Image_CheckFrame.material);
        Image_CheckFrame.material = Mat_CheckFrame;

        foreach (var gos in HoverGos)
        {
            // Every hover component is pointed at the owner's BagEffectCamera, so ParentDisplay
            // must be set before Init runs.
            gos.camera = ParentDisplay.BagEffectCamera;
        }
    }
    /// <summary>
    /// 外部调用
    /// </summary>
    public void SetData(Class_BeginEffect data, BeginEffectDisplay parent)
    {
        EffectData = data;
        ParentDisplay = parent;

        // Init must come after ParentDisplay is assigned, because it reads BagEffectCamera.
        // UpdateView also reads str_UnlockByStar from the owner.
        Init();
        UpdateView();
    }

    [Button]
    public void UpdateView()
    {
        TMP_EffectDescription.text = EffectData.EffectDescription;
        foreach (var gos in HoverGos)
        {
            // Hover components work only on unlocked cards, and UnlockHover works only on locked
            // ones, so at any time just one of the two sets is active.
            gos.enabled = EffectData.isUnLocked;
        }
        UnlockHover.enabled = !EffectData.isUnLocked;
        if (EffectData.isUnLocked)
        {
            Image_TMPFrame.color = Color_TMPFrame_Green;
            TMP_EffectDescription.color = Color_TMP_Green;
            GO_Choose.SetActive(true);
            GO_Unlock.SetActive(false);

            // Sets green first, then lets UpdateChosenDisplay override it with yellow if the card
            // is chosen.
            UpdateChosenDisplay();
        }
        else
        {
            Image_TMPFrame.color = Color_TMPFrame_Grey;
            TMP_EffectDescription.color = Color_TMP_Grey;
            GO_Choose.SetActive(false);
            GO_Unlock.SetActive(true);
        }

        //解锁状态
        if (EffectData.UnlockByStar)
        {
            // Fills the "{0}" slot of the localized template with the star cost. For example,
            // StarCount 5 turns "{0}" into "5". The text is written even when unlocked, but
            // GO_Unlock is hidden then.
            TMP_Unlock.text = ParentDisplay.str_UnlockByStar.Replace("{0}", EffectData.StarCount.ToString());
        }
        else
        {
            // For effects not unlocked by stars, this shows the condition text that the owner's
            // GetLocalization loaded under the key ID + "-Unlock".
            TMP_Unlock.text = EffectData.UnlockCondition;
        }
    }

    public void UpdateChosenDisplay()
    {
        GO_CheckMark.SetActive(isChosen);
        if (isChosen)
        {
            // When chosen, the card gets its private material copy. When not chosen, the material
            // is cleared to null, which falls back to the Image's default UI material.
            Image_CheckFrame.material = Mat_CheckFrame;
            Image_TMPFrame.color = Color_TMPFrame_Yellow;
            TMP_EffectDescription.color = Color_TMP_Yellow;
        }
        else
        {
            Image_CheckFrame.material = null;
            Image_TMPFrame.color = Color_TMPFrame_Green;
            TMP_EffectDescription.color = Color_TMP_Green;
        }

    }
    #endregion

    [Button]
    public void ToggleChosen(bool ignoreInteract = false)
    {
        // The && binds before ||, so this returns if there is no owner, or if ignoreInteract is
        // false and the owner is not interactive. DisplayBeginEffect passes true to restore the
        // saved choice while CanInteract is still false during startup.
        if (ParentDisplay == null || !ignoreInteract && !ParentDisplay.CanInteract) return;

        if (!EffectData.isUnLocked) return;
        SFX_Choose.Play();
        isChosen = !isChosen;
        // The owner unchecks the previous card, records or clears the current ID, and saves. This
        // card then redraws itself and the camera refreshes.
        ParentDisplay.ChooseEffect(EffectData.ID, isChosen, this);
        UpdateChosenDisplay();
        ParentDisplay.UpdateCamera();
    }
    #region 解锁相关

    public void HandleUnlock()
    {
        if (ParentDisplay == null || !ParentDisplay.CanInteract) return;
        
        if (EffectData.isUnLocked) return;
        if (!EffectData.UnlockByStar) return;//暂时只有星星可以解锁
        // The sound plays before the star check, so it is heard even when TrySubStarCount fails
        // and nothing unlocks.
        SFX_Unlock.Play();
        if (GameManager.instance.TrySubStarCount(EffectData.StarCount))
        {
            // Writes the unlock flag only after stars were subtracted. UpdateView then re-reads
            // the record, and Save persists the owner's data list.
            EffectData.UnLocked = 1;

            UpdateView();
            ParentDisplay.Save();
            ParentDisplay.UpdateCamera();
        }
    }
    #endregion

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Plays on any hover, whether the card is locked or unlocked and whether or not the owner
        // is interactive.
        SFX_Hover.Play();
    }
}
