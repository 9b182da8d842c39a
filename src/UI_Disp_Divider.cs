using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A divider mark of the time scale. UI_Disp_TimeScale calls Appear when the time label reaches
/// the limit minus NeedTimeLabelOffsetWithTimeLimit and Disappear below it, every fixed frame:
/// only a change of state starts the colour tween.
/// </summary>
public class UI_Disp_Divider : MonoBehaviour
{
    public int NeedTimeLabelOffsetWithTimeLimit;
    public Image Image_Divider;
    public Color AppearColor = Color.white;
    public Color DisappearColor = new Color(1f, 1f, 1f, 0.3f);
    public float Duration = 0.1f;

    bool isAppear = false;
    Tweener tweener;

    public void Appear()
    {
        if (isAppear) return;
        isAppear = true;
        ChangeColor(AppearColor);
    }

    public void Disappear()
    {
        if (!isAppear) return;
        isAppear = false;
        ChangeColor(DisappearColor);
    }

    void ChangeColor(Color color)
    {
        if (tweener != null && tweener.IsActive()) tweener.Kill();
        tweener = Image_Divider.DOColor(color, Duration);
    }
}
