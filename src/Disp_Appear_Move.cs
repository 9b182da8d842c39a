/*
 * Slides this object between two inspector-set local positions with DOTween, keeping one tween
 * handle so each new move replaces the one still running.
 */
using DG.Tweening;
using UnityEngine;

public class Disp_Appear_Move : MonoBehaviour
{
    public Vector2 BeginAppearPos;
    public Vector2 EndAppearPos;
    public float MoveTime;
    public Ease Ease_Appear;
    public Ease Ease_Disappear;
    private Tweener tweener;
    public void Appear()
    {
        if (tweener != null && tweener.IsActive())
        {
            tweener.Kill();
        }

        // The Vector2 target converts to a Vector3 with z 0, so any local z offset is reset by the
        // move.
        tweener = transform.DOLocalMove(EndAppearPos, MoveTime).SetEase(Ease_Appear);
    }

    public void Disappear()
    {
        if (tweener != null && tweener.IsActive())
        {
            tweener.Kill();
        }

        tweener = transform.DOLocalMove(BeginAppearPos, MoveTime).SetEase(Ease_Disappear);
    }
}
