/*
 * Drives one award button on the conclusion screen. SetData stores the award data and the owning
 * Disp_Conclusion, plays the appear shake and sound, and calls UpdateView. UpdateView localizes
 * the names, picks and sizes the icon, and composes the label and origin text. AddMoney raises the
 * amount and redraws. A click is honoured only while CanInteract is true; it grants the award
 * through the matching manager, logs it, calls TakeAward and destroys the button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.Localization.Settings;
using Manager;
using UnityEngine.EventSystems;
using FMODUnity;


public class Btn_ConclusionAward : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// The shown amount for Money, and the health restored for Health; both labels format this
    /// value into the localized name.
    /// </summary>
    public int AwardMoney;//奖励类型金额先创建时就确定好，可以修改，这样修改也会有金豆子动画方便些
    public ConclusionAwardType AwardType;
    public ConclusionAwardOrigin AwardOrigin;
    /// <summary>
    /// 1-based: level 1 reads index 0 of Str_PackLevels and the first sprite in the type's block of
    /// five, and a level above 5 reads into the next type's sprites.
    /// </summary>
    public int AwardGaraunteeLevel;
    [Header("引用")]
    public GameObject GO_Origin;
    public TextMeshProUGUI TMP_Origin;
    public Material Mat_Pack;
    private Material Mat_Origin;
    public Image Icon;
    public TextMeshProUGUI TMP_Name;

    /// <summary>
    /// GetLocalization fills indices 0 to 6, and UpdateView reads them by enum value, so the list
    /// must already hold at least seven entries.
    /// </summary>
    public List<string> Names;
    Disp_Conclusion conclusion;
    Animator animator;
    public bool CanInteract = false;

    // 音效
    [Header("音效")]
    public StudioEventEmitter SFX_Enter;
    public StudioEventEmitter SFX_Click;
    public StudioEventEmitter SFX_Appear;

    public void Start()
    {
        Mat_Origin = Icon.GetComponent<Image>().material;
        animator = GetComponent<Animator>();

    }

    void GetLocalization()
    {
        Names[0] = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Conclusion-AwardName-Money");
        Names[1] = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "CardPack");
        Names[2] = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Conclusion-AwardName-BigCardPack");
        Names[3] = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "PendantPack");
        Names[4] = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Conclusion-AwardName-BigPendantPack");
        Names[5] = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Shop-Tip-Shovel");
        Names[6] = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Conclusion-AwardName-Health");
    }

    /// <summary>
    /// 将所有调整过程整合到一个方法里，减少多次调整布局
    /// </summary>
    void UpdateView()
    {
        GetLocalization();
        //直接改变所有状态，别分散写
        Icon.sprite = ImageManager.instance.Conclusion_AwardNodeIcon[((int)AwardType) * 5 + AwardGaraunteeLevel - 1];
        Icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(53.7f, -38.785f);
        Icon.SetNativeSize();
        //计算保持长宽比的情况下长度
        float originLengthX = Icon.GetComponent<RectTransform>().sizeDelta.x * 56f / Icon.GetComponent<RectTransform>().sizeDelta.y;
        //如果不是金币
        if (AwardType != ConclusionAwardType.Money && AwardType != ConclusionAwardType.ExpandLand && AwardType != ConclusionAwardType.Health)
        { //卡包处理
            Icon.GetComponent<RectTransform>().sizeDelta = new Vector2(originLengthX * 1.15f, 64.4f);
            Icon.GetComponent<Image>().material = Mat_Pack;
        }
        else if (AwardType == ConclusionAwardType.ExpandLand)
        {
            Icon.GetComponent<RectTransform>().sizeDelta = new Vector2(originLengthX * 0.95f, 53.2f);
        }
        else if (AwardType == ConclusionAwardType.Health)
        {
            Icon.GetComponent<RectTransform>().sizeDelta = new Vector2(originLengthX * 0.88f, 49.28f);
            Icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(48f, -38.785f);
        }
        else
        {
            Icon.GetComponent<RectTransform>().sizeDelta = new Vector2(originLengthX, 56f);
        } 
        //金币没有阴影和描边
        Icon.GetComponent<Shadow>().enabled = AwardType != ConclusionAwardType.Money;
        Icon.GetComponent<Outline>().enabled = AwardType != ConclusionAwardType.Money;
        
        TMP_Name.text = Names[((int)AwardType)];
        //后有追加
        if (AwardType == ConclusionAwardType.Money)
        { 
            TMP_Name.text = string.Format(TMP_Name.text, AwardMoney);
            
        }//回血
        else if (AwardType == ConclusionAwardType.Health)
        {
            TMP_Name.text = string.Format(TMP_Name.text, AwardMoney);
        }
        else if (AwardType != ConclusionAwardType.ExpandLand)
        { TMP_Name.text = conclusion.Str_PackLevels[AwardGaraunteeLevel - 1] + " " + TMP_Name.text; }

        //来源
        if (AwardOrigin != ConclusionAwardOrigin.None) {
            GO_Origin.SetActive(true);
            TMP_Origin.text = conclusion.Str_Origins[(int)AwardOrigin];
        }
        else
        {
            GO_Origin.SetActive(false);
        }
        
    }

    /// <summary>
    /// 数据设置
    /// </summary>
    public void SetData(Disp_Conclusion conclusion, ConclusionAwardType type, ConclusionAwardOrigin origin, int money = 0, int garaunteeLevel = 1)
    {
        // SetData can be called before Start has cached the animator, for example right after the
        // button is instantiated.
        if (animator == null)
            animator = GetComponent<Animator>();
        // 播放灵动效果
        animator.Play("ConlusionAwardShake");
        SFX_Appear.Play();

        AwardType = type;
        AwardMoney = money;
        AwardGaraunteeLevel = garaunteeLevel;
        AwardOrigin = origin;
        this.conclusion = conclusion;
        // Money awards start non-clickable, so OnClick ignores them until something calls
        // SetInteract(true).
        if (type == ConclusionAwardType.Money)
            SetInteract(false);
        else
            SetInteract(true);
        UpdateView();
    }

    /// <summary>
    /// Adds to the existing amount and rebuilds the whole view, so the Money or Health label shows
    /// the new total.
    /// </summary>
    public void AddMoney(int money)
    {
        AwardMoney += money;
        UpdateView();
    }

    /// <summary>
    /// Collapses the width to zero; Appear then tweens the x scale back to 1 over 0.2 seconds with
    /// an overshooting ease.
    /// </summary>
    public void SetDisappear()
    {
        transform.localScale = new Vector3(0, 1, 1);
    }

    public void Appear()
    {
        transform.DOScaleX(1, 0.2f).SetEase(Ease.OutBack);
    }

    public void SetInteract(bool active)
    {
        // Keeps the flag, the hover display and the Button's interactable state in step; OnClick
        // checks only the flag.
        CanInteract = active;
        //不可交互
        GetComponent<Display_UI_Hover>().enabled = active;
        GetComponent<Button>().interactable = active;
    }

    public void OnClick()
    {
        if (!CanInteract)
            return;
        SFX_Click.Play();
        // Each case hands the reward to its manager and logs a node entry. Any other type grants
        // nothing, but it still notifies the conclusion and destroys the button.
        switch (AwardType)
        {
            case ConclusionAwardType.Money:
                Manager.MoneyChangeEvent moneyEvent = Manager.Events.MoneyChangeEvent;
                moneyEvent.ChangeValue = AwardMoney;
                moneyEvent.Source = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "ConclusionOrigin-Normal");
                moneyEvent.SourcePos = transform.position;
                EventManager.Broadcast(moneyEvent);
                MapManager.instance.AppendNodeLog($"年终奖获得了金币{AwardMoney}");


                break;
            case ConclusionAwardType.CardPack:
                AwardManager.instance.AwardCard(AwardGaraunteeLevel);
                MapManager.instance.AppendNodeLog($"年终奖获得了{AwardGaraunteeLevel}级卡包");
                break;
            case ConclusionAwardType.PendantPack:
                AwardManager.instance.AwardPendant(AwardGaraunteeLevel);
                MapManager.instance.AppendNodeLog($"年终奖获得了{AwardGaraunteeLevel}级挂件包");
                break;
            case ConclusionAwardType.ExpandLand:
                LandManager.instance.BeginExpand(false);
                MapManager.instance.AppendNodeLog("年终奖开地");
                break;
            case ConclusionAwardType.Health:
                //不结算，有单独结算界面
                GameFlowManager.instance.ChangeHealth(AwardMoney, LocalizationSettings.StringDatabase.GetLocalizedString("UI", "ConclusionOrigin-Normal"), false);
                MapManager.instance.AppendNodeLog($"年终奖恢复了{AwardMoney}点血量");
                break;
        }
        conclusion.TakeAward(this);
        Disappear();
    }

    public void Disappear()
    {
        Destroy(gameObject);
    }

    #region 按钮移入移出 播放动画
    /// <summary>
    /// 鼠标悬停在物品上时调用
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        SFX_Enter.Play();
        // Layer 0 and normalized time 0 restart the state from its first frame on every entry,
        // even if it was already playing.
        animator.Play("ConlusionAwardHover", 0, 0);


    }

    /// <summary>
        /// 鼠标移出物品时调用
        /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        animator.Play("ConlusionAwardExit", 0, 0);
    }
    #endregion
}
