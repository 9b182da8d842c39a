/*
 * Fades a CanvasGroup tip in when the pointer enters this object and out when it leaves, 0.1
 * seconds each way, through one shared tween handle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_Disp_Explain : MonoBehaviour ,IPointerEnterHandler,IPointerExitHandler
{
    public CanvasGroup Explain;

    private Tweener ExplainAlpha;
    public void OnPointerEnter(PointerEventData eventData)
    {
        
        TipAppear();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
       
        TipDisappear();
    }

    public void TipAppear()
    {

            // Killing the running fade first makes a quick exit after enter start from the current
            // alpha instead of two tweens fighting over it.
            if (ExplainAlpha != null && ExplainAlpha.IsActive())
            {
                ExplainAlpha.Kill();
            }

            ExplainAlpha = DOTween.To(() => Explain.alpha, x => Explain.alpha = x, 1, 0.1f).SetEase(Ease.Linear);
        


    }

    public void TipDisappear()
    {

            if (ExplainAlpha != null && ExplainAlpha.IsActive())
            {
                ExplainAlpha.Kill();
            }

            ExplainAlpha = DOTween.To(() => Explain.alpha, x => Explain.alpha = x, 0, 0.1f).SetEase(Ease.Linear);


        
    }
}
