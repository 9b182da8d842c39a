/*
 * Shows the detail panel for a pendant. UpdateView writes the name, description and level-based
 * name background, sizes the background to the wrapped description, loads a sub card when
 * TemplateEffectDescription names one, and rebuilds one Disp_Entry per entry ID. ChangeAlpha fades
 * the panel, adjusts the parent canvas's sorting order, and calls SubCardAppear or
 * SubCardDisappear, which fade the entry list in or out along with the sub card. AlphaTween is the
 * plain fade that ChangeAlpha attaches its completion callback to.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 用于显示挂件详情页的显示
/// </summary>
public class Disp_Pendant_DetailPage : MonoBehaviour
{
    private CanvasGroup canvasGroup;
    Tweener DetailPageaAlpha;

    [Header("Detail")] public TextMeshProUGUI TMP_Name;
    public TextMeshProUGUI TMP_Description;
    public Image Image_NameBG;
    public RectTransform BG;
    public Disp_Card SubCard;
    public bool haveSubCard;

    [Header("Entry")] public Transform EntryParent;
    public bool needResetEntryPos;
    [ShowIf("needResetEntryPos")] public Disp_EntryParent Disp_EntryParent;
    [ShowIf("needResetEntryPos")] public Vector2 EntryNoCardPos;
    [ShowIf("needResetEntryPos")] public Vector2 EntryHasCardPos;
    public CanvasGroup EntryCanvasGroup;
    public Disp_Entry Prefab_Entry;
    private List<Disp_Entry> Disp_Entries;
    private Tweener EntreyTweener;

    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    #region 数据

    public void UpdateView(PendantInfo pendant, bool isEntryDown = false)
    {
        TMP_Name.text = pendant.Name;
        Image_NameBG.sprite = ImageManager.instance.LandItemDetail_NameBG[pendant.Level - 1];
        TMP_Description.text = pendant.EffectDescription;
        // The mesh is refreshed, and the text height is then measured at the description rect's
        // current width with an effectively unbounded height limit. The background's height is
        // that value plus 108.
        TMP_Description.ForceMeshUpdate();
        var Width = TMP_Description.rectTransform.rect.width;
        float height =
            TMP_Description.GetPreferredValues(pendant.EffectDescription,
                    Width, 99999)
                .y;
        BG.sizeDelta = new Vector2(BG.sizeDelta.x, height + 108);

        if (pendant.TemplateEffectDescription.Contains("|"))
        {
            var subCard = DataManager.instance.GetCardByName(pendant.TemplateEffectDescription.Split('|')[1], false);
            SubCard.UpdateView(subCard, true);
            haveSubCard = true;
            // When needResetEntryPos is set, the entry parent moves to one of two inspector
            // positions, depending on whether a sub card exists.
            if (needResetEntryPos)
            {
                Disp_EntryParent.SetPos(EntryHasCardPos);
            }
        }
        else
        {
            haveSubCard = false;
            if (needResetEntryPos)
            {
                Disp_EntryParent.SetPos(EntryNoCardPos);
            }
        }

        // Places the entries below the background. With BG at y 0 and a height of 200, the entry
        // parent's y becomes 0 - 180 - 1 = -181.
        if (isEntryDown)
        {
            EntryParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(BG.anchoredPosition.x,
                BG.anchoredPosition.y - BG.sizeDelta.y * 0.9f - 1);
        }

        // Entries are rebuilt on every call, with the old ones destroyed first.
        if (Disp_Entries == null || Disp_Entries.Count == 0)
        {
            Disp_Entries = new List<Disp_Entry>();
        }
        else
        {
            for (var i = Disp_Entries.Count - 1; i >= 0; i--)
            {
                Destroy(Disp_Entries[i].gameObject);
            }

            Disp_Entries.Clear();
        }

        foreach (var ID_Entry in pendant.EntryIDs)
        {
            var entry = Instantiate(Prefab_Entry, EntryParent);
            var data = DataManager.instance.GetEntryByID(ID_Entry);
            entry.SetText(data.Name, data.Explain);
            Disp_Entries.Add(entry);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(EntryParent.GetComponent<RectTransform>());
    }

    #endregion

    #region 子卡牌显示

    public void SubCardAppear()
    {
        if (SubCard != null && haveSubCard)
        {
            SubCard.gameObject.SetActive(true);
            SubCard.GetComponent<CanvasGroup>().alpha = 0;

            DOVirtual.DelayedCall(0.50f, () =>
            {
                SubCard.Appear(0.1f);
            }, true);
        }

        if (Disp_Entries.Count > 0)
        {
            // Turning the VerticalLayoutGroup off and on again makes it lay out its children
            // afresh. The entries then fade in over 0.1s after the same 0.5s delay the sub card
            // uses.
            EntryCanvasGroup.GetComponent<VerticalLayoutGroup>().enabled = false;
            EntryCanvasGroup.GetComponent<VerticalLayoutGroup>().enabled = true;
            if (EntreyTweener != null && EntreyTweener.IsActive())
                EntreyTweener.Kill();
            EntreyTweener = EntryCanvasGroup.DOFade(1, 0.1f).SetEase(Ease.OutSine).SetDelay(0.5f);
        }
    }

    public void SubCardDisappear()
    {
        if (SubCard != null)
        {
            SubCard.gameObject.SetActive(false);
        }

        if (EntreyTweener != null && EntreyTweener.IsActive())
            EntreyTweener.Kill();
        // A zero duration hides the entries at once, and any pending delayed fade-in is killed
        // first.
        EntreyTweener = EntryCanvasGroup.DOFade(0, 0).SetEase(Ease.OutSine);
    }

    #endregion

    #region 显隐

    public void ChangeAlpha(float goalAlpha, float duration, Canvas ParentCanvas, int originOrder = 0)
    {
        // Returning when alpha already equals the goal skips the sub card, entry and sorting
        // changes on repeated calls.
        if (canvasGroup.alpha == goalAlpha)
        {
            return;
        }

        if (goalAlpha != 0)
        {
            // Showing raises the order to 100 + originOrder. Hiding sets 2 + originOrder, and then
            // 1 + originOrder once the fade finishes.
            ParentCanvas.sortingOrder = 100 + originOrder;
            SubCardAppear();
        }
        else
        {
            ParentCanvas.sortingOrder = 2 + originOrder;
            SubCardDisappear();
        }

        AlphaTween(goalAlpha, duration);

        // The callback is attached to the tween AlphaTween has just created, so calling AlphaTween
        // directly leaves the sorting order unchanged.
        DetailPageaAlpha.OnComplete(() =>
        {
            if (goalAlpha == 0)
            {
                ParentCanvas.sortingOrder = 1 + originOrder;
            }
        });
    }

    public void AlphaTween(float goalAlpha, float duration)
    {
        if (DetailPageaAlpha != null && DetailPageaAlpha.IsActive())
            DetailPageaAlpha.Kill();

        DetailPageaAlpha = DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, goalAlpha, duration)
            .SetEase(Ease.OutSine);
    }

    #endregion
}
