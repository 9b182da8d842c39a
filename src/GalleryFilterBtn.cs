/*
 * Animates a gallery filter tab up and down on its anchored Y. Each button keeps a rest height, 91
 * when lowered and 128 when raised; hovering lifts it 8 above that rest height and leaving returns
 * it there. Every move first kills any running tween so two tweens never drive the same position
 * at once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GalleryFilterBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public RectTransform rectTransform;
    public float Duration_Up;
    public float Duration_Down;

    public int Index;

    int NowPosY = 91;
    Tweener tweener;
    public void MoveDown()
    {
        if (tweener != null && tweener.IsActive())
        {
            tweener.Kill();
        }

        NowPosY = 91;
        tweener = rectTransform.DOAnchorPosY(NowPosY, Duration_Down);
    }
    public void MoveUp()
    {
        if (tweener != null && tweener.IsActive())
        {
            tweener.Kill();
        }


        NowPosY = 128;
        tweener = rectTransform.DOAnchorPosY(NowPosY, Duration_Up).SetEase(Ease.OutBack);
    }

    public void OnClick()
    {
        // The manager lowers the previously chosen tab before this one is raised.
        GalleryManager.instance.Filter(Index);
        MoveUp();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (tweener != null && tweener.IsActive())
        {
            tweener.Kill();
        }

        tweener = rectTransform.DOAnchorPosY(NowPosY + 8, Duration_Up).SetEase(Ease.OutBack);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (tweener != null && tweener.IsActive())
        {
            tweener.Kill();
        }

        tweener = rectTransform.DOAnchorPosY(NowPosY, Duration_Up).SetEase(Ease.OutBack);
    }
}
