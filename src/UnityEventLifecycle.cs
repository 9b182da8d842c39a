/*
 * Raises inspector-assigned UnityEvents when the component is enabled or disabled. Either event
 * may be left null.
 */
using UnityEngine;
using UnityEngine.Events;

public class UnityEventLifecycle : MonoBehaviour
{
    [Header("当启用时调用（OnEnable）")] public UnityEvent onEnableEvent;
    [Header("当关闭时调用（OnDisable）")] public UnityEvent onDestroyEvent;

    private void OnEnable()
    {
        onEnableEvent?.Invoke();
    }

    private void OnDisable()
    {
        // onDestroyEvent fires on every disable, not only when the object is destroyed.
        onDestroyEvent?.Invoke();
    }
}
