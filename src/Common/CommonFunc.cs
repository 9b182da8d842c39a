/*
 * Provides stateless helpers plus some shared static state: the xoshiro256** random state with its
 * initialized flag, and two per-table localization caches. Every random call passes through
 * EnsureInitialized, which seeds from GameFlowManager.Seed when the generator is fresh or all
 * zero, so a sequence can be reproduced from its seed and continues from a loaded state. In the
 * effect-string helpers, ParseBehaviour splits a condition from its results by calling
 * FindMatchingBracket. The localization lookups fill their caches lazily, and BuildChineseLookup
 * resets both caches. DeepCopyByBinary pairs Json.NET with a field-based resolver to copy object
 * graphs without running constructors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Common
{
    /// <summary>
    /// 通用工具：游戏随机数、数值与字符串处理、效果字符串的括号解析、本地化反查、存档读取等。
    /// </summary>
    public static class CommonFunc
    {
        #region 随机数

        /// <summary>
        /// 游戏随机数的状态（xoshiro256** 的四个字）。GameFlowManager 存档时保存它、读档时拷回它，
        /// 所以读档后随机序列从存档那一刻接着走下去。
        /// </summary>
        public static ulong[] state = new ulong[4];

        /// <summary>
        /// 为 false 时，下一次取随机数会用 GameFlowManager 的种子重新播种（新游戏）；读档后为 true。
        /// </summary>
        public static bool initialized = false;

        /// <summary>
        /// 用种子填满状态（splitmix64 展开），同一个种子得到同一个序列。
        /// </summary>
        private static void SeedState(int seed)
        {
            // The seed is widened through uint, so a negative seed becomes its 32-bit pattern
            // instead of being sign-extended.
            ulong x = (ulong)(uint)seed;
            // The four words are filled one after another from the same running counter x.
            for (int i = 0; i < state.Length; i++)
            {
                x += 0x9E3779B97F4A7C15UL;
                ulong z = x;
                z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
                z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
                state[i] = z ^ (z >> 31);
            }
        }

        private static void EnsureInitialized()
        {
            // 状态全为 0 时生成器会停在 0：存档时若还没取过随机数，读回来的就是全 0，这时按种子重新播种，
            // 与没有读档时第一次取随机数的结果相同。
            bool allZero = true;
            for (int i = 0; i < state.Length; i++)
            {
                if (state[i] != 0) { allZero = false; break; }
            }
            // Reseeds when the flag is unset or every word is zero; otherwise the existing state,
            // possibly loaded from a save, is kept.
            if (initialized && !allZero) return;

            // Falls back to seed 0 when no GameFlowManager instance exists.
            SeedState(GameFlowManager.instance != null ? GameFlowManager.instance.Seed : 0);
            initialized = true;
        }

        private static ulong RotateLeft(ulong x, int k)
        {
            return (x << k) | (x >> (64 - k));
        }

        /// <summary>
        /// 推进一步并返回一个 64 位随机数。
        /// </summary>
        private static ulong NextULong()
        {
            // The output is taken from state[1] before the state is advanced, so the returned
            // value belongs to the state as it was on entry.
            ulong result = RotateLeft(state[1] * 5, 7) * 9;
            // t has to be captured here, because state[1] is overwritten two lines below.
            ulong t = state[1] << 17;
            state[2] ^= state[0];
            state[3] ^= state[1];
            state[1] ^= state[2];
            state[0] ^= state[3];
            state[2] ^= t;
            state[3] = RotateLeft(state[3], 45);
            return result;
        }

        private static int NextInt(int min, int max)
        {
            // An empty or reversed range consumes no random number.
            if (max <= min) return min;
            // The arithmetic is done in long so max - min + 1 cannot overflow;
            // RandomInt(int.MinValue, int.MaxValue) gives a range of 2^32.
            ulong range = (ulong)((long)max - min + 1);
            // The high 64 bits of the 128-bit product of a random ulong and range fall in [0,
            // range), which maps the full output onto the range without a modulo; for range 6 the
            // offset is 0 to 5.
            ulong high = Math.BigMul(NextULong(), range, out _);
            return (int)(min + (long)high);
        }

        /// <summary>
        /// 随机整数，min 和 max 都包含在内（RandomInt(0, list.Count - 1) 取一个下标）。max 小于等于 min 时返回 min。
        /// </summary>
        public static int RandomInt(int min, int max)
        {
            // Seeding happens on first use rather than at startup, so the seed is read from
            // GameFlowManager when a number is first needed.
            EnsureInitialized();
            return NextInt(min, max);
        }

        /// <summary>
        /// 预览下一次 RandomInt(min, max) 的结果，不推进随机状态。
        /// </summary>
        public static int PeekRandomInt(int min, int max)
        {
            EnsureInitialized();
            // EnsureInitialized above may seed the state, and that change stays; it is the same
            // seeding the next RandomInt would do, so the peeked value still matches.
            ulong[] saved = (ulong[])state.Clone();
            int value = NextInt(min, max);
            // Restoring the copy rewinds the single step that NextInt took.
            Array.Copy(saved, state, saved.Length);
            return value;
        }

        /// <summary>
        /// 在 [min, max) 中取 count 个互不相同的整数（按抽取顺序，不含 max）。count 超过区间大小时只返回区间内的全部数。
        /// </summary>
        public static int[] GenerateRandomInt(int min, int max, int count)
        {
            if (max <= min || count <= 0) return new int[0];
            long size = (long)max - min;
            // Example: min 10, max 15, count 8 gives size 5 and n 5, so all five values come back
            // in random order.
            int n = (int)Math.Min(count, size);

            // 部分洗牌：只记录被换过位置的数，区间再大也不用铺开整个数组
            var swapped = new Dictionary<long, long>();
            var result = new int[n];
            for (int i = 0; i < n; i++)
            {
                // Each step picks a position j from i to the end of the range; a position missing
                // from the dictionary still holds its own offset.
                long j = RandomInt(i, (int)Math.Min(size - 1, int.MaxValue));
                long valueAtJ = swapped.TryGetValue(j, out var vj) ? vj : j;
                long valueAtI = swapped.TryGetValue(i, out var vi) ? vi : i;
                // Position i is never read again because later picks start above it, so only the
                // value moved into j needs recording.
                swapped[j] = valueAtI;
                // Example: min 10, size 5, a first pick of j = 3 yields 13 and records that
                // position 3 now holds 0, so a later pick of 3 yields 10.
                result[i] = (int)(min + valueAtJ);
            }
            return result;
        }

        #endregion

        #region 数值

        /// <summary>
        /// 整数相加，超出 int 范围时停在 int.MaxValue / int.MinValue。
        /// </summary>
        public static int SafeAddInt(int a, int b)
        {
            // The sum in long cannot overflow, since two ints add up to at most about 2^32 in
            // magnitude.
            long sum = (long)a + b;
            if (sum > int.MaxValue) return int.MaxValue;
            if (sum < int.MinValue) return int.MinValue;
            return (int)sum;
        }

        /// <summary>
        /// 四舍五入（.5 远离 0），超出 int 范围时停在边界。
        /// </summary>
        public static int RoundToInt(float f)
        {
            // NaN has no integer value and maps to 0; infinities are caught by the clamps below.
            if (float.IsNaN(f)) return 0;
            // 2.5 rounds to 3 and -2.5 to -3, whereas Math.Round's default to-even rounding would
            // give 2 and -2.
            double r = Math.Round((double)f, MidpointRounding.AwayFromZero);
            // Comparing as a double before the cast avoids the unspecified result of casting an
            // out-of-range double to int.
            if (r >= int.MaxValue) return int.MaxValue;
            if (r <= int.MinValue) return int.MinValue;
            return (int)r;
        }

        /// <summary>
        /// 快速幂 b^e（平方求幂）；e 为负时返回 1 / b^|e|。
        /// </summary>
        public static float FastPower(int b, int e)
        {
            double result = 1;
            double baseValue = b;
            // Widening to long before Math.Abs keeps e = int.MinValue from overflowing.
            long exp = Math.Abs((long)e);
            while (exp > 0)
            {
                // Example 3^5: the exponent bits 101 multiply the result by 3 and then by 81,
                // giving 243; for b = 2 and e = -2 the result is 1 / 4 = 0.25.
                if ((exp & 1) == 1) result *= baseValue;
                baseValue *= baseValue;
                exp >>= 1;
            }
            return (float)(e < 0 ? 1 / result : result);
        }

        /// <summary>
        /// 在两个 long 之间插值，t 限制在 [0, 1]，结果四舍五入。
        /// </summary>
        public static long LerpLong(long from, long to, double t)
        {
            // t at or beyond the ends returns from or to exactly, with no rounding; inside, from 0
            // to 10 at t = 0.25 gives 2.5, which rounds away from zero to 3.
            if (t <= 0) return from;
            if (t >= 1) return to;
            return from + (long)Math.Round((double)(to - from) * t, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 数字加千位分隔符：2154345 → "2,154,345"。
        /// </summary>
        public static string FormatNumber(long n)
        {
            // The invariant culture fixes the separator to a comma whatever the system locale is;
            // negatives keep their sign, so -1500 gives "-1,500".
            return n.ToString("#,0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 秒数显示为 时:分:秒，例如 3725.4 → "01:02:05"（小时可超过 24）。
        /// </summary>
        public static string FormatTime(float seconds)
        {
            // Negative input shows as zero and fractions are dropped: -3 gives 00:00:00 and 59.9
            // gives 00:00:59.
            long total = seconds > 0 ? (long)seconds : 0;
            long hours = total / 3600;
            long minutes = total % 3600 / 60;
            long secs = total % 60;
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", hours, minutes, secs);
        }

        #endregion

        #region 版本

        /// <summary>
        /// 存档版本能否在当前版本继续：主版本号和次版本号相同即可（修订号不同仍可继续）。
        /// 版本号按 '.' 分段比较数字，缺的段按 0 算。
        /// </summary>
        public static bool CompareVersion(string savedVersion, string appVersion)
        {
            // A missing version on either side is never compatible.
            if (string.IsNullOrEmpty(savedVersion) || string.IsNullOrEmpty(appVersion)) return false;
            int[] saved = ParseVersion(savedVersion);
            int[] app = ParseVersion(appVersion);
            // If either string has a non-numeric segment, such as "1.2b", the check falls back to
            // exact equality of the trimmed strings.
            if (saved == null || app == null) return savedVersion.Trim() == appVersion.Trim();
            // Only the first two segments count: "v1.2.3" matches "1.2.9", "1.2" matches "1.2.0",
            // and "1.2" does not match "1.3".
            for (int i = 0; i < 2; i++)
            {
                int s = i < saved.Length ? saved[i] : 0;
                int a = i < app.Length ? app[i] : 0;
                if (s != a) return false;
            }
            return true;
        }

        private static int[] ParseVersion(string version)
        {
            // A leading v or V is removed after trimming, so "v1.4" parses as [1, 4].
            string[] parts = version.Trim().TrimStart('v', 'V').Split('.');
            var numbers = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                // Any segment that fails to parse, including an empty one from "1..2", rejects the
                // whole version.
                if (!int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out numbers[i]))
                    return null;
            }
            return numbers;
        }

        #endregion

        #region 颜色 坐标 角度

        /// <summary>
        /// 颜色转为富文本 &lt;color=…&gt; 用的 "#RRGGBB"。
        /// </summary>
        public static string ColorTORGB(Color c)
        {
            // Alpha is ignored; each channel is clamped to 0..255 and written as two uppercase hex
            // digits.
            return "#" + ToByte(c.r).ToString("X2") + ToByte(c.g).ToString("X2") + ToByte(c.b).ToString("X2");
        }

        private static int ToByte(float v)
        {
            if (v <= 0) return 0;
            if (v >= 1) return 255;
            // Example: 0.5 * 255 = 127.5, which rounds to 128.
            return (int)Math.Round(v * 255f, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 鼠标的世界坐标（主相机换算），z 为 0。
        /// </summary>
        public static Vector3 GetMousePos()
        {
            // Relies on Camera.main, so a camera tagged MainCamera must exist.
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos.z = 0;
            return pos;
        }

        /// <summary>
        /// 欧拉角（0~360）换成以 0 为中心的角度（-180~180]，例如 350 → -10。
        /// </summary>
        public static float GetAngleAroundZero(float eulerAngle)
        {
            // C#'s % keeps the sign of the dividend, so -190 % 360 stays -190, and the second
            // branch turns it into 170.
            float angle = eulerAngle % 360f;
            if (angle > 180f) angle -= 360f;
            else if (angle <= -180f) angle += 360f;
            return angle;
        }

        /// <summary>
        /// 两个格子是否相邻（周围八格，与 LandManager 的 "Around" 一致），同一格不算。
        /// </summary>
        public static bool IsVector2IntAdjacent(Vector2Int a, Vector2Int b)
        {
            int dx = Math.Abs(a.x - b.x);
            int dy = Math.Abs(a.y - b.y);
            // This is a Chebyshev distance of exactly 1: (0,0) and (1,1) are adjacent, (0,0) and
            // (2,0) are not, and equal cells give 0.
            return Math.Max(dx, dy) == 1;
        }

        #endregion

        #region 效果字符串

        /// <summary>
        /// s[openIndex] 必须是 open，返回与它配对的 close 的下标（支持嵌套）；位置越界、该位置不是 open 或没有配对时返回 -1。
        /// </summary>
        public static int FindMatchingBracket(string s, int openIndex, char open, char close)
        {
            if (s == null || openIndex < 0 || openIndex >= s.Length || s[openIndex] != open) return -1;
            // The scan starts at openIndex itself, so the first character raises depth to 1; for
            // "<a<b>>" from 0, depth goes 1, 2, 1, 0 and 5 is returned.
            int depth = 0;
            for (int i = openIndex; i < s.Length; i++)
            {
                if (s[i] == open) depth++;
                else if (s[i] == close)
                {
                    depth--;
                    if (depth == 0) return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 解析一个行为（效果 "Trigger&lt;行为&gt;&lt;行为&gt;" 中一对尖括号内的文字）。
        /// 行为的格式与外层相同：条件在前，其后是紧挨着的若干 &lt;结果&gt;，即 "If&lt;Result1&gt;&lt;Result2&gt;"；
        /// 例如 "Self,Growth,Bigger,3&lt;Self,Growth,+1&gt;&lt;Global,Money,5&gt;"。
        /// 没有条件时写作 "&lt;Result&gt;"；整段没有 '&lt;' 时，整段就是唯一的结果、条件为空。
        /// 与外层一样，一个结果的 '&gt;' 后面不是 '&lt;' 时解析结束。
        /// </summary>
        public static BehaviourInfo ParseBehaviour(string behaviour)
        {
            // Null or empty input yields an empty condition with no results.
            if (string.IsNullOrEmpty(behaviour)) return new BehaviourInfo("");

            int lt = behaviour.IndexOf('<');
            if (lt == -1)
            {
                var single = new BehaviourInfo("");
                single.Result.Add(behaviour);
                return single;
            }

            // Everything before the first '<' becomes the condition, which is empty when the text
            // starts with '<'.
            var info = new BehaviourInfo(behaviour.Substring(0, lt));
            // An unmatched first '<' leaves the condition set but adds no results.
            int gt = FindMatchingBracket(behaviour, lt, '<', '>');
            while (gt != -1)
            {
                info.Result.Add(behaviour.Substring(lt + 1, gt - lt - 1));
                // The next search starts just after '>', and FindMatchingBracket returns -1 when
                // that character is not '<' or lies past the end, so "A<B><C>x" yields B and C and
                // drops x.
                lt = gt + 1;
                gt = FindMatchingBracket(behaviour, lt, '<', '>');
            }
            return info;
        }

        /// <summary>
        /// 首字母大写，其余不变。
        /// </summary>
        public static string FirstCharToUpper(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            return char.ToUpperInvariant(s[0]) + s.Substring(1);
        }

        /// <summary>
        /// 英文按单词换行：一行的可见字符超过 lineLength 时在单词前插入 '\n'。
        /// 富文本标签 &lt;…&gt; 不计入长度；原有换行保留；比 lineLength 还长的单词独占一行，不拆开。
        /// </summary>
        public static string InsertLineBreaks(string text, int lineLength)
        {
            if (string.IsNullOrEmpty(text) || lineLength <= 0) return text;

            var sb = new StringBuilder(text.Length + 8);
            // Existing lines are wrapped separately, and the count restarts on each one.
            string[] lines = text.Split('\n');
            for (int l = 0; l < lines.Length; l++)
            {
                if (l > 0) sb.Append('\n');
                int count = 0;
                // Splitting on single spaces keeps empty words from repeated spaces; they have
                // length 0 but still add a separating space.
                string[] words = lines[l].Split(' ');
                for (int w = 0; w < words.Length; w++)
                {
                    int len = VisibleLength(words[w]);
                    if (w > 0)
                    {
                        // The count > 0 test prevents a break before a line's first word, which
                        // keeps an over-long word whole; with lineLength 10, "aaa bbbb cccc"
                        // reaches 8 after bbbb, and 8 + 1 + 4 = 13 > 10 moves cccc to a new line.
                        if (count > 0 && count + 1 + len > lineLength)
                        {
                            sb.Append('\n');
                            count = 0;
                        }
                        else
                        {
                            sb.Append(' ');
                            count++;
                        }
                    }
                    sb.Append(words[w]);
                    count += len;
                }
            }
            return sb.ToString();
        }

        private static int VisibleLength(string word)
        {
            int len = 0;
            bool inTag = false;
            foreach (char c in word)
            {
                // Characters from '<' through the next '>' are not counted, so "<b>hi</b>" has a
                // visible length of 2.
                if (c == '<') inTag = true;
                else if (c == '>' && inTag) inTag = false;
                else if (!inTag) len++;
            }
            return len;
        }

        #endregion

        #region 本地化

        private const string ChineseLocaleName = "Chinese (Simplified) (zh-CN)";
        private const string EnglishLocaleName = "English (en)";
        /// <summary>
        /// BuildChineseLookup() builds these tables in one go; any other table is built on demand
        /// by GetKeyByChineseValue.
        /// </summary>
        private static readonly string[] ChineseLookupTables = { "Card", "Pendant", "Disaster" };

        // 表名 → (中文 → 键)
        private static readonly Dictionary<string, Dictionary<string, string>> _chineseLookup =
            new Dictionary<string, Dictionary<string, string>>();
        // 表名 → (键 → 英文)
        private static readonly Dictionary<string, Dictionary<string, string>> _enCache =
            new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// 是否含有汉字。
        /// </summary>
        public static bool ContainsChinese(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            foreach (char c in s)
            {
                // Only the CJK Unified Ideographs block U+4E00..U+9FFF is checked; extension
                // blocks and Chinese punctuation do not count.
                if (c >= '\u4e00' && c <= '\u9fff') return true;
            }
            return false;
        }

        /// <summary>
        /// 为卡牌、挂件、灾年三张表建立 中文 → 键 的反查表（重建时清空旧表与英文缓存）。
        /// </summary>
        public static void BuildChineseLookup()
        {
            // Clearing the English cache as well means both caches are rebuilt from the current
            // string tables on their next use.
            _chineseLookup.Clear();
            _enCache.Clear();
            foreach (var table in ChineseLookupTables)
            {
                BuildChineseLookup(table);
            }
        }

        private static Dictionary<string, string> BuildChineseLookup(string table)
        {
            var lookup = new Dictionary<string, string>();
            foreach (var entry in GetEntries(table, ChineseLocaleName))
            {
                // 同一个中文对应多个键时保留第一个
                if (entry.Value != null && !lookup.ContainsKey(entry.Value))
                    lookup[entry.Value] = entry.Key;
            }
            // The lookup is stored even when empty because the locale or table was missing, so a
            // failed table is not rebuilt on every later lookup.
            _chineseLookup[table] = lookup;
            return lookup;
        }

        /// <summary>
        /// 用中文文本在表中反查键；找不到返回 null。未建立过的表在第一次查时建立。
        /// </summary>
        public static string GetKeyByChineseValue(string table, string chineseValue)
        {
            if (string.IsNullOrEmpty(table) || chineseValue == null) return null;
            if (!_chineseLookup.TryGetValue(table, out var lookup))
                lookup = BuildChineseLookup(table);
            return lookup.TryGetValue(chineseValue, out var key) ? key : null;
        }

        /// <summary>
        /// 表中键的英文文本（按表缓存）；英文里没有这个键时返回键本身，与找不到条目时的本地化一致。
        /// </summary>
        public static string GetEnStrFromCache(string table, string key)
        {
            if (key == null) return null;
            if (!_enCache.TryGetValue(table, out var cache))
            {
                cache = new Dictionary<string, string>();
                foreach (var entry in GetEntries(table, EnglishLocaleName))
                {
                    // The first entry for each key wins, as on the Chinese side.
                    if (!cache.ContainsKey(entry.Key)) cache[entry.Key] = entry.Value;
                }
                _enCache[table] = cache;
            }
            // A missing key returns the key itself, but a key whose English text is null returns
            // null.
            return cache.TryGetValue(key, out var en) ? en : key;
        }

        /// <summary>
        /// 某语言下一张字符串表的全部 (键, 文本)。
        /// </summary>
        private static List<KeyValuePair<string, string>> GetEntries(string table, string localeName)
        {
            var entries = new List<KeyValuePair<string, string>>();
            Locale locale = FindLocale(localeName);
            if (locale == null) return entries;
            // The locale is passed explicitly, so the result does not depend on the language
            // currently selected.
            var stringTable = LocalizationSettings.StringDatabase.GetTable(table, locale);
            if (stringTable == null) return entries;
            foreach (var entry in stringTable.Values)
            {
                if (entry == null || entry.Key == null) continue;
                entries.Add(new KeyValuePair<string, string>(entry.Key, entry.Value));
            }
            return entries;
        }

        private static Locale FindLocale(string localeName)
        {
            var locales = LocalizationSettings.AvailableLocales;
            if (locales == null || locales.Locales == null) return null;
            foreach (var locale in locales.Locales)
            {
                // The match is against the locale asset name, which must equal the constants above
                // exactly.
                if (locale != null && locale.name == localeName) return locale;
            }
            return null;
        }

        #endregion

        #region 存档 数据

        /// <summary>
        /// 读一个数字存档项为 long（存为 int 或 long 都可）；键不存在时返回 defaultValue。
        /// </summary>
        public static long LoadNum(string key, string path, int defaultValue = 0)
        {
            // defaultValue comes back widened to long.
            if (!ES3.KeyExists(key, path)) return defaultValue;
            try
            {
                // If loading as long throws, the same key is read again as int.
                return ES3.Load<long>(key, path);
            }
            catch (Exception)
            {
                return ES3.Load<int>(key, path);
            }
        }

        /// <summary>
        /// 游戏的数据文件（StreamingAssets 下的 JSON）是加密的，本项目不提供解密：总是抛出 NotSupportedException。
        /// 读取数据的地方各自按读取失败处理；游戏数据由测试或运行时直接放进内存。
        /// </summary>
        public static string Decrypt(string cipherText)
        {
            throw new NotSupportedException(
                "The game's data files are encrypted and no decoder is provided: Common.CommonFunc.Decrypt cannot read them.");
        }

        /// <summary>
        /// TypeNameHandling.All records each object's runtime type so derived objects come back as
        /// the same type; PreserveReferencesHandling keeps an object shared by two fields shared in
        /// the copy and lets cycles round-trip.
        /// </summary>
        private static readonly JsonSerializerSettings _deepCopySettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ContractResolver = new FieldContractResolver(),
        };

        /// <summary>
        /// 深拷贝：对象图的全部字段（公有和私有，[NonSerialized] 与委托除外）复制成一份独立的新对象，
        /// 与 BinaryFormatter 一样不调用构造函数，保留运行时类型和对象间的共享引用。
        /// </summary>
        public static T DeepCopyByBinary<T>(T obj)
        {
            // null input returns default(T) without serializing.
            if (obj == null) return default;
            string json = JsonConvert.SerializeObject(obj, typeof(T), _deepCopySettings);
            return JsonConvert.DeserializeObject<T>(json, _deepCopySettings);
        }

        /// <summary>
        /// 按字段（而不是属性）序列化，新对象不经过构造函数创建。
        /// </summary>
        private class FieldContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                // Walks up the class chain so private fields of base classes are included, and
                // DeclaredOnly stops any field from being collected twice.
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // As with BinaryFormatter, [NonSerialized] fields and delegate fields are
                        // skipped and stay at their default in the copy.
                        if (field.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (typeof(Delegate).IsAssignableFrom(field.FieldType)) continue;
                        members.Add(field);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                var field = (FieldInfo)member;
                // 父类与子类可能有同名私有字段
                property.PropertyName = field.DeclaringType.FullName + "." + field.Name;
                // Reads and writes go straight through the FieldInfo, so private and readonly
                // fields are copied too.
                property.ValueProvider = new ReflectionValueProvider(field);
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                property.ShouldSerialize = null;
                property.DefaultValueHandling = DefaultValueHandling.Include;
                property.NullValueHandling = NullValueHandling.Include;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType && !objectType.IsAbstract && !objectType.IsInterface)
                {
                    // GetUninitializedObject skips constructors and field initializers, so every
                    // field value comes from the JSON.
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                    contract.OverrideCreator = null;
                    // Clearing the constructor parameters makes Json.NET use DefaultCreator
                    // instead of a parameterized constructor.
                    contract.CreatorParameters.Clear();
                }
                return contract;
            }
        }

        #endregion

        #region UI

        /// <summary>
        /// 用枚举 TEnum 的全部名字填充下拉框（sample 只用来指定枚举类型）。
        /// </summary>
        public static void SetDropDownWithEnum<TEnum>(TMP_Dropdown dropdown, TEnum sample) where TEnum : Enum
        {
            dropdown.ClearOptions();
            // Option i is the i-th name from Enum.GetNames, which orders names by underlying
            // value; for an enum numbered 0, 1, 2 the option index equals the value.
            dropdown.AddOptions(new List<string>(Enum.GetNames(typeof(TEnum))));
        }

        #endregion

        #region 委托

        /// <summary>
        /// 委托的调用列表里是否已有 handler（同一个对象的同一个方法）。
        /// </summary>
        public static bool ContainsMethod(this Delegate[] invocationList, Action handler)
        {
            if (invocationList == null || handler == null) return false;
            foreach (var d in invocationList)
            {
                // The match needs both method and target, so the same method on another instance
                // is not a match; static handlers have a null Target and match by method alone.
                if (d != null && d.Method == handler.Method && object.Equals(d.Target, handler.Target)) return true;
            }
            return false;
        }

        #endregion
    }
}
