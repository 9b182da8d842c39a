using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Reveals a text left to right over Duration after a delay, keeping rich-text tags whole.
/// CompleteAni shows the whole text at once.
/// </summary>
public class Display_UIText_Reveal : MonoBehaviour
{
    [Header("引用")]
    public TMP_Text TMP;

    [Header("动画")]
    [Tooltip("显示全部文字的时间")] public float Duration = 0.5f;

    private string content = "";
    private Tweener tweener;

    private TMP_Text Text
    {
        get
        {
            if (TMP == null)
                TMP = GetComponent<TMP_Text>();
            return TMP;
        }
    }

    public void Display(string text, float delay)
    {
        if (tweener != null && tweener.IsActive())
            tweener.Kill();

        content = text ?? "";
        Text.text = "";
        int count = VisibleCount(content);
        tweener = DOTween.To(() => 0, x => Text.text = Cut(content, x), count, Duration)
            .SetEase(Ease.Linear)
            .SetDelay(delay)
            .OnComplete(() => Text.text = content);
    }

    public void CompleteAni()
    {
        if (tweener != null && tweener.IsActive())
            tweener.Complete();
    }

    /// <summary>
    /// Characters outside tags.
    /// </summary>
    private static int VisibleCount(string text)
    {
        int count = 0;
        int index = 0;
        while (index < text.Length)
        {
            index = TypewriterWithRichText.NextIndex(text, index);
            count++;
        }
        return count;
    }

    /// <summary>
    /// The first count visible characters, with every tag met on the way.
    /// </summary>
    private static string Cut(string text, int count)
    {
        int index = 0;
        for (int i = 0; i < count && index < text.Length; i++)
        {
            index = TypewriterWithRichText.NextIndex(text, index);
        }
        return text.Substring(0, index);
    }
}
