using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Gallery cell for one card; locked or unseen cards show "???" and open no detail panel.
/// </summary>
public class Gallery_Item : Gallery_Unit
{
    public CardInfo thisCardInfo;

    public Image Image_Pic;
    public RectTransform Shadow;
    public TextMeshProUGUI TMP_Name;
    public Image Image_NameRarity;

    public GameObject GO_Lock;

    [Header("引用")]
    public Transform Transform_DetailPivot;
    [Header("引用")]
    public Transform Transform_DetailPivotLeft;

    public GameObject GO_PlantInfo;
    public TextMeshProUGUI TMP_GrowPeriod;
    public TextMeshProUGUI TMP_HarvestIncome;


    bool hasEncounter;
    bool hasLocked;

    [Header("动画 引用")]
    public Transform Land;
    public Transform Item;

    bool needDetail => hasEncounter && !hasLocked;

    public override void SetData(GalleryDisplayBaseHandler parentPool, CardInfo card)
    {
        GetComponent<Display_UI_Hover_RefreshCamera>().camera = GalleryManager.instance.Camera;
        base.SetData(parentPool);
        thisCardInfo = card;
        HandleEncounterOrLock();
        UpdateView();
    }

    public void HandleEncounterOrLock()
    {
        hasLocked = GalleryManager.instance.IsLock(thisCardInfo.ID);
        if (hasLocked)
        {
            // The shared CardInfo object is left untouched; UpdateView shows "???" for the name.
            Image_Pic.color = Color.black;
            GO_Lock.SetActive(true);
            // needDetail is false while hasLocked is set, so a locked card never opens details.
            return;
        }

        // A pooled cell may have shown a locked card before.
        GO_Lock.SetActive(false);
        hasEncounter = GalleryManager.instance.IsEncountered(thisCardInfo.ID);
        // Unseen cards are tinted grey rather than blacked out like locked ones.
        Image_Pic.color = hasEncounter ? Color.white : new Color(0.3372549f, 0.3372549f, 0.3372549f);
    }

    public void UpdateView()
    {
        Sprite sprite = AddressableAssetManager.instance.GetPic(thisCardInfo.ID);
        TMP_Name.text = needDetail ? thisCardInfo.Name : "???";
        Image_Pic.sprite = sprite;
        Image_Pic.SetNativeSize();
        // The shadow is 10 wider than the picture's native width, e.g. 150 → 160.
        Shadow.sizeDelta = new Vector2(Image_Pic.GetComponent<RectTransform>().sizeDelta.x + 10, Shadow.sizeDelta.y);

        // Level is 1-based: level 1 uses Colors_Name[0], so Level must be between 1 and
        // Colors_Name.Length.
        Image_NameRarity.color = GalleryManager.instance.Colors_Name[thisCardInfo.Level - 1];

        if (thisCardInfo.Type == "Plant")
        {
            TMP_GrowPeriod.text = thisCardInfo.GrowPeriod.ToString();
            TMP_HarvestIncome.text = thisCardInfo.HarvestIncome.ToString();
        }
    }

    public override int GetParameter(string name)
    {
        switch (name)
        {
            case "Level":
                return thisCardInfo.Level;
            case "TimeLabel":
                return thisCardInfo.TimeLabel;
            case "GrowPeriod":
                return thisCardInfo.GrowPeriod;
            default:
                // Unknown keys return 0, so sorting on them falls through to the ID tiebreak.
                return 0;
        }
    }

    public override string GetParameterString(string name)
    {
        if (name == "ID")
        {
            return thisCardInfo.ID;
        }
        // Any key but ID returns an empty string, so all units compare equal on it.
        return "";
    }

    public override void AniInit()
    {

    }

    public override void ScaleAppear()
    {
    }

    public override void UnitAppear()
    {
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (!needDetail)
        {
            return;
        }
        // The plant info panel is shown only for Plant cards, and only when details are allowed.
        GalleryManager.instance.DetailPage_Item_Appear(thisCardInfo, Transform_DetailPivot, Transform_DetailPivotLeft);
        if (thisCardInfo.Type == "Plant")
        {
            GO_PlantInfo.SetActive(true);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!needDetail)
        {
            return;
        }
        GalleryManager.instance.DetailPage_Item_Disappear();
        if (thisCardInfo.Type == "Plant")
        {
            GO_PlantInfo.SetActive(false);
        }
    }
}
