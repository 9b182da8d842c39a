/*
 * Spins its transform around Z forever with a linear, restarting DOTween loop that makes one full
 * turn per cycle.
 */
using UnityEngine;
using DG.Tweening;

public class RotateZLoop : MonoBehaviour
{
    [Header("每秒旋转多少度")]
    public float rotateSpeed = 90f; // 每秒旋转多少度

    private Tween rotateTween;

    void Start()
    {
        StartRotate();
    }

    void StartRotate() {
        // 防止重复执行
        rotateTween?.Kill();

        // 计算旋转时间（一圈时间）
        float duration = 360f / rotateSpeed;

        // 设置 Z 轴旋转
        rotateTween = transform
            .DORotate(new Vector3(0f, 0f, 360f), duration, RotateMode.FastBeyond360)
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Restart); // 无限循环旋转
    }

    private void OnDestroy()
    {
        rotateTween?.Kill();
    }
}
