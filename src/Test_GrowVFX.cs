/*
 * On a click, plays the particle effect and tweens the Y scale to 1.1 over 0.1 seconds, then to
 * 1.2. Any running tween is killed first so rapid clicks don't stack.
 */
using DG.Tweening;
using Manager;
using UnityEngine;

public class Test_GrowVFX : MonoBehaviour
{
    public ParticleSystem particle;

    Tweener tweener;
    private void OnMouseDown()
    {
        particle.Play();
        if (tweener != null && tweener.IsActive()) tweener.Kill();
        tweener = transform.DOScaleY(1.1f, 0.1f).SetEase(Ease.OutSine).OnComplete(Back);
    }

    private void Back()
    {
        if (tweener != null && tweener.IsActive()) tweener.Kill();
        tweener = transform.DOScaleY(1.2f, 0.1f).SetEase(Ease.OutSine);
    }
}
