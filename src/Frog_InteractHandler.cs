/*
 * Drives a Spine frog on a UI canvas. Pointer presses and an idle timer pick a reaction by ID from
 * the FrogState table; the reaction plays a random animation on track 0 and may pass a chat line
 * to Frog_Chat. Init must run before any press or HandleFrogState call, because it builds the
 * table and caches the components. Non-looping animations return to the current idle animation
 * when they complete.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Spine;
using Spine.Unity;

public class Frog_InteractHandler : MonoBehaviour, IPointerDownHandler
{
    public bool IsNeedChat;

    private Dictionary<string, FrogState> Dic_FrogState;
    [SpineAnimation]
    public string idleAnimationName = "idle";

    private int PokeTimes = 0;
    public float IdleIntervalTime;
    public float TriggerAniProbability;
    
    public bool NeedDisplay = false;//显示恢复IDLE

    private float lastAniTime; //上次进行存在行为的时间
    private SkeletonGraphic skeletonGraphic;
    private RectTransform frogRectTransform; // 缓存青蛙的RectTransform
    private TrackEntry currentTrackEntry;

    public Frog_Chat Chat;

    /// <summary>
    /// Dictionary.Add throws if two FrogState entries share an ID.
    /// </summary>
    public void Init()
    {
        Dic_FrogState = new Dictionary<string, FrogState>();
        List<FrogState> list = DataManager.instance._frogStates;
        foreach (var frogState in list)
        {
            Dic_FrogState.Add(frogState.ID,frogState);
        }
        
        // 获取组件
        skeletonGraphic = GetComponent<SkeletonGraphic>();
        frogRectTransform = GetComponent<RectTransform>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector3 mousePos = Common.CommonFunc.GetMousePos();
        Vector3 frogPos = frogRectTransform.position;
        
        // Which side of the frog's pivot the press lands on chooses the reaction; passing
        // needCheck false skips the probability roll.
        if (mousePos.x < frogPos.x)
        {
            HandleFrogState("PokeLeft", false);
        }
        else
        {
            HandleFrogState("PokeRight", false);            
        }
        PokeTimes++;
        // The counter only increments here, so this extra reaction fires once, on the fiftieth
        // press, and replaces the poke animation that just started.
        if (PokeTimes == 50)
        {
            HandleFrogState("PokeBigger50", false);
        }
    }
    
    private void Idle()
    {
        HandleFrogState("Idle",false);
    }
    
    private void Update()
    {
        // Every handled state stamps lastAniTime, and Idle does too, so while NeedDisplay is on
        // this fires once per IdleIntervalTime of quiet.
        if (NeedDisplay && Time.time - lastAniTime > IdleIntervalTime)
        {
            Idle();      
        }
    }

    public void HandleFrogState(string id, bool needCheck = true)
    {
        if (!Shop_SharedItem.instance.needFrog)
        {
            return;
        }
        
        if (!Dic_FrogState.ContainsKey(id))
        {
            Debug.LogWarning("没有找到ID为" + id + "的FrogState");
            return;
        }
        
        FrogState frogState = Dic_FrogState[id];
        
        // Range(0,100) yields 0 to 99. With TriggerAniProbability at 30, rolls of 0 to 30 pass,
        // about 31 in 100. A rejected roll leaves lastAniTime unchanged.
        if(needCheck && UnityEngine.Random.Range(0,100) > TriggerAniProbability)
        {
            return;
        }
        
        // 更新最后动画时间
        lastAniTime = Time.time;

        // 动画
        string aniName = frogState.RandomAni();
        // 聊天内容
        string chat = frogState.RandomChat();

        PlayAnimation(aniName, frogState.isLoop, frogState.isReplaceIdle);
        if (chat != "")
        {
            PlayChat(chat);
        }       
    }

    /// <summary>
    /// 播放SpinAnimation
    /// </summary>
    /// <param name="animationName">当前Track要替换的动画名</param>
    /// <param name="loop">当前注册的动画是否是loop的</param>
    public void PlayAnimation(string animationName, bool loop, bool isReplaceIdle = false)
    {
        if (skeletonGraphic == null || skeletonGraphic.Skeleton == null)
        {
            Debug.LogWarning("SkeletonGraphic未初始化！");
            return;
        }
        
        // Clears track 0 with zero mix time, so the next animation starts without blending from
        // the old one.
        skeletonGraphic.AnimationState.SetEmptyAnimation(0, 0);
        
        if (animationName == "")
        {
            // 如果为IDLE动画
            skeletonGraphic.AnimationState.SetAnimation(0, idleAnimationName, true);
            return;
        }
        // 播放动画
        currentTrackEntry = skeletonGraphic.AnimationState.SetAnimation(0, animationName, loop);
        
        if (isReplaceIdle)
        {
            // Later returns to idle read this field when they run, including Complete handlers
            // that are still pending, so they use the new idle.
            idleAnimationName = animationName;
        }
        
        // 如果动画设置为不循环，添加一个完成事件处理程序，以确保动画完成后恢复正常
        if (!loop)
        {
            // The handler is attached to this entry only; it restarts the looping idle when the
            // one-shot finishes.
            currentTrackEntry.Complete += (TrackEntry entry) =>
            {
                skeletonGraphic.AnimationState.SetAnimation(0, idleAnimationName, true);
            };
        }
    }
    
    public void PlayChat(string content)
    {
        if (!IsNeedChat)
            return;

        Chat.HandleChat(content);
    }
    
    [NaughtyAttributes.Button("测试动画")]
    public void TestAni()
    {
        PlayAnimation(TestAnimation, false);
    }
    
    [SpineAnimation]
    public string TestAnimation;
}
