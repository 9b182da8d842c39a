using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Grows the object a little while the pointer is over it and shrinks it back on exit. The rest
/// scale is the one the object has when Start runs; appear animations switch this component off
/// while they scale and call Start again once the object has reached its end scale.
/// </summary>
public class Display_UI_Hover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("悬停")]
    public float HoverScale = 1.1f;
    public float Duration = 0.1f;
    public Ease Ease = Ease.OutSine;

    protected Vector3 originScale = Vector3.one;
    private Tweener tweener_Scale;

    public void Start()
    {
        originScale = transform.localScale;
    }

    private void OnDisable()
    {
        // A running hover tween would fight whatever scales the object while hover is off.
        if (tweener_Scale != null && tweener_Scale.IsActive())
            tweener_Scale.Kill();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Pointer events reach only enabled components, as the EventSystem sends them.
        if (!isActiveAndEnabled)
            return;
        ScaleTo(originScale * HoverScale);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!isActiveAndEnabled)
            return;
        ScaleTo(originScale);
    }

    protected virtual Tweener ScaleTo(Vector3 goal)
    {
        if (tweener_Scale != null && tweener_Scale.IsActive())
            tweener_Scale.Kill();
        tweener_Scale = transform.DOScale(goal, Duration).SetEase(Ease);
        return tweener_Scale;
    }
}
