// Stand-in for DOTween Pro's TextMesh Pro shortcuts (DG.Tweening.ShortcutExtensionsTMPText): DOFade and DOColor on a
// TMP_Text (TextMeshProUGUI or TextMeshPro), with the text as the tween's target.
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration) =>
            ValueTweener.OfAlpha(() => target.color, c => target.color = c, endValue, duration, target);

        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration) =>
            ValueTweener.OfColor(() => target.color, c => target.color = c, endValue, duration, target);
    }
}
