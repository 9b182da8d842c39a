/*
 * Estimates how long a dialogue line stays on screen: a base time, plus a cost per CJK ideograph
 * and a cost per run of ASCII letters.
 */
using System.Linq;
using System.Text.RegularExpressions;

public static class DialogueTimingHelper
{
    /// <summary>
    /// 根据文本内容计算停留时间
    /// </summary>
    /// <param name="text">台词文本（已去掉标签）</param>
    /// <param name="cnDelayPerChar">中文每字停留时间（秒）</param>
    /// <param name="enDelayPerWord">英文每单词停留时间（秒）</param>
    /// <param name="baseTime">基础停留时间（保证短文本也能看清）</param>
    /// <returns>总停留时间（秒）</returns>
    public static float GetStayTime(string text, float cnDelayPerChar = 0.12f, float enDelayPerWord = 0.22f, float baseTime = 0.5f)
    {
        // Null, empty or whitespace-only text gets only the base time.
        if (string.IsNullOrWhiteSpace(text))
            return baseTime;

        // 中文字符数
        int cnCount = text.Count(c => c >= 0x4E00 && c <= 0x9FFF);

        // 英文单词数（简单切单词）
        int enCount = Regex.Matches(text, @"[A-Za-z]+").Count;

        // 总时间
        return baseTime + cnCount * cnDelayPerChar + enCount * enDelayPerWord;
    }
}
