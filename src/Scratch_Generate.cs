/*
 * Runs one round of a three-slot scratch card. Init blocks re-entry, picks a prize tier by
 * weighted roll and splits that tier's prize randomly across the three slots. Empty slots show a
 * random icon instead of an amount. When the EraseMask finishes, Scratch shows the matching page
 * and DisplayMoney adds up the non-empty slots. OnOkClick broadcasts the sum as a money change and
 * clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using UnityEngine.UI;
using DG.Tweening;
using MoreMountains.Feedbacks;
using Manager;
using TMPro;

public class Scratch_Generate : MonoBehaviour
{
    public EraseMask Erase;
    private bool isScratching;
    public GameObject Page_HaveMoney;
    public GameObject Page_None;

    public GameObject VFX_HaveMoney;
    public GameObject Btn_Ok;

    public MMPositionShaker MMF_Shaker;

    [Tooltip("奖金")]
    public int[] Prize;
    [Tooltip("奖金概率")]
    public float[] PrizePossibilities;

    public Sprite[] IconSprites; 

    private int nowPrizeIndex;
    /// <summary>
    /// Per-slot amounts. After GenerateGrid they add up to the chosen prize, or are all 0 for tier
    /// 0.
    /// </summary>
    public int[] GridCoins = new int[3];



    public float MoneyCountInterval = 0.5f;

    private void Start()
    {
        Erase.OnFinish += Scratch;
    }

    private void OnDestroy()
    {
        Erase.OnFinish -= Scratch;
    }



    public void Init()
    {
        // Blocks a second Init until Scratch clears the flag at the end of the erase.
        if (isScratching) return;
        isScratching = true;
        sumMoney = 0;
        Btn_Ok.SetActive(false);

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
        StartCoroutine(DisplayMoney());
        isScratching = false;
    }
    
    [Button]
    private void Generate()
    {
        RandomPrize();
        GenerateGrid();
    }

    private void RandomPrize()
    {
        // Same bucket walk as the bingo card: the roll is reduced by each weight it exceeds, and
        // if no bucket matches, nowPrizeIndex keeps its previous value.
        float RandomValue = Common.CommonFunc.RandomInt(1, 10000) / 100f; //确保结果是float
        Debug.Log("刮刮乐随机值为：" + RandomValue.ToString());
        for (int i = 0; i < PrizePossibilities.Length; i++)
        {
            if (RandomValue <= PrizePossibilities[i])
            {
                nowPrizeIndex = i;
                break;
            }
            else
            {
                RandomValue -= PrizePossibilities[i];
            }
        }
    }

    private void GenerateGrid()
    {
        if (nowPrizeIndex == 0)
        {
            //没有中奖
            for (int i = 0; i < 3; i++)
            {
                GridCoins[i] = 0;
            }
            return;
        }
        int totalCoins = Prize[nowPrizeIndex];
        for (int i = 0; i < 3; i++)
        {
            // Each slot takes a random part of what is left. Example: prize 100 with draws 40, 35
            // and 10 leaves 15 for the loop below.
            int coins = Common.CommonFunc.RandomInt(0, totalCoins);
            GridCoins[i] = coins;
            totalCoins -= coins;
        }
 
        // Hands out the remainder in further random chunks, slot by slot, until the pool reaches
        // 0.
        while (totalCoins > 0)
        {
            for (int i = 0; i < 3; i++)
            {
                if (totalCoins <= 0) break;
                var extraCoins = Common.CommonFunc.RandomInt(0, totalCoins);
                GridCoins[i] += extraCoins;
                totalCoins -= extraCoins;
            }

        }
    }

    public void InitMask()
    {
        Mask.gameObject.SetActive(true); //遮罩显示
        Mask.texture = Sprite_Mask; //遮罩贴图生成
    }

    public void Display()
    {
        for (int i = 0; i < 3; i++)
        {
            Sprite sprite = null; //猪脚图标

            if (GridCoins[i] == 0)
            {
                // Empty slots get a random icon from the first three IconSprites. For paid slots
                // the sprite stays null, and Scratch_Icon does not use it.
                sprite = IconSprites[Common.CommonFunc.RandomInt(0, 2)];
            }

            Icons[i].SetData(GridCoins[i], sprite);
        }
    }

    //显示部分

    //遮罩层
    public RawImage Mask;
    public Texture Sprite_Mask;

    public Scratch_Icon[] Icons;

    private int sumMoney;
    public Disp_Appear_Pop SumNumberPop;
    public TextMeshProUGUI TMP_SumMoney;
    public IEnumerator DisplayMoney()
    {
        yield return new WaitForSeconds(1);
        TMP_SumMoney.gameObject.SetActive(true);
        // Only slots with money are counted, paused and shaken, so a no-win card goes straight to
        // the end.
        for (int i = 0; i < 3; i++)
        {
            if (Icons[i].Money != 0)
            {
                Icons[i].CountCoin();
                MMF_Shaker.Play();
                AddSum(Icons[i].Money);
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

    public void AddSum(int money)
    {
        sumMoney += money;
        TMP_SumMoney.text = "";
        string str = sumMoney.ToString();
        // Each digit character becomes a sprite tag with that digit as its index, followed by
        // sprite 10.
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
        MoneyEvent.Source = "[Event]Scratch";
        MoneyEvent.SourcePos = Btn_Ok.transform.position;
        MoneyEvent.SourceCard = null;
        MoneyEvent.ChangeValue = sumMoney;
        EventManager.Broadcast(MoneyEvent);

        if (AchivementManager.instance.CanUnlockAch()) //若当前可解锁成就，则统计金币数量
        {
            SteamIntegration.instance.AddStat("ScratchEarn", sumMoney);
        }

        // Clearing the total makes a repeated click return early at the guard.
        sumMoney = 0;
    }
}
