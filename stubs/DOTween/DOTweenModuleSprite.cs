// Stand-in for DOTween's sprite module (DG.Tweening.DOTweenModuleSprite): DOFade and DOColor on a SpriteRenderer,
// with the renderer as the tween's target.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            ValueTweener.OfAlpha(() => target.color, c => target.color = c, endValue, duration, target);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            ValueTweener.OfColor(() => target.color, c => target.color = c, endValue, duration, target);
    }
}
