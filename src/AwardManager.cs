using Manager;
using NaughtyAttributes;
using UnityEngine;

/// <summary>
/// 奖励管理：卡包、挂件包（普通包和大包）交给 Award_CardCollection / Award_PendantCollection 打开。
/// A normal pack shows CardNum/PendantNum choices and takes CardChooseNum/PendantChooseNum of them; a big pack
/// shows BigCardNum/BigPendantNum and takes the Big*ChooseNum (3 choose 1 and 5 choose 2, as Box_AwardDetail
/// describes them). The collections tell a big pack from a normal one by its choice count.
/// </summary>
public class AwardManager : MonoBehaviour
{
    public static AwardManager instance;

    [Header("引用")]
    public Award_CardCollection CardCollection;
    public Award_PendantCollection PendantCollection;

    [Header("卡包")]
    [Tooltip("普通卡包出现的卡牌数")] public int CardNum = 3;
    [Tooltip("普通卡包可选的卡牌数")] public int CardChooseNum = 1;
    [Tooltip("大卡包出现的卡牌数")] public int BigCardNum = 5;
    [Tooltip("大卡包可选的卡牌数")] public int BigCardChooseNum = 2;

    [Header("挂件包")]
    [Tooltip("普通挂件包出现的挂件数")] public int PendantNum = 3;
    [Tooltip("普通挂件包可选的挂件数")] public int PendantChooseNum = 1;
    [Tooltip("大挂件包出现的挂件数")] public int BigPendantNum = 5;
    [Tooltip("大挂件包可选的挂件数")] public int BigPendantChooseNum = 2;

    /// <summary>
    /// True while an open pack has taken the map's input away; the collections give it back when they close.
    /// </summary>
    [ReadOnly] public bool hasControlMap;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        EventManager.AddListener<GameSave>(Save);
        EventManager.AddListener<GameLoad>(Load);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<GameSave>(Save);
        EventManager.RemoveListener<GameLoad>(Load);
    }

    #region 发奖

    /// <summary>
    /// 普通卡包，level 为保底等级
    /// </summary>
    public void AwardCard(int level)
    {
        TakeMapControl();
        CardCollection.AwardCard(CardNum, CardChooseNum, level);
    }

    /// <summary>
    /// 大卡包，level 为保底等级
    /// </summary>
    public void AwardBigCard(int level)
    {
        TakeMapControl();
        CardCollection.AwardCard(BigCardNum, BigCardChooseNum, level);
    }

    /// <summary>
    /// 普通挂件包，level 为保底等级
    /// </summary>
    public void AwardPendant(int level)
    {
        TakeMapControl();
        PendantCollection.AwardPendant(PendantNum, PendantChooseNum, level);
    }

    /// <summary>
    /// 大挂件包，level 为保底等级
    /// </summary>
    public void AwardBigPendant(int level)
    {
        TakeMapControl();
        PendantCollection.AwardPendant(BigPendantNum, BigPendantChooseNum, level);
    }

    /// <summary>
    /// 开卡包（点击卡包时），返回开出的最高等级，决定卡包的光效颜色
    /// </summary>
    public int OpenCardPack()
    {
        return CardCollection.OpenCardPack();
    }

    /// <summary>
    /// 开挂件包（点击挂件包时），返回开出的最高等级
    /// </summary>
    public int OpenPendantPack()
    {
        return PendantCollection.OpenPendantPack();
    }

    /// <summary>
    /// A pack opened while the map takes clicks (nothing else holds it) blocks the map until the pack closes.
    /// When a box, the shop or an event already holds the map, that owner gives it back and the pack leaves it.
    /// </summary>
    private void TakeMapControl()
    {
        hasControlMap = MapManager.instance != null && MapManager.instance.MapCanInteract;
        if (hasControlMap)
        {
            MapManager.instance.MapCanInteract = false;
        }
    }

    #endregion

    #region 存档相关

    /// <summary>
    /// 保存当前的开包概率（没抽到高等级时概率会上调，抽到后回落），读档后保底进度不丢失
    /// </summary>
    public void Save(GameSave evt)
    {
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[AwardManager][Save] 文件不存在：" + evt.path);
            return;
        }
        Class_AwardSave data = new Class_AwardSave();
        data.NowCardPossibility = CardCollection.nowCardPossibility;
        data.NowPendantPossibility = PendantCollection.nowPendantPossibility;
        ES3.Save(nameof(AwardManager), data, evt.path);
    }

    public void Load(GameLoad evt)
    {
        if (!ES3.FileExists(evt.path))
        {
            Debug.LogError("[AwardManager][Load] 文件不存在：" + evt.path);
            return;
        }
        // A save written before the odds were kept has no key; the collections then keep their origin odds.
        if (!ES3.KeyExists(nameof(AwardManager), evt.path))
        {
            return;
        }
        Class_AwardSave data = ES3.Load<Class_AwardSave>(nameof(AwardManager), evt.path);
        if (data.NowCardPossibility != null)
        {
            CardCollection.nowCardPossibility = (float[])data.NowCardPossibility.Clone();
        }
        if (data.NowPendantPossibility != null)
        {
            PendantCollection.nowPendantPossibility = (float[])data.NowPendantPossibility.Clone();
        }
    }

    #endregion
}
