using System.Collections.Generic;
using DG.Tweening;
using Manager;
using UnityEngine;

/// <summary>
/// The marker on the year's round track: moves to the place of the current round at each round
/// begin, and to the end place when the year is over (SetToEnd, used when a save is loaded on the
/// conclusion page).
/// </summary>
public class UI_Disp_NowPlaceMove : MonoBehaviour
{
    [Header("位置")]
    public List<RectTransform> RoundPlaces;// 每个回合的位置
    public RectTransform EndPlace;// 年末（结算）位置
    public float MoveDuration = 0.5f;

    private Tweener tweener;
    private RectTransform rect => (RectTransform)transform;

    void Start()
    {
        EventManager.AddListener<RoundBegin>(OnRoundBegin);
    }

    void OnDestroy()
    {
        EventManager.RemoveListener<RoundBegin>(OnRoundBegin);
    }

    void OnRoundBegin(RoundBegin evt)
    {
        // PassedRounds是本年已结束的回合数，即当前回合的序号
        int index = Mathf.Clamp(GameFlowManager.instance.PassedRounds, 0, RoundPlaces.Count - 1);
        MoveTo(RoundPlaces[index].anchoredPosition);
    }

    void MoveTo(Vector2 pos)
    {
        if (tweener != null && tweener.IsActive())
            tweener.Kill();
        tweener = rect.DOAnchorPos(pos, MoveDuration).SetEase(Ease.OutSine);
    }

    /// <summary>
    /// 直接放到年末位置（不播动画）
    /// </summary>
    public void SetToEnd()
    {
        if (tweener != null && tweener.IsActive())
            tweener.Kill();
        rect.anchoredPosition = EndPlace.anchoredPosition;
    }
}
