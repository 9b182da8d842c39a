/*
 * Inspector buttons add or strip a colour tag around quoted speech in every map event's content.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// 单局游戏中，永恒不变的地图事件
/// </summary>
[CreateAssetMenu(fileName = "Data", menuName = "Data/MapEvent", order = 2)]
public class MapEventData : ScriptableObject
{
    public List<Class_MapEvent> mapEvents;
    [Button("对话上色")]
    public void AddColorToChat()
    {
        foreach (var c in mapEvents)
        {
            c.Content = AddColorToQuotedText(c.Content);
        }
    }
    [Button("取消对话上色")]
    public void RemoveAddColorFromChat()
    {
        foreach (var c in mapEvents)
        {
            // Removes exactly the opening tag and the closing-tag-plus-newline that
            // AddColorToQuotedText inserts.
            c.Content = c.Content.Replace("<color=#62B2E0>", "");
            c.Content = c.Content.Replace("</color>\n", "");
        }
    }

    /// <summary>
    /// Lazily matches each span between Chinese curly quotes, keeps the quotes, wraps the span in
    /// the colour tag and appends a newline. Running it twice wraps already coloured text again.
    /// </summary>
    public static string AddColorToQuotedText(string input)
    {
        // 正则表达式匹配双引号内的任何内容
        string pattern = "“(.*?)”";

        // 替换文本，使用HTML颜色代码包裹双引号内的部分
        // 这里使用#62B2E0来表示题干专用的颜色
        string replacement = "<color=#62B2E0>“$1”</color>\n";

        // 执行替换操作
        string result = Regex.Replace(input, pattern, replacement);

        return result;
    }
}
