// Stand-in for DOTween's UI module (DG.Tweening.DOTweenModuleUI): the shortcuts on CanvasGroup (DOFade), Graphic
// (DOFade, DOColor: Image, RawImage, ...), RectTransform (DOAnchorPos, DOAnchorPosX/Y, DOSizeDelta) and Slider
// (DOValue). Each tween has the component it is called on as its target.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            ValueTweener.OfFloat(() => target.alpha, a => target.alpha = a, endValue, duration, target);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            ValueTweener.OfAlpha(() => target.color, c => target.color = c, endValue, duration, target);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            ValueTweener.OfColor(() => target.color, c => target.color = c, endValue, duration, target);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration,
            bool snapping = false) =>
            ValueTweener.OfVector2(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue,
                duration, target, snapping);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration,
            bool snapping = false) =>
            ValueTweener.OfFloat(() => target.anchoredPosition.x, x =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = x;
                target.anchoredPosition = p;
            }, endValue, duration, target, snapping);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration,
            bool snapping = false) =>
            ValueTweener.OfFloat(() => target.anchoredPosition.y, y =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = y;
                target.anchoredPosition = p;
            }, endValue, duration, target, snapping);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration,
            bool snapping = false) =>
            ValueTweener.OfVector2(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, target,
                snapping);

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false) =>
            ValueTweener.OfFloat(() => target.value, v => target.value = v, endValue, duration, target, snapping);
    }
}
