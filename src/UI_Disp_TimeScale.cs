/*
 * Drives the time scale bar and its shield display. Label and limit events set a target, and
 * DispTimeScale turns it into a tween of the material's _FillAmount. FixedUpdate reads that value
 * back as a fractional displayed label and shows or hides awards, dividers and numbers from it, so
 * they follow the bar as it fills. A separate temporary limit controls a shield that drops down,
 * changes count or lifts away, with the animator state chosen from how the value changed.
 */
using Manager;
using NaughtyAttributes;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_Disp_TimeScale : MonoBehaviour
{
    private int nowTimeLabel;
    private int tempTimeLabelLimit;
    /// <summary>
    /// Local limit, 3 until a TimeLimitSet event arrives; the fill formula and the dividers use it,
    /// while the awards compare against GameFlowManager's limit.
    /// </summary>
    private int TimeLabelLimit = 3;
    
    public RectTransform ShieldBG;
    public RectTransform TimeScale;
    public GameObject Shield;
    public GameObject ShieldDevider;
    public Animator ShieldAni;
    public TextMeshProUGUI TMP_Shield;
    public UI_TimeScaleAward[] AllTimeScaleAwards;
    public GameObject[] ScalePieces;
    public UI_Disp_Divider[] AllDividers;
    public UI_Disp_TimeScaleNumber[] AllTimeScaleNumbers;
    public float ScaleDuration = 0.1f;
    private float TimeLabelDelta = 1f / 12f;
    
    private float ShieldUp = -2;
    private float ShieldDown = 270;
    public float ShieldDuration = 0.1f;

    private Tweener Tweener_TimeLabelChange;
    private Tweener Tweener_ShieldChange;

    public Material Material_TimeScale;
    
    private void Start()
    {
        EventManager.AddListener<TimeLabelSetEvent>(SetTimeLabel);
        EventManager.AddListener<TimeLimitSet>(SetTimeLimit); 
        EventManager.AddListener<TempTimeLimitSet>(SetTempTimeLimit);
        // Starts the bar empty; at fill 0 the displayed label reads TimeLabelLimit - 12.
        Material_TimeScale.SetFloat("_FillAmount",0);
    }
    
    private void OnDestroy()
    {
        EventManager.RemoveListener<TimeLabelSetEvent>(SetTimeLabel);
        EventManager.RemoveListener<TimeLimitSet>(SetTimeLimit);
        EventManager.RemoveListener<TempTimeLimitSet>(SetTempTimeLimit);
    }
    
    private bool isLoadSetTimeLabel;

    private void FixedUpdate()
    {
        foreach (var t in AllTimeScaleAwards)
        {
            // Checked on every physics step, so an award moves out once the tweened fill passes
            // its threshold; with limit 3 and offset 1 that happens when the displayed label
            // reaches 2.
            if (GetNowDisplayLable() >= GameFlowManager.instance.TimeLabelLimit-t.NeedTimeLabelOffset)
            {
                t.MoveOut(isLoadSetTimeLabel);
            }
            else
            {
                t.MoveBack();
            }
        }
        foreach (var t in AllDividers)
        {
            if (t.gameObject.activeInHierarchy)
            {
                if (GetNowDisplayLable() >= TimeLabelLimit-t.NeedTimeLabelOffsetWithTimeLimit)
                {
                    t.Appear();
                }
                else
                {
                    t.Disappear();
                }
            }
        }
        foreach (var t in AllTimeScaleNumbers)
        {
            if (t.gameObject.activeInHierarchy)
            {
                // The +0.5 makes a number appear halfway through the tween toward it; for example,
                // number 2 shows once the display passes 1.5.
                if (GetNowDisplayLable()+0.5f >= t.num)
                {
                    t.Appear();
                }
                else
                {
                    t.Disappear();
                }
            }
        }
    }

    public void SetTimeLabel(TimeLabelSetEvent evt)
    {
        nowTimeLabel = evt.GoalValue;
        DispTimeScale(nowTimeLabel);
        // Cleared after the tween starts, so the flag set by LoadSetTimeLabel lasts until the next
        // label event.
        isLoadSetTimeLabel = false;
    }
    public void SetTimeLimit(TimeLimitSet evt)
    {
        TimeLabelLimit = evt.Value;
        for (int i = 0; i < ScalePieces.Length; i++)
        {
            // Pieces below the limit stay active and the numbers count down from the limit, so
            // AllTimeScaleNumbers must be at least as long as ScalePieces.
            ScalePieces[i].SetActive(i<TimeLabelLimit);
            AllTimeScaleNumbers[i].SetText(TimeLabelLimit - i);
        }
        DispTimeScale(nowTimeLabel);
    }
    public void SetTempTimeLimit(TempTimeLimitSet evt)
    {
        // Branches are tried in order: the shield appears from none, disappears to none, grows or
        // shrinks, and an unchanged value does nothing.
        if (tempTimeLabelLimit <= 0 && evt.Value>0)
        {
            ShieldDevider.SetActive(true);
            ChangeShieldPos(true);
            tempTimeLabelLimit = evt.Value;
        }
        else if(tempTimeLabelLimit > 0 && evt.Value<=0)
        {
            // Runs before the field is updated, so the disappear animation still shows the old
            // count.
            ShieldAniDisappear();
            ChangeShieldPos(false);
            ShieldDevider.SetActive(false);
            tempTimeLabelLimit = evt.Value;
        }
        //屏障增加
        else if(evt.Value > tempTimeLabelLimit)
        {
            tempTimeLabelLimit = evt.Value;
            ShieldAniAdd();
        }
        //屏障缩小
        else if(evt.Value < tempTimeLabelLimit)
        {
            tempTimeLabelLimit = evt.Value;
            ShieldAniBreak();
        }
    }
    
    private  void  DispTimeScale(float goal)
    {
        if(Tweener_TimeLabelChange != null && Tweener_TimeLabelChange.IsActive())
        {
            Tweener_TimeLabelChange.Kill();
        }

        //好难写直接拿你阴影数据凑了
        Tweener_TimeLabelChange = Material_TimeScale.DOFloat((12-TimeLabelLimit + goal) * TimeLabelDelta,"_FillAmount",ScaleDuration).SetEase(Ease.Linear);
    }

    private float GetNowDisplayLable()
    {
        // Inverts the fill formula: fill 11/12 with limit 3 gives 11 - 12 + 3 = 2, and values
        // mid-tween come out fractional.
        return Material_TimeScale.GetFloat("_FillAmount") * 12 - 12 + TimeLabelLimit;
    }
    
    private void ChangeShieldPos(bool Down)
    {
        if(Tweener_ShieldChange != null && Tweener_ShieldChange.IsActive())
        {
            Tweener_ShieldChange.Kill();
        }

        //猛得一批  OnComplete妹力
        float oldValue = ShieldBG.sizeDelta.y;
        // The tween starts from the current height so a reversal mid-move stays continuous. Only
        // the downward move plays the appear animation on completion, and killing that tween early
        // skips it.
        if(Down){
            Tweener_ShieldChange = DOVirtual.Float(oldValue, ShieldDown, ShieldDuration, value =>
           {
               ShieldBG.sizeDelta = new Vector2(ShieldBG.sizeDelta.x, value);
           }).OnComplete(ShieldAniAppear);
            }
        else 
              Tweener_ShieldChange = DOVirtual.Float(oldValue, ShieldUp, ShieldDuration, value =>
           {
               ShieldBG.sizeDelta = new Vector2(ShieldBG.sizeDelta.x, value);
           });
    }

    private void ShieldAniAdd()
    {
        Shield.SetActive(true);
        ShieldAni.Play("Shelter_Add",0,0);
        TMP_Shield.text = tempTimeLabelLimit.ToString();
    }
    private void ShieldAniBreak()
    {
        ShieldAni.Play("Shelter_Break",0,0);
        TMP_Shield.text = tempTimeLabelLimit.ToString();
    }
    private void ShieldAniDisappear()
    {
        ShieldAni.Play("Shelter_Disappear",0,0);
        TMP_Shield.text = tempTimeLabelLimit.ToString();
    }

    private void ShieldAniAppear()
    {
        Shield.SetActive(true);
        ShieldAni.Play("Shelter_Appear",0,0);
        TMP_Shield.text = tempTimeLabelLimit.ToString();
    }

    /// <summary>
    /// bool.Parse accepts only true or false, ignoring case and surrounding whitespace, and throws
    /// otherwise.
    /// </summary>
    public void ChangeTimeScaleAward(int index,string state) => AllTimeScaleAwards[index].SetState(bool.Parse(state));

    public void ForbidTimeScaleAward(int index,int num,string unit)
    {
        AllTimeScaleAwards[index].Forbid(num,unit);
    }

    public void LoadSetTimeLabel()
    {
        // Passed to each award's MoveOut on every physics step until the next SetTimeLabel clears
        // it.
        isLoadSetTimeLabel = true;
    }
}
