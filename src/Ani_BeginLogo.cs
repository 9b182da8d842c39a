/*
 * Plays a Spine logo intro on a UI skeleton. After BeginDelay seconds it plays the start animation
 * with a sound and schedules every button in GO_Buttons to appear after BtnsDelay more seconds;
 * when the start animation completes, track 0 switches to the looping animation. The skin follows
 * the game locale, both on enable and on each LocalizationChange event; the listener and the
 * Complete handler are removed in OnDestroy.
 */
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using Manager;
using Spine;
using Spine.Unity;
using UnityEngine;

public class Ani_BeginLogo : MonoBehaviour
{
    public SkeletonGraphic skeletonAnimation;
    public List<GameObject> GO_Masks;
    public List<GameObject> GO_Buttons;
    public string startAnimation = "start";
    public string loopAnimation = "loop";

    public float BeginDelay;
    public float BtnsDelay;

    public StudioEventEmitter SFX_ShowUp;

    private void OnEnable()
    {
        // OnEnable runs before Start, so the skin already matches the current locale when the
        // animation begins.
        int nowLanguageIndex = GameManager.instance.LocaleIndex;
        SetSkin(nowLanguageIndex);
    }

    void Start()
    {
        EventManager.AddListener<LocalizationChange>(OnLocalizationChange);
        // Invoke finds the method by its name string, so renaming PlayAnimation would stop this
        // call from reaching it.
        Invoke("PlayAnimation", BeginDelay);
        skeletonAnimation.AnimationState.Complete += OnAnimationComplete;
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<LocalizationChange>(OnLocalizationChange);
        if (skeletonAnimation != null)
        {
            skeletonAnimation.AnimationState.Complete -= OnAnimationComplete;
        }
    }

    private void OnLocalizationChange(LocalizationChange evt)
    {
        SetSkin(evt.LocaleIndex);
    }

    private void SetSkin(int index)
    {
        var skeleton = skeletonAnimation.Skeleton;
        string skinName = "";
        // Locale index 0 selects the first skin name and every other index selects the second.
        if (index == 0)
        {
            skinName = "中文";
        }
        else
        {
            skinName = "英文";
        }

        var skin = skeleton.Data.FindSkin(skinName);

        if (skin != null)
        {
            skeleton.SetSkin(skin);
            // Resetting the slots makes the new skin's attachments appear immediately, and
            // UpdateMesh rebuilds the UI mesh without waiting for the next update.
            skeleton.SetSlotsToSetupPose();
            skeletonAnimation.UpdateMesh();
        }
        else
        {
            Debug.LogWarning("找不到皮肤: " + skinName);
        }
    }

    /// <summary>
    /// 播放循环动画和开始动画
    /// </summary>
    public void PlayAnimation()
    {
        if (skeletonAnimation != null)
        {
            skeletonAnimation.enabled = true;
            SFX_ShowUp.Play();
            // 设置动画状态，依次播放 "start" 和 "loop"
            skeletonAnimation.AnimationState.SetAnimation(0, startAnimation, false); // 播放开始动画
            // BtnsDelay is counted from this call, not from the end of the start animation.
            DOVirtual.DelayedCall(BtnsDelay, ShowUpBtns);
        }
    }

    private void OnAnimationComplete(TrackEntry trackEntry)
    {
        // 检查是否是 start 动画结束后自动切换到 loop 动画
        if (trackEntry.Animation.Name == startAnimation)
        {
            // Only the start animation's completion changes track 0; completions of the loop do
            // not match this name, so it keeps looping.
            skeletonAnimation.AnimationState.SetAnimation(0, loopAnimation, true); // 设置为 loop，并循环播放
        }
    }

    public void ShowUpBtns()
    {
        foreach (var item in GO_Buttons)
        {
            item.SetActive(true);
        }
    }
}
