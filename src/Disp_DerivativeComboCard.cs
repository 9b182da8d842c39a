using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// 衍生物连抽的显示：主卡占一个位置并显示累计次数，重复抽到时副卡从背包飞向主卡并加上次数
/// </summary>
public class Disp_DerivativeComboCard : MonoBehaviour
{
    public CardInfo thisCardInfo;
    /// <summary>
    /// 最近一次增加次数的时间，位置满时最久没有增加的主卡先淡出
    /// </summary>
    public float lastComboTime;

    [Header("Set")]
    public Disp_Card Disp_Card;
    public TextMeshProUGUI TMP_Combo;
    public CanvasGroup CanvasGroup;

    [Header("动画")]
    [Tooltip("卡牌出现的位置（背包处），父物体下的局部坐标")]
    public Vector3 BeginPos;
    public float MoveDuration = 0.3f;
    public float FadeDuration = 0.3f;

    private bool isMain;
    private int posIndex;
    private Vector3 goalPos;
    private int comboNum;
    private Sequence seq;

    /// <summary>
    /// 初始化：主卡停在pos，副卡（posIndex为-1）之后飞向主卡，times为这张卡带的次数
    /// </summary>
    public void SetData(CardInfo card, bool isMain, int posIndex, Vector3 pos, int times)
    {
        if (seq != null && seq.IsActive())
        {
            seq.Kill();
        }
        thisCardInfo = card;
        this.isMain = isMain;
        this.posIndex = posIndex;
        goalPos = pos;
        comboNum = times;
        lastComboTime = Time.time;

        transform.localPosition = BeginPos;
        transform.localScale = Vector3.one;
        CanvasGroup.alpha = 1;
        UpdateText();
    }

    public void UpdateText()
    {
        Disp_Card.UpdateView(thisCardInfo);
        TMP_Combo.text = "x" + comboNum;
    }

    public void AddCombo(int times)
    {
        comboNum += times;
        lastComboTime = Time.time;
        TMP_Combo.text = "x" + comboNum;
    }

    /// <summary>
    /// 主卡从背包飞到自己的位置
    /// </summary>
    public void MainMove()
    {
        seq = DOTween.Sequence();
        seq.Append(transform.DOLocalMove(goalPos, MoveDuration).SetEase(Ease.OutSine));
    }

    /// <summary>
    /// 副卡从背包飞向主卡，到达后把次数加到主卡上并回到对象池
    /// </summary>
    public void SubMove(Disp_DerivativeComboCard mainCard)
    {
        seq = DOTween.Sequence();
        seq.Append(transform.DOLocalMove(mainCard.transform.localPosition, MoveDuration).SetEase(Ease.InSine));
        seq.OnComplete(() =>
        {
            mainCard.AddCombo(comboNum);
            DerivativeCombo.instance.ReturnDerivativeToPool(this, posIndex);
        });
    }

    /// <summary>
    /// 淡出后回到对象池。主卡立即让出位置，新的衍生物可以马上用这个位置
    /// </summary>
    public void Fade()
    {
        if (isMain)
        {
            DerivativeCombo.instance.isPosUsed[posIndex] = false;
            DerivativeCombo.instance.MainComboDerivative.Remove(this);
        }
        if (seq != null && seq.IsActive())
        {
            seq.Kill();
        }
        seq = DOTween.Sequence();
        seq.Append(CanvasGroup.DOFade(0, FadeDuration));
        seq.OnComplete(() =>
        {
            DerivativeCombo.instance.ReturnDerivativeToPool(this, posIndex);
        });
    }
}
