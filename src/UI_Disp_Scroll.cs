/*
 * Fades a scroll view in on enable, then auto-scrolls it down to the bottom, pausing on wheel or
 * left-button input and resuming after resumeDelay seconds. A single click flashes a hint, and a
 * second click within doubleClickTime deactivates targetToClose. Reaching the bottom shows the
 * hint once and leaves it up; OnEnable resets everything so each opening starts over.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_Disp_Scroll : MonoBehaviour
{
    [Header("Scroll Settings")]
    public ScrollRect scrollRect;
    public float autoSpeed = 0.1f;      // 自动滚动速度
    public float resumeDelay = 2f;       // 用户滑动后恢复间隔

    [Header("Click Settings")]
    public float doubleClickTime = 0.3f;
    /// <summary>
    /// With the default 0.3 seconds, -1 keeps the first click from counting as a double click,
    /// since the gap is at least 1 second.
    /// </summary>
    private float lastClickTime = -1f;



    public CanvasGroup MainCanvasGroup;
    public CanvasGroup hintUI;           // 提示图片的CanvasGroup
    public GameObject targetToClose;    // 要关闭的UI对象

    private float lastUserScrollTime;
    private bool autoScrollActive = true;
    private bool hintShown;

    private Tweener tweener_Appear;
    void Update()
    {
        


        // 处理自动滚动
        if (autoScrollActive)
        {
            HandleScroll();
        }

        // 处理点击事件
        HandleClick();

        // 检查是否到底
        CheckScrollEnd();
    }

    public void OnEnable()
    {
        scrollRect.verticalNormalizedPosition = 1f;
        autoScrollActive = false;
        hintShown = false;
        MainCanvasGroup.alpha = 0;
        // isAppear is cleared here because a hint shown at the bottom of a previous opening never
        // clears it itself.
        isAppear = false;
        BeginAppear();
        hintUI.alpha = 0;
    }

    private void BeginAppear()
    {
        
        if (tweener_Appear != null && tweener_Appear.IsActive())
        {
            tweener_Appear.Kill();
        }

        tweener_Appear = MainCanvasGroup.DOFade(1, 1f).OnComplete(() =>
        {
            autoScrollActive = true;

            
        }) ;
    }
    private void HandleScroll()
    {


        // Any wheel movement or held left button counts as user input and pushes back the resume
        // timer.
        if (Input.mouseScrollDelta.y != 0 || Input.GetMouseButton(0))
        {
            lastUserScrollTime = Time.time;
        }

        if (Time.time - lastUserScrollTime > resumeDelay)
        {
            // 计算自动滚动
            float newPosition = scrollRect.verticalNormalizedPosition - (autoSpeed * Time.deltaTime);

            // 防止滚动超过边界
            if (newPosition <= 0f)
            {
                scrollRect.verticalNormalizedPosition = 0f;
                autoScrollActive = false;
            }
            else
            {
                scrollRect.verticalNormalizedPosition = newPosition;
            }
        }
    }

    private void HandleClick()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // 检测双击
            if (Time.time - lastClickTime < doubleClickTime)
            {
                if (targetToClose != null)
                {
                    targetToClose.SetActive(false);
                }
                lastClickTime = -1f; // 重置防止三连击
            }
            else
            {
                lastClickTime = Time.time;
                // A first click only shows the hint, which fades out after two seconds unless one
                // is already showing.
                SetHintActive(true);
            }
        }
    }

    private void CheckScrollEnd()
    {
        // The 0.01 tolerance catches the bottom even when the position stops just above 0;
        // hintShown limits this to once per enable.
        if (!hintShown && scrollRect.verticalNormalizedPosition <= 0.01f)
        {
            SetHintActive(true, false);
            hintShown = true;
        }
    }

  
    private Sequence seq;

    private bool isAppear;
    public void SetHintActive(bool active,bool needDisappear=true)
    {
        if (active)
        {
            Debug.Log("Show Hint");
            // Show requests are ignored while a hint is up; isAppear clears only when a fading
            // sequence completes, so a hint shown without needDisappear blocks until OnEnable.
            if (isAppear)
            {
                return;
            }
            Debug.Log("Show Hint success");
            if (seq != null && seq.IsActive())
            {
                seq.Kill();
            }
            isAppear = true;
            hintUI.alpha = 0;
            seq = DOTween.Sequence();
            seq.Append(hintUI.DOFade(1, 0.3f));
            
            
            
            if (needDisappear)
            {
                seq.AppendInterval(2).Append(hintUI.DOFade(0, 0.3f)).OnComplete(
                    () => { isAppear = false; }
                );
            }
        }
        else
        {
            
            Debug.Log("NotShow Hint");
            if (seq != null && seq.IsActive())
            {
                seq.Kill();
            }
            seq = DOTween.Sequence();
            seq.Append(hintUI.DOFade(0, 0.3f));

        }
    }
}
