/*
 * Switches the displayed genre name by sliding between two alternating text panels along x.
 * ChangeToIndex puts the new name in the idle panel and tweens Content to ScrollGoalPosX.
 * OnMoveComplete then swaps the panel roles, parks the panels at zero and IdlePos, and resets
 * Content. OnEnable loads the three names from the "UI" localization table.
 */
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Display_GenreName : MonoBehaviour
{
    //两个scroll轮流切换
    public RectTransform Content;
    public RectTransform[] Scrolls;
    public TextMeshProUGUI[] ScrollTexts;

    public string[] NameStr;

    public Vector2 IdlePos;
    public Ease AniEase;

    public float ScrollGoalPosX;
    public float ScrollDuration;
    private int idleScrollIndex;


    private int nowScrollIndex { get { return 1 - idleScrollIndex; } }
    private int nowGenreIndex;

    Tweener tweener;

    
    private void OnEnable() {
        // Panel 0 starts visible and is given NameStr[0] before NameStr is overwritten with
        // localized names, so on this enable it shows the earlier entry.
        idleScrollIndex = 1;
        ScrollTexts[0].text = NameStr[0];
        NameStr[0] = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Character-StrongGrowName");
        NameStr[1] = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Character-AnimalName");
        NameStr[2] = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Character-BloodName");
    }
    

    /// <summary>
    /// 切换到index
    /// </summary>
    /// <param name="index"></param>
    public void ChangeToIndex(int index)
    {
        if (tweener != null && tweener.IsActive()) tweener.Kill(true);
        nowGenreIndex = index;
        ScrollTexts[idleScrollIndex].text = NameStr[nowGenreIndex];
        
        // A running tween is completed first, so each move runs OnMoveComplete once
        // before the next one starts.
        tweener = Content.DOAnchorPosX(ScrollGoalPosX, ScrollDuration).SetEase(AniEase).OnComplete(()=>OnMoveComplete());

    }

    /// <summary>
    /// Blanks the visible panel and records the genre so OriginAni can slide it in.
    /// </summary>
    public void Init(int index) {
        nowGenreIndex = index;
        ScrollTexts[nowScrollIndex].text = "";
    }

    /// <summary>
    /// 原地切换
    /// </summary>
    public void OriginAni() {
        ChangeToIndex(nowGenreIndex);
    }


    private void OnMoveComplete()
    {
        // Flipping first makes nowScrollIndex the panel that just moved into view. It is reset to
        // zero along with Content so the next switch starts from the same layout.
        idleScrollIndex = 1 - idleScrollIndex;
        Scrolls[nowScrollIndex].localPosition = Vector2.zero;
        Scrolls[idleScrollIndex].localPosition = IdlePos;

        Content.anchoredPosition = Vector2.zero;
        
    }

    public int TestIndex;
    [Button]
    public void Test() {
        ChangeToIndex(TestIndex);
    }
}
