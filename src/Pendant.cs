using System;
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// View of one owned pendant in the pendant bar: its picture and, for repeatable pendants, the
/// stack count. Hover opens the pendant detail page. PendantManager binds it to an entry of
/// allPendant (SetData to rebind, GainSet when the pendant is gained or loaded) and calls Start
/// after each bind.
/// </summary>
public class Pendant : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public PendantInfo thisPendantInfo;

    /// <summary>
    /// Invoked by PendantManager when a repeatable pendant that is already owned is gained again.
    /// </summary>
    public Action OnGain;

    [Header("引用")]
    public Image Image_Pic;
    public GameObject GO_StackCount;
    public TextMeshProUGUI TMP_StackCount;
    [Tooltip("详情页出现的位置")] public Transform Transform_DetailPivot;

    [Header("动画")]
    public float GainDuration = 0.3f;
    public float GainPunchScale = 1.3f;

    [Header("测试")]
    public Sprite TestSprite;

    private Vector3 originScale = Vector3.one;
    private Sequence seq;

    void Awake()
    {
        originScale = transform.localScale;
    }

    /// <summary>
    /// Called by PendantManager after every SetData/GainSet. The handler is assigned, not added, so
    /// repeated calls keep a single one.
    /// </summary>
    public void Start()
    {
        OnGain = PlayGainAni;
    }

    #region 数据

    public void SetData(PendantInfo pendant)
    {
        thisPendantInfo = pendant;
        UpdateView();
    }

    /// <summary>
    /// Binds the pendant and pops it in from zero scale, as when it has just been gained.
    /// </summary>
    public void GainSet(PendantInfo pendant)
    {
        SetData(pendant);
        KillSeq();
        transform.localScale = Vector3.zero;
        seq = DOTween.Sequence();
        seq.Append(transform.DOScale(originScale, GainDuration).SetEase(Ease.OutBack));
    }

    /// <summary>
    /// 0 hides the counter (pendants that do not stack).
    /// </summary>
    public void SetStackCount(int count)
    {
        GO_StackCount.SetActive(count > 0);
        TMP_StackCount.text = count.ToString();
    }

    private void UpdateView()
    {
        Image_Pic.sprite = ImageManager.instance.GetPictureByID(thisPendantInfo.ID);
        Image_Pic.SetNativeSize();
    }

    #endregion

    #region 动画

    private void PlayGainAni()
    {
        KillSeq();
        transform.localScale = originScale;
        seq = DOTween.Sequence();
        seq.Append(transform.DOScale(originScale * GainPunchScale, GainDuration / 2).SetEase(Ease.OutSine));
        seq.Append(transform.DOScale(originScale, GainDuration / 2).SetEase(Ease.InSine));
    }

    private void KillSeq()
    {
        if (seq != null && seq.IsActive())
            seq.Kill();
    }

    #endregion

    #region 交互

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (thisPendantInfo == null)
            return;
        PendantManager.instance.DisplayPendantDetail(thisPendantInfo, Transform_DetailPivot.position);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (thisPendantInfo == null)
            return;
        PendantManager.instance.CloseDisplayPendantDetail();
    }

    #endregion

    /// <summary>
    /// Removes the view; PendantManager has already taken it out of its list.
    /// </summary>
    public void Destroy()
    {
        KillSeq();
        Destroy(gameObject);
    }

    [Button("测试图片")]
    public void TestPic()
    {
        Image_Pic.sprite = TestSprite;
        Image_Pic.SetNativeSize();
    }
}
