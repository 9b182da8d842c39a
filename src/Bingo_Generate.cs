/*
 * Runs one round of a 3x3 bingo scratch card. Init blocks re-entry and resets the round state,
 * then Generate rolls a prize tier, builds a symbol grid whose line count fits that tier and
 * spreads the tier's prize over the cells on those lines. Display then pushes the symbols and
 * amounts to the icons. When the EraseMask raises OnFinish, Scratch shows the win or no-win page
 * and DisplayMoney walks every completed line, adding each cell's amount to a running total drawn
 * as sprite digits. OnOkClick broadcasts that total as a money change and clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using NaughtyAttributes;
using UnityEngine.UI;
using DG.Tweening;
using MoreMountains.Feedbacks;
using Manager;
using TMPro;


public class Bingo_Generate : MonoBehaviour
{
    /// <summary>
    /// Display turns each symbol into a sprite index by subtracting '1', so these must be
    /// consecutive characters starting at '1' and matching the order of IconSprite.
    /// </summary>
    public char[] Symbols = { '1', '2', '3' }; // 三种符号
    public char[,] Grid = new char[3, 3]; // 3x3 的网格 
    /// <summary>
    /// Only cells on a completed line are paid, and a cell lying on n lines is paid n times by
    /// DisplayMoney.
    /// </summary>
    public int[,] Coins = new int[3, 3]; // 3x3 的网格对应的金额
    /// <summary>
    /// One flag per possible line, set only by CountLines: rows use indices 0-2, columns 3-5, the
    /// anti-diagonal 6 and the main diagonal 7. Only Init clears them, so flags build up over every
    /// CountLines call in a round.
    /// </summary>
    private bool[] LineActive = new bool[8]; //连线标记
    public EraseMask Erase; //刮刮乐擦除

    /// <summary>
    /// True from Init until Scratch runs, so a second Init call during a round is ignored.
    /// </summary>
    private bool isScratching;
    public GameObject Page_HaveMoney;
    public GameObject Page_None;

    public GameObject VFX_HaveMoney;
    public GameObject Btn_Ok;

    public MMPositionShaker MMF_Shaker;
    private float lineDuration = 0.4f;
    public float MoneyCountInterval = 0.5f;

    private void Start()
    {
        // Paired with the unsubscribe in OnDestroy, so finishing the erase ends the round through
        // Scratch.
        Erase.OnFinish += Scratch;
    }

    private void OnDestroy()
    {
        Erase.OnFinish -= Scratch;
    }


    public void Init()
    {
        if (isScratching) return;
        isScratching = true;
        // CountLines only ever sets flags, so they are cleared here before Generate calls it
        // again.
        LineActive = new bool[8];
        isScratching = true;
        sumMoney = 0;
        Btn_Ok.SetActive(false);
        // Generate must run before Display, which reads Grid and Coins.
        InitMask();
        Generate();
        Display();
        Erase.Init();
        VFX_HaveMoney.SetActive(false);
    }
    public void Scratch()
    {
        Page_HaveMoney.SetActive(nowPrizeIndex != 0); //图层显示
        Page_None.SetActive(nowPrizeIndex == 0);

        TMP_SumMoney.gameObject.SetActive(false);
        // isScratching is cleared as soon as the coroutine starts, so Init can be called again
        // while the count animation is still playing.
        StartCoroutine(DisplayMoney());
        isScratching = false;
    }



    //生成部分
    [Header("数据生成")]
    [Tooltip("奖金")]
    public int[] Prize;
    /// <summary>
    /// Percent weights parallel to Prize, read by RandomPrize as consecutive buckets.
    /// </summary>
    [Tooltip("奖金概率")]
    public float[] PrizePossibilities;
    public int nowPrizeIndex = 0;

    /// <summary>
    /// Tuple keys compare by value, so separate Tuple.Create(i, j) calls for the same cell find the
    /// same entry.
    /// </summary>
    private Dictionary<Tuple<int, int>, int> symbolCount;

    [Button]
    public void Generate()
    {
        // Coins is reset because DistributeCoins adds to cells with +=.
        Coins = new int[3, 3];
        RandomPrize();
        GenerateGrid();
        DistributeCoins();
    }

    private void RandomPrize()
    {
        // The roll moves in steps of 0.01 on a 0-100 scale. Example: with weights {50, 30, 20} and
        // a roll of 65.5, the first bucket fails and leaves 15.5, which is at most 30, so tier 1
        // is chosen.
        float RandomValue = Common.CommonFunc.RandomInt(1, 10000) / 100f; //确保结果是float
        Debug.Log("bingo游戏随机值为：" + RandomValue.ToString());
        for (int i = 0; i < PrizePossibilities.Length; i++)
        {
            if (RandomValue <= PrizePossibilities[i])
            {
                nowPrizeIndex = i;
                break;
            }
            else
            {
                // If the weights add up to less than the roll, no bucket matches and nowPrizeIndex
                // keeps its value from the previous round.
                RandomValue -= PrizePossibilities[i];
            }
        }
    }


    [Button]
    private void GenerateGrid()
    {
        // 构造空网格
        int minLine = 0;
        int maxLine = 0;
        // Each tier sets how many completed lines the grid may have: tier 0 has none, tiers 1-2
        // have exactly one, tiers 3-4 have one or two, and tiers 5-6 fill the whole grid. Any
        // other index keeps the 0-0 range.
        switch (nowPrizeIndex)
        {
            case 0:
                minLine = 0;
                maxLine = 0;
                break;
            case 1:
            case 2:
                minLine = 1;
                maxLine = 1;
                break;
            case 3:
            case 4:
                minLine = 1;
                maxLine = 2;
                break;
            case 5:
            case 6:
                // A grid filled with one symbol completes all 8 lines, so DistributeCoins counts
                // the centre in 4 lines, each corner in 3 and each edge cell in 2.
                var prize = Symbols[Common.CommonFunc.RandomInt(0, Symbols.Length - 1)];
                for (int i = 0; i < 3; i++)
                    for (int j = 0; j < 3; j++)
                        Grid[i, j] = prize; // 填充大奖
                return;
        }


        // 随机生成符号网格
        int attempts = 0;
        bool validGrid = false;
        // The grid is redrawn at random until its line count falls inside the tier's range, with
        // at most 100 tries.
        do
        {
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Grid[i, j] = Symbols[Common.CommonFunc.RandomInt(0, Symbols.Length - 1)];
                }
            }
            int lineCount = CountLines(Grid).Count;
            
            if (nowPrizeIndex == 0 && lineCount == 0)
            {
                validGrid = true;
                break;
            }

            if (lineCount >= minLine && lineCount <= maxLine)
            {
                validGrid = true;
                break;
            }

            attempts++;
        } while (attempts < 100);
        
        //超出尝试次数还未生成
        if (!validGrid)
        {
            // 若没有生成合法网格，强制设置图案
            if (nowPrizeIndex == 0)
            {
                // Fallback for tier 0. The do-while repeats until the two symbols differ, so
                // Symbols needs at least two distinct entries for this loop to end.
                char symbol1 = Symbols[Common.CommonFunc.RandomInt(0, Symbols.Length - 1)];
                char symbol2;
                do
                {
                    symbol2 = Symbols[Common.CommonFunc.RandomInt(0, Symbols.Length - 1)];
                } while (symbol2 == symbol1);

                Grid[0, 0] = symbol1;
                Grid[0, 1] = symbol2;
                Grid[0, 2] = symbol1;

                Grid[1, 0] = symbol2;
                Grid[1, 1] = symbol1;
                Grid[1, 2] = symbol2;

                Grid[2, 0] = symbol1;
                Grid[2, 1] = symbol2;
                Grid[2, 2] = symbol1;
                Debug.LogWarning("生成失败，强制设置为无连线图案！");
            }
            else
            {
                // Fallback for winning tiers: the top row is forced to one symbol, and the other
                // six cells keep the symbols from the last random attempt.
                char symbol = Symbols[Common.CommonFunc.RandomInt(0, Symbols.Length - 1)];
                Grid[0, 0] = symbol;
                Grid[0, 1] = symbol;
                Grid[0, 2] = symbol;
                Debug.LogWarning("生成失败，强制添加一条连线！");
            }
       

            return;
        }
   
    }

    private void GenerateOnlyOneLine()
    {
        //强制保留一条连线，其余位置强制不存在连线
        do
        {
            // Places one random row, column or diagonal of a single symbol, then fills the
            // remaining cells and repeats while more than one line exists.
            int lineType = Common.CommonFunc.RandomInt(0, 2); // 0: row, 1: col, 2: diag
            int SymbolIndex = Common.CommonFunc.RandomInt(0, Symbols.Length - 1);
            char symbol = Symbols[SymbolIndex];

            if (lineType == 0) // Row
            {
                int row = Common.CommonFunc.RandomInt(0, 2);
                Grid[row, 0] = symbol;
                Grid[row, 1] = symbol;
                Grid[row, 2] = symbol;
            }
            else if (lineType == 1) // Col
            {
                int col = Common.CommonFunc.RandomInt(0, 2);
                Grid[0, col] = symbol;
                Grid[1, col] = symbol;
                Grid[2, col] = symbol;
            }
            else // Diag
            {
                if (Common.CommonFunc.RandomInt(0, 1) == 0)
                {
                    Grid[0, 0] = symbol;
                    Grid[1, 1] = symbol;
                    Grid[2, 2] = symbol;
                }
                else
                {
                    Grid[0, 2] = symbol;
                    Grid[1, 1] = symbol;
                    Grid[2, 0] = symbol;
                }
            }
            //用其余两个symbol生成随机网格
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (Grid[i, j] == 0)
                    {
                        // (SymbolIndex + 1 or 2) % 3 picks one of the two other symbols, which
                        // relies on Symbols having exactly three entries.
                        Grid[i, j] = Symbols[(SymbolIndex + Common.CommonFunc.RandomInt(1, 2))%3];
                    }
                }
            }
        } while (CountLines(Grid).Count > 1); //计算连线数，连线数应为 1 
    }

    /// <summary>
    /// Returns each completed line as its three cell coordinates, in the order rows, columns, main
    /// diagonal, anti-diagonal. DisplayMoney counts coins in this same order. As a side effect it
    /// sets the matching LineActive flags.
    /// </summary>
    private List<List<Tuple<int, int>>> CountLines(char[,] grid)
    {
        List<List<Tuple<int, int>>> lines = new List<List<Tuple<int, int>>>();
        for (int i = 0; i < 3; i++)
        {
            if (grid[i, 0] == grid[i, 1] && grid[i, 1] == grid[i, 2])
            {
                lines.Add(new List<Tuple<int, int>> { Tuple.Create(i, 0), Tuple.Create(i, 1), Tuple.Create(i, 2) });
                LineActive[i] = true;
            }
        }
        for (int i = 0; i < 3; i++)
        {
            if (grid[0, i] == grid[1, i] && grid[1, i] == grid[2, i])
            {
                lines.Add(new List<Tuple<int, int>> { Tuple.Create(0, i), Tuple.Create(1, i), Tuple.Create(2, i) });

                LineActive[i + 3] = true;
            }
        }
        if (grid[0, 0] == grid[1, 1] && grid[1, 1] == grid[2, 2])
        {
            lines.Add(new List<Tuple<int, int>> { Tuple.Create(0, 0), Tuple.Create(1, 1), Tuple.Create(2, 2) });
            LineActive[7] = true;
        }
   

        if (grid[0, 2] == grid[1, 1] && grid[1, 1] == grid[2, 0])
        {
            lines.Add(new List<Tuple<int, int>> { Tuple.Create(0, 2), Tuple.Create(1, 1), Tuple.Create(2, 0) });
            LineActive[6] = true;
        }

        return lines;
    }

    [Button]
    private void DistributeCoins()
    {
        // Counts how many completed lines each cell belongs to. A cell shared by a row and a
        // column gets 2.
        var lines = CountLines(Grid);
        symbolCount = new Dictionary<Tuple<int, int>, int>();
        foreach (var line in lines)
        {
            foreach (var pos in line)
            {
                if (!symbolCount.ContainsKey(pos))
                {
                    symbolCount[pos] = 0;
                }
                symbolCount[pos]++;
            }
        }

        // The pool is charged coins × times for each cell, so once it is used up, the line-by-line
        // total shown by DisplayMoney equals this prize.
        int totalCoins = Prize[nowPrizeIndex];

        foreach (var symbol in symbolCount)
        {
            var symbolPos = symbol.Key;
            int times = symbol.Value;
            // The first share is capped at half the pool and at pool/times. Example: one row line
            // with prize 30, so times is 1. The first cell gets at most 15, say 10, leaving 20.
            // The next gets at most 10, say 7, leaving 13. The third gets at most 6. When the pool
            // is 1, totalCoins / 2 is 0, so the share is 0.
            int coins = Math.Min(Common.CommonFunc.RandomInt(1, Math.Max(1, totalCoins / times)), Math.Min(totalCoins / 2, totalCoins / times));
            Coins[symbolPos.Item1, symbolPos.Item2] += coins;
            totalCoins -= coins * times;

        }

        // Deals out what is left in random chunks, charged times-fold like above, until the pool
        // is used up or no cell can take a whole share.
        while (totalCoins > 0)
        {
            bool placed = false;
            foreach (var symbol in symbolCount)
            {
                if (totalCoins <= 0) break;
                var symbolPos = symbol.Key;
                int times = symbol.Value;
                if (totalCoins < times) continue;
                int extraCoins = Common.CommonFunc.RandomInt(1, totalCoins / times);
                Coins[symbolPos.Item1, symbolPos.Item2] += extraCoins;
                totalCoins -= extraCoins * times;
                placed = true;
            }
            if (!placed) break;
        }

        // 处理没有在连线中的位置
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                if (Coins[i, j] == 0 && !symbolCount.ContainsKey(Tuple.Create(i, j)))
                {
                    // Cells off every line get a small amount between 1 and 10 so the card looks
                    // filled. These amounts are never added, because DisplayMoney only visits line
                    // cells.
                    Coins[i, j] = Common.CommonFunc.RandomInt(1, 10); // 给予一个较小的数值
                }
            }
        }
    }

    /// <summary>
    /// Regenerates the card, logs the chosen prize and refreshes the icons.
    /// </summary>
    public void Print()
    {
        Generate();
        Debug.Log($"奖项: {Prize[nowPrizeIndex]}");

        for (int i = 0; i < 3; i++)
        {
            string row = "";
            for (int j = 0; j < 3; j++)
            {
                row += Grid[i, j] + " ";
            }
        }

        for (int i = 0; i < 3; i++)
        {
            string coinRow = "";
            for (int j = 0; j < 3; j++)
            {
                coinRow += Coins[i, j] + " ";
            }
        }


        Display();
    }


    //显示部分

    //遮罩层
    public RawImage Mask;
    public Texture Sprite_Mask;

    public Sprite[] IconSprite;

    public List<Bingo_Icon> Icons;

    public List<Image> Lines;

    private Sequence seq;

    public void InitMask()
    {
        Mask.gameObject.SetActive(true); //遮罩显示
        Mask.texture = Sprite_Mask; //遮罩贴图生成
    }

    [Button]
    public void Display()
    {
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                // Row-major index, so Icons must list the nine cells row by row.
                var key = i * 3 + j;
                var iconindex = Grid[i, j] - '1';
                Icons[key].SetData(IconSprite[iconindex], Coins[i,j]);
            }
        }
    }

    private int sumMoney;
    public Disp_Appear_Pop SumNumberPop;
    public TextMeshProUGUI TMP_SumMoney;
    /// <summary>
    /// Waits one second, then pays each cell of each completed line in CountLines order, pausing
    /// MoneyCountInterval between cells. The OK button appears even when nothing was won.
    /// </summary>
    public IEnumerator DisplayMoney()
    {
        yield return new WaitForSeconds(1);
        TMP_SumMoney.gameObject.SetActive(true);
        var lines = CountLines(Grid);
        foreach (var line in lines)
        {
            foreach (var pos in line)
            {
                var key = pos.Item1 * 3 + pos.Item2;
                Icons[key].CountCoin();
                MMF_Shaker.Play();
                // A cell on two lines is visited twice, so its Money is added twice, which matches
                // how DistributeCoins charged the pool.
                AddSum(Icons[key].Money);
                yield return new WaitForSeconds(MoneyCountInterval);
            }
        }
        if (sumMoney != 0)
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/MicroGame/Scratch-MoneyAppear");
        }
        VFX_HaveMoney.SetActive(true);
        Btn_Ok.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the total as one TMP sprite tag per digit. Example: a total of 25 becomes
    /// &lt;sprite=2&gt;&lt;sprite=5&gt;&lt;sprite=10&gt;.
    /// </summary>
    public void AddSum(int money)
    {
        sumMoney += money;
        TMP_SumMoney.text = "";
        string str = sumMoney.ToString();
        foreach (char number in str)
        {
            TMP_SumMoney.text += $"<sprite={number}>";
        }
        TMP_SumMoney.text += $"<sprite=10>"; //"元"
        SumNumberPop.Appear();
    }

    public void OnOkClick()
    {
        if (sumMoney == 0) return; //当解锁成功直接跳过结算动画时，忽略点击按钮事件

        MoneyChangeEvent MoneyEvent = Events.MoneyChangeEvent; //事件触发时保证全局上获取金币
        MoneyEvent.Source = "[Event]Bingo";
        MoneyEvent.SourcePos = Btn_Ok.transform.position;
        MoneyEvent.SourceCard = null;
        MoneyEvent.ChangeValue = sumMoney;
        // The broadcast carries the accumulated total, with the OK button's position as the source
        // position.
        EventManager.Broadcast(MoneyEvent);

        if (AchivementManager.instance.CanUnlockAch()) //若当前可解锁成就，则统计金币数量
        {
            SteamIntegration.instance.AddStat("ScratchEarn", sumMoney);
        }

        // Clearing the total makes a repeated click return early at the guard above.
        sumMoney = 0;
    }
}
