/*
 * Wraps a generated input action class in a persistent singleton that turns every action's
 * performed event into named callbacks registered through AddListener. TriggerEvent filters them:
 * nothing fires while BlackBG is shown, and only the Menu action fires unless NeedShortcut is set.
 * StartRebind runs an interactive rebind of an action's first binding, rejects keys another action
 * already uses, and saves accepted overrides as JSON with ES3 under the archive path, which
 * LoadKeybindings reads back in Start and ResetKeybindings clears. Shortcut-visibility listeners
 * subscribe to OnShowShortcutChange.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

[DefaultExecutionOrder(100)] // Start after ArchivePage.Start, which chooses the slot whose key bindings it loads
public class InputManager : MonoBehaviour
{
    public bool NeedShortcut = false;
    //一个私有字典，用来存储不同输入事件（比如 “Jump”, "Attack"）对应的委托事件。
    private Dictionary<string, Action> actionEvents = new Dictionary<string, Action>();
    private PlayerInput controls;  // 由 Unity 自动生成的输入类

    // 单例实例
    public static InputManager Instance { get; private set; }
    public GameObject BlackBG;

    private void Awake()
    {
        // A duplicate returns before creating controls, so its OnEnable exits at the null check
        // and it hooks no actions.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject); // 让这个管理器在场景切换时不被销毁

        controls = new PlayerInput();
    }

    private void OnEnable()
    {
        if (controls == null) return;
        controls.Enable();

        // 自动监听所有动作
        foreach (var map in controls.asset.actionMaps)
        {
            // Each lambda captures its own action, so TriggerEvent receives the name of the action
            // that fired.
            foreach (var action in map.actions)
            {
                // 对于每个输入动作，用 Lambda 表达式自动订阅它的 performed 事件，
                // 这样我们就可以捕获动作的名称，并在动作被执行时调用 TriggerEvent()。
                action.performed += ctx => TriggerEvent(action.name);
            }
        }
    }

    private void Start()
    {
        LoadKeybindings();
    }

    private void OnDisable()
    {
        if (controls != null)
            controls.Disable();
    }

    // 支持外部添加/移除事件
    public void AddListener(string actionName, Action callback)
    {
        // The dictionary indexer throws on a missing key, so the key is seeded with null before
        // the delegate is combined.
        if (!actionEvents.ContainsKey(actionName))
            actionEvents[actionName] = null;
        actionEvents[actionName] += callback;
    }

    public void RemoveListener(string actionName, Action callback)
    {
        if (actionEvents.ContainsKey(actionName))
            actionEvents[actionName] -= callback;
    }

    private void TriggerEvent(string actionName)
    {
        // BlackBG doubles as a modal blocker: while it is active, as during rebinding, no action
        // reaches its listeners.
        if (BlackBG.activeInHierarchy) return;

        // With shortcuts off, Menu is the only action forwarded.
        if (actionName != "Menu" && !NeedShortcut)
        {
            return;
        }

        if (actionEvents.ContainsKey(actionName))
            actionEvents[actionName]?.Invoke();
    }

    // 如果你还想直接读取某些输入值（比如 Move），也可以加方法：
    public Vector2 GetVector(string actionName)
    {
        // Returns the value of the first action map that defines the name, and zero when none
        // does.
        foreach (var map in controls.asset.actionMaps)
        {
            var action = map.FindAction(actionName);
            if (action != null)
                return action.ReadValue<Vector2>();
        }
        return Vector2.zero;
    }

    public GameObject GO_Conflict;

    DG.Tweening.Tween tweener;

    #region 重要的键位变化功能
    private const string RebindsKey = "input_rebinds";

    /// <summary>
    /// 检测某个新绑定是否与现有冲突
    /// </summary>
    public bool HasConflict(string targetAction, string newBindingPath)
    {
        // Enumerating the generated class visits every action in all maps.
        foreach (var action in controls)
        {
            if (action.name == targetAction) continue; // 跳过目标自己

            foreach (var binding in action.bindings)
            {
                // An override wins over the default path; a binding with no override is compared
                // by its default path.
                if (binding.overridePath == newBindingPath || 
                    (string.IsNullOrEmpty(binding.overridePath) && binding.path == newBindingPath))
                {
                    Debug.LogWarning($"按键冲突: {targetAction} 和 {action.name} 都绑定了 {newBindingPath}");
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 修改按键
    /// </summary>
    /// <param name="action"></param>
    public void StartRebind(string actionName, Action<string> onComplete = null, Action onCancel = null)
    {

        // Stops UI navigation so the key pressed for the rebind does not also move the selected UI
        // element.
        EventSystem.current.sendNavigationEvents = false;

        //显示黑色背景
        BlackBG.SetActive(true);

        var action = controls.asset.FindAction(actionName);  // controls 是你的 PlayerInput 类对象
        
        if (action == null)
        {
            Debug.LogError($"Action {actionName} not found.");
            return;
        }

        // Interactive rebinding needs the action disabled; it is re-enabled in both completion and
        // cancel handlers.
        action.Disable();

        action
            .PerformInteractiveRebinding()    // 检测所有类型输入
            .WithControlsExcluding("<Mouse>/leftButton") // 可选，排除鼠标按键（比如你只想允许键盘）
            .WithControlsExcluding("<Mouse>/rightButton") // 可选，排除鼠标按键（比如你只想允许键盘）
            .WithControlsExcluding("<Mouse>/position")
            .WithControlsExcluding("*/press")// 把 Pressure 这类噪音通道屏蔽
            .OnComplete(operation =>
            {
                // Only the first binding is read, so actions with several bindings are checked and
                // displayed by that one alone.
                string newPath = action.bindings[0].overridePath;

                // 检查冲突
                if (HasConflict(actionName, newPath))
                {
                    // 撤销这次改绑（或者你可以选择“交换”绑定）
                    action.RemoveAllBindingOverrides();
                    Debug.Log("冲突: 该按键已被占用，请换一个。");
                    GO_Conflict.SetActive(true);
                    if (tweener != null && tweener.IsActive())
                    {
                        tweener.Kill();
                    }

                    // 两秒后关掉面板
                    tweener = DOVirtual.DelayedCall(2, () =>
                    {
                        BlackBG.SetActive(false);
                    });
                }
                else
                {
                    SaveKeybindings();
                    onComplete?.Invoke(action.bindings[0].ToDisplayString());
                    BlackBG.SetActive(false);
                }

                // Sends NeedShortcut itself, not isShowShortcut, after either outcome.
                OnShowShortcutChange?.Invoke(NeedShortcut);

                action.Enable();

                // The rebinding operation must be disposed to free its resources once it finishes.
                operation.Dispose();

                EventSystem.current.sendNavigationEvents = true;
            })
            .OnCancel(operation =>
            {
                action.Enable();
                operation.Dispose();
                onCancel?.Invoke();

               EventSystem.current.sendNavigationEvents = true;
           })
            .Start();
    }

    /// <summary>
    /// 保存当前所有按键修改
    /// </summary>
    public void SaveKeybindings()
    {
        string json = controls.asset.SaveBindingOverridesAsJson();
        ES3.Save(RebindsKey, json, SaveManager._instance.ArchiveSavePath);
    }

    /// <summary>
    /// 加载玩家保存过的按键修改（如果有）
    /// </summary>
    public void LoadKeybindings()
    {
        if (ES3.KeyExists(RebindsKey, SaveManager._instance.ArchiveSavePath))
        {
            string json = ES3.Load<string>(RebindsKey, SaveManager._instance.ArchiveSavePath);
            // The true argument clears existing overrides before applying the saved ones, so stale
            // overrides do not mix in.
            controls.asset.LoadBindingOverridesFromJson(json, true);
        }
    }

    /// <summary>
    /// 重置所有按键修改（恢复默认）
    /// </summary>
    public void ResetKeybindings()
    {
        // Clears overrides in memory and deletes the saved JSON, so the defaults also apply after
        // the next load.
        controls.asset.RemoveAllBindingOverrides();
        if (ES3.KeyExists(RebindsKey, SaveManager._instance.ArchiveSavePath))
        {
            ES3.DeleteKey(RebindsKey, SaveManager._instance.ArchiveSavePath);
        }
    }

    /// <summary>
    /// 获取当前行为绑定的按键名字（用于显示）
    /// </summary>
    public string GetBindingDisplay(string actionName)
    {
        var action = controls.asset.FindAction(actionName);
        if (action == null) return "N/A";

        // Shows only the first binding, matching what StartRebind changes.
        return action.bindings[0].ToDisplayString();
    }

    #endregion

    public bool isShowShortcut;
    /// <summary>
    /// 改变显示快捷键
    /// </summary>
    public Action<bool> OnShowShortcutChange;

    public void ChangeShowShortcut(bool active)
    {
        isShowShortcut = active;
        // Listeners get true only when shortcuts are both requested and enabled.
        OnShowShortcutChange?.Invoke(active && NeedShortcut);
    }


    public void AddShowShortListener(Action<bool> callback)
    {
        OnShowShortcutChange += callback;
    }

    public void RemoveShowShortListener(Action<bool> callback)
    {
        OnShowShortcutChange -= callback;
    }
}
