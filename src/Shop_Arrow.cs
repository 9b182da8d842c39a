/*
 * An arrow button that slides ShopContent between LeftPosX and RightPosX. A click locks the shared
 * CanInteract flag and hides the button, turns the arrow 180° and mirrors its shadow. When the
 * tween completes, input is unlocked and IsRight is flipped.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Shop_Arrow : MonoBehaviour
{
    public RectTransform ShopContent;
    public float LeftPosX;
    public float RightPosX;

    public float Duration;

    public bool IsRight = true;

    private Image image;
    private Button button;
    private Shadow shadow;
    private Tweener moveTweener;

    void Start()
    {
        image = GetComponent<Image>();
        button = GetComponent<Button>();
        shadow = GetComponent<Shadow>();
    }

    public void OnClick()
    {
        // The shared flag blocks clicks while any shop interaction, this slide included, is in
        // progress.
        if (!Shop_SharedItem.instance.CanInteract) return;
        button.interactable = false;
        image.enabled = false;
        Shop_SharedItem.instance.CanInteract = false;

        transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles + Vector3.back * 180);
        // Mirrors the shadow's x offset so it stays on the same screen side after the 180° turn.
        shadow.effectDistance = new Vector2(-shadow.effectDistance.x, shadow.effectDistance.y);

        if (moveTweener != null && moveTweener.IsActive()) moveTweener.Kill();
        // IsRight true sends the content to LeftPosX and false to RightPosX; the flag flips only
        // on completion, so an interrupted slide keeps the old direction.
        moveTweener = ShopContent.DOAnchorPosX(IsRight ? LeftPosX : RightPosX, Duration).SetEase(Ease.InOutQuad).OnComplete(() => {
            Shop_SharedItem.instance.CanInteract = true;
            image.enabled = true;
            button.interactable = true;
            IsRight = !IsRight;

        });
    }
}
