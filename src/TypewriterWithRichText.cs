using System;
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;

/// <summary>
/// Types fullText into its text component one visible character at a time. Rich-text tags
/// (&lt;b&gt;, &lt;color=...&gt;, &lt;sprite=...&gt;) are written whole with the character that
/// follows them, so the markup is never shown half typed. OnFinish is raised when the whole text is
/// shown; PlayGlitchAndDelete scrambles the shown characters and then erases them from the end.
/// </summary>
public class TypewriterWithRichText : MonoBehaviour
{
    [Header("引用")]
    public TMP_Text TMP;

    public string fullText;

    [Header("打字")]
    [Tooltip("每个字的时间")] public float typeSpeed = 0.05f;

    [Header("乱码删除")]
    [Tooltip("乱码持续时间")] public float glitchDuration = 0.5f;
    [Tooltip("乱码刷新间隔")] public float glitchInterval = 0.05f;
    [Tooltip("每删一个字的时间")] public float deleteSpeed = 0.02f;

    public event Action OnFinish;

    private Coroutine typingCoroutine;

    private const string GlitchChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789#$%&*";

    // Resolved on first use: sentences may be typed before their object was ever active.
    private TMP_Text Text
    {
        get
        {
            if (TMP == null)
                TMP = GetComponent<TMP_Text>();
            return TMP;
        }
    }

    #region 打字

    /// <summary>
    /// Types fullText on this object's own coroutine; a typing still running is restarted.
    /// </summary>
    public void StartTyping()
    {
        if (typingCoroutine != null)
            StopCoroutine(typingCoroutine);
        typingCoroutine = StartCoroutine(Appear());
    }

    /// <summary>
    /// Shows the object at full alpha and types fullText; ends (and raises OnFinish) when the whole
    /// text is shown. Callers may run it on their own coroutine and wait for it.
    /// </summary>
    public IEnumerator Appear()
    {
        gameObject.SetActive(true);
        SetAlpha(1);
        string content = fullText ?? "";
        Text.text = "";

        int index = 0;
        float timer = 0f;
        while (index < content.Length)
        {
            timer += Time.deltaTime;
            // Several characters may be due in one frame when typeSpeed is shorter than a frame.
            while (timer >= typeSpeed && index < content.Length)
            {
                timer -= typeSpeed;
                index = NextIndex(content, index);
            }
            Text.text = content.Substring(0, index);
            yield return null;
        }

        Text.text = content;
        typingCoroutine = null;
        OnFinish?.Invoke();
    }

    /// <summary>
    /// The end of the next visible character after index, with the tags before and right after it.
    /// </summary>
    internal static int NextIndex(string content, int index)
    {
        index = SkipTags(content, index);
        if (index < content.Length)
            index++;
        return SkipTags(content, index);
    }

    private static int SkipTags(string content, int index)
    {
        while (index < content.Length && content[index] == '<')
        {
            int end = TagEnd(content, index);
            if (end < 0)
                break;
            index = end + 1;
        }
        return index;
    }

    /// <summary>
    /// Index of the '&gt;' closing a tag that starts at index, or -1 when the '&lt;' is plain text.
    /// </summary>
    private static int TagEnd(string content, int index)
    {
        int close = content.IndexOf('>', index + 1);
        if (close < 0)
            return -1;
        int nextOpen = content.IndexOf('<', index + 1);
        if (nextOpen >= 0 && nextOpen < close)
            return -1;
        return close;
    }

    #endregion

    #region 显隐

    public void SetAlpha(float alpha)
    {
        Text.alpha = alpha;
    }

    #endregion

    #region 乱码删除

    public void GlithAndDelete()
    {
        StartCoroutine(PlayGlitchAndDelete());
    }

    /// <summary>
    /// Scrambles the visible characters for glitchDuration, then removes them one by one from the
    /// end until the text is empty.
    /// </summary>
    public IEnumerator PlayGlitchAndDelete()
    {
        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
            typingCoroutine = null;
        }
        string shown = Text.text ?? "";

        float timer = 0f;
        float scrambleTimer = glitchInterval;
        while (timer < glitchDuration)
        {
            timer += Time.deltaTime;
            scrambleTimer += Time.deltaTime;
            if (scrambleTimer >= glitchInterval)
            {
                scrambleTimer = 0f;
                Text.text = Scramble(shown);
            }
            yield return null;
        }

        string scrambled = Scramble(shown);
        int length = scrambled.Length;
        timer = 0f;
        while (length > 0)
        {
            timer += Time.deltaTime;
            while (timer >= deleteSpeed && length > 0)
            {
                timer -= deleteSpeed;
                length = PreviousIndex(scrambled, length);
            }
            Text.text = scrambled.Substring(0, length);
            yield return null;
        }

        Text.text = "";
    }

    /// <summary>
    /// Replaces every visible character outside tags (whitespace kept) by a random one.
    /// </summary>
    private static string Scramble(string content)
    {
        StringBuilder builder = new StringBuilder(content.Length);
        int i = 0;
        while (i < content.Length)
        {
            if (content[i] == '<')
            {
                int end = TagEnd(content, i);
                if (end >= 0)
                {
                    builder.Append(content, i, end - i + 1);
                    i = end + 1;
                    continue;
                }
            }
            char c = content[i];
            builder.Append(char.IsWhiteSpace(c) ? c : GlitchChars[UnityEngine.Random.Range(0, GlitchChars.Length)]);
            i++;
        }
        return builder.ToString();
    }

    /// <summary>
    /// The length that drops the last visible character (with the tags written with it) from the
    /// first length characters.
    /// </summary>
    private static int PreviousIndex(string content, int length)
    {
        int index = 0;
        int previous = 0;
        while (index < length)
        {
            previous = index;
            index = NextIndex(content, index);
            if (index == previous)
                break;
        }
        return previous;
    }

    #endregion
}
