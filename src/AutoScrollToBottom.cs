/*
 * Each time the object is enabled, it waits one frame, then sets the assigned ScrollRect's
 * vertical position to the bottom.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AutoScrollToBottom : MonoBehaviour
{
    public ScrollRect scrollRect;

    void OnEnable()
    {
        StartCoroutine(ScrollToBottomNextFrame());
    }

    IEnumerator ScrollToBottomNextFrame()
    {
        yield return null; // 等下一帧布局更新完
        scrollRect.verticalNormalizedPosition = 0f; // 滚动到底部
    }
}
