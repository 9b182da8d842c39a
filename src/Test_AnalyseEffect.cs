/*
 * Inspector-driven test bench for the effect-string parsing and evaluation helpers. Each button
 * reads the public string fields and logs or stores the results. The buttons cover splitting
 * effect blocks, classifying result strings, evaluating Operation(...) expressions, testing a
 * regex, running commands, localization lookups, line breaking and the seed Encode/Decode helpers.
 */
using Common;
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

public class Test_AnalyseEffect : MonoBehaviour
{
    #region 对EffectInfo的分析
    public string EffectString;

    public List<EffectInfo> EffectInfo;
    [Button("Test", EButtonEnableMode.Always)]
    public void AnalyseEffect()
    {
        //移除空格
        EffectString = EffectString.Replace(" ", "");

        //分割行为块
        string[] effects = EffectString.Split('#');
        this.EffectInfo = new List<EffectInfo>();


        //行为块
        foreach (string item in effects)
        {
            if (string.IsNullOrEmpty(item)) continue;

            //Type<A<B<C>>,can ue>#
            int firstBracket = item.IndexOf('<');
            if (firstBracket == -1)
            {
                Console.WriteLine("格式错误：找不到 '<'");
                continue;
            }

            //Type
            string type = item.Substring(0, firstBracket);
            EffectInfo effectInfo = new EffectInfo(type);

            //A<B<C>>,can ue>
            int bracketStart = firstBracket + 1;
            int matchingEnd = CommonFunc.FindMatchingBracket(item, bracketStart - 1, '<', '>');

            while (matchingEnd != -1)
            {
                //A<B<C>>,can use
                BehaviourInfo behaviourInfo = CommonFunc.ParseBehaviour(item.Substring(bracketStart, matchingEnd - bracketStart));

                effectInfo.Behaviours.Add(behaviourInfo);

                // The loop walks through directly adjacent bracket groups. For "T<X><Y>", the
                // first match ends at index 3 and yields "X". bracketStart then becomes 5, and the
                // next search starts at index 4, the '<' of the second group, which yields "Y".
                bracketStart = matchingEnd + 2;
                matchingEnd = CommonFunc.FindMatchingBracket(item, bracketStart - 1, '<', '>');
            }

            EffectInfo.Add(effectInfo);
        }
    }
    #endregion


    #region 对行为块效果的分析
    public List<string> Result1;

    public List<string> Result2;

    [Button("Result", EButtonEnableMode.Always)]
    public void AnalyseResult()
    {
        //得到参数
        Result1.Clear();
        Result2.Clear();

        //Add_card_type,Spe_card,Curr,fee
        string pattern = @"^[^,]+(,[^,]+){2,3}$";


        if (Regex.IsMatch(EffectString, pattern))
        {
            //Add_card_type,Spe_card,Curr,fee
            string[] para = EffectString.Split(',');
            foreach (string item in para)
            {
                Result1.Add(item);
            }
            return;
        }
        else
        {
            //Type(A;B;C;D)
            string pattern2 = @"(\w+)\((.*)\)";
            Match match1 = Regex.Match(EffectString, pattern2);
            if (!match1.Success)
            {
                throw new Exception("无法识别" + EffectString);
            }

            string strOp = match1.Groups[1].Value;
            string[] operations = match1.Groups[2].Value.Split(';');
            Result2.Add(strOp);
            foreach (string item in operations)
            {
                Result2.Add(item);
            }
            return;
        }
    }
    #endregion


    #region 计算Operation中的字符串
    [Button("OP", EButtonEnableMode.Always)]
    public void TestOperation()
    {
        Debug.Log(Operation(EffectString, null, Vector2Int.zero));
    }

    public static float Operation(string input, CardInfo Self, Vector2Int coordinate)
    {
        float res = 0;

        // The code removes the "Operation(" prefix and the final character.
        input = input.Substring("Operation(".Length, input.Length - "Operation(".Length - 1);
        // The lookbehind and lookahead split on both sides of each operator, so "a+b" becomes a,
        // +, b. Empty tokens between adjacent operators are skipped below.
        string[] arr1 = Regex.Split(input, @"(?<=[+\-*/^])|(?=[+\-*/^])");

        List<string> operands = new List<string>();
        List<string> operations = new List<string>();

        foreach (var item in arr1)
        {
            if (string.IsNullOrEmpty(item)) continue;

            if ("+-*/^".Contains(item))
            {
                operations.Add(item);
                Debug.Log("符号：" + item);
            }
            else
            {
                operands.Add(item);
                Debug.Log("操作数：" + item);

            }

        }

        res = EffectHandle.GetGoalVal(operands[0], Self, coordinate);
        // After the first operand is removed, operands[i] lines up with operations[i]. Evaluation
        // runs strictly left to right with no precedence. If the operands resolve to 2, 3 and 4,
        // then "2+3*4" gives (2+3)*4 = 20.
        operands.RemoveAt(0);


        for (int i = 0; i < operands.Count; i++)
        {
            switch (operations[i])
            {
                case "+":
                    res += EffectHandle.GetGoalVal(operands[i], Self, coordinate);
                    continue;
                case "-":
                    res -= EffectHandle.GetGoalVal(operands[i], Self, coordinate);
                    continue;
                case "*":
                    res *= EffectHandle.GetGoalVal(operands[i], Self, coordinate);
                    continue;
                case "/":
                    res /= EffectHandle.GetGoalVal(operands[i], Self, coordinate);
                    continue;
                case "^":
                    // Both sides are truncated to int before the power is taken, so 2.9^2 is
                    // computed as 2^2.
                    res = CommonFunc.FastPower((int)res, (int)EffectHandle.GetGoalVal(operands[i], Self, coordinate));
                    continue;
            }

        }
        return res;
    }
    #endregion


    #region 匹配
    [Header("匹配")]
    public string MatchString;
    public string Pattern;
    [Button]
    public void Match()
    {
        Match match1 = Regex.Match(MatchString, Pattern);
        if (match1.Success)
        {
            Debug.Log("匹配成功");
            // Group 0 is the whole match, and the following groups are the capture groups in
            // order.
            for (int i = 0; i < match1.Groups.Count; i++)
            {
                Debug.Log("Group" + i + ": " + match1.Groups[i].Value);
            }
        }
        else
        {
            Debug.Log("匹配失败");

        }

    }
    #endregion


    #region 执行效果
    [Header("命令行执行效果")]
    public string Command;
    [Button]
    public void ExecuteCommand()
    {
        string[] lineCommands = Command.Split("#");

        foreach (string item in lineCommands)
        {
            // Each '#'-separated command runs with "Editor" as its source and default coordinates,
            // and the out count is discarded.
            EffectHandle.ExecuteResult(item, "Editor", out int count, null, default(Vector2Int), default(Vector3), null);
        }
    }
    #endregion


    #region 字符串的本地化

    [Header("中文找本地化ID")]
    public string Str_CN;
    [Header("中文找本地化ID")]
    public string TableName;

    [Button]
    public void CNGetLocalizedID()
    {
        Debug.Log(CommonFunc.GetKeyByChineseValue(TableName, Str_CN));
    }


    [Header("英文字符串换行测试")]
    public string Str_ENLine;
    public int En_LineBreakLength;

    [Button]
    public void ENLineTest()
    {
        Debug.Log(CommonFunc.InsertLineBreaks(Str_ENLine, En_LineBreakLength));
    }
    #endregion


    #region 验证种子加密逻辑
    [Button]
    public void TestDecode()
    {
        // Together with TestEncode, this lets an Encode(Seed) result be pasted into SeedString and
        // checked by hand.
        Debug.Log("Decode:" + IntObfuscator.Decode(SeedString));

    }
    [Button]
    public void TestEncode()
    {
        Debug.Log("Encode:" + IntObfuscator.Encode(Seed));
    }

    [Header("种子测试")]
    public int Seed;
    public string SeedString;
    #endregion
}
