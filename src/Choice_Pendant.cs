using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One pendant offered by a pendant pack (Award_PendantCollection): its picture with the detail page
/// below it. Clicking toggles the choice. Counterpart of Choice_Card for pendants.
/// </summary>
public class Choice_Pendant : MonoBehaviour
{
    public PendantInfo Info;
    public int Index;

    private Award_PendantCollection AwardParent;

    [Header("引用")]
    public Image Image_Pic;
    public Disp_Pendant_DetailPage DetailPage;
    public GameObject Display_GlowOut;

    [Header("Scale")]
    public Vector3 MaxScale = Vector3.one;
    public float HoverScale = 1.1f;

    [Header("动画")]
    public float DetailFadeTime = 0.2f;
    public float FadeTime = 0.2f;

    public bool canMouseInteract;
    bool isChosen;

    Vector3 originScale;
    Quaternion originRotation;
    Tweener _moveTweener;
    Tweener tweener_Scale;

    #region Unity周期函数

    void Awake()
    {
        originScale = transform.localScale;
        originRotation = transform.localRotation;
    }

    #endregion

    #region 数据相关

    public void SetData(PendantInfo pendantInfo, int index, Award_PendantCollection parent)
    {
        Info = pendantInfo;
        Index = index;
        AwardParent = parent;

        gameObject.SetActive(true);
        transform.localRotation = originRotation;
        transform.localScale = originScale;

        // Interaction stays off until the pendant has grown to its full size.
        canMouseInteract = false;
        isChosen = false;
        Display_GlowOut.SetActive(false);

        // The detail page is hidden until the pendant has settled; the CanvasGroup is set directly
        // because the page may not have run its Start yet.
        DetailPage.GetComponent<CanvasGroup>().alpha = 0;
    }

    public void UpdateView()
    {
        Image_Pic.sprite = ImageManager.instance.GetPictureByID(Info.ID);
        Image_Pic.SetNativeSize();
        DetailPage.UpdateView(Info);
    }

    #endregion

    #region 交互

    public void OnMouseDown()
    {
        if (!canMouseInteract)
            return;

        ChangeChoose(!isChosen);
    }

    public void ChangeChoose(bool needChoose)
    {
        // The parent is told before isChosen changes.
        if (needChoose)
            AwardParent.ChooseChoice(this);
        else
            AwardParent.CancelChoice(this);

        isChosen = needChoose;
        Display_GlowOut.SetActive(needChoose);
    }

    public void OnMouseEnter()
    {
        if (!canMouseInteract)
            return;

        ScaleTo(MaxScale * HoverScale);
        transform.SetAsLastSibling();
    }

    public void OnMouseExit()
    {
        if (!canMouseInteract)
            return;

        ScaleTo(MaxScale);
    }

    private void ScaleTo(Vector3 goal)
    {
        if (tweener_Scale != null && tweener_Scale.IsActive())
            tweener_Scale.Kill();
        tweener_Scale = transform.DOScale(goal, 0.1f).SetEase(Ease.OutSine);
    }

    #endregion

    #region 移动

    /// <summary>
    /// With needSpring the pendant overshoots 15 units outwards and springs back, then shows its
    /// detail page.
    /// </summary>
    public void LocalMove(Vector3 pos, float duration, bool needSpring = false)
    {
        if (_moveTweener != null && _moveTweener.IsActive())
            _moveTweener.Kill();

        var originPos = pos;

        if (needSpring)
        {
            if (pos.x > 0)
                pos += Vector3.right * 15;
            else
                pos += Vector3.left * 15;
        }

        _moveTweener = transform.DOLocalMove(pos, duration).SetEase(Ease.OutSine)
            .OnComplete(() =>
            {
                if (needSpring)
                {
                    _moveTweener = transform.DOLocalMove(originPos, duration).SetEase(Ease.OutSine)
                        .OnComplete(() => DetailPage.AlphaTween(1, DetailFadeTime));
                }
            });
    }

    /// <summary>
    /// Grows to MaxScale; the pendant can be clicked once it is there.
    /// </summary>
    public void LocalScale(float duration)
    {
        if (tweener_Scale != null && tweener_Scale.IsActive())
            tweener_Scale.Kill();
        tweener_Scale = transform.DOScale(MaxScale, duration).SetEase(Ease.OutSine)
            .OnComplete(() => canMouseInteract = true);
    }

    #endregion

    #region 动画

    /// <summary>
    /// Sold pendants shrink away with their detail page and are then removed.
    /// </summary>
    public void Fade()
    {
        canMouseInteract = false;
        Display_GlowOut.SetActive(false);
        DetailPage.AlphaTween(0, FadeTime);

        if (tweener_Scale != null && tweener_Scale.IsActive())
            tweener_Scale.Kill();
        tweener_Scale = transform.DOScale(Vector3.zero, FadeTime).SetEase(Ease.InSine).OnComplete(Destroy);
    }

    /// <summary>
    /// The collection has already taken the pendant out of its list, so the object is removed.
    /// </summary>
    public void Destroy()
    {
        if (_moveTweener != null && _moveTweener.IsActive())
            _moveTweener.Kill();
        if (tweener_Scale != null && tweener_Scale.IsActive())
            tweener_Scale.Kill();
        Destroy(gameObject);
    }

    #endregion
}
