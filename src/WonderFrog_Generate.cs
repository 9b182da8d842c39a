using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The frog lottery card: one prize tier is drawn by its odds and hidden under the scratch cover;
/// once the cover is scratched off the prize (or the empty page) shows and Ok pays it out.
/// </summary>
public class WonderFrog_Generate : MonoBehaviour
{
    public EraseMask Erase;
    private bool isScratching;

    [Header("显示")]
    public GameObject Page_HaveMoney;
    public GameObject Page_None;
    public GameObject VFX_HaveMoney;
    public GameObject Btn_Ok;
    public TextMeshProUGUI TMP_Money;

    //遮罩层
    public RawImage Mask;
    public Texture Sprite_Mask;

    [Header("数据生成")]
    [Tooltip("奖金，0档为未中奖")]
    public int[] Prize;
    [Tooltip("奖金概率")]
    public float[] PrizePossibilities;
    public int nowPrizeIndex;

    private int prizeMoney;

    private void Start()
    {
        Erase.OnFinish += Scratch;
    }

    private void OnDestroy()
    {
        Erase.OnFinish -= Scratch;
    }

    /// <summary>
    /// isScratching blocks a new round until Erase.OnFinish has called Scratch.
    /// </summary>
    public void Init()
    {
        if (isScratching) return;
        isScratching = true;
        Btn_Ok.SetActive(false);
        VFX_HaveMoney.SetActive(false);
        Page_HaveMoney.SetActive(false);
        Page_None.SetActive(false);

        Mask.gameObject.SetActive(true);
        Mask.texture = Sprite_Mask;

        RandomPrize();
        prizeMoney = Prize[nowPrizeIndex];
        DisplayMoney();
        Erase.Init();
    }

    /// <summary>
    /// Same weighted pick as the other lottery cards: odds are percentages in the order of Prize.
    /// </summary>
    private void RandomPrize()
    {
        nowPrizeIndex = 0;
        float RandomValue = Common.CommonFunc.RandomInt(1, 10000) / 100f;
        Debug.Log("青蛙彩票随机值为：" + RandomValue.ToString());
        for (int i = 0; i < PrizePossibilities.Length; i++)
        {
            if (RandomValue <= PrizePossibilities[i])
            {
                nowPrizeIndex = i;
                break;
            }
            RandomValue -= PrizePossibilities[i];
        }
    }

    private void DisplayMoney()
    {
        // Digits as sprites, then sprite 10 for the unit, as the other lottery cards show sums.
        TMP_Money.text = "";
        foreach (char number in prizeMoney.ToString())
        {
            TMP_Money.text += $"<sprite={number}>";
        }
        TMP_Money.text += "<sprite=10>";
    }

    public void Scratch()
    {
        Page_HaveMoney.SetActive(prizeMoney != 0);
        Page_None.SetActive(prizeMoney == 0);
        VFX_HaveMoney.SetActive(prizeMoney != 0);
        if (prizeMoney != 0)
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/MicroGame/Scratch-MoneyAppear");
        }
        Btn_Ok.SetActive(true);
        isScratching = false;
    }

    public void OnOkClick()
    {
        // Zeroed after paying, so a second click credits nothing.
        if (prizeMoney == 0) return;

        MoneyChangeEvent MoneyEvent = Events.MoneyChangeEvent;
        MoneyEvent.Source = "[Event]WonderFrog";
        MoneyEvent.SourcePos = Btn_Ok.transform.position;
        MoneyEvent.SourceCard = null;
        MoneyEvent.ChangeValue = prizeMoney;
        EventManager.Broadcast(MoneyEvent);

        if (AchivementManager.instance.CanUnlockAch())
        {
            SteamIntegration.instance.AddStat("ScratchEarn", prizeMoney);
        }

        prizeMoney = 0;
    }
}
