/*
 * Shows the season and year announcements and recolors the scene as rounds pass. Round and year
 * begin events each put a begin entry and an end entry into a shared queue. TryBroadcast plays one
 * entry at a time as a DOTween sequence on the black banner and the two text fields. Each
 * sequence's completion clears isBroadcast and pulls the next entry, so queued announcements play
 * one after another in arrival order. A round change also tweens the camera background and frame
 * alpha to the season's values and starts that season's particles or the summer material shine.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using Manager;
using UnityEngine.Events;
using NaughtyAttributes;
using UnityEngine.Localization.Tables;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class UI_Disp_SeasonBG : MonoBehaviour
{    
    /// <summary>
    /// Camera background color per season slot 0 to 3, which BGChange indexes after reducing the
    /// round index modulo 4.
    /// </summary>
    public Color[] SeasonLandColors;
    /// <summary>
    /// Frame opacity per season on a 0 to 100 scale; BGChange divides by 100 before fading, so 64
    /// gives alpha 0.64.
    /// </summary>
    public float[] FrameAlpha;
    public SpriteRenderer LandBGFrame;
    /// <summary>
    /// Length in seconds of the camera color and frame fade on each round change.
    /// </summary>
    float roundChangeDuration = 1.4f; 
    
    [Header("季节开始播报")]
    public Image Image_BlackBG;
    public RectTransform Trans_BlackBG;
    public TextMeshProUGUI TMP_RoundCount;
    public TextMeshProUGUI TMP_SeasonName;
    [Header("计数相关")]
    public Color[] RoundCountColor; 
    /// <summary>
    /// Composite format string filled with the one-based round number; Start overwrites it from the
    /// localization table.
    /// </summary>
    public string Str_RoundCount; 
    [Header("季节相关")]
    public string[] Str_SeasonName; 
    /// <summary>
    /// Two entries per season: the even slot holds the highlight color and the odd slot the
    /// starting color, so four seasons need eight entries.
    /// </summary>
    public Color[] SeasonAniColor; 
    [Header("年相关")]
    public string Str_YearCount;
    public string[] Str_YearName;
    [Tooltip("0:普通年 1:灾年 2:大灾变")]
    public Color[] YearColor;
    
    public ParticleSystem[] SeasonParticle; 
    public Material SummerShineMat; 
    private Sequence Seq_Season;
    private Sequence Seq_Summer;
    
    /// <summary>
    /// Pending announcement halves, always added as a begin entry followed by its end entry.
    /// </summary>
    public Queue<BroadCastInfo> WaitForBroadcard = new Queue<BroadCastInfo>();
    public Camera Camera;
    private Tweener tweener_Camera;
    private int TestInt;
    void Start()
    {
        GetLocalizationStr();
        EventManager.AddListener<YearBegin>(PlayYearAnim);
        EventManager.AddListener<RoundBegin>(SeasonChange);
    }
    
    //获取本地化字符串 替换
    void GetLocalizationStr()
    {
        Str_RoundCount = LocalizationSettings.StringDatabase.GetLocalizedString(tableReference: "UI",tableEntryReference: "RoundCount");
        Str_YearCount = LocalizationSettings.StringDatabase.GetLocalizedString(tableReference: "UI",tableEntryReference: "YearCount");
        //Str_SeasonName
        Str_SeasonName = new string[4];
        Str_SeasonName[0]="["+ LocalizationSettings.StringDatabase.GetLocalizedString(tableReference: "UI",tableEntryReference: "Spring")+"]";
        Str_SeasonName[1]="["+ LocalizationSettings.StringDatabase.GetLocalizedString(tableReference: "UI",tableEntryReference: "Summer")+"]"; 
        Str_SeasonName[2]="["+ LocalizationSettings.StringDatabase.GetLocalizedString(tableReference: "UI",tableEntryReference: "Fall")+"]";
        Str_SeasonName[3]="["+ LocalizationSettings.StringDatabase.GetLocalizedString(tableReference: "UI",tableEntryReference: "Winter")+"]";
        //Str_YearName
        Str_YearName = new string[3];
        Str_YearName[0]=LocalizationSettings.StringDatabase.GetLocalizedString(tableReference: "UI",tableEntryReference: "NormalYear");
        Str_YearName[1]=LocalizationSettings.StringDatabase.GetLocalizedString(tableReference: "UI",tableEntryReference: "Disaster"); 
        Str_YearName[2]=LocalizationSettings.StringDatabase.GetLocalizedString(tableReference: "UI",tableEntryReference: "Boss");
    }
    void OnDestroy()
    {
        EventManager.RemoveListener<YearBegin>(PlayYearAnim);
        EventManager.RemoveListener<RoundBegin>(SeasonChange);
    }

    //场景颜色切换
    public void SeasonChange(RoundBegin roundBegin)
    {
        // In a boss stage the index is shifted by four rounds for each year before BossYear.
        // Example: 2 passed rounds with BossYear 3 give 2 + 2*4 = 10, shown as round 11 with
        // season slot 10 % 4 = 2.
        BGChange(GameFlowManager.instance.PassedRounds+(GameFlowManager.instance.isBoss? GameFlowManager.instance.BossYear-1:0)*4);
    }
    
    public void BGChange(int index)
    {
        // The unreduced index is passed on so the announcement shows the cumulative round number;
        // only the colors below use index modulo 4.
        PlaySeasonAnim(index);
        index = index %= 4;
        // Killing the running camera tween first lets a quick second round change start from the
        // current color without two tweens competing.
        if(tweener_Camera != null && tweener_Camera.IsActive())
        {
            tweener_Camera.Kill();
        }
        tweener_Camera = Camera.DOColor(SeasonLandColors[index],roundChangeDuration);
        LandBGFrame.DOFade(FrameAlpha[index] / 100,roundChangeDuration);
    }
    
    public void BGSet(int index)
    {
        // Sets the color instantly with no modulo, so the index must already be within
        // SeasonLandColors.
        Camera.backgroundColor=SeasonLandColors[index];
    }

    public bool isBroadcast;
    
    public void TryBroadcast()
    {
        // Nothing starts while an announcement is playing; the running sequence's completion
        // callback calls back here to take the next entry.
        if(isBroadcast || WaitForBroadcard.Count == 0)
            return;
        BroadcastHandler(WaitForBroadcard.Dequeue());
    }
    
    public void BroadcastHandler(BroadCastInfo info)
    {
        isBroadcast = true;
        // This matters only when BroadcastHandler is called directly while busy, since
        // TryBroadcast waits for the flag; killing a sequence does not run its completion
        // callback.
        if(Seq_Season != null && Seq_Season.IsActive())
        {
            Seq_Season.Kill();
        }
        Seq_Season = DG.Tweening.DOTween.Sequence();
        
        if (info.isBgein)
        {
            TMP_RoundCount.text = info.Count;
            TMP_SeasonName.text = info.Name;
            // Texts start fully transparent in their target hues so the color tweens below fade
            // them in.
            TMP_RoundCount.color=new Color(RoundCountColor[0].r, RoundCountColor[0].g, RoundCountColor[0].b, 0);
            TMP_SeasonName.color=new Color(info.beginColor.r,info.beginColor.g,info.beginColor.b, 0);
            //赶在黑色背景变小之前把颜色变过来
            Seq_Season.Append(Trans_BlackBG.DOSizeDelta(new Vector2(4123.7f, 220), 0.45f));
            Seq_Season.Insert(0, Image_BlackBG.DOFade(0.64f, 0.32f));
            // Every inserted tween starts at time 0 and is timed by SetDelay: the banner grows to
            // 220 high by 0.45 s and then bumps to 235, while the name scales to 1.05 and settles
            // back at 1.
            Seq_Season.Insert(0, Trans_BlackBG.DOSizeDelta(new Vector2(4123.7f, 235), 0.1f).SetDelay(0.45f));
            Seq_Season.Insert(0, TMP_SeasonName.transform.DOScale(new Vector2(1.05f, 1.05f), 0.4f)); 
            Seq_Season.Insert(0, TMP_SeasonName.transform.DOScale(new Vector2(1, 1), 0.15f).SetDelay(0.4f)); 
            Seq_Season.Insert(0, TMP_RoundCount.DOColor(RoundCountColor[0], 0.4f).SetDelay(0.05f));
            Seq_Season.Insert(0, TMP_SeasonName.DOColor(info.beginColor, 0.4f).SetDelay(0.05f));
            // At 0.45 s both texts switch from their starting colors to the highlight colors over
            // 0.1 s.
            Seq_Season.Insert(0, TMP_RoundCount.DOColor(RoundCountColor[1], 0.1f).SetDelay(0.45f));
            Seq_Season.Insert(0, TMP_SeasonName.DOColor(info.LightColor, 0.1f).SetDelay(0.45f));
            // Holds the finished banner for 0.4 s after the last tween before the sequence
            // completes.
            Seq_Season.AppendInterval(0.4f);
        }
        else
        {
            // The end entry collapses the banner to 100 high over 0.5 s while the texts fade out
            // and the backdrop fades from 0.22 s on.
            Seq_Season.Append(Trans_BlackBG.DOSizeDelta(new Vector2(4123.7f, 100), 0.5f));
            Seq_Season.Insert(0, Image_BlackBG.DOFade(0, 0.28f).SetDelay(0.22f));
            Seq_Season.Insert(0, TMP_RoundCount.DOFade(0, 0.5f));
            Seq_Season.Insert(0, TMP_SeasonName.DOFade(0, 0.5f));
        }
        
        Seq_Season.OnComplete(()=>
        {
            // The flag must be cleared before TryBroadcast runs, or the next queued entry would be
            // refused.
            isBroadcast = false;
            TryBroadcast();
        });
    }
    
    public void PlaySeasonAnim(int index)
    {
        // Formatting happens before the modulo so the number counts all rounds; for example, index
        // 5 shows 6 while using season slot 1.
        string count = string.Format(Str_RoundCount, index + 1);
        index %= 4;
        string name = Str_SeasonName[index];
        // Alpha is forced to 1 so inspector colors with a lower alpha still end fully opaque.
        Color BeginColor = new Color(SeasonAniColor[index * 2 + 1].r, SeasonAniColor[index * 2 + 1].g, SeasonAniColor[index * 2 + 1].b, 1);
        Color LightColor = new Color(SeasonAniColor[index * 2].r, SeasonAniColor[index * 2].g, SeasonAniColor[index * 2].b, 1);
        BroadCastInfo BgeinInfo = new BroadCastInfo (count,name,BeginColor,LightColor,true);
        BroadCastInfo EndInfo = new BroadCastInfo (count,name,BeginColor,LightColor,false);
        WaitForBroadcard.Enqueue(BgeinInfo);
        WaitForBroadcard.Enqueue(EndInfo);
        
        TryBroadcast();
        // Slot 1 gets a material shine that rises to 0.7 and falls back to 0 over about 1.05 s.
        // The other slots play their particle system, so SeasonParticle needs slots 0, 2 and 3.
        if(index == 1)
        {
            if(Seq_Summer != null && Seq_Summer.IsActive())
            {
                Seq_Summer.Kill();
            }
            Seq_Summer = DG.Tweening.DOTween.Sequence();
            Seq_Summer.Append(SummerShineMat.DOFloat(0.7f, "_AlphaScale", 0.55f));
            Seq_Summer.Append(SummerShineMat.DOFloat(0f,   "_AlphaScale",  0.5f));
        }
        else
        {
            SeasonParticle[index].Play();
        }
    }
    
    public void PlayYearAnim(YearBegin evt)
    { 
        // Boss takes precedence over disaster, so a boss year is type 2 even when the disaster
        // flag is also set.
        int yearType=0;
        if (evt.IsBoss)
        {
            yearType = 2;
        }
        else
        {
            if (GameFlowManager.instance.isDisasterYear)
            {
                yearType=1;
            }
            else
            {
                yearType=0;
            }
        }

        // The year number comes straight from PassedYears, with no offset, unlike the round
        // number.
        string count = string.Format(Str_YearCount, GameFlowManager.instance.PassedYears);
        string name = Str_YearName[yearType];
        Color BeginColor = new Color(YearColor[yearType * 2 + 1].r, YearColor[yearType * 2 + 1].g, YearColor[yearType * 2 + 1].b, 1);
        Color LightColor = new Color(YearColor[yearType * 2].r, YearColor[yearType * 2].g, YearColor[yearType * 2].b, 1);
        BroadCastInfo BgeinInfo = new BroadCastInfo (count,name,BeginColor,LightColor,true);
        BroadCastInfo EndInfo = new BroadCastInfo (count,name,BeginColor,LightColor,false);
        WaitForBroadcard.Enqueue(BgeinInfo);
        WaitForBroadcard.Enqueue(EndInfo);
        TryBroadcast();
    }
    
    public void PlayBroadCast(string roundCount, string yearName, Color beginColor, Color LightColor,bool isBgein)
    {
        BroadCastInfo info= new BroadCastInfo(roundCount, yearName, beginColor,LightColor,isBgein);
    }
}
