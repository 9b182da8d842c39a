using DG.Tweening;
using UnityEngine;

/// <summary>
/// One genre's tape on the character page: it waits at OutPos, slides in to InPos and slides back
/// out when another genre is chosen.
/// </summary>
public class Genre_Tape : MonoBehaviour
{
    public Vector2 InPos;
    public Vector2 OutPos;
    public float Duration = 0.4f;
    public Ease EnterEase = Ease.OutBack;
    public Ease LeaveEase = Ease.InSine;

    private Tweener tweener;

    private RectTransform rectTransform => GetComponent<RectTransform>();

    public void InitPos()
    {
        KillTween();
        rectTransform.anchoredPosition = OutPos;
    }

    public void Enter()
    {
        KillTween();
        tweener = rectTransform.DOAnchorPos(InPos, Duration).SetEase(EnterEase);
    }

    public void Leave()
    {
        KillTween();
        tweener = rectTransform.DOAnchorPos(OutPos, Duration).SetEase(LeaveEase);
    }

    private void KillTween()
    {
        if (tweener != null && tweener.IsActive())
            tweener.Kill();
    }
}
