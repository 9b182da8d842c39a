/*
 * Interprets effect strings at run time. ExecuteResult trims a result and decides from its
 * top-level commas whether it is a function call or a value change, then hands it to ExexcuteFunc,
 * ExecuteForNum or ExecuteForStr. These resolve card ranges through ResolveRange, compute numbers
 * through GetGoalVal and the field lookups, and write card, pendant or global values; some globals
 * change through broadcast events. Text scanning tracks bracket depth in Split, FindMatching and
 * IndexOfTopLevel, and only Split also skips double-quoted text. The static state is the compiled
 * card-condition cache and one sink field, and every manager is read through its current instance
 * at call time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Common;
using Manager;
using UnityEngine;

/// <summary>
/// 效果语言的解释器：卡牌、挂件、灾年、Buff、地图事件选项、无尽 Buff、开局效果、教学与编辑器命令都从这里执行。
/// EffectHandleOptimized（拆分缓存）、ConditionCompiler / IfExpressionCache（条件）、GoalValCache（目标值）是它的前端。
///
/// 结果有两种形式（顶层逗号决定，括号和双引号内的逗号不算）：
///   数值变化 "范围,数值名,目标值"：目标值以 '=' 开头为赋值、'*' 开头为乘、否则为加；
///     数值名在 ValueTableData 中为 Num 走 ExecuteForNum，否则走 ExecuteForStr。
///     范围：Global（全局数值）、SelfPendant（自身挂件）、或 GetCardInfoByRange 能解析的卡牌范围。
///   函数 "Name(p1;p2)"：由 ExexcuteFunc 执行；"(Tag)" 这样的空名标签不做事，未知函数 Debug.LogError。
///
/// 卡牌范围：Self、Chosen（coord 处的地块物品，即法术选中的物品）、Land、Around、Left、Right、LeftAndRight（LandManager.GetLands）、Bag、Hand、Discard、
///   Deck（背包+手牌+弃牌+地块）、DeckExceptRepeatDerivative（Deck 中同一衍生物实例只取一次）、
///   CardCollection（DataManager 的卡牌表）、GetCollection(条件)（卡牌表按条件筛选）、
///   Filter(范围'(条件)) 或 范围'(条件)（范围按条件筛选，范围须在 RangeTableData 中 CanFilter）。
///   条件是 CheckCardConditions 的三段式："Type'Is'Plant & Name'Contain'蘑菇 | ..."。
///
/// 目标值（GetGoalVal）：数字、{引用}（{数值名} 取自身卡牌/挂件/全局的数值，{域:数值名} 同 GetDataInt）、
///   Operation(a+b*c)（从左到右计算 + - * / ^，操作数本身是目标值）、Tally(范围)（卡牌数）、
///   CountSpecialVal(范围)（SpecialVal 之和）、GetDataInt(域:数值名)（域为 SelfCard、SelfPendant、Global 或卡牌范围）、
///   RandomInt(min,max)（含两端）、GetAroundEmptyLandCount（周围空地数）。
///
/// 函数（ExexcuteFunc）及其调用：
///   OpenBox(下标)                           MapManager.OpenBox
///   SpinWheel(id)                           MapManager.SpinWheel
///   EventTurn(事件ID[;换图])                MapManager.EventTurn(string, bool)
///   OpenBingoOrScratch(类型[;次数])         BingoAndScratch.OpenBingoOrScratch（Bingo / Scratch / WonderFrog）
///   AddCard(卡名或ID[;张数])                BagManager.AddCard
///   DrawCard([张数[;条件]])                 BagManager.DrawCard
///   RandomForcePlace(卡名或ID[;个数])       LandManager.RandomForcePlace
///   GroundCardBack(范围[;回背包])           LandManager.GroundCardBack
///   TriggerItem(范围;触发名)                LandManager.TriggerItem
///   AllGrow([次数]) / RandomGrow([次数])    LandManager.AllGrow / RandomGrow
///   AddPendant(挂件ID或名)                  PendantManager.AddPendant
///   DestroyPendant(挂件名)                  PendantManager.DestroyPendant
///   AddBuffThisRound(buff) / AddBuffWithRoundCount(buff;回合) / AddBuffThisYear(buff) /
///   AddBuffWithYearCount(buff;年) / AddBuffWithDrawCount(buff;抽数)      BuffManager 同名方法（buff 为 "范围,条件,数值名,目标值"）
///   AddNextDrawCondition(条件;次数) / AddNextDrawPeak(条件;是否最大;次数) / AddNextDrawTimeExplodeResult(结果) /
///   AddThisRoundTimeExplodeResult(结果) / AddNextEveryRoundResults(结果;回合) /
///   ChangeNextSpellPlayTimesPlus(值[;是否赋值])                         BuffManager 同名方法
///   TempSetHealthLimitForRound(上限;回合[;只改上限]) / TempSetHealthLimitForYear(上限;年[;只改上限])  GameFlowManager 同名方法
///   ChangeTimeScaleAward(下标;状态) / ForbidTimeScaleAward(下标;数量;单位)   UI_Disp_TimeScale 同名方法
/// </summary>
public static class EffectHandle
{
    /// <summary>
    /// 一段文字在源串中的位置（起点与长度），由 SplitTopLevel / SplitByToken 填出。
    /// </summary>
    public struct Slice
    {
        /// <summary>
        /// Offsets into the text that was split, not a copy of it; Get must be given that same
        /// span, otherwise the offsets point at other text.
        /// </summary>
        private readonly int Start;
        private readonly int Length;

        internal Slice(int start, int length)
        {
            Start = start;
            Length = length;
        }

        public ReadOnlySpan<char> Get(ReadOnlySpan<char> source)
        {
            return source.Slice(Start, Length);
        }
    }

    /// <summary>
    /// Chosen from the goal's first character in ExecuteForNum and applied by NewInt and NewFloat;
    /// Add is the default when there is no prefix.
    /// </summary>
    private enum NumMode { Add, Multiply, Set }

    /// <summary>
    /// 总是当前的 DataManager（测试和场景切换会换掉实例）。
    /// </summary>
    public static DataManager _dataManager => DataManager.instance;

    /// <summary>
    /// CheckCardConditions 的编译缓存，按条件原文存放，不淘汰。
    /// </summary>
    private static readonly Dictionary<string, Func<CardInfo, Vector2Int, PendantInfo, bool>> _cardConditionCache =
        new Dictionary<string, Func<CardInfo, Vector2Int, PendantInfo, bool>>(256);

    /// <summary>
    /// Returned by reference from CardNumField and PendantNumField when a name matches no field.
    /// Every shown caller checks found before using or writing it, so its content carries no
    /// meaning.
    /// </summary>
    private static int _unknownField;

    #region 文本工具

    public static ReadOnlySpan<char> Trim(ReadOnlySpan<char> s)
    {
        // Trims white space by narrowing the span, without allocating a new string.
        return s.Trim();
    }

    /// <summary>
    /// 去掉首尾成对的双引号。单引号是条件的分隔符，不当作引号。
    /// </summary>
    public static ReadOnlySpan<char> Unquote(ReadOnlySpan<char> s)
    {
        // Both ends must be double quotes and the span at least two characters long. A lone quote
        // character is left as it is, and quotes inside the text are kept.
        if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
            return s.Slice(1, s.Length - 2);
        return s;
    }

    /// <summary>
    /// 按顶层的 separator 切分：() [] {} 内和双引号内的分隔符不算。空串（或全是空白）不产生片段。
    /// </summary>
    public static void SplitTopLevel(ReadOnlySpan<char> src, char separator, List<Slice> parts)
    {
        // The separator becomes a one-character token on the stack, so single characters and
        // longer tokens share one scanner without allocating.
        Span<char> token = stackalloc char[1];
        token[0] = separator;
        Split(src, token, parts);
    }

    /// <summary>
    /// 按顶层的 token（如 "&amp;&amp;"、"|"）切分，规则同 SplitTopLevel。
    /// </summary>
    public static void SplitByToken(ReadOnlySpan<char> src, ReadOnlySpan<char> token, List<Slice> parts)
    {
        Split(src, token, parts);
    }

    private static void Split(ReadOnlySpan<char> src, ReadOnlySpan<char> token, List<Slice> parts)
    {
        // The list is cleared even when nothing is added, so a reused list never keeps slices from
        // an earlier call.
        parts.Clear();
        // Input that is empty or only white space yields zero slices; IsResultFunc then sees a
        // count of 0.
        if (src.Trim().IsEmpty) return;
        // An empty token can never match, so the whole input becomes one slice.
        if (token.IsEmpty)
        {
            parts.Add(new Slice(0, src.Length));
            return;
        }

        int depth = 0;
        bool inQuote = false;
        int start = 0;
        for (int i = 0; i < src.Length; i++)
        {
            char c = src[i];
            // A quote toggles the quoted state and is never itself a split point. An unclosed
            // quote leaves the rest of the input unsplit.
            if (c == '"')
            {
                inQuote = !inQuote;
                continue;
            }
            if (inQuote) continue;

            // All three bracket kinds share one depth counter, so "(]" also balances. A stray
            // closer at depth 0 is ignored instead of making the depth negative.
            if (c == '(' || c == '[' || c == '{')
            {
                depth++;
            }
            else if (c == ')' || c == ']' || c == '}')
            {
                if (depth > 0) depth--;
            }
            else if (depth == 0 && src.Slice(i).StartsWith(token))
            {
                // The slice ends just before the token, and the scan then jumps past the token so
                // the next slice starts right after it. Example: "a,b" split on ',' gives slices
                // (0,1) and (2,1).
                parts.Add(new Slice(start, i - start));
                i += token.Length - 1;
                start = i + 1;
            }
        }
        // The tail after the last separator is always added, so n top-level separators give n+1
        // slices and "a," yields "a" and an empty slice.
        parts.Add(new Slice(start, src.Length - start));
    }

    /// <summary>
    /// 没有顶层逗号的结果是函数（"Name(p1;p2)"），有顶层逗号的是数值变化（"范围,数值名,目标值"）。
    /// 因此 "Filter(CardCollection'(Type'Is'Plant)),GrowPeriod,3" 是数值变化。
    /// </summary>
    public static bool IsResultFunc(string result)
    {
        // Null or empty text counts as no function.
        if (string.IsNullOrEmpty(result)) return false;
        var parts = new List<Slice>(4);
        SplitTopLevel(result.AsSpan(), ',', parts);
        // Example: "AddCard(x;2)" gives 1 slice (function), and "Self,Level,1" gives 3 (value
        // change). Text that is only white space gives 0 slices and also counts as a function
        // here.
        return parts.Count <= 1;
    }

    /// <summary>
    /// s[open] 是 ( [ { 之一，返回与之配对的右括号下标；没有时返回 -1。
    /// </summary>
    private static int FindMatching(ReadOnlySpan<char> s, int open)
    {
        // A start index outside the text returns -1 instead of throwing.
        if (open < 0 || open >= s.Length) return -1;
        int depth = 0;
        for (int i = open; i < s.Length; i++)
        {
            char c = s[i];
            // The opening character raises the depth to 1, so the first closer that brings it back
            // to 0 is the partner. Example: in "f(a(b))" the search from index 1 returns 6. Mixed
            // bracket kinds count together, and quotes are not considered.
            if (c == '(' || c == '[' || c == '{') depth++;
            else if (c == ')' || c == ']' || c == '}')
            {
                depth--;
                if (depth == 0) return i;
            }
        }
        // Reached when the brackets never balance again before the end of the text.
        return -1;
    }

    /// <summary>
    /// 顶层（括号外）第一次出现 token 的下标，没有时返回 -1。
    /// </summary>
    private static int IndexOfTopLevel(ReadOnlySpan<char> s, ReadOnlySpan<char> token)
    {
        int depth = 0;
        for (int i = 0; i < s.Length; i++)
        {
            // The token is tested before the character changes the depth, so a token starting at a
            // top-level character is found even when the next character opens a bracket, as the
            // quote in "'(" does. Double quotes are not tracked here.
            if (depth == 0 && s.Slice(i).StartsWith(token)) return i;
            char c = s[i];
            if (c == '(' || c == '[' || c == '{') depth++;
            else if ((c == ')' || c == ']' || c == '}') && depth > 0) depth--;
        }
        return -1;
    }

    /// <summary>
    /// 取出 expr 中 "name(...)" 括号里的文字；找不到时返回空。
    /// </summary>
    private static ReadOnlySpan<char> FunctionArgs(ReadOnlySpan<char> expr, string name)
    {
        // The first ordinal occurrence of name is used.
        int idx = expr.IndexOf(name.AsSpan(), StringComparison.Ordinal);
        if (idx < 0) return ReadOnlySpan<char>.Empty;
        int open = idx + name.Length;
        while (open < expr.Length && char.IsWhiteSpace(expr[open])) open++;
        // White space between the name and '(' is allowed; any other character there means there
        // are no arguments.
        if (open >= expr.Length || expr[open] != '(') return ReadOnlySpan<char>.Empty;
        int close = FindMatching(expr, open);
        // Without a matching ')' the arguments run to the end of expr, so "Tally(Bag" still yields
        // "Bag".
        if (close < 0) close = expr.Length;
        return Trim(expr.Slice(open + 1, close - open - 1));
    }

    #endregion

    #region 查询

    /// <summary>
    /// 行为条件（四段式 "域,数值名,比较符,目标"，可用 &amp;&amp; 与 || 连接）。空条件或 "None" 总是成立。
    /// </summary>
    public static bool CheckIf(string condition, CardInfo self = null, Vector2Int coordinate = default, PendantInfo pendant = null)
    {
        // Blank or "None" conditions return before the expression cache is consulted; any other
        // text goes to IfExpressionCache as given.
        if (string.IsNullOrWhiteSpace(condition) || condition.Trim() == "None") return true;
        return IfExpressionCache.CheckIf(condition, self, coordinate, pendant);
    }

    /// <summary>
    /// 卡牌条件（三段式 "数值名'比较符'目标"，分隔符可为 ' , ;，用 &amp; 与 | 连接，&amp; 先结合）。
    /// 空条件或 "None" 总是成立；没有卡牌时不成立。
    /// </summary>
    public static bool CheckCardConditions(CardInfo card, string condition)
    {
        if (string.IsNullOrWhiteSpace(condition) || condition.Trim() == "None") return true;
        // A null card fails any real condition but still passes a blank or "None" one, because
        // that check comes first.
        if (card == null) return false;

        // Compiled functions are keyed by the exact text, so the same condition with different
        // spacing compiles and is stored again. Nothing is ever removed from the cache.
        if (!_cardConditionCache.TryGetValue(condition, out var fn))
        {
            fn = IfExpressionCache.CompileThreePart(condition);
            _cardConditionCache[condition] = fn;
        }
        // Only cards on land get a coordinate, built from (Index1, Index2). Other cards are tested
        // with (0,0), and no pendant is passed.
        Vector2Int coord = card.Pos == CardPos.Land ? new Vector2Int(card.Index1, card.Index2) : default;
        return fn(card, coord, null);
    }

    /// <summary>
    /// 取范围内的卡牌（新列表，元素是实际的 CardInfo）。范围写法见类注释。
    /// </summary>
    public static List<CardInfo> GetCardInfoByRange(string range, CardInfo self = null, Vector2Int coord = default, PendantInfo pendant = null)
    {
        // Null or empty gives a new empty list rather than null, so callers can loop over the
        // result without a check.
        if (string.IsNullOrEmpty(range)) return new List<CardInfo>();
        return ResolveRange(range.AsSpan(), self, coord, pendant, out _);
    }

    private static List<CardInfo> ResolveRange(ReadOnlySpan<char> range, CardInfo self, Vector2Int coord, PendantInfo pendant, out bool fromCollection)
    {
        fromCollection = false;
        range = Trim(range);
        var result = new List<CardInfo>();
        if (range.IsEmpty) return result;

        // Filter(范围'(条件))
        if (range.StartsWith("Filter(".AsSpan()) && FindMatching(range, "Filter".Length) == range.Length - 1)
        {
            // The whole text counts as Filter(...) only when the ')' matching "Filter(" is its
            // last character. The inner text, such as "Bag'(Type'Is'Plant)", then goes to
            // ResolveFiltered; otherwise the later checks run.
            return ResolveFiltered(range.Slice("Filter(".Length, range.Length - "Filter(".Length - 1), self, coord, pendant, out fromCollection);
        }

        // GetCollection(条件)：卡牌表按条件筛选
        if (range.StartsWith("GetCollection(".AsSpan()) && FindMatching(range, "GetCollection".Length) == range.Length - 1)
        {
            // fromCollection tells the writers that these are the shared table cards, which have
            // no position to mark dirty and no listeners to reset.
            fromCollection = true;
            string condition = range.Slice("GetCollection(".Length, range.Length - "GetCollection(".Length - 1).ToString();
            // The table's own card objects are added, so a later change through this range edits
            // those entries.
            foreach (var card in DataManager.instance._cardCollection.Cards)
            {
                if (CheckCardConditions(card, condition)) result.Add(card);
            }
            return result;
        }

        // 范围'(条件)
        if (IndexOfTopLevel(range, "'(".AsSpan()) > 0)
        {
            // This runs after the Filter( and GetCollection( checks, so those forms are never
            // split at their inner "'(". The quote must come after index 0, so a bare "'(...)"
            // falls through to the name switch and is logged as unknown.
            return ResolveFiltered(range, self, coord, pendant, out fromCollection);
        }

        // From here the text must be one exact, case-sensitive range name.
        string name = range.ToString();
        switch (name)
        {
            case "Self":
                if (self != null) result.Add(self);
                break;
            case "Chosen":
                {
                    // 对物品使用的法术：coord 是被选中物品的坐标（CardManager 用 GetChosenIF 检查它）
                    CardInfo chosen = LandManager.instance.GetCardByCoordinate(coord);
                    if (chosen != null) result.Add(chosen);
                    break;
                }
            case "Land":
                // Gives the items placed on land, in the order LandManager returns them.
                result.AddRange(LandManager.instance.GetAllItemInLand());
                break;
            case "Around":
            case "Left":
            case "Right":
            case "LeftAndRight":
                // The range name itself tells GetLands which neighbours of coord to return. Empty
                // lands are skipped, so the result can hold fewer cards than there are neighbour
                // lands.
                foreach (var land in LandManager.instance.GetLands(name, coord))
                {
                    if (!land.IsEmpty) result.Add(land.thisItem.thisCardInfo);
                }
                break;
            case "Bag":
                AddBagCards(result);
                break;
            case "Hand":
                AddHandCards(result);
                break;
            case "Discard":
                AddDiscardCards(result);
                break;
            case "Deck":
                AddDeckCards(result);
                break;
            case "DeckExceptRepeatDerivative":
                {
                    // The deck is gathered into its own list first, so repeats can be filtered out
                    // before anything is added to the result.
                    var deck = new List<CardInfo>();
                    AddDeckCards(deck);
                    // 同一个衍生物实例在牌堆里可能出现多次，只取一次，免得同一张卡被改多遍
                    var seen = new HashSet<CardInfo>();
                    foreach (var card in deck)
                    {
                        // Only derivative cards are deduplicated, by reference. Example: a
                        // derivative instance listed both in the bag and on land appears once,
                        // while any other card listed twice stays twice.
                        if (card.Category == CardCategory.Derivative.ToString() && !seen.Add(card)) continue;
                        result.Add(card);
                    }
                    break;
                }
            case "CardCollection":
                fromCollection = true;
                // The table's own objects are added, as with GetCollection.
                result.AddRange(DataManager.instance._cardCollection.Cards);
                break;
            case "Global":
            case "SelfPendant":
                // 不是卡牌范围
                break;
            default:
                // An unknown name is logged and gives an empty list, so an effect with a
                // misspelled range changes nothing.
                Debug.LogError("[EffectHandle]未知的范围：" + name);
                break;
        }
        return result;
    }

    /// <summary>
    /// "范围'(条件)"：先取范围，再按 CheckCardConditions 筛选。范围须在 RangeTableData 中标为 CanFilter。
    /// </summary>
    private static List<CardInfo> ResolveFiltered(ReadOnlySpan<char> text, CardInfo self, Vector2Int coord, PendantInfo pendant, out bool fromCollection)
    {
        fromCollection = false;
        var result = new List<CardInfo>();
        // The quote may sit anywhere after index 0. When this is called from Filter(...), text is
        // the part inside the outer parentheses.
        int q = IndexOfTopLevel(text, "'(".AsSpan());
        if (q <= 0)
        {
            Debug.LogError("[EffectHandle]筛选格式错误：" + text.ToString());
            return result;
        }
        var rangePart = Trim(text.Slice(0, q));
        // q+1 is the '(' after the quote, so close is its partner; without one the condition runs
        // to the end. Example: "Bag'(Type'Is'Plant)" gives q=3, range "Bag" and condition
        // "Type'Is'Plant".
        int close = FindMatching(text, q + 1);
        if (close < 0) close = text.Length;
        string condition = text.Slice(q + 2, close - q - 2).ToString();

        var table = DataManager.instance.RangeTable;
        // The CanFilter check applies only to plain names. A range part that contains '(' or a
        // quote, such as a nested filter, skips it, and with no RangeTable loaded nothing is
        // checked.
        if (table != null && rangePart.IndexOfAny('(', '\'') < 0 && !table.IsFilterByName(rangePart.ToString()))
        {
            Debug.LogError("[EffectHandle]范围不能筛选：" + rangePart.ToString());
            return result;
        }

        // fromCollection comes from the inner range, so filtering the card table still reports
        // collection cards.
        foreach (var card in ResolveRange(rangePart, self, coord, pendant, out fromCollection))
        {
            if (CheckCardConditions(card, condition)) result.Add(card);
        }
        return result;
    }

    private static void AddBagCards(List<CardInfo> list)
    {
        // A missing manager adds nothing instead of throwing, so ranges still resolve in scenes
        // without a bag.
        if (BagManager.Instance != null) list.AddRange(BagManager.Instance.allCardsInBag);
    }

    private static void AddHandCards(List<CardInfo> list)
    {
        if (CardManager.Instance == null) return;
        foreach (var hand in CardManager.Instance.HandCards)
        {
            // Hand slots that are null or hold no card info are skipped.
            if (hand != null && hand.thisCardInfo != null) list.Add(hand.thisCardInfo);
        }
    }

    private static void AddDiscardCards(List<CardInfo> list)
    {
        if (CardManager.Instance != null) list.AddRange(CardManager.Instance.DiscardCards);
    }

    private static void AddDeckCards(List<CardInfo> list)
    {
        // The order is bag, hand, discard, then land. ReadData, which reads only the first card of
        // a range, therefore takes a bag card first when there is one.
        AddBagCards(list);
        AddHandCards(list);
        AddDiscardCards(list);
        if (LandManager.instance != null) list.AddRange(LandManager.instance.GetAllItemInLand());
    }

    #endregion

    #region 数值

    /// <summary>
    /// 目标值。'=' 和 '*' 前缀只被去掉（赋值与乘法由 ExecuteForNum 按原文判断），'-' 取反。
    /// {引用} 在这里解析，其余交给 GoalValCache（数字与各函数）。
    /// </summary>
    public static float GetGoalVal(string expr, CardInfo self = null, Vector2Int coordinate = default, PendantInfo pendant = null)
    {
        // Null or empty text is 0.
        if (string.IsNullOrEmpty(expr)) return 0f;
        var span = Trim(expr.AsSpan());

        int i = 0;
        bool negative = false;
        // At most one '=' or '*' is skipped, then at most one sign, in that order. Example:
        // "=-{Level}" gives minus the Level value.
        if (i < span.Length && (span[i] == '=' || span[i] == '*')) i++;
        if (i < span.Length && (span[i] == '-' || span[i] == '+'))
        {
            negative = span[i] == '-';
            i++;
        }
        var body = Trim(span.Slice(i));
        // The shortcut applies only when one brace pair covers the whole body: "{Level}" is read
        // here, while "{Level}+1" goes on to GoalValCache.
        if (body.Length >= 2 && body[0] == '{' && FindMatching(body, 0) == body.Length - 1)
        {
            float value = ReadData(body.Slice(1, body.Length - 2), self, coordinate, pendant);
            return negative ? -value : value;
        }

        // GoalValCache gets the trimmed text with its prefix and sign still on it. The original
        // string is reused when trimming removed nothing, which saves an allocation.
        return GoalValCache.GetGoalVal(span.Length == expr.Length ? expr : span.ToString(), self, coordinate, pendant);
    }

    public static float GetGoalVal(ReadOnlySpan<char> expr, CardInfo self, Vector2Int coord, PendantInfo pendant)
    {
        // Converts the span to a string so both overloads share one path.
        return GetGoalVal(expr.ToString(), self, coord, pendant);
    }

    /// <summary>
    /// Operation(...)：+ - * / ^ 从左到右依次计算（与 Test_AnalyseEffect.Operation 相同，不分优先级），
    /// ^ 用 CommonFunc.FastPower 取整数幂；括号内先算；每个操作数本身是一个目标值。
    /// </summary>
    public static float Operation(ReadOnlySpan<char> expr, CardInfo self, Vector2Int coord, PendantInfo pendant)
    {
        var inner = FunctionArgs(expr, "Operation");
        // A missing "Operation(" or empty parentheses is logged and gives 0.
        if (inner.IsEmpty)
        {
            Debug.LogError("[EffectHandle]Operation 格式错误：" + expr.ToString());
            return 0f;
        }
        return EvalSequence(inner, self, coord, pendant);
    }

    private static bool IsOperator(char c)
    {
        return c == '+' || c == '-' || c == '*' || c == '/' || c == '^';
    }

    private static float EvalSequence(ReadOnlySpan<char> s, CardInfo self, Vector2Int coord, PendantInfo pendant)
    {
        int i = 0;
        // The first operand starts the running result, and each operator then combines it with the
        // next operand, strictly left to right. Example: "2+3*4" gives (2+3)*4 = 20.
        float result = ReadOperand(s, ref i, self, coord, pendant);
        while (true)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            if (i >= s.Length) break;
            char op = s[i];
            // Any other character between operands stops the evaluation and keeps the result
            // reached so far.
            if (!IsOperator(op))
            {
                Debug.LogError("[EffectHandle]Operation 无法识别的运算符：" + s.ToString());
                break;
            }
            i++;
            float value = ReadOperand(s, ref i, self, coord, pendant);
            switch (op)
            {
                case '+': result += value; break;
                case '-': result -= value; break;
                case '*': result *= value; break;
                // Division is in floats, so dividing by 0 follows float rules and gives infinity
                // or NaN.
                case '/': result /= value; break;
                // Both sides are truncated toward zero before the power is taken. Example: "2.7^2"
                // uses 2^2.
                case '^': result = CommonFunc.FastPower((int)result, (int)value); break;
            }
        }
        return result;
    }

    private static float ReadOperand(ReadOnlySpan<char> s, ref int i, CardInfo self, Vector2Int coord, PendantInfo pendant)
    {
        bool negative = false;
        // Leading signs are folded together: each '-' flips the sign and '+' is skipped, so "--3"
        // reads 3 and "+-3" reads -3.
        while (i < s.Length && (char.IsWhiteSpace(s[i]) || s[i] == '+' || s[i] == '-'))
        {
            if (s[i] == '-') negative = !negative;
            i++;
        }
        // An operator with nothing after it is logged, and that operand counts as 0.
        if (i >= s.Length)
        {
            Debug.LogError("[EffectHandle]Operation 缺少操作数：" + s.ToString());
            return 0f;
        }

        float value;
        if (s[i] == '(')
        {
            int close = FindMatching(s, i);
            if (close < 0) close = s.Length;
            // A parenthesised group is evaluated recursively as its own sequence and i moves past
            // its ')'. An unclosed group takes the rest of the text.
            value = EvalSequence(s.Slice(i + 1, Math.Max(0, close - i - 1)), self, coord, pendant);
            i = Math.Min(close + 1, s.Length);
        }
        else
        {
            // Otherwise the operand runs to the next top-level operator, so the contents of
            // "Tally(Bag)" or "{Level}" stay whole, and it is read as a full goal value. Numbers,
            // references and functions can therefore be mixed.
            int start = i;
            int depth = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (c == '(' || c == '[' || c == '{') depth++;
                else if ((c == ')' || c == ']' || c == '}') && depth > 0) depth--;
                else if (depth == 0 && IsOperator(c)) break;
                i++;
            }
            value = GetGoalVal(Trim(s.Slice(start, i - start)).ToString(), self, coord, pendant);
        }
        return negative ? -value : value;
    }

    /// <summary>
    /// Tally(范围)：范围内的卡牌数。
    /// </summary>
    public static int Tally(ReadOnlySpan<char> expr, CardInfo self, Vector2Int coord, PendantInfo pendant)
    {
        var inner = FunctionArgs(expr, "Tally");
        // A missing or empty "Tally(" resolves to an empty range and so a count of 0.
        return ResolveRange(inner, self, coord, pendant, out _).Count;
    }

    /// <summary>
    /// CountSpecialVal(范围)：范围内卡牌的 SpecialVal 之和；不写范围时取自身卡牌（或自身挂件）的 SpecialVal。
    /// </summary>
    public static float CountSpecialVal(ReadOnlySpan<char> expr, CardInfo self, Vector2Int coord, PendantInfo pendant)
    {
        var inner = FunctionArgs(expr, "CountSpecialVal");
        // Without a range the own card is used before the own pendant; with neither the result is
        // 0.
        if (inner.IsEmpty)
        {
            if (self != null) return self.SpecialVal;
            return pendant != null ? pendant.SpecialVal : 0;
        }
        // The sum is kept in a long while it grows and is returned as a float.
        long sum = 0;
        foreach (var card in ResolveRange(inner, self, coord, pendant, out _))
        {
            sum += card.SpecialVal;
        }
        return sum;
    }

    /// <summary>
    /// GetDataInt(域:数值名)：域为 SelfCard（或 Self）、SelfPendant、Global，或一个卡牌范围（取其第一张）。
    /// </summary>
    public static int GetDataInt(ReadOnlySpan<char> expr, CardInfo self, Vector2Int coord, PendantInfo pendant)
    {
        var inner = FunctionArgs(expr, "GetDataInt");
        if (inner.IsEmpty)
        {
            Debug.LogError("[EffectHandle]GetDataInt 格式错误：" + expr.ToString());
            return 0;
        }
        // The integer read by ReadData is returned unchanged.
        return ReadData(inner, self, coord, pendant);
    }

    /// <summary>
    /// {引用} 与 GetDataInt 的内容。"域:数值名" 按域取值；只写数值名时取自身卡牌，没有卡牌取自身挂件，都没有取全局；
    /// 内容是函数时按目标值计算。
    /// </summary>
    private static int ReadData(ReadOnlySpan<char> text, CardInfo self, Vector2Int coord, PendantInfo pendant)
    {
        text = Trim(text);
        int colon = -1;
        int depth = 0;
        // The scan keeps the last colon outside brackets, so colons inside a bracketed scope such
        // as a filter condition do not split it.
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '(' || c == '[' || c == '{') depth++;
            else if ((c == ')' || c == ']' || c == '}') && depth > 0) depth--;
            else if (c == ':' && depth == 0) colon = i;
        }

        if (colon < 0)
        {
            // Text without a colon but with a bracket or brace is a function or reference: it is
            // evaluated as a goal value and rounded to an int.
            if (text.IndexOf('(') >= 0 || text.IndexOf('{') >= 0)
                return CommonFunc.RoundToInt(GetGoalVal(text.ToString(), self, coord, pendant));
            string valueName = text.ToString();
            // A bare name picks the nearest owner: the own card, else the own pendant, else
            // globals. Example: "{Level}" in a pendant effect with no card reads the pendant's
            // Level.
            if (self != null) return GetIntVal(valueName, 2, self, coord, pendant);
            if (pendant != null) return GetIntVal(valueName, 1, self, coord, pendant);
            return GetIntVal(valueName, 0, self, coord, pendant);
        }

        var scope = Trim(text.Slice(0, colon));
        string name = Trim(text.Slice(colon + 1)).ToString();
        // Scope names are compared exactly and are case-sensitive.
        if (scope.SequenceEqual("SelfCard".AsSpan()) || scope.SequenceEqual("Self".AsSpan()))
            return GetIntVal(name, 2, self, coord, pendant);
        if (scope.SequenceEqual("SelfPendant".AsSpan()))
            return GetIntVal(name, 1, self, coord, pendant);
        if (scope.SequenceEqual("Global".AsSpan()))
            return GetIntVal(name, 0, self, coord, pendant);

        // Any other scope is resolved as a card range and only its first card is read; an empty
        // range gives 0.
        var cards = ResolveRange(scope, self, coord, pendant, out _);
        return cards.Count == 0 ? 0 : GetIntVal(name, 2, cards[0], coord, pendant);
    }

    /// <summary>
    /// RandomInt(min,max)（也可用 ';' 分隔）：两端都包含。
    /// </summary>
    public static int RandomInt(string expr)
    {
        var inner = FunctionArgs(expr.AsSpan(), "RandomInt");
        var parts = new List<Slice>(2);
        // Commas are tried first, and semicolons only when fewer than two comma parts came out, so
        // "RandomInt(1;3)" also works.
        SplitTopLevel(inner, ',', parts);
        if (parts.Count < 2) SplitTopLevel(inner, ';', parts);
        if (parts.Count < 2)
        {
            Debug.LogError("[EffectHandle]RandomInt 需要两个参数：" + expr);
            return 0;
        }
        // Each bound is parsed as an integer first and evaluated as a goal value only when that
        // fails, with no card, coordinate or pendant context.
        int min = ParseInt(Trim(parts[0].Get(inner)).ToString(), null, default, null);
        int max = ParseInt(Trim(parts[1].Get(inner)).ToString(), null, default, null);
        return CommonFunc.RandomInt(min, max);
    }

    /// <summary>
    /// 周围八格中已开垦的空地数。
    /// </summary>
    public static int GetAroundEmptyLandCount(Vector2Int coord)
    {
        return LandManager.instance.GetAroundEmptyLandPos(coord).Count;
    }

    /// <summary>
    /// 整数值。source：0 全局，1 自身挂件，2 卡牌。名字含 '(' 或 '{' 时当作目标值计算（如 Tally(...)）。
    /// </summary>
    public static int GetIntVal(string paramName, int source, CardInfo card, Vector2Int coord, PendantInfo pendant)
    {
        if (string.IsNullOrEmpty(paramName)) return 0;
        // A name with '(' or '{' is evaluated as a goal value for the given card, and source is
        // ignored.
        if (paramName.IndexOf('(') >= 0 || paramName.IndexOf('{') >= 0)
            return CommonFunc.RoundToInt(GetGoalVal(paramName, card, coord, pendant));

        // A source other than 0 or 1 reads the card, and a missing owner gives 0 without a log.
        switch (source)
        {
            case 0:
                return GetGlobalInt(paramName);
            case 1:
                return pendant == null ? 0 : GetPendantInt(pendant, paramName);
            default:
                return card == null ? 0 : GetCardInt(card, paramName);
        }
    }

    /// <summary>
    /// 字符串值。source：0 全局，1 自身挂件，2 卡牌。
    /// </summary>
    public static string GetStrVal(string paramName, int source, CardInfo card, PendantInfo pendant)
    {
        if (string.IsNullOrEmpty(paramName)) return null;
        switch (source)
        {
            case 0:
                // Character is the only text value globals have; any other global name is returned
                // as its integer in text form.
                if (paramName == "Character") return DataManager.instance.nowCharacterName;
                return GetGlobalInt(paramName).ToString();
            case 1:
                if (pendant == null) return null;
                switch (paramName)
                {
                    case "Name": return pendant.Name;
                    case "ID": return pendant.ID;
                    case "Combo": return pendant.Combo;
                    case "Character": return pendant.Character;
                    case "EffectString": return pendant.EffectString;
                    // Names that are not text fields fall back to the integer value written as
                    // text.
                    default: return GetPendantInt(pendant, paramName).ToString();
                }
            default:
                if (card == null) return null;
                switch (paramName)
                {
                    case "Name": return card.Name;
                    case "ID": return card.ID;
                    case "Category": return card.Category;
                    case "Type": return card.Type;
                    case "Combo": return card.Combo;
                    case "Character": return card.Character;
                    case "EffectString": return card.EffectString;
                    case "Pos": return card.Pos.ToString();
                    default: return GetCardInt(card, paramName).ToString();
                }
        }
    }

    private static int GetCardInt(CardInfo card, string name)
    {
        // 带临时值的数值读属性（基础值加临时值），其余数值读 CardNumField 的字段。
        switch (name)
        {
            case "TimeLabel": return card.TimeLabel;
            case "Thorns": return card.Thorns;
            case "GrowPeriod": return card.GrowPeriod;
            case "GrowMultiplier": return card.GrowMultiplier;
            case "HarvestIncome": return card.HarvestIncome;
        }
        // Every other known name reads the raw field; names that are not fields go on to the
        // EffectPar form.
        int value = CardNumField(card, name, out bool found);
        if (found) return value;
        // "EffectParN" reads EffectParameters[N-1]; an index outside the list gives 0 without a
        // log. Example: "EffectPar2" reads index 1.
        if (TryEffectParIndex(name, out int index))
        {
            if (card.EffectParameters != null && index >= 0 && index < card.EffectParameters.Count)
                return card.EffectParameters[index];
            return 0;
        }
        // Anything else is logged and read as 0.
        Debug.LogError("[EffectHandle]未知的卡牌数值：" + name);
        return 0;
    }

    /// <summary>
    /// 写卡牌数值时用的字段。带临时值的数值（TimeLabel、Thorns、GrowPeriod、GrowMultiplier、HarvestIncome）改的是
    /// 其基础字段，读取时属性再加上临时值，与 Drag_LandItem.ChangeValue 一致。
    /// </summary>
    private static ref int CardNumField(CardInfo card, string name, out bool found)
    {
        // Returning a reference lets one lookup serve both reads and in-place writes. found starts
        // true and is set false only on the fallthrough at the end.
        found = true;
        switch (name)
        {
            case "Level": return ref card.Level;
            case "Disable": return ref card.Disable;
            case "TimeLabel": return ref card._timeLabel;
            case "Thorns": return ref card._thorns;
            case "GrowPeriod": return ref card._growPeriod;
            case "GrowMultiplier": return ref card._growMultiplier;
            case "HarvestIncome": return ref card._harvestIncome;
            case "CanGainByPack": return ref card.CanGainByPack;
            case "SpecialVal": return ref card.SpecialVal;
            case "CountVal": return ref card.CountVal;
            case "LabelVal": return ref card.LabelVal;
            case "Growth": return ref card.Growth;
            case "PlacedCounter": return ref card.PlacedCounter;
            case "HarvestCounter": return ref card.HarvestCounter;
            case "TempHarvestIncome": return ref card.TempHarvestIncome;
            case "TempTimeLabel": return ref card.TempTimeLabel;
            case "TempThorns": return ref card.TempThorns;
            case "TempGrowPeriod": return ref card.TempGrowPeriod;
            case "TempGrowMultiplier": return ref card.TempGrowMultiplier;
            case "HealthCostNum": return ref card.HealthCostNum;
            case "DrawTimes": return ref card.DrawTimes;
            case "PlayTimes": return ref card.PlayTimes;
            case "ConsumeTimes": return ref card.ConsumeTimes;
            case "RoundEndTimes": return ref card.RoundEndTimes;
            case "RoundBeginTimes": return ref card.RoundBeginTimes;
            case "TimeExplodeTimes": return ref card.TimeExplodeTimes;
            case "TimeSafeTimes": return ref card.TimeSafeTimes;
            case "PlaceTimes": return ref card.PlaceTimes;
            case "DestroyTimes": return ref card.DestroyTimes;
            case "GrowTimes": return ref card.GrowTimes;
            case "HarvestTimes": return ref card.HarvestTimes;
            case "YearBeginTimes": return ref card.YearBeginTimes;
            case "YearEndTimes": return ref card.YearEndTimes;
        }
        found = false;
        return ref _unknownField;
    }

    private static int GetPendantInt(PendantInfo pendant, string name)
    {
        // Reads through the same by-reference lookup that ExecuteForNum writes through.
        int value = PendantNumField(pendant, name, out bool found);
        if (found) return value;
        Debug.LogError("[EffectHandle]未知的挂件数值：" + name);
        return 0;
    }

    private static ref int PendantNumField(PendantInfo pendant, string name, out bool found)
    {
        found = true;
        switch (name)
        {
            // Pendants expose only these four integer fields to effects.
            case "SpecialVal": return ref pendant.SpecialVal;
            case "CountVal": return ref pendant.CountVal;
            case "Level": return ref pendant.Level;
            case "CanGainByPack": return ref pendant.CanGainByPack;
        }
        found = false;
        return ref _unknownField;
    }

    /// <summary>
    /// "EffectPar1" → 0（EffectParameters 的下标）。
    /// </summary>
    private static bool TryEffectParIndex(string name, out int index)
    {
        index = -1;
        // The prefix check is ordinal and case-sensitive, and the rest must parse as an invariant
        // integer, so "EffectPar" alone or "EffectParX" is not a parameter name.
        if (!name.StartsWith("EffectPar", StringComparison.Ordinal)) return false;
        if (!int.TryParse(name.Substring("EffectPar".Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n)) return false;
        // The 1-based number becomes a 0-based index; "EffectPar0" gives -1, which every caller
        // treats as out of range.
        index = n - 1;
        return true;
    }

    private static int GetGlobalInt(string name)
    {
        // Each name reads a live manager field at call time, and every name needs the instance of
        // its manager to exist.
        GameFlowManager gfm = GameFlowManager.instance;
        switch (name)
        {
            // GameFlowManager
            case "Money": return gfm.Money;
            case "TimeLabel": return gfm.NowRoundTimeLabel;
            case "TimeLabelLimit": return gfm.TimeLabelLimit;
            case "TempTimeLabelLimit": return gfm.TempTimeLabelLimit;
            case "RemainTempTimeLabelLimit": return gfm.RemainTempTimeLabelLimit;
            case "TimeExplodeShield": return gfm.ProtectTimeExplode;
            case "Health": return gfm.Health;
            case "HealthLimit": return gfm.HealthLimit;
            case "HealthPunish": return gfm.HealthPunish;
            case "CanSubHealth": return gfm.CanSubHealth;
            // The float multiplier is truncated toward zero when read as an integer, so 1.9 reads
            // as 1.
            case "KPIMultiplier": return (int)gfm.KPIMultiplier;
            case "ThisYearNeedMoney": return gfm.ThisYearNeedMoney;
            case "GoalNeedMoney": return gfm.GoalNeedMoney;
            case "GameStage": return gfm.GameStage;
            case "EndlessStage": return gfm.EndlessStage;
            case "PassedRounds": return gfm.PassedRounds;
            case "PassedYears": return gfm.PassedYears;
            case "NowStageYear": return gfm.NowStageYear;
            case "BossYear": return gfm.BossYear;
            case "ContinuousSaftyRound": return gfm.ContinuousSaftyRound;
            case "ThisRoundPlacedItemNum": return gfm.ThisRoundPlacedItemNum;
            case "ThisRoundConsumeNum": return gfm.ThisRoundConsumeNum;
            case "ThisRoundSpellNum": return gfm.ThisRoundSpellNum;
            case "ThisRoundDerivativeNum": return gfm.ThisRoundDerivativeNum;
            case "ThisRoundInsectANDFungiNum": return gfm.ThisRoundInsectANDFungiNum;
            case "ThisRoundActivatedTimeLabel": return gfm.ThisRoundActivatedTimeLabel;
            case "ThisRoundHealthSub": return gfm.ThisRoundHealthSub;
            case "ThisYearHealthAdd": return gfm.ThisYearHealthAdd;
            case "PlacedItemNum": return gfm.PlacedItemNum;
            case "ConsumeNum": return gfm.ConsumeNum;
            case "TransferedInsectsNum": return gfm.TransferedInsectsNum;
            case "InsectANDFungiNum": return gfm.InsectANDFungiNum;
            case "TimeExplodeNum": return gfm.TimeExplodeNum;
            case "DerivativeNum": return gfm.DerivativeNum;
            case "ThisYearDerivativeNum": return gfm.ThisYearDerivativeNum;
            case "ThisRoundEggNum": return gfm.ThisRoundEggNum;
            case "ThisRoundMineralNum": return gfm.ThisRoundMineralNum;
            case "ThisYearDewNum": return gfm.ThisYearDewNum;
            case "ThisRoundMushroomHarvest": return gfm.ThisRoundMushroomHarvest;
            case "ThisRoundHealthSubTimes": return gfm.ThisRoundHealthSubTimes;
            case "ThisRoundExcessHeal": return gfm.ThisRoundExcessHeal;
            // Only indexes 0 to 5 of PulledCounterLabel can be reached by name.
            case "PulledCounterLabel0": return gfm.PulledCounterLabel[0];
            case "PulledCounterLabel1": return gfm.PulledCounterLabel[1];
            case "PulledCounterLabel2": return gfm.PulledCounterLabel[2];
            case "PulledCounterLabel3": return gfm.PulledCounterLabel[3];
            case "PulledCounterLabel4": return gfm.PulledCounterLabel[4];
            case "PulledCounterLabel5": return gfm.PulledCounterLabel[5];
            case "DrawTimes": return gfm.DrawTimes;
            case "PlayTimes": return gfm.PlayTimes;
            case "ConsumeTimes": return gfm.ConsumeTimes;
            case "RoundEndTimes": return gfm.RoundEndTimes;
            case "RoundBeginTimes": return gfm.RoundBeginTimes;
            case "TimeExplodeTimes": return gfm.TimeExplodeTimes;
            case "TimeSafeTimes": return gfm.TimeSafeTimes;
            case "PlaceTimes": return gfm.PlaceTimes;
            case "DestroyTimes": return gfm.DestroyTimes;
            case "GrowTimes": return gfm.GrowTimes;
            case "HarvestTimes": return gfm.HarvestTimes;
            case "YearBeginTimes": return gfm.YearBeginTimes;
            case "YearEndTimes": return gfm.YearEndTimes;
            // LandManager
            case "AllGrowMultiplier": return LandManager.instance.AllGrowMultiplier;
            case "GlobalGrowPeriod": return LandManager.instance.GlobalGrowPeriod;
            case "ExtraHarvestTimes": return LandManager.instance.ExtraHarvestTimes;
            case "RoundMaxHarvestCount": return LandManager.instance.RoundMaxHarvestCount;
            // These two are counted by LandManager on each read rather than stored.
            case "LandEmptyNum": return LandManager.instance.GetEmptyLandCount();
            case "LandNotEmptyNum": return LandManager.instance.GetNotEmptyLandCount();
            // 其它管理器
            case "CannotPlayCard": return CardManager.Instance.CannotPlayCard;
            case "NextSpellPlayTimesPlus": return BuffManager.instance.NextSpellPlayTimesPlus;
            // The float discount is truncated toward zero here.
            case "Discount": return (int)Shop_SharedItem.instance.Discount;
            case "FirstRefreshFree": return Shop_SharedItem.instance.FirstRefreshFree;
            case "BuyFree": return Shop_SharedItem.instance.BuyFree;
        }
        // An unknown name is logged and read as 0.
        Debug.LogError("[EffectHandle]未知的全局数值：" + name);
        return 0;
    }

    #endregion

    #region 结果

    /// <summary>
    /// 执行一条结果（见类注释）。count 是这条结果带来的金币变化。
    /// </summary>
    public static void ExecuteResult(string result, string trigger, out int count, CardInfo self = null, Vector2Int coordinate = default, Vector3 sourcePos = default, PendantInfo selfPendant = null)
    {
        count = 0;
        // count stays 0 for blank results and for every path that changes no money.
        if (string.IsNullOrWhiteSpace(result)) return;
        var span = Trim(result.AsSpan());

        // The form is decided on the untrimmed result, while the parsing below works on the
        // trimmed span.
        if (IsResultFunc(result))
        {
            // The first '(' and the last ')' bound the parameter list, so nested calls inside stay
            // whole. Example: "AddCard(Seed;Tally(Bag))" gives name AddCard and parameters "Seed"
            // and "Tally(Bag)".
            int l = span.IndexOf('('), r = span.LastIndexOf(')');
            if (l < 0 || r <= l)
            {
                // Text with no '(', or no ')' after it, is passed whole as the function name with
                // no parameters.
                ExexcuteFunc(span.ToString(), null, Array.Empty<string>(), trigger, out count, self, coordinate, sourcePos, selfPendant);
                return;
            }
            // A leading '(' leaves an empty name, which ExexcuteFunc ignores, so a tag such as
            // "(Consume)" does nothing.
            var func = Trim(span.Slice(0, l)).ToString();
            var ps = span.Slice(l + 1, r - l - 1);
            var list = new List<Slice>(8);
            SplitTopLevel(ps, ';', list);
            var parameters = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
                parameters[i] = Unquote(Trim(list[i].Get(ps))).ToString();
            // The raw parameter text is passed only for the unknown-function error message.
            ExexcuteFunc(func, ps.ToString(), parameters, trigger, out count, self, coordinate, sourcePos, selfPendant);
            return;
        }

        var parts = new List<Slice>(4);
        SplitTopLevel(span, ',', parts);
        // Fewer than three top-level parts is logged and ignored; parts after the third are not
        // used.
        if (parts.Count < 3)
        {
            Debug.LogError("[EffectHandle]数值变化需要 范围,数值名,目标值：" + result);
            return;
        }
        // Surrounding quotes are removed from each part, so a goal value with a top-level comma
        // can be written in double quotes.
        string range = Unquote(Trim(parts[0].Get(span))).ToString();
        string origin = Unquote(Trim(parts[1].Get(span))).ToString();
        string goal = Unquote(Trim(parts[2].Get(span))).ToString();

        // The value name, not the range, chooses between number and text handling through the
        // value-type table; any type other than Num goes to the text path.
        if (_dataManager.ValueTypeTable.FindTypeByValueName(origin) == ValType.Num)
            ExecuteForNum(range, origin, goal, trigger, out count, ref self, ref selfPendant, coordinate, sourcePos);
        else
            ExecuteForStr(range, origin, goal, trigger, out count, ref self, ref selfPendant, coordinate, sourcePos);
    }

    /// <summary>
    /// 数值变化：目标值 '=' 开头赋值，'*' 开头相乘，否则相加。全局数值经 GameFlowManager 的方法与 Manager 事件改变
    /// （金币用 MoneyChangeEvent / MoneySetEvent），卡牌与挂件数值直接改。moneyChange 为金币变化量。
    /// </summary>
    public static void ExecuteForNum(string range, string originVal, string goalVal, string trigger, out int moneyChange, ref CardInfo self, ref PendantInfo selfPendant, Vector2Int coordinate, Vector3 sourcePos)
    {
        moneyChange = 0;
        NumMode mode = NumMode.Add;
        string goal = goalVal == null ? "" : goalVal.Trim();
        // The mode comes from the raw goal's first character, and GetGoalVal drops that character.
        // Example: "*2" doubles, "=5" sets 5 and "-1" adds -1.
        if (goal.Length > 0 && goal[0] == '=') mode = NumMode.Set;
        else if (goal.Length > 0 && goal[0] == '*') mode = NumMode.Multiply;
        float value = GetGoalVal(goal, self, coordinate, selfPendant);

        if (range == "Global")
        {
            ChangeGlobalNum(originVal, mode, value, trigger, sourcePos, self, out moneyChange);
            return;
        }
        // Self means the own pendant only when no card is given and a pendant is; otherwise Self
        // is a card range.
        if (range == "SelfPendant" || (range == "Self" && self == null && selfPendant != null))
        {
            // With no pendant, a pendant change does nothing and logs nothing.
            if (selfPendant == null) return;
            ref int field = ref PendantNumField(selfPendant, originVal, out bool found);
            if (!found)
            {
                Debug.LogError("[EffectHandle]未知的挂件数值：" + originVal);
                return;
            }
            // Pendant fields get no clamping, unlike Growth and Disable on cards.
            field = NewInt(field, mode, value);
            // Only pendants with a template description rebuild it, so the shown text follows the
            // new value.
            if (selfPendant.TemplateEffectDescription != null) selfPendant.RebuildEffectDescription();
            return;
        }

        var cards = ResolveRange(range.AsSpan(), self, coordinate, selfPendant, out bool fromCollection);
        foreach (var card in cards)
        {
            // An unknown value name stops the loop at the first card and leaves the later cards
            // untouched; a missing EffectPar index only logs, and the loop goes on.
            if (!ChangeCardNum(card, originVal, mode, value)) return;
            // Only cards with a template description rebuild it after the change.
            if (card.TemplateEffectDescription != null) card.RebuildEffectDescription();
            // 卡牌表里的卡没有位置可刷新
            if (!fromCollection) EffectHandleOptimized.MarkCardDirty(card);
        }
    }

    /// <summary>
    /// 字符串变化：把卡牌或挂件的字符串数值设为目标值（开头的 '=' 会去掉）。改 EffectString 时重新解析卡牌并重设地块监听。
    /// </summary>
    public static void ExecuteForStr(string range, string originVal, string goalVal, string trigger, out int moneyChange, ref CardInfo self, ref PendantInfo selfPendant, Vector2Int coordinate, Vector3 sourcePos)
    {
        moneyChange = 0;
        string goal = goalVal ?? "";
        // Only an '=' prefix is stripped; '*' or a sign stays part of the new text.
        if (goal.Length > 0 && goal[0] == '=') goal = goal.Substring(1);

        if (range == "Global")
        {
            Debug.LogError("[EffectHandle]全局字符串数值不能修改：" + originVal);
            return;
        }
        if (range == "SelfPendant" || (range == "Self" && self == null && selfPendant != null))
        {
            if (selfPendant == null) return;
            switch (originVal)
            {
                case "Name": selfPendant.Name = goal; break;
                case "ID": selfPendant.ID = goal; break;
                case "Combo": selfPendant.Combo = goal; break;
                case "Character": selfPendant.Character = goal; break;
                case "EffectString":
                    // The pendant parses its effects again right after the new string is set.
                    selfPendant.EffectString = goal;
                    selfPendant.AnalyseEffect();
                    break;
                default:
                    Debug.LogError("[EffectHandle]未知的挂件字符串数值：" + originVal);
                    return;
            }
            return;
        }

        var cards = ResolveRange(range.AsSpan(), self, coordinate, selfPendant, out bool fromCollection);
        foreach (var card in cards)
        {
            switch (originVal)
            {
                case "Name": card.Name = goal; break;
                case "ID": card.ID = goal; break;
                case "Category": card.Category = goal; break;
                case "Type": card.Type = goal; break;
                case "Combo": card.Combo = goal; break;
                case "Character": card.Character = goal; break;
                case "EffectString":
                    card.EffectString = goal;
                    // Both the effect string and its template are replaced before the card
                    // rebuilds, and only a card outside the table registers its listeners again.
                    card.TemplateEffectString = goal;
                    card.Rebuild();
                    if (!fromCollection) card.ResetListener();
                    break;
                default:
                    Debug.LogError("[EffectHandle]未知的卡牌字符串数值：" + originVal);
                    // An unknown name stops the loop at the first card, as in the number path.
                    return;
            }
            if (!fromCollection) EffectHandleOptimized.MarkCardDirty(card);
        }
    }

    private static int NewInt(int old, NumMode mode, float value)
    {
        switch (mode)
        {
            // Rounding goes through CommonFunc.RoundToInt and adding through
            // CommonFunc.SafeAddInt. Example: old 5 with "*1.5" rounds the float product 7.5, and
            // "+2.4" adds the rounded 2.4.
            case NumMode.Set: return CommonFunc.RoundToInt(value);
            case NumMode.Multiply: return CommonFunc.RoundToInt(old * value);
            default: return CommonFunc.SafeAddInt(old, CommonFunc.RoundToInt(value));
        }
    }

    private static float NewFloat(float old, NumMode mode, float value)
    {
        switch (mode)
        {
            // The float path used for KPIMultiplier and Discount stores the value without
            // rounding.
            case NumMode.Set: return value;
            case NumMode.Multiply: return old * value;
            default: return old + value;
        }
    }

    /// <summary>
    /// 改一张卡的数值；数值名未知时记错误并返回 false。
    /// </summary>
    private static bool ChangeCardNum(CardInfo card, string name, NumMode mode, float value)
    {
        // EffectPar names go through the card's own ChangeEffectPar, with the set and multiply
        // flags both false for an add.
        if (TryEffectParIndex(name, out int index))
        {
            if (card.EffectParameters == null || index < 0 || index >= card.EffectParameters.Count)
            {
                Debug.LogError($"[EffectHandle]{card.Name} 没有效果参数 {name}");
                // A missing parameter is logged but still returns true, so ExecuteForNum goes on
                // with the other cards.
                return true;
            }
            card.ChangeEffectPar(index, value, mode == NumMode.Set, mode == NumMode.Multiply);
            return true;
        }

        ref int field = ref CardNumField(card, name, out bool found);
        if (!found)
        {
            Debug.LogError("[EffectHandle]未知的卡牌数值：" + name);
            // false makes ExecuteForNum stop at this card.
            return false;
        }
        field = NewInt(field, mode, value);
        // After the change Growth is held at 0 or more and Disable at 0 or 1; other fields are not
        // bounded. Example: Disable 1 with "+1" becomes 2, then is clamped to 1.
        if (name == "Growth") field = Mathf.Clamp(field, 0, int.MaxValue);
        else if (name == "Disable") field = Mathf.Clamp(field, 0, 1);
        return true;
    }

    /// <summary>
    /// 改一个整数全局值；有变化时把变化量交给 broadcast，由它发这个值的 On…Change 事件（GlobalDataListener 再转成 Plus/Sub）。
    /// </summary>
    private static void ChangeWatched(ref int field, NumMode mode, float value, Action<int> broadcast)
    {
        // The delta is taken against the proposed new value, so Set and Multiply also broadcast a
        // difference. Example: field 3 with "=5" writes 5 and broadcasts 2, while "=3" broadcasts
        // nothing.
        int delta = NewInt(field, mode, value) - field;
        field += delta;
        if (delta != 0) broadcast(delta);
    }

    /// <summary>
    /// 改全局数值。需要通知的数值广播对应的 Change 事件（GlobalDataListener 再转成 Plus/Sub 给 Watcher）。
    /// </summary>
    private static void ChangeGlobalNum(string name, NumMode mode, float value, string trigger, Vector3 sourcePos, CardInfo self, out int moneyChange)
    {
        moneyChange = 0;
        GameFlowManager gfm = GameFlowManager.instance;
        int delta;
        switch (name)
        {
            case "Money":
                {
                    int old = gfm.Money;
                    // Setting money broadcasts MoneySetEvent with the rounded goal even when it
                    // equals the current amount. moneyChange is the difference computed here,
                    // before any handler runs.
                    if (mode == NumMode.Set)
                    {
                        // The event objects are shared instances from Events, filled in again
                        // before each broadcast.
                        MoneySetEvent setEvt = Events.MoneySetEvent;
                        setEvt.GoalValue = CommonFunc.RoundToInt(value);
                        setEvt.Source = trigger;
                        moneyChange = setEvt.GoalValue - old;
                        EventManager.Broadcast(setEvt);
                        return;
                    }
                    // Add and multiply become one MoneyChangeEvent that carries the delta, source
                    // position and source card, and it is sent even when the delta is 0. Example:
                    // money 100 with "*1.5" broadcasts +50. gfm.Money is not written by this
                    // method.
                    delta = NewInt(old, mode, value) - old;
                    MoneyChangeEvent evt = Events.MoneyChangeEvent;
                    evt.Source = trigger;
                    evt.ChangeValue = delta;
                    evt.SourcePos = sourcePos;
                    evt.SourceCard = self;
                    moneyChange = delta;
                    EventManager.Broadcast(evt);
                    return;
                }
            case "TimeLabel":
                {
                    // The time label is also changed only through an event, and a zero delta sends
                    // nothing.
                    delta = NewInt(gfm.NowRoundTimeLabel, mode, value) - gfm.NowRoundTimeLabel;
                    if (delta == 0) return;
                    TimeLabelChangeEvent evt = Events.TimeLabelChangeEvent;
                    evt.Source = trigger;
                    evt.ChangeValue = delta;
                    EventManager.Broadcast(evt);
                    return;
                }
            case "TimeLabelLimit":
                // Set uses the manager's Set method; add and multiply are turned into a delta for
                // its Change method.
                if (mode == NumMode.Set) gfm.SetTimeLimit(CommonFunc.RoundToInt(value));
                else gfm.ChangeTimeLimit(NewInt(gfm.TimeLabelLimit, mode, value) - gfm.TimeLabelLimit);
                return;
            case "TempTimeLabelLimit":
                if (mode == NumMode.Set) gfm.SetTempTimeLimit(CommonFunc.RoundToInt(value));
                else gfm.ChangeTempTimeLimit(NewInt(gfm.TempTimeLabelLimit, mode, value) - gfm.TempTimeLabelLimit);
                return;
            case "Health":
                // Health and its limit pass the trigger on, so the manager knows the source of the
                // change.
                if (mode == NumMode.Set) gfm.SetHealth(CommonFunc.RoundToInt(value), trigger);
                else gfm.ChangeHealth(NewInt(gfm.Health, mode, value) - gfm.Health, trigger);
                return;
            case "HealthLimit":
                if (mode == NumMode.Set) gfm.SetHealthLimit(CommonFunc.RoundToInt(value), trigger);
                else gfm.ChangeHealthLimit(NewInt(gfm.HealthLimit, mode, value) - gfm.HealthLimit, trigger);
                return;
            case "TimeExplodeShield":
                // Counters routed through ChangeWatched are written here and broadcast only when
                // they actually change.
                ChangeWatched(ref gfm.ProtectTimeExplode, mode, value, d => { var evt = GlobalDataEvents.OnTimeExplodeShieldChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "RemainTempTimeLabelLimit":
                ChangeWatched(ref gfm.RemainTempTimeLabelLimit, mode, value, d => { var evt = GlobalDataEvents.OnRemainTempTimeLabelLimitChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "KPIMultiplier":
                {
                    // The multiplier is stored as a float, but the broadcast delta is rounded, so
                    // a change that rounds to 0 is stored without any event.
                    float old = gfm.KPIMultiplier;
                    gfm.KPIMultiplier = NewFloat(old, mode, value);
                    delta = CommonFunc.RoundToInt(gfm.KPIMultiplier - old);
                    if (delta == 0) return;
                    var evt = GlobalDataEvents.OnKPIMultiplierChange;
                    evt.Value = delta;
                    EventManager.Broadcast(evt);
                    return;
                }
            case "HealthPunish":
                // HealthPunish and CanSubHealth are written directly, with no event.
                gfm.HealthPunish = NewInt(gfm.HealthPunish, mode, value);
                return;
            case "CanSubHealth":
                gfm.CanSubHealth = NewInt(gfm.CanSubHealth, mode, value);
                return;
            case "DrawTimes":
                ChangeWatched(ref gfm.DrawTimes, mode, value, d => { var evt = GlobalDataEvents.OnDrawTimesChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "PlayTimes":
                ChangeWatched(ref gfm.PlayTimes, mode, value, d => { var evt = GlobalDataEvents.OnPlayTimesChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "ConsumeTimes":
                ChangeWatched(ref gfm.ConsumeTimes, mode, value, d => { var evt = GlobalDataEvents.OnConsumeTimesChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "RoundEndTimes":
                ChangeWatched(ref gfm.RoundEndTimes, mode, value, d => { var evt = GlobalDataEvents.OnRoundEndTimesChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "RoundBeginTimes":
                ChangeWatched(ref gfm.RoundBeginTimes, mode, value, d => { var evt = GlobalDataEvents.OnRoundBeginTimesChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "TimeExplodeTimes":
                ChangeWatched(ref gfm.TimeExplodeTimes, mode, value, d => { var evt = GlobalDataEvents.OnTimeExplodeTimesChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "TimeSafeTimes":
                // Unlike the other counters, TimeSafeTimes is written with no event.
                gfm.TimeSafeTimes = NewInt(gfm.TimeSafeTimes, mode, value);
                return;
            case "PlaceTimes":
                ChangeWatched(ref gfm.PlaceTimes, mode, value, d => { var evt = GlobalDataEvents.OnPlaceTimesChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "DestroyTimes":
                ChangeWatched(ref gfm.DestroyTimes, mode, value, d => { var evt = GlobalDataEvents.OnDestroyTimesChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "GrowTimes":
                ChangeWatched(ref gfm.GrowTimes, mode, value, d => { var evt = GlobalDataEvents.OnGrowTimesChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "HarvestTimes":
                ChangeWatched(ref gfm.HarvestTimes, mode, value, d => { var evt = GlobalDataEvents.OnHarvestTimesChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "YearBeginTimes":
                ChangeWatched(ref gfm.YearBeginTimes, mode, value, d => { var evt = GlobalDataEvents.OnYearBeginTimesChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "YearEndTimes":
                ChangeWatched(ref gfm.YearEndTimes, mode, value, d => { var evt = GlobalDataEvents.OnYearEndTimesChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "AllGrowMultiplier":
                ChangeWatched(ref LandManager.instance.AllGrowMultiplier, mode, value, d => { var evt = GlobalDataEvents.OnAllGrowMultiplierChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "GlobalGrowPeriod":
                // These LandManager values are written directly, with no event.
                LandManager.instance.GlobalGrowPeriod = NewInt(LandManager.instance.GlobalGrowPeriod, mode, value);
                return;
            case "ExtraHarvestTimes":
                LandManager.instance.ExtraHarvestTimes = NewInt(LandManager.instance.ExtraHarvestTimes, mode, value);
                return;
            case "RoundMaxHarvestCount":
                LandManager.instance.RoundMaxHarvestCount = NewInt(LandManager.instance.RoundMaxHarvestCount, mode, value);
                return;
            case "CannotPlayCard":
                ChangeWatched(ref CardManager.Instance.CannotPlayCard, mode, value, d => { var evt = GlobalDataEvents.OnCannotPlayCardChange; evt.Value = d; EventManager.Broadcast(evt); });
                return;
            case "NextSpellPlayTimesPlus":
                // Set passes the rounded value with the assign flag; the other modes pass a delta
                // without it.
                if (mode == NumMode.Set) BuffManager.instance.ChangeNextSpellPlayTimesPlus(CommonFunc.RoundToInt(value), true);
                else BuffManager.instance.ChangeNextSpellPlayTimesPlus(NewInt(BuffManager.instance.NextSpellPlayTimesPlus, mode, value) - BuffManager.instance.NextSpellPlayTimesPlus, false);
                return;
            case "Discount":
                // Discount stays a float. Prices are recalculated after Discount and
                // FirstRefreshFree change, but not after BuyFree.
                Shop_SharedItem.instance.Discount = NewFloat(Shop_SharedItem.instance.Discount, mode, value);
                Shop_SharedItem.instance.UpdateAllPrice();
                return;
            case "FirstRefreshFree":
                Shop_SharedItem.instance.FirstRefreshFree = NewInt(Shop_SharedItem.instance.FirstRefreshFree, mode, value);
                Shop_SharedItem.instance.UpdateAllPrice();
                return;
            case "BuyFree":
                Shop_SharedItem.instance.BuyFree = NewInt(Shop_SharedItem.instance.BuyFree, mode, value);
                return;
        }
        // Any name not listed is logged and left unchanged, including names GetGlobalInt can read,
        // such as PassedYears.
        Debug.LogError("[EffectHandle]全局数值不能由效果修改：" + name);
    }

    /// <summary>
    /// 执行函数结果（函数表见类注释）。未知函数记错误，什么也不做。
    /// </summary>
    public static void ExexcuteFunc(string funcName, string parameterList, string[] parameters, string trigger, out int moneyChange, CardInfo self, Vector2Int coordinate, Vector3 sourcePos, PendantInfo selfPendant)
    {
        moneyChange = 0;
        if (parameters == null) parameters = Array.Empty<string>();
        // "(Consume)" 这样的标签不是函数
        if (string.IsNullOrEmpty(funcName)) return;

        // P gives null for a missing parameter. IntP and BoolP use their default when a parameter
        // is missing or empty, and IntP accepts any goal value, evaluated with this result's card,
        // coordinate and pendant.
        string P(int i) => i < parameters.Length ? parameters[i] : null;
        int IntP(int i, int defaultValue) => string.IsNullOrEmpty(P(i)) ? defaultValue : ParseInt(P(i), self, coordinate, selfPendant);
        bool BoolP(int i, bool defaultValue) => string.IsNullOrEmpty(P(i)) ? defaultValue : ParseBool(P(i));

        switch (funcName)
        {
            #region 地图事件
            case "OpenBox":
                MapManager.instance.OpenBox(IntP(0, 0));
                return;
            case "SpinWheel":
                MapManager.instance.SpinWheel(P(0));
                return;
            case "EventTurn":
                MapManager.instance.EventTurn(P(0), BoolP(1, false));
                return;
            case "OpenBingoOrScratch":
                // The count defaults to 1.
                MapManager.instance.BingoAndScratchHandler.OpenBingoOrScratch(P(0), IntP(1, 1));
                return;
            #endregion

            #region 卡牌
            case "AddCard":
                {
                    // A card that cannot be found was already logged in FindCard, and nothing is
                    // added.
                    CardInfo card = FindCard(P(0));
                    if (card == null) return;
                    BagManager.Instance.AddCard(card, IntP(1, 1));
                    return;
                }
            case "DrawCard":
                {
                    // Each draw is a separate call, so the condition is applied to every draw; a
                    // count of 0 or less draws nothing.
                    int num = IntP(0, 1);
                    string condition = P(1) ?? "";
                    for (int i = 0; i < num; i++)
                    {
                        BagManager.Instance.DrawCard(false, condition);
                    }
                    return;
                }
            case "RandomForcePlace":
                {
                    CardInfo card = FindCard(P(0));
                    if (card == null) return;
                    LandManager.instance.RandomForcePlace(card, IntP(1, 1));
                    return;
                }
            case "GroundCardBack":
                {
                    // Cards go back to the bag by default; a false second parameter is passed on
                    // as false.
                    bool toBag = BoolP(1, true);
                    foreach (var card in GetCardInfoByRange(P(0), self, coordinate, selfPendant))
                    {
                        LandManager.instance.GroundCardBack(card, toBag);
                    }
                    return;
                }
            case "TriggerItem":
                // The range is resolved into a new list before any trigger runs, so cards that the
                // triggers add or remove do not change this loop.
                foreach (var card in GetCardInfoByRange(P(0), self, coordinate, selfPendant))
                {
                    LandManager.instance.TriggerItem(card, P(1));
                }
                return;
            case "AllGrow":
                LandManager.instance.AllGrow(IntP(0, 1));
                return;
            case "RandomGrow":
                LandManager.instance.RandomGrow(IntP(0, 1));
                return;
            #endregion

            #region 挂件
            case "AddPendant":
                {
                    PendantInfo pendant = FindPendant(P(0));
                    // An unknown pendant gives null and nothing is added.
                    if (pendant == null) return;
                    PendantManager.instance.AddPendant(pendant);
                    return;
                }
            case "DestroyPendant":
                // The raw first parameter is passed on as given.
                PendantManager.instance.DestroyPendant(P(0));
                return;
            #endregion

            #region Buff
            case "AddBuffThisRound":
                {
                    // NewBuff logs and returns null when the text has no comma, and then no buff
                    // is added.
                    var buff = NewBuff(P(0));
                    if (buff != null) BuffManager.instance.AddBuffThisRound(buff);
                    return;
                }
            case "AddBuffWithRoundCount":
                {
                    var buff = NewBuff(P(0));
                    if (buff != null) BuffManager.instance.AddBuffWithRoundCount(buff, IntP(1, 1));
                    return;
                }
            case "AddBuffThisYear":
                {
                    var buff = NewBuff(P(0));
                    if (buff != null) BuffManager.instance.AddBuffThisYear(buff);
                    return;
                }
            case "AddBuffWithYearCount":
                {
                    var buff = NewBuff(P(0));
                    if (buff != null) BuffManager.instance.AddBuffWithYearCount(buff, IntP(1, 1));
                    return;
                }
            case "AddBuffWithDrawCount":
                {
                    var buff = NewBuff(P(0));
                    if (buff != null) BuffManager.instance.AddBuffWithDrawCount(buff, IntP(1, 1));
                    return;
                }
            case "AddNextDrawCondition":
                BuffManager.instance.AddNextDrawCondition(P(0), IntP(1, 1));
                return;
            case "AddNextDrawPeak":
                // The peak defaults to the maximum (true) and to one use.
                BuffManager.instance.AddNextDrawPeak(P(0), BoolP(1, true), IntP(2, 1));
                return;
            case "AddNextDrawTimeExplodeResult":
                BuffManager.instance.AddNextDrawTimeExplodeResult(P(0));
                return;
            case "AddThisRoundTimeExplodeResult":
                BuffManager.instance.AddThisRoundTimeExplodeResult(P(0));
                return;
            case "AddNextEveryRoundResults":
                BuffManager.instance.AddNextEveryRoundResults(P(0), IntP(1, 1));
                return;
            case "ChangeNextSpellPlayTimesPlus":
                BuffManager.instance.ChangeNextSpellPlayTimesPlus(IntP(0, 0), BoolP(1, false));
                return;
            #endregion

            #region 生命值与时间刻度
            case "TempSetHealthLimitForRound":
                // The round or year count defaults to 1 and the third flag to false.
                GameFlowManager.instance.TempSetHealthLimitForRound(IntP(0, 0), IntP(1, 1), trigger, BoolP(2, false));
                return;
            case "TempSetHealthLimitForYear":
                GameFlowManager.instance.TempSetHealthLimitForYear(IntP(0, 0), IntP(1, 1), trigger, BoolP(2, false));
                return;
            case "ChangeTimeScaleAward":
                GameFlowManager.instance.TimeScaleDisplay.ChangeTimeScaleAward(IntP(0, 0), P(1));
                return;
            case "ForbidTimeScaleAward":
                GameFlowManager.instance.TimeScaleDisplay.ForbidTimeScaleAward(IntP(0, 0), IntP(1, 1), P(2));
                return;
            #endregion
        }

        // An unknown name is logged with its raw parameter list and changes nothing; moneyChange
        // stays 0.
        Debug.LogError("[EffectHandle]未知的效果函数：" + funcName + "(" + parameterList + ")");
    }

    private static int ParseInt(string text, CardInfo self, Vector2Int coord, PendantInfo pendant)
    {
        // A plain integer is read with invariant culture; anything else, such as "Tally(Bag)" or
        // "2.6", is evaluated as a goal value and rounded.
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)) return value;
        return CommonFunc.RoundToInt(GetGoalVal(text, self, coord, pendant));
    }

    private static bool ParseBool(string text)
    {
        // Accepts "true" or "false" in any letter case, then treats any nonzero integer as true;
        // other text, such as "yes", is false.
        if (bool.TryParse(text, out bool value)) return value;
        return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) && n != 0;
    }

    /// <summary>
    /// 按卡名（当前语言或中文），再按 ID 在卡牌表中找卡，返回副本；找不到时记错误并返回 null。
    /// </summary>
    private static CardInfo FindCard(string nameOrID)
    {
        if (string.IsNullOrEmpty(nameOrID))
        {
            Debug.LogError("[EffectHandle]缺少卡牌名");
            return null;
        }
        // The name lookup is tried first, and a result with an empty Name counts as not found, so
        // the ID scan runs next.
        CardInfo card = DataManager.instance.GetCardByName(nameOrID, true);
        if (card != null && !string.IsNullOrEmpty(card.Name)) return card;
        foreach (var c in DataManager.instance._cardCollection.Cards)
        {
            // A match by ID returns a deep clone, so adding or placing the card does not edit the
            // table entry.
            if (c.ID == nameOrID) return c.DeepClone();
        }
        Debug.LogError("[EffectHandle]找不到卡牌：" + nameOrID);
        return null;
    }

    /// <summary>
    /// 按 ID，再按名字找挂件；找不到时记错误并返回 null。
    /// </summary>
    private static PendantInfo FindPendant(string idOrName)
    {
        if (string.IsNullOrEmpty(idOrName))
        {
            Debug.LogError("[EffectHandle]缺少挂件名");
            return null;
        }
        // ID is tried before name. The name lookup's result is returned as it is, even when it is
        // null, and no error is logged here.
        PendantInfo pendant = DataManager.instance.GetPendantInfoByID(idOrName);
        if (pendant != null) return pendant;
        return DataManager.instance.GetPendantByName(idOrName);
    }

    /// <summary>
    /// "范围,条件,数值名,目标值"（或 "范围,结果"）→ BuffInfo。
    /// </summary>
    private static BuffInfo NewBuff(string text)
    {
        // Only a comma is required here; BuffInfo parses the rest of the text.
        if (string.IsNullOrEmpty(text) || text.IndexOf(',') < 0)
        {
            Debug.LogError("[EffectHandle]Buff 格式错误：" + text);
            return null;
        }
        return new BuffInfo(text);
    }

    #endregion
}
