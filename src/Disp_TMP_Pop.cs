/*
 * Animates a TextMeshPro number counting from its current value to a new one. Each time the value
 * changes, the object also gets a quick scale pulse.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class Disp_TMP_Pop : MonoBehaviour
{
    [Header("数值动画")]
    [Tooltip("数字从旧值滚动到新值所用时间")]
    public float countDuration = 0.5f;

    [Header("放大动画")]
    [Tooltip("最大放大倍数")]
    public float popScale = 1.25f;
    [Tooltip("放大再缩回的总时长")]
    public float popDuration = 0.25f;

    public TextMeshProUGUI _tmp;
    int _currentValue;
    Tween _countTween;
    Tween _popTween;

    void Awake()
    {
        // If the text does not parse, the starting value is left at 0.
        int.TryParse(_tmp.text, out _currentValue);
    }

    public void SetNumber(int newValue)
    {
        if (_countTween != null && _countTween.IsActive())
        {
            // Completing first writes the previous target into _currentValue through the setter,
            // so the equality test sees the latest number. For example, calling SetNumber(50)
            // twice mid-count ends at 50 and skips a second pulse.
            _countTween.Complete();
            _countTween.Kill();
        }

        if (newValue == _currentValue)
        {
            return;
        }

        _countTween = DOTween
            .To(() => _currentValue,
                v => {
                    _currentValue = v;
                    _tmp.text = v.ToString();
                },
                newValue,
                countDuration)
            .SetEase(Ease.OutQuad);

        _popTween?.Kill();
        transform.localScale = Vector3.one;
        _popTween = transform
            .DOScale(popScale, popDuration * 0.5f)
            .SetEase(Ease.OutQuad)
            .OnComplete(() => {
                transform.DOScale(1f, popDuration * 0.5f)
                         .SetEase(Ease.InQuad);
            });
    }
}
