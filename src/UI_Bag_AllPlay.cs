/*
 * Button that calls CardManager's AllAutoPlay when clicked or when the "AllPlay" input fires while
 * the button is enabled. Hover plays enter and exit animations and fades a tip in after a 0.5 s
 * delay. Every handler ignores input while a card is being chosen or dragged. Update plays the
 * exit animation once a click animation ends with the pointer outside.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using FMODUnity;

public class UI_Bag_AllPlay : MonoBehaviour,
    IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Animator animator;
    public CanvasGroup TipCanvasGroup;
    public RectTransform TipRect;
    Tweener tweener;

    public StudioEventEmitter SFX_MouseEnter;

    private void OnEnable()
    {
        // Must stay paired with the removal in OnDisable, so the input stops firing while the
        // button is inactive.
        InputManager.Instance.AddListener("AllPlay", OnClick);
    }

    private void OnDisable()
    {
        InputManager.Instance.RemoveListener("AllPlay", OnClick);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick();
    }

    public void OnClick()
    {
        if (CardManager.Instance.isChoosingCard || CardManager.Instance.IsDragCard) return;

        animator.Play("Click", 0, 0f);
        CardManager.Instance.AllAutoPlay();

        FMODUnity.RuntimeManager.PlayOneShot("event:/AllPlay");
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (CardManager.Instance.isChoosingCard || CardManager.Instance.IsDragCard) return;
        isIn = true;

        // Hover animations wait until any click animation has finished, so they don't cut it off.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 || !animator.GetCurrentAnimatorStateInfo(0).IsName("Click")) {
            animator.Play("MouseEnter", 0, 0f);
        }

        SFX_MouseEnter.Play();

        // Killing the previous fade makes the latest enter or exit decide the tip's final alpha.
        if (tweener != null && tweener.IsActive())
        {
            tweener.Kill();
        }
        tweener = TipCanvasGroup.DOFade(1, 0.15f).SetDelay(0.5f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (CardManager.Instance.isChoosingCard || CardManager.Instance.IsDragCard) return;
        isIn = false;

        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 || !animator.GetCurrentAnimatorStateInfo(0).IsName("Click"))
        {
            animator.Play("MouseExit", 0, 0f);
        }
        if (tweener != null && tweener.IsActive())
        {
            tweener.Kill();
        }
        tweener = TipCanvasGroup.DOFade(0, 0.05f);
    }

    void Update()
    {
        if (CardManager.Instance.isChoosingCard || CardManager.Instance.IsDragCard) return;

        if (!isIn)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Click"))
            {
                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                {
                    animator.Play("MouseExit", 0, 0f);
                }
            }
        }
    }

    bool isIn = false;
}
