using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

/// <summary>
/// 动态加载图片：按标签（"Character-流派"、"Character-All"）从 Addressables 加载卡牌/挂件图，按图片名（卡牌ID、
/// 挂件ID、"Self-ID"）取图，游戏结束时卸载。
/// A picture that was never loaded is given as a blank placeholder sprite named after its key, the same one for
/// the same key. Kept from Scene_Begin on, since the pictures loaded before a scene change are used after it;
/// a later copy destroys itself.
/// </summary>
public class AddressableAssetManager : MonoBehaviour
{
    public static AddressableAssetManager instance;

    // 已加载的图片，以图片名为键
    private readonly Dictionary<string, Sprite> loadedSprites = new Dictionary<string, Sprite>();
    private readonly List<AsyncOperationHandle<IList<Sprite>>> handles = new List<AsyncOperationHandle<IList<Sprite>>>();

    // 没有加载到的图片用空白图代替
    private readonly Dictionary<string, Sprite> placeholders = new Dictionary<string, Sprite>();
    private Texture2D blankTexture;
    private const int BlankSize = 4;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 按标签加载图片。isUnion 为 true 时加载带有任一标签的图片，为 false 时只加载同时带有全部标签的图片。
    /// The task ends when the load has finished, loaded or not; a failure is logged.
    /// </summary>
    public async Task LoadSpritesByLabels(string[] labels, bool isUnion)
    {
        AsyncOperationHandle<IList<Sprite>> handle = Addressables.LoadAssetsAsync<Sprite>(labels, sprite =>
            {
                if (sprite != null)
                {
                    loadedSprites[sprite.name] = sprite;
                }
            },
            isUnion ? Addressables.MergeMode.Union : Addressables.MergeMode.Intersection);
        handles.Add(handle);
        try
        {
            await handle.Task;
        }
        catch (Exception e)
        {
            Debug.LogError("[Addressables] 加载失败：" + string.Join(",", labels) + "  " + e.Message);
            return;
        }

        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            int count = handle.Result != null ? handle.Result.Count : 0;
            Debug.Log($"[Addressables] 加载完成：{string.Join(",", labels)}  共{count}张");
        }
        else
        {
            Debug.LogError("[Addressables] 加载失败：" + string.Join(",", labels) + "  " + handle.OperationException);
        }
    }

    /// <summary>
    /// 根据图片名取图；没有加载过的返回空白图
    /// </summary>
    public Sprite GetPic(string key)
    {
        if (loadedSprites.TryGetValue(key, out Sprite sprite) && sprite != null)
        {
            return sprite;
        }
        if (!placeholders.TryGetValue(key, out sprite))
        {
            if (blankTexture == null)
            {
                blankTexture = new Texture2D(BlankSize, BlankSize);
            }
            sprite = Sprite.Create(blankTexture, new Rect(0, 0, BlankSize, BlankSize), new Vector2(0.5f, 0.5f));
            sprite.name = key;
            placeholders[key] = sprite;
            Debug.LogWarning("[Addressables] 没有加载图片 " + key + "，使用空白图");
        }
        return sprite;
    }

    /// <summary>
    /// 卸载全部动态加载的图片，from 为调用处（用于日志）
    /// </summary>
    public void UnloadSprites(string from)
    {
        foreach (var handle in handles)
        {
            if (handle.IsValid())
            {
                Addressables.Release(handle);
            }
        }
        handles.Clear();
        loadedSprites.Clear();
        Debug.Log("[Addressables] 卸载全部图片：" + from);
    }
}
