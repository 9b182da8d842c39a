using DG.Tweening;
using UnityEngine;

/// <summary>
/// The tutorial spotlight: a dark overlay with a round or square hole. SetLight shows the hole of
/// the asked shape and moves and sizes it to the given anchored position and size; TutorialManager
/// fades the overlay in and out.
/// </summary>
public class Display_UI_SpotLight : MonoBehaviour
{
    [Header("引用")]
    public RectTransform CircleLight;// 圆形光圈
    public RectTransform RectLight;// 方形光圈
    public float MoveDuration = 0.3f;

    private Sequence seq;

    /// <summary>
    /// 设置聚光灯的形状、位置和大小
    /// </summary>
    public void SetLight(bool isCircle, Vector2 pos, Vector2 size)
    {
        CircleLight.gameObject.SetActive(isCircle);
        RectLight.gameObject.SetActive(!isCircle);
        RectTransform light = isCircle ? CircleLight : RectLight;

        if (seq != null && seq.IsActive())
            seq.Kill();
        seq = DOTween.Sequence();
        seq.Append(light.DOAnchorPos(pos, MoveDuration).SetEase(Ease.OutSine));
        seq.Join(light.DOSizeDelta(size, MoveDuration).SetEase(Ease.OutSine));
    }
}
