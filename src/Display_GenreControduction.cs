/*
 * Switches a genre's title and description by scrolling between two alternating text panels.
 * ChangeToIndex writes the new text into the idle panel and tweens Content to ScrollGoalPosY. On
 * completion, OnMoveComplete swaps which panel is idle, parks the shown panel at zero and the
 * other at IdlePos, and resets Content so the next switch starts from the same layout. OnEnable
 * fills the name and description arrays, which need three entries each, from the "UI" localization
 * table.
 */
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Display_GenreControduction : MonoBehaviour
{
    //两个scroll轮流切换
    public RectTransform Content;
    public RectTransform[] Scrolls;
    public TextMeshProUGUI[] ScrollTextNames;
    public TextMeshProUGUI[] ScrollTextContents;

    [Multiline]
    public string[] NameStr;

    [Multiline]
    public string[] ControductionStr;


    public Vector2 IdlePos;
    public Ease AniEase;

    public float ScrollGoalPosY;
    public float ScrollDuration;
    private int idleScrollIndex;


    /// <summary>
    /// Always the panel other than the idle one, so flipping idleScrollIndex swaps both roles.
    /// </summary>
    private int nowScrollIndex { get { return 1 - idleScrollIndex; } }
    private int nowGenreIndex;

    Tweener tweener;


    private void OnEnable()
    {
        // Panel 0 starts as the visible one. It is given NameStr[0] and ControductionStr[0] before
        // the arrays are replaced by localized strings, so on this enable it shows what those
        // entries held beforehand.
        idleScrollIndex = 1;
        ScrollTextNames[0].text = NameStr[0];
        ScrollTextContents[0].text = ControductionStr[0];

        NameStr[0] = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Character-StrongGrowControductionName");
        NameStr[1] = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Character-AnimalControductionName");
        NameStr[2] = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Character-BloodControductionName");


        ControductionStr[0] = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Character-StrongGrowControduction");
        ControductionStr[1] = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Character-AnimalControduction");
        ControductionStr[2] = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Character-BloodControduction");
    }


    /// <summary>
    /// 切换到index
    /// </summary>
    /// <param name="index"></param>
    public void ChangeToIndex(int index)
    {
        if (tweener != null && tweener.IsActive()) tweener.Kill(true);
        nowGenreIndex = index;
        ScrollTextNames[idleScrollIndex].text = NameStr[nowGenreIndex];
        ScrollTextContents[idleScrollIndex].text = ControductionStr[nowGenreIndex];

        // A switch started before the previous one completes first completes the running tween.
        tweener = Content.DOAnchorPosY(ScrollGoalPosY, ScrollDuration).SetEase(AniEase).OnComplete(() => OnMoveComplete());


    }

    public void Init(int index)
    {
        // Only blanks the visible panel and records the genre; nothing animates until
        // ChangeToIndex or OriginAni runs.
        ScrollTextNames[nowScrollIndex].text = "";
        ScrollTextContents[nowScrollIndex].text = "";
        nowGenreIndex = index;
    }

    /// <summary>
    /// 原地切换
    /// </summary>
    public void OriginAni()
    {
        // After Init, this scrolls the recorded genre in over the blanked panel.
        ChangeToIndex(nowGenreIndex);
    }


    private void OnMoveComplete()
    {
        // Flipping first makes nowScrollIndex name the panel that just scrolled into view.
        idleScrollIndex = 1 - idleScrollIndex;
        Scrolls[nowScrollIndex].localPosition = Vector2.zero;
        Scrolls[idleScrollIndex].localPosition = IdlePos;

        Content.anchoredPosition = Vector2.zero;

    }

    public int TestIndex;
    [Button]
    public void Test()
    {
        ChangeToIndex(TestIndex);
    }
}
