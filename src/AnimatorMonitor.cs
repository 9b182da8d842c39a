/*
 * Polls layer 0 of the animator each frame and fires OnComplete when the named state reaches the
 * end of a pass. A flag is set while normalizedTime is below 1, and the callback fires only when
 * the flag is set and normalizedTime reaches 1.
 */
using System;
using UnityEngine;

public class AnimatorMonitor : MonoBehaviour
{
    public Animator animator; // Animator组件
    public string animationStateName; // 动画状态名称
    private bool isAnimationPlaying = false; // 用于标记当前动画是否正在播放
    public Action OnComplete;

    void Update()
    {
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

        // 检查当前动画状态是否是我们要监控的动画
        if (stateInfo.IsName(animationStateName))
        {
            // 检查当前帧是否是动画的最后一帧
            if (!isAnimationPlaying && stateInfo.normalizedTime < 1.0f)
            {
                isAnimationPlaying = true; // 标记动画正在播放
            }

            // The flag is cleared after firing and set again only when normalizedTime drops below
            // 1, so a state that keeps running past 1 does not fire every frame.
            if (stateInfo.normalizedTime >= 1.0f && isAnimationPlaying)
            {
                AnimationComplete();
                isAnimationPlaying = false; // 重置动画播放标记
            }
        }
        else
        {
            isAnimationPlaying = false; // 如果不在目标动画中，重置动画播放标记
        }
    }

    void AnimationComplete()
    {
        OnComplete?.Invoke();
    }
}
