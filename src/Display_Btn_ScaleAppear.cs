using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button that is hidden by collapsing its X scale and appears by growing it back to 1.
/// OnAppearComplete is raised when the grow has finished.
/// </summary>
public class Display_Btn_ScaleAppear : MonoBehaviour
{
    [Header("引用")]
    [SerializeField] protected Button button;

    [Header("动画")]
    [SerializeField] protected float Duration = 0.2f;
    [SerializeField] protected Ease AppearEase = Ease.OutBack;

    public event Action OnAppearComplete;

    private Tweener tweener_Scale;

    public virtual void Start()
    {
        // The Button on the same object is used when none is set in the inspector.
        if (button == null)
            button = GetComponent<Button>();
    }

    /// <summary>
    /// Collapses only X, so Appear can grow the button back horizontally.
    /// </summary>
    public virtual void SetDisappear()
    {
        if (tweener_Scale != null && tweener_Scale.IsActive())
            tweener_Scale.Kill();
        transform.localScale = new Vector3(0, transform.localScale.y, transform.localScale.z);
    }

    public void Appear()
    {
        if (tweener_Scale != null && tweener_Scale.IsActive())
            tweener_Scale.Kill();
        tweener_Scale = transform.DOScaleX(1, Duration).SetEase(AppearEase).OnComplete(() =>
        {
            OnAppearComplete?.Invoke();
        });
    }
}
