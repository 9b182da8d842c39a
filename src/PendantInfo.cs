/*
 * Describes one pendant and turns its raw texts into runtime data. Init copies the description
 * into a template and marks known entry keywords in it, bolding them and collecting their IDs. It
 * then splits EffectString into EffectInfo entries with their behaviours, and builds the displayed
 * EffectDescription by filling {SpecialVal} and {CountVal} placeholders. RebuildEffectDescription
 * reads from the template rather than from the displayed text, so it can be called again after
 * SpecialVal or CountVal change. Entry names and sell prices come from DataManager.instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using TMPro;
using UnityEngine;

[Serializable]
public class PendantInfo
{
    [Tooltip("名称")] public string Name;
    [Tooltip("编号")] public string ID;
    [Tooltip("流派")] public string Combo;
    [Tooltip("职业限定")] public string Character;
    [Tooltip("等级")] public int Level;
    [Tooltip("效果描述")] public string EffectDescription;
    public string TemplateEffectDescription;
    [Tooltip("效果")] public string EffectString; //效果
    [Tooltip("简介")] public string Introduction; //简介
    /// <summary>
    /// Indexed by Level - 1, so level 1 reads the first base price; Level must be at least 1 and
    /// within the price array.
    /// </summary>
    public int SellPrice { get { return DataManager.instance.SellParameter.BasePendantPrices[Level - 1]; }}
    public int CanGainByPack; // 产生几率
    [Tooltip("特殊数值 可增长收益等")] public int SpecialVal;
    [Tooltip("统计值")] public int CountVal; //统计值
    private int originSpecialVal;
    public bool HaveGain; // 拥有
    /// <summary>
    /// True when EffectString contains "(Repeat)" in any letter case; a null string gives false.
    /// </summary>
    public bool Repeat { get { return EffectString == null ? false : EffectString.IndexOf("(Repeat)", StringComparison.OrdinalIgnoreCase) < 0 ? false : true; }}
    /// <summary>
    /// Filled by AnalyseEntry with the 1-based positions of matched entry names, stored as strings.
    /// </summary>
    public HashSet<string> EntryIDs = new (); // 保留的属性进行替换
    public List<EffectInfo> EffectInfo;

    /// <summary>
    /// Order matters: the template must be copied before AnalyseEntry rewrites it, and
    /// RebuildEffectDescription then reads the rewritten template.
    /// </summary>
    public void Init()
    {
        TemplateEffectDescription = EffectDescription;
        AnalyseEntry();
        AnalyseEffect();
        RebuildEffectDescription();
    }
    /// <summary>
    /// Sets only the text fields; EntryIDs stays empty and EffectInfo stays unset until Init runs.
    /// </summary>
    public PendantInfo(string name, string id, string combo, string character, int level, string effectDescription, string introduction, string effectString)
    {
        Name = name;
        ID = id;
        Combo = combo;
        Character = character;
        Level = level;
        EffectDescription = effectDescription;
        Introduction = introduction;
        EffectString = effectString;
    }
    
    /// <summary>
    /// Walks the template once. Text inside {...} is copied untouched; elsewhere each matched entry
    /// keyword is wrapped in &lt;b&gt;&lt;/b&gt;, unless it contains a &lt;sprite= tag, and its ID
    /// is recorded.
    /// </summary>
    void AnalyseEntry()
    {
        EntryIDs = new ();
      
        List<string> entryNames = DataManager.instance.GetEntryNames();
        // 预先建立词条名称到ID的映射，提高查找效率
        Dictionary<string, int> nameToIdMap = new (entryNames.Count);
        // IDs are 1-based positions in the entry-name list; if a name appears twice, the later
        // position is kept.
        for (int i = 0; i < entryNames.Count; i++)
            nameToIdMap[entryNames[i]] = i + 1;

        // 使用StringBuilder避免字符串频繁创建和拷贝
        StringBuilder resultBuilder = new (TemplateEffectDescription.Length + 8);
        bool insideSkipBlock = false; // 是否在大括号内跳过匹配

        int i2 = 0;
        while (i2 < TemplateEffectDescription.Length)
        {
            // 快速处理大括号内的文本
            char c = TemplateEffectDescription[i2];
            // Braces are copied and switch skipping on and off, so placeholders like {CountVal}
            // are never read as keywords; the first } after a { ends the skip.
            if (c == '{') { insideSkipBlock = true; resultBuilder.Append(c); i2++; continue; }
            if (c == '}') { insideSkipBlock = false; resultBuilder.Append(c); i2++; continue; }

            if (insideSkipBlock)
            {
                resultBuilder.Append(c);
                i2++;
                continue;
            }

            // 尝试匹配关键词
            string matchedKeyword = TryMatchKeyword(TemplateEffectDescription, i2, entryNames);
            // TryMatchKeyword returns the first keyword in list order that matches here, so an
            // earlier, shorter name that is a prefix of a later one takes precedence.
            if (matchedKeyword != null)
            {
                string matchName = matchedKeyword;
                // 仅当为纯英文词条时才做首字母大写
                bool isAlphaOnly = true;
                // Only ASCII letters count; any digit, symbol or non-ASCII character leaves the
                // keyword as matched for the ID lookup.
                for (int idx = 0; idx < matchedKeyword.Length; idx++)
                {
                    char ch = matchedKeyword[idx];
                    if (ch >= 128 || !char.IsLetter(ch)) { isAlphaOnly = false; break; }
                }
                // The casing change affects only the ID lookup; the text appended below keeps the
                // keyword exactly as matched.
                if (isAlphaOnly)
                    matchName = CommonFunc.FirstCharToUpper(matchName);

                // A keyword whose looked-up form is not in the map is still bolded but adds no ID.
                if (nameToIdMap.TryGetValue(matchName, out int id))
                    EntryIDs.Add(id.ToString());

                // 如果原文已经包含了spriteAsset标记，则直接使用原文，避免重复包裹
                if (matchedKeyword.Contains("<sprite="))
                {
                    resultBuilder.Append(matchedKeyword);
                }
                else
                {
                    resultBuilder.Append("<b>").Append(matchedKeyword).Append("</b>");
                }
                // Jumps past the whole keyword so none of its characters are matched again.
                i2 += matchedKeyword.Length;
                continue; // 继续处理后面字符
            }
            // 默认：直接拷贝
            resultBuilder.Append(c);
            i2++;
        }

        TemplateEffectDescription = resultBuilder.ToString();
    }

    /// <summary>
    /// Removes every space from EffectString and writes the result back. It then splits the string
    /// on '#' and parses each non-empty piece as one effect into a fresh EffectInfo list.
    /// </summary>
    public void AnalyseEffect()
    {
        // A null or empty string returns before the list is created, so EffectInfo keeps whatever
        // it held before.
        if (string.IsNullOrEmpty(EffectString))
            return;
        
        // 预处理：移除所有空格
        ReadOnlySpan<char> effectSpan = EffectString.AsSpan();
        StringBuilder cleanedEffect = new (effectSpan.Length);
        for (int i = 0; i < effectSpan.Length; i++)
        {
            if (effectSpan[i] != ' ')
                cleanedEffect.Append(effectSpan[i]);
        }
        EffectString = cleanedEffect.ToString();

        // 预估Effect数量，减少列表扩容
        int estimatedEffectCount = 4;
        EffectInfo = new List<EffectInfo>(estimatedEffectCount);

        // 分割处理逻辑
        int start = 0;
        // Example: "A<x>#B<y>" has length 9. At i=4 ('#') the piece is indices 0–3, "A<x>"; at the
        // last index, 8, the piece is 5–8, "B<y>". Two '#' in a row give an empty piece, which is
        // skipped.
        for (int i = 0; i < EffectString.Length; i++)
        {
            // 处理#分隔符或结尾
            if (EffectString[i] == '#' || i == EffectString.Length - 1)
            {
                // At the final index the current character belongs to the piece, hence the +1; at
                // a '#' the separator itself is left out.
                int effectLength = (i == EffectString.Length - 1) ? (i - start + 1) : (i - start);
                
                // 只处理非空片段
                if (effectLength > 0)
                {
                    string effectStr = EffectString.Substring(start, effectLength);
                    ParseSingleEffect(effectStr);
                }
                
                start = i + 1; // 跳过#
            }
        }
    }

    // 解析单个效果
    void ParseSingleEffect(string effect)
    {
        // 1. 获取行为名和第一个<的位置
        int pos = effect.IndexOf('<');
        // A piece with no '<' is logged and dropped, and adds no EffectInfo.
        if (pos == -1)
        {
            Debug.LogError("格式错误：找不到 '<'");
            return;
        }
        
        // The text before the first '<' is the behaviour name, for example "Heal" in "Heal<a><b>".
        string behaviourName = effect.Substring(0, pos);
        EffectInfo effectInfo = new EffectInfo(behaviourName);
        
        // 2. 先使用FindMatchingBracket找到第一个是'<'的匹配'>'
        int behaviourContentStart = pos + 1;
        int firstMatchingBracket = CommonFunc.FindMatchingBracket(effect, behaviourContentStart - 1, '<','>');
        
        // If no closing bracket is found, the effect is still added, with no behaviours added
        // here.
        if (firstMatchingBracket != -1)
        {
            // 3. 将第一个<>内的内容当作一个行为来解析
            string behaviourContent = effect.Substring(behaviourContentStart, firstMatchingBracket - behaviourContentStart);
            BehaviourInfo behaviour = CommonFunc.ParseBehaviour(behaviourContent);
            effectInfo.Behaviours.Add(behaviour);
            
            // 4. 从<>之后的位置继续循环解析所有行为
            int nextStart = firstMatchingBracket + 2;
            // nextStart is the '>' index plus 2, which steps over the '>' and the '<' expected
            // right after it; the search is given nextStart - 1, the position of that '<'.
            int nextMatchingBracket = CommonFunc.FindMatchingBracket(effect, nextStart - 1, '<','>');
            
            // Repeats until the search returns -1, adding one parsed behaviour for each following
            // <...> group, in order.
            while (nextMatchingBracket != -1)
            {
                string nextBehaviourContent = effect.Substring(nextStart, nextMatchingBracket - nextStart);
                BehaviourInfo nextBehaviour = CommonFunc.ParseBehaviour(nextBehaviourContent);
                effectInfo.Behaviours.Add(nextBehaviour);
                
                nextStart = nextMatchingBracket + 2;
                nextMatchingBracket = CommonFunc.FindMatchingBracket(effect, nextStart - 1, '<','>');
            }
        }
        
        EffectInfo.Add(effectInfo);
    }

    /// <summary>
    /// 核心逻辑：处理效果描述中的占位符替换和格式处理
    /// </summary>
    public void RebuildEffectDescription()
    {
        // 1. 预处理换行符
        string processedText = InsertNewLineBeforeCounter(TemplateEffectDescription);
        
        // 2. 替换占位符
        processedText = ReplaceValues(processedText, SpecialVal, CountVal);

        // 3. 移除占位符符号
        if (processedText.IndexOf('|') != -1)
        {
            // Copies every character except '|', so "5|0" becomes "50"; the check above skips this
            // copy when no '|' is present.
            StringBuilder removeSignBuilder = new (processedText.Length);
            for (int i = 0; i < processedText.Length; i++)
            {
                if (processedText[i] != '|')
                    removeSignBuilder.Append(processedText[i]);
            }
            processedText = removeSignBuilder.ToString();
        }

        // Only the displayed text is replaced; the template stays as it was, so the next rebuild
        // fills placeholders from the same source.
        EffectDescription = processedText;
    }

    /// <summary>
    /// 关键方法：在[内容{动态}内容]之前插入换行
    /// </summary>
    private static string InsertNewLineBeforeCounter(string text)
    {
        // Puts a line break before each '[' whose nearest following ']' has a '{' somewhere
        // between them. For example, "Hit [x{CountVal}]" gets a break before the '[', while
        // "[plain]" or a '[' with no later ']' is left as it is.
        StringBuilder resultBuilder = new (text.Length + 8);
        int len = text.Length;

        for (int i = 0; i < len; i++)
        {
            // 匹配 "[" 符号
            if (text[i] == '[')
            {
                // 向后搜索 "]" 符号
                int blockEnd = -1;
                bool hasComplexExpression = false;
                
                for (int j = i + 1; j < len; j++)
                {
                    if (text[j] == '{')
                        hasComplexExpression = true;
                    
                    if (text[j] == ']')
                    {
                        blockEnd = j;
                        break;
                    }
                }

                // [[]]内含{} 插入换行
                if (blockEnd > i && hasComplexExpression)
                {
                    resultBuilder.Append('\n');
                }
            }
            resultBuilder.Append(text[i]);
        }

        return resultBuilder.ToString();
    }

    /// <summary>
    /// 替换占位符逻辑
    /// </summary>
    private static string ReplaceValues(string text, int specialVal, int countVal)
    {
        // Replaces each {...} group. {SpecialVal} and {CountVal} become the value in bold,
        // {CountVal:N} and {SpecialVal:N} become N minus the value, and any other content becomes
        // 0. A '{' with no later '}' is copied unchanged.
        StringBuilder resultBuilder = new (text.Length + 8);
        int textLength = text.Length;

        for (int i = 0; i < textLength; i++)
        {
            char c = text[i]; // 使用indexer访问像string一样
            if (c != '{')
            {
                resultBuilder.Append(c);
                continue;
            }

            int matchingCloseBrace = -1;
            for (int j = i + 1; j < textLength; j++)
            {
                if (text[j] == '}') // 使用indexer访问
                {
                    matchingCloseBrace = j;
                    break;
                }
            }
            if (matchingCloseBrace == -1)
            {
                resultBuilder.Append(c);
                continue;
            }

            ReadOnlySpan<char> expr = text.AsSpan(i + 1, matchingCloseBrace - i - 1);

            string replacement;
            if (expr.SequenceEqual("SpecialVal".AsSpan()))
            {
                // For the four named forms, one digit directly before the brace is removed first.
                // For example, "3{CountVal}" with CountVal 5 renders as "<b>5</b>", not
                // "3<b>5</b>".
                if (resultBuilder.Length > 0 && char.IsDigit(resultBuilder[resultBuilder.Length - 1]))
                    resultBuilder.Length--;
                replacement = string.Format("<b>{0}</b>", specialVal);
            }
            else if (expr.SequenceEqual("CountVal".AsSpan()))
            {
                if (resultBuilder.Length > 0 && char.IsDigit(resultBuilder[resultBuilder.Length - 1]))
                    resultBuilder.Length--;
                replacement = string.Format("<b>{0}</b>", countVal);
            }
            else if (expr.StartsWith("CountVal:".AsSpan()))
            {
                if (resultBuilder.Length > 0 && char.IsDigit(resultBuilder[resultBuilder.Length - 1]))
                    resultBuilder.Length--;
                ReadOnlySpan<char> numSpan = expr.Slice(9); // "CountVal:".Length
                // Example: {CountVal:10} with CountVal 4 gives 6; a suffix that is not an integer
                // makes int.Parse throw.
                int offsetValue = int.Parse(numSpan, System.Globalization.NumberStyles.Integer) - countVal;
                replacement = offsetValue.ToString();
            }
            else if (expr.StartsWith("SpecialVal:".AsSpan()))
            {
                if (resultBuilder.Length > 0 && char.IsDigit(resultBuilder[resultBuilder.Length - 1]))
                    resultBuilder.Length--;
                ReadOnlySpan<char> numSpan = expr.Slice(11); // "SpecialVal:".Length
                int offsetValue = int.Parse(numSpan, System.Globalization.NumberStyles.Integer) - specialVal;
                replacement = offsetValue.ToString();
            }
            else
            {
                // Any other expression, including an empty {}, renders as 0.
                replacement = "0";
            }

            resultBuilder.Append(replacement);
            // Moves to the closing brace; the loop increment then steps past it.
            i = matchingCloseBrace;
        }

        return resultBuilder.ToString();
    }
    /// <summary>
    /// Compares each keyword at start with an ordinal, case-sensitive comparison, in list order. It
    /// returns the first keyword that fits in the remaining text and matches, or null if none does.
    /// </summary>
    private static string TryMatchKeyword(string text, int start, List<string> keywords)
    {
        // 返回匹配的关键词；无需创建子串，直接字符比较
        foreach (string kw in keywords)
        {
            if (start + kw.Length <= text.Length &&
                string.CompareOrdinal(text, start, kw, 0, kw.Length) == 0)
            {
                return kw;
            }
        }
        return null;
    }

    /// <summary>
    /// "All" accepts every character. A leading '-' makes the field an exclusion list, so "-Mage"
    /// rejects "mage" and accepts others. Both cases use a case-insensitive substring search.
    /// </summary>
    public bool HaveThisCharacter(string character)
    {
        if(Character == "All") return true;
        if(Character.Length > 0 && Character[0] == '-')
            return (Character.IndexOf(character, StringComparison.OrdinalIgnoreCase) == -1);
        else
            return (Character.IndexOf(character, StringComparison.OrdinalIgnoreCase) != -1);
    }
    
    /// <summary>
    /// Returns the text inside the first {...} of the template, for example "CountVal:10" from
    /// "{CountVal:10}". It returns an empty string if there is no '{' or if the first '{' has no
    /// later '}'.
    /// </summary>
    public string GetCountBackStr()
    {        
        // 取出TemplateEffectDescription被{}包裹的数字
        ReadOnlySpan<char> span = TemplateEffectDescription.AsSpan();
        for (int i = 0, len = span.Length; i < len; i++)
        {
            if (span[i] == '{')
            {
                for (int j = i + 1; j < len; j++)
                {
                    if (span[j] == '}')
                        return span.Slice(i + 1, j - i - 1).ToString();
                }
                break;
            }
        }
        return string.Empty;
    }
}
