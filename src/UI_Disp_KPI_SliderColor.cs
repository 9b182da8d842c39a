using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A coloured fill layer of a bar (the health bar's green layer): takes the colour and sprite it
/// is given, and fades its alpha on request while NeedUpdateWithAplha is on.
/// </summary>
public class UI_Disp_KPI_SliderColor : MonoBehaviour
{
    public Image Image_Fill;
    public float Duration = 0.2f;
    [Tooltip("为false时SetAlpha不改变透明度")]
    public bool NeedUpdateWithAplha = true;

    private Tweener tweener;

    public void SetColor(Color color)
    {
        KillTween();
        Image_Fill.color = color;
    }

    public void SetSprite(Sprite sprite)
    {
        Image_Fill.sprite = sprite;
    }

    /// <summary>
    /// 渐变到目标透明度（NeedUpdateWithAplha为true时）
    /// </summary>
    public void SetAlpha(float alpha)
    {
        if (!NeedUpdateWithAplha)
            return;
        KillTween();
        tweener = Image_Fill.DOFade(alpha, Duration);
    }

    void KillTween()
    {
        if (tweener != null && tweener.IsActive())
            tweener.Kill();
    }
}
