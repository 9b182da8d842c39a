/*
 * Shows the detail panel for a land-item card. UpdateView fills in the name, effect, level-based
 * name background and type badge, then sizes the background to the effect text. It can also
 * rebuild one Disp_Entry per entry ID and load a sub card when TemplateEffectDescription names
 * one. ChangeAlpha fades the panel through one DOTween tween, raising or lowering the parent
 * canvas's sorting order and showing or hiding the sub card as it goes. The sub card's x position
 * depends on whether any entries are currently built.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 用于显示地块物品详情页的显示
/// </summary>
public class Disp_LandItem_DetailPage : MonoBehaviour
{
    private CanvasGroup canvasGroup;
    Tweener DetailPageaAlpha;

    [Header("Detail")] public TextMeshProUGUI TMP_Detail_Name;
    public TextMeshProUGUI TMP_Detail_Effect;
    public RectTransform BG;
    public Disp_Card SubCard;
    public bool haveSubCard;
    public Image Image_NameBG;
    public TextMeshProUGUI TMP_Detail_Type;
    public Image Image_TypeBG;

    [Header("Entry")] public Transform EntryParent;
    public Disp_Entry Prefab_Entry;
    private List<Disp_Entry> Disp_Entries;

    public float SubCardPos_NoEntry = 151;
    public float SubCardPos_HasEntry = 373;

    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    int originOrder;

    /// <summary>
    /// Showing sets the sorting order to 10 + originOrder, and hiding sets 2 + originOrder and then
    /// 1 + originOrder once the fade-out completes. With originOrder 3, that is 13 on show and 5
    /// then 4 on hide. The previous tween is killed first, so its completion callback cannot lower
    /// the order after a later show.
    /// </summary>
    public void ChangeAlpha(float goalAlpha, float duration, Canvas ParentCanvas, int originOrder = 0)
    {
        if (goalAlpha != 0)
        {
            ParentCanvas.sortingOrder = 10 + originOrder;
            SubCardAppear();
        }
        else
        {
            ParentCanvas.sortingOrder = 2 + originOrder;
            SubCardDisappear();
        }

        if (DetailPageaAlpha != null && DetailPageaAlpha.IsActive())
            DetailPageaAlpha.Kill();

        DetailPageaAlpha = DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, goalAlpha, duration)
            .SetEase(Ease.OutSine).OnComplete(() =>
            {
                if (goalAlpha == 0)
                {
                    ParentCanvas.sortingOrder = 1 + originOrder;
                }
            });
    }

    public void UpdateView(CardInfo card, bool needUpdateEntry = false)
    {
        TMP_Detail_Name.text = card.Name;
        TMP_Detail_Effect.text = card.EffectDescription;
        
        Image_NameBG.sprite = ImageManager.instance.LandItemDetail_NameBG[card.Level - 1];
        var CardType = (int)System.Enum.Parse(typeof(CardType), card.Type);
        Image_TypeBG.sprite = ImageManager.instance.LandItemDetail_TypeBG[CardType];
        TMP_Detail_Type.text = ImageManager.instance.TypeDic[CardType];
        
        float height = TMP_Detail_Effect.preferredHeight;
        // The background's height is the effect text's preferred height plus a fixed 128.
        BG.sizeDelta = new Vector2(BG.sizeDelta.x, height + 128);
        
        
        // Old entries are destroyed and one Disp_Entry is created per entry ID. The layout is then
        // rebuilt at once so the entry sizes are valid in this same frame.
        if (needUpdateEntry)
        {
            if (Disp_Entries == null || Disp_Entries.Count == 0)
            {
                Disp_Entries = new List<Disp_Entry>();
            }
            else if (Disp_Entries != null && Disp_Entries.Count > 0)
            {
                for (var i = Disp_Entries.Count - 1; i >= 0; i--)
                {
                    Destroy(Disp_Entries[i].gameObject);
                }

                Disp_Entries.Clear();
            }

            for (int i = 0; i < card.EntryIDs.Count; i++)
            {
                var entry = Instantiate(Prefab_Entry, EntryParent);
                var data = DataManager.instance.GetEntryByID(card.EntryIDs[i]);
                entry.SetText(data.Name, data.Explain);
                Disp_Entries.Add(entry);
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(EntryParent.GetComponent<RectTransform>());
        }

        if (SubCard != null && card.TemplateEffectDescription.Contains("|"))
        {
            if (Disp_Entries == null)
            {
                Disp_Entries = new List<Disp_Entry>();
            }

            var subCard = DataManager.instance.GetCardByName(card.TemplateEffectDescription.Split('|')[1], false);
            SubCard.UpdateView(subCard, true);
            RectTransform subCardRect = SubCard.GetComponent<RectTransform>();
            // When needUpdateEntry is false, Disp_Entries still holds the entries from the last
            // rebuild, and their count picks SubCardPos_HasEntry or SubCardPos_NoEntry.
            subCardRect.anchoredPosition =
                new Vector2(Disp_Entries.Count > 0 ? SubCardPos_HasEntry : SubCardPos_NoEntry,
                    subCardRect.anchoredPosition.y);
            haveSubCard = true;
        }
        else
        {
            haveSubCard = false;
        }
    }

    public void SubCardAppear()
    {
        if (SubCard != null && haveSubCard)
        {
            SubCard.gameObject.SetActive(true);
            SubCard.GetComponent<CanvasGroup>().alpha = 0;

            // The sub card fades in over 0.1s after a 0.5s delay that ignores time scale.
            DOVirtual.DelayedCall(0.50f, () =>
            {
                SubCard.Appear(0.1f);
            }, true);
        }
    }

    public void SubCardDisappear()
    {
        if (SubCard != null)
        {
            SubCard.gameObject.SetActive(false);
        }
    }
}
