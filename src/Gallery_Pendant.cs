using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
/// <summary>
/// Gallery cell for one pendant; same lock and encounter rules as Gallery_Item.
/// </summary>
public class Gallery_Pendant : Gallery_Unit
{
    public PendantInfo thisPendantInfo;

    public Image Image_Pic;
    public TextMeshProUGUI TMP_Name;
    public Image Image_NameRarity;
    public GameObject GO_Lock;


    [Header("引用")]
    public Transform Transform_DetailPivot;
    [Header("引用")]
    public Transform Transform_DetailPivotLeft;


    bool hasEncounter;
    bool hasLocked;

    bool needDetail => hasEncounter && !hasLocked;



    public override void SetData(GalleryDisplayBaseHandler parentPool, PendantInfo pendant)
    {
        GetComponent<Display_UI_Hover_RefreshCamera>().camera = GalleryManager.instance.Camera;
        base.SetData(parentPool);
        thisPendantInfo = pendant;
        HandleEncounterOrLock();
        UpdateView();
    }

    public void HandleEncounterOrLock()
    {
        hasLocked = GalleryManager.instance.IsLock(thisPendantInfo.ID);
        if (hasLocked)
        {
            // The shared PendantInfo object is left untouched; UpdateView shows "???" for the name.
            Image_Pic.color = Color.black;
            GO_Lock.SetActive(true);
            // needDetail is false while hasLocked is set, so a locked pendant opens no detail panel.
            return;
        }

        GO_Lock.SetActive(false);
        hasEncounter = GalleryManager.instance.IsEncountered(thisPendantInfo.ID);
        // Unseen pendants are dimmed grey; locked ones are black with the lock icon.
        Image_Pic.color = hasEncounter ? Color.white : new Color(0.3372549f, 0.3372549f, 0.3372549f);

    }

    public void UpdateView()
    {

        Sprite sprite = AddressableAssetManager.instance.GetPic(thisPendantInfo.ID);
        TMP_Name.text = needDetail ? thisPendantInfo.Name : "???";
        Image_Pic.sprite = sprite;
        Image_Pic.SetNativeSize();

        // Level 1 maps to Colors_Name[0]; a level of 0 or above the array length would throw.
        Image_NameRarity.color = GalleryManager.instance.Colors_Name[thisPendantInfo.Level - 1];

    }

    public override int GetParameter(string name)
    {
        if (name == "Level")
        {
            return thisPendantInfo.Level;
        }
        // Only Level is supported; every other key returns 0.
        return 0;
    }

    public override string GetParameterString(string name)
    {
        if (name == "ID")
        {
            return thisPendantInfo.ID;
        }
        return "";
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (!needDetail)
        {
            return;
        }
        GalleryManager.instance.DetailPage_Pendant_Appear(thisPendantInfo, Transform_DetailPivot, Transform_DetailPivotLeft);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!needDetail)
        {
            return;
        }
        GalleryManager.instance.DetailPage_Pendant_Disappear();
    }

}
