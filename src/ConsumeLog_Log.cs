/*
 * Shows one entry in a played-card log: the card's name in its rarity colour, how many times it
 * was played, and its image. SetData fills the entry and can slide it in at once; otherwise
 * ActiveDisplay places and shows it later. AddNum raises the count and, while the entry is
 * visible, restarts its timer without replaying the slide-in. Each display slides in from the
 * left, waits, slides back out, and then removes itself from its ConsumeLog parent and
 * deactivates.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using MoreMountains.Feedbacks;
using DG.Tweening;
public class ConsumeLog_Log : MonoBehaviour
{
    public int PosIndex;
    public CardInfo Derivative;
    /// <summary>
    /// Set by SetData and used on expiry to take this entry out of the parent's log.
    /// </summary>
    [ReadOnly]
    public ConsumeLog Parent;
    public string FormatString="打出 <color=#{0}>{1}</color> x";
    public TextMeshProUGUI TMP_Content;
    public TextMeshProUGUI TMP_Number;
    public Image DerivativeImage;
    public MoreMountains.Feedbacks.MMScaleShaker MMF_Shaker;
    public float Duration_DisplayUp;
    public float Duration_DisplayInterval;
    public float Duration_DisplayFade;
    public Vector3 OriginLocalPos;
    public float OffsetX;
    Sequence seq;
    //消耗次数
    public int ConsumeNum;

    public Color[] RarityColor;
    bool isDisplay;

    public void SetData(CardInfo derivative,int posIndex,Vector3 Pos,ConsumeLog parent,bool needDisplay=true)
    {
        // The localized format replaces the default; {0} receives a hex RGB colour and {1} the
        // card name.
        FormatString=LocalizationSettings.StringDatabase.GetLocalizedString("UI","ConsumeLog");
        PosIndex=posIndex;
        OriginLocalPos=Pos;
        ConsumeNum=1;
        Derivative=derivative;
        Parent=parent;
        transform.localPosition=Pos;   
        // Cleared so that AddNum only restarts the animation after Display has run.
        isDisplay=false;
        UpdateView();
        if(needDisplay)
        {
            Display();
        }

    }
    public void ActiveDisplay(int posIndex,Vector3 Pos)
    {
        OriginLocalPos=Pos; 
        PosIndex=posIndex;
        transform.localPosition=Pos;
        Display();
    }
    public void AddNum()
    {
        ConsumeNum++;
        UpdateView();
        MMF_Shaker.Play();
        // Only a visible entry is re-timed; an entry waiting for ActiveDisplay just updates its
        // count.
        if(isDisplay)
        {
            Display(true);
        }
    }
    void UpdateView()
    {
        // Level is 1-based, so Level 1 uses RarityColor[0].
        TMP_Content.text=string.Format(FormatString,ColorUtility.ToHtmlStringRGB(RarityColor[Derivative.Level-1]),Derivative.Name);
        TMP_Number.text="x "+ConsumeNum.ToString();

        //设置图片
        DerivativeImage.sprite=ImageManager.instance.GetDerivativeSelfByID(Derivative.ID);
        
        // The longer side of the sprite is scaled to 200 units and the aspect ratio is kept: a
        // 400x100 sprite gets factor 0.5 and a size of 200x50.
        float scaleFactor=200f/Mathf.Max(DerivativeImage.sprite.rect.width,DerivativeImage.sprite.rect.height);
        DerivativeImage.rectTransform.sizeDelta=new Vector2(DerivativeImage.sprite.rect.width*scaleFactor,
            DerivativeImage.sprite.rect.height*scaleFactor);
    
    }
    void Display(bool skipToRight=false)
    {
        isDisplay=true;
        Vector3 InitPos=(OriginLocalPos+Vector3.left*OffsetX);
        // On a restart the entry stays where it is and is not reset to the off-screen start.
        if(!skipToRight)
        {
            transform.localPosition =InitPos;
        }
        // Killing the running sequence stops its OnComplete, so an older timer cannot deactivate a
        // refreshed entry.
        if(seq!=null && seq.IsActive())
        {
            seq.Kill();
        }
        seq=DOTween.Sequence();
        if(skipToRight)
        {       
            // A zero-length move snaps the entry to its resting X; the interval after it stands in
            // for the slide-in time, so a refreshed entry stays up as long as a new one.
            seq.Append(transform.DOLocalMoveX(OriginLocalPos.x,0).SetEase(Ease.OutQuad));
            seq.AppendInterval(Duration_DisplayUp); 
        }
        else
        {
            seq.Append(transform.DOLocalMoveX(OriginLocalPos.x,Duration_DisplayUp).SetEase(Ease.OutQuad));
        }
        seq.AppendInterval(Duration_DisplayInterval);
        seq.Append(transform.DOLocalMoveX(InitPos.x,Duration_DisplayFade).SetEase(Ease.OutQuad));
        seq.OnComplete(()=>{
            Destroy();
        });

    }
    /// <summary>
    /// This is the class's own method, not UnityEngine.Object.Destroy; the object is hidden so it
    /// can be reused.
    /// </summary>
    void Destroy()
    {
        Parent.RemoveLog(this);
        this.gameObject.SetActive(false);
    }
}
