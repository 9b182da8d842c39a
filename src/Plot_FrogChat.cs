/*
 * Builds the frog's speech bubbles. FrogChatData describes one line: plain or localized text, an
 * animator state name, a face index and a minimum wait. Plot_FrogChat is one bubble. It types its
 * text piece by piece, keeping rich-text tags whole, and after each piece it widens its frame to
 * the text's preferred width plus the padding held by PlotManager. A left click anywhere makes it
 * show the rest of the text at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using NaughtyAttributes;
using DG.Tweening;


[System.Serializable]
public class FrogChatData
{
    public string content;
    public LocalizedString LocalizeStr;
    public string aniName;
    public int frogFace;
    public float waitNext;
    /// <summary>
    /// Recomputed on every read from the current text. waitNext is floored at 1, so a value of 0 or
    /// 0.5 is passed as 1.
    /// </summary>
    public float waitToNext => DialogueTimingHelper.GetStayTime(GetContent(), 0.12f, 0.22f, Mathf.Max(waitNext, 1f));

    public string GetContent()
    {
        // An empty localized reference falls back to the plain content field.
        if (LocalizeStr.IsEmpty)
        {
            return content;
        }
        return LocalizeStr.GetLocalizedString();
    }
}
public class Plot_FrogChat :MonoBehaviour
{
    public TextMeshProUGUI TMP_Chat;
    public RectTransform ChatFrame;
    public CanvasGroup canvasGroup;

    /// <summary>
    /// Read through the singleton, so a PlotManager must have run Awake before any bubble is laid
    /// out.
    /// </summary>
    public float ChatFramePadding => PlotManager.instance.ChatFramePadding;
    private bool skipRequested = false; // 是否请求跳过

    [Button]
    public void ShowSelf()
    {
        // Retypes whatever text the bubble already holds, at 0.03 seconds per piece.
        StartCoroutine(ShowChatText(TMP_Chat.text, 0.03f));
    }
    public IEnumerator ShowChatText(string content, float typeSpeed)
    {
        TMP_Chat.text = ""; // 清空内容
        // Cleared at the start so a click from before this bubble began does not skip it.
        skipRequested = false;

        // 将富文本拆分为逻辑结构
        List<string> contentParts = ParseRichText(content);
        foreach (string part in contentParts)
        {
            // Tags are appended whole, so TextMeshPro never parses a half-written tag such as
            // "<colo" as visible text.
            TMP_Chat.text += part;

            // 动态调整 ChatFrame 大小
            float preferredWidth = TMP_Chat.preferredWidth;
            ChatFrame.sizeDelta = new Vector2(preferredWidth + ChatFramePadding, ChatFrame.sizeDelta.y);

            // Checked after each piece. On a skip, the full text is set, the frame is resized once
            // more, and the loop ends without a further wait.
            if (skipRequested)
            {
                TMP_Chat.text = content;

                // 动态调整 ChatFrame 大小
                preferredWidth = TMP_Chat.preferredWidth;
                ChatFrame.sizeDelta = new Vector2(preferredWidth + ChatFramePadding, ChatFrame.sizeDelta.y);
                break;
            }
            yield return new WaitForSeconds(typeSpeed);
        }
    }
    private void Update()
    {
        if (Input.GetMouseButtonDown(0)) // 鼠标左键点击跳过
        {
            skipRequested = true;
        }
    }
    /// <summary>
    /// Splits text into single characters and whole tags. For example, "a&lt;b&gt;c" gives "a",
    /// "&lt;b&gt;", "c". A '&lt;' with no later '&gt;' becomes a one-character part, and an empty
    /// string gives an empty list.
    /// </summary>
    private List<string> ParseRichText(string input)
    {
        List<string> parts = new List<string>();
        int i = 0;

        while (i < input.Length)
        {
            if (input[i] == '<') // 找到标记起始
            {
                int closingIndex = input.IndexOf('>', i);
                if (closingIndex != -1)
                {
                    string richTextTag = input.Substring(i, closingIndex - i + 1);
                    parts.Add(richTextTag);
                    i = closingIndex + 1;
                }
                else
                {
                    parts.Add(input[i].ToString());
                    i++;
                }
            }
            else
            {
                parts.Add(input[i].ToString());
                i++;
            }
        }

        return parts;
    }

    /// <summary>
    /// The CanvasGroup fades the whole bubble, frame and text together.
    /// </summary>
    public void SetAlpha(float a)
    {
        canvasGroup.alpha = a;
    }

}
