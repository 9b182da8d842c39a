/*
 * Zooms and pans GoalTransform while the pointer is over this element. A 0–1 slider value maps
 * linearly onto the range MinScale..MaxScale. Mouse-wheel input is turned into a slider value and
 * sent through OnSliderValueChanged, which also shows the move tip and restarts its fade timer.
 * Dragging with the right or middle button offsets the transform from its position at drag start,
 * clamped to MinPos..MaxPos. When isTemp is set, the scale and position captured at enable are put
 * back on disable or when ReturnBeforeTemp is called.
 */
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Func_Land_AdjustView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [Header("大小变化")]
    public Slider ScaleSlider;

    public float zoomSpeed = 0.1f;
    
    public CanvasGroup CanvasGroup_MoveLandTip;
    public float Duration_Tip;
    private float lastScrollTime;
    [Header("位置变化")] 
    public float posMultiplier = 0.1f;

    public Transform GoalTransform;
    public float MaxScale;
    public float MinScale;
    private RectTransform rectTransform;
    public bool isPointerOver;
    public Vector2 MinPos;
    public Vector2 MaxPos;
    Vector2 originalMousePosition;
    Vector2 originalUIPosition;
    bool isDragging = false;
    [Header("牌组临时拖动 会在OnDisable和OnDestroy时取消")]
    public bool isTemp = false;
    private Vector3 OriginScaleBeforeTemp;
    private Vector3 OriginPosBeforeTemp;
    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        // Converts the current scale into a slider value. With MinScale 0.5, MaxScale 1.5 and
        // scale 1, the value is 0.5. MaxScale must differ from MinScale.
        ScaleSlider.value = (GoalTransform.localScale.x - MinScale) / (MaxScale - MinScale);
        // The listener is added after the initial value is set, so startup does not scale the
        // target or flash the tip.
        ScaleSlider.onValueChanged.AddListener(OnSliderValueChanged);
    }
    private void OnEnable()
    {
        // The snapshot is retaken on every enable, so a restore returns to the most recent enable
        // state.
        OriginScaleBeforeTemp = GoalTransform.localScale;
        OriginPosBeforeTemp = GoalTransform.position;
    }
    private void OnDisable()
    {
        if (isTemp)
        {
            GoalTransform.localScale = OriginScaleBeforeTemp;
            GoalTransform.position = OriginPosBeforeTemp;
        }
    }
    public void ReturnBeforeTemp()
    {
        if (isTemp)
        {
            GoalTransform.localScale = OriginScaleBeforeTemp;
            GoalTransform.position = OriginPosBeforeTemp;
        }
    }
    public void ExpandLandView()
    {
        GoalTransform.localScale = new Vector3(MinScale, MinScale, 1);
        // Scale and local position are set directly without the drag clamp. The slider is then
        // resynced, which gives 0 at MinScale.
        GoalTransform.localPosition = new Vector3(0.48f, -0.26f, 1);
        ScaleSlider.value = (GoalTransform.localScale.x - MinScale) / (MaxScale - MinScale);
    }
    void Update()
    {
        if (isPointerOver)
        {
            float scrollAxis = Input.GetAxis("Mouse ScrollWheel");
            if (scrollAxis != 0)
            {
                // With a wheel axis of 0.1, zoomSpeed 0.1 and a scale of 1, the new scale is 1.01
                // before clamping. Only the x component feeds the slider.
                Vector3 newScale = GoalTransform.localScale + Vector3.one * scrollAxis * zoomSpeed;
                newScale = new Vector3(Mathf.Clamp(newScale.x, MinScale, MaxScale), Mathf.Clamp(newScale.y, MinScale, MaxScale), 1);
                ScaleSlider.value = (newScale.x - MinScale) / (MaxScale - MinScale);
                // The explicit call still applies the scale and shows the tip when clamping leaves
                // the slider value unchanged, a case in which setting the value raises no change
                // event.
                OnSliderValueChanged(ScaleSlider.value);
            }
            else
            {
                if (Time.time - lastScrollTime > Duration_Tip)
                {
                    // Runs only while the pointer is over the element. The alpha eases toward 0,
                    // moving about 5·deltaTime of the remaining distance each frame.
                    CanvasGroup_MoveLandTip.alpha = Mathf.Lerp(CanvasGroup_MoveLandTip.alpha, 0, Time.deltaTime * 5);
                }
            }
        }
    }

    public void OnSliderValueChanged(float value)
    {
        lastScrollTime = Time.time;
        CanvasGroup_MoveLandTip.alpha = 1;
        // Inverse of the normalization. With MinScale 0.5 and MaxScale 1.5, a value of 0.5 gives a
        // scale of 1.0.
        GoalTransform.localScale = new Vector3(value * (MaxScale - MinScale) + MinScale, value * (MaxScale - MinScale) + MinScale, 1);
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        isPointerOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isPointerOver = false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Panning starts only while no land item is being dragged and the right or middle mouse
        // button is held as the drag begins.
        if (LandManager.instance.isDragItem == false)
        {
            if (Input.GetMouseButton(1)|| Input.GetMouseButton(2))
            {
                ImageManager.instance.SetCursor(CursorType.Move);
                isDragging = true;
                originalMousePosition = eventData.position;
                originalUIPosition = GoalTransform.position;
                
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragging) return;
        // The offset is measured from the drag start rather than accumulated. A delta of 100 px
        // with posMultiplier 0.01 moves the target 1 unit, then each axis is clamped. Assigning a
        // Vector2 sets z to 0.
        Vector2 delta = (eventData.position - originalMousePosition);
        GoalTransform.position = new Vector2(Mathf.Clamp(originalUIPosition.x + delta.x * posMultiplier,MinPos.x,MaxPos.x),
            Mathf.Clamp(originalUIPosition.y + delta.y * posMultiplier,MinPos.y,MaxPos.y));
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The cursor is reset and dragging cleared even when the drag never started a pan.
        ImageManager.instance.SetCursor(CursorType.Normal);
        isDragging = false;
    }

}
