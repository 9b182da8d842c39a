/*
 * Wraps Unity Analytics as a singleton that survives scene loads. BeginCollect initializes Unity
 * Services on first use and then starts collection, StopCollect stops it, and HandleGameData
 * records either a start event or an end event filled from GameManager and GameFlowManager.
 * StopCollect and HandleGameData both return at once until the services report Initialized, so
 * calls made before BeginCollect has succeeded are dropped.
 */
using System;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;

/// <summary>
/// 数据埋点：玩家同意上传数据（存档的 canUploadData）后开始收集，取消后停止；一局开始和结束时记录游戏数据。
/// Nothing is recorded before the services are started by BeginCollect, and the service keeps nothing while
/// collection is off. Kept from Scene_Begin on; a later copy destroys itself.
/// </summary>
public class AnalyticsIntergration : MonoBehaviour
{
    public static AnalyticsIntergration instance;

    private void Awake()
    {
        // A later copy destroys its GameObject and returns before touching instance, so instance
        // keeps pointing at the first copy.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 开始收集（先初始化服务）
    /// </summary>
    public async void BeginCollect()
    {
        try
        {
            // Initialization runs only the first time; later calls go straight to
            // StartDataCollection. A failure in either step is caught and logged here, because an
            // exception leaving an async void method cannot be caught by its caller.
            if (UnityServices.State != ServicesInitializationState.Initialized)
            {
                await UnityServices.InitializeAsync();
            }
            AnalyticsService.Instance.StartDataCollection();
            Debug.Log("[Analytics] 开始收集数据");
        }
        catch (Exception e)
        {
            Debug.LogError("[Analytics] 初始化失败：" + e.Message);
        }
    }

    /// <summary>
    /// 停止收集
    /// </summary>
    public void StopCollect()
    {
        if (UnityServices.State != ServicesInitializationState.Initialized)
        {
            return;
        }
        AnalyticsService.Instance.StopDataCollection();
        Debug.Log("[Analytics] 停止收集数据");
    }

    /// <summary>
    /// 记录游戏数据：isEnd 为 false 时记为一局开始，为 true 时记录本局结果并上传
    /// </summary>
    public void HandleGameData(bool isEnd)
    {
        if (UnityServices.State != ServicesInitializationState.Initialized)
        {
            return;
        }
        if (!isEnd)
        {
            AnalyticsService.Instance.RecordEvent("gameStart");
            return;
        }

        // When a manager is null, its fields are left out of the event rather than filled with
        // defaults.
        CustomEvent evt = new CustomEvent("gameEnd");
        if (GameManager.instance != null)
        {
            evt["character"] = GameManager.instance.CharacterIndex;
            evt["difficulty"] = GameManager.instance.Difficulty;
            evt["gameTime"] = GameManager.instance.PassedTime;
        }
        if (GameFlowManager.instance != null)
        {
            evt["passedYears"] = GameFlowManager.instance.PassedYears;
            evt["isPassed"] = GameFlowManager.instance.isPassed;
            evt["isEndlessMode"] = GameFlowManager.instance.isEndlessMode;
        }
        AnalyticsService.Instance.RecordEvent(evt);
        // Flush asks the service to upload the queued events now, so the end-of-game event does
        // not wait for a later upload.
        AnalyticsService.Instance.Flush();
    }
}
