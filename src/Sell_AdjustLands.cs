/*
 * Lets the player zoom and pan a UI map held in GoalTransform. Update reads the scroll wheel only
 * while the pointer is over this object. It clamps the new scale between MinScale and MaxScale and
 * shows the scale slider through its CanvasGroup, then fades the slider out once scrolling has
 * stopped for half a second. OnSliderValueChanged maps the slider's 0–1 value back to a scale. A
 * right-button drag moves the anchored position relative to where the drag began, kept within
 * MinPos and MaxPos.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Sell_AdjustLands : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [Header("大小变化")]
    public Slider ScaleSlider; // Assign in inspector
    public float zoomSpeed = 0.1f;
    /// <summary>
    /// Cached from ScaleSlider in Start, so Start must run before Update uses it; only its alpha is
    /// changed, to show and fade the slider.
    /// </summary>
    private CanvasGroup sliderCanvasGroup;
    /// <summary>
    /// Time.time of the last nonzero scroll; the fade-out starts only after 0.5 s without
    /// scrolling.
    /// </summary>
    private float lastScrollTime;
    public RectTransform GoalTransform;
    public float MaxScale;
    public float MinScale;


    [Header("位置变化")]
    public float posMultiplier = 0.1f; // Speed multiplier
    private RectTransform rectTransform;
    public Vector2 MinPos; // Assign in the inspector
    public Vector2 MaxPos; // Assign in the inspector
    /// <summary>
    /// Drag start points: OnDrag offsets from these instead of adding per-frame deltas, so hitting
    /// a clamp edge does not shift where the pointer and the map line up.
    /// </summary>
    private Vector2 originalMousePosition;
    private Vector2 originalUIPosition;
    private bool isDragging;
    public bool isPointerOver;


    void Start()
    {
        sliderCanvasGroup = ScaleSlider.GetComponent<CanvasGroup>();
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        isPointerOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isPointerOver = false;
    }

    void Update()
    {
  
        if (isPointerOver)
        {
            float scroll = Input.GetAxis("Mouse ScrollWheel");
            if (scroll != 0)
            {
                // Example: scroll 0.1 with zoomSpeed 0.1 on scale 1 gives 1.01 before clamping; Z
                // is forced back to 1.
                Vector3 newScale = GoalTransform.localScale + Vector3.one * scroll * zoomSpeed;
                newScale = new Vector3(Mathf.Clamp(newScale.x, MinScale, MaxScale), Mathf.Clamp(newScale.y, MinScale, MaxScale), 1);
                sliderCanvasGroup.alpha = 1;
                // Normalises the current scale to 0–1, e.g. MinScale 0.5, MaxScale 2 and scale
                // 1.25 give 0.5.
                ScaleSlider.value = (GoalTransform.localScale.x - MinScale) / (MaxScale - MinScale);
                GoalTransform.localScale = newScale;
                lastScrollTime = Time.time;
            }
            else if (Time.time - lastScrollTime > 0.5f) // If no scrolling for more than 0.5 seconds
            {
                // Lerping toward 0 by deltaTime*5 gives an easing fade; at 60 fps alpha loses
                // about 8% of its value each frame.
                sliderCanvasGroup.alpha = Mathf.Lerp(sliderCanvasGroup.alpha, 0, Time.deltaTime * 5);
            }
        }
    }

    /// <summary>
    /// Linear inverse of the slider normalisation: value 0 gives MinScale, 1 gives MaxScale, and Z
    /// stays 1.
    /// </summary>
    public void OnSliderValueChanged(float value)
    {
        // Called when the slider value changes
        GoalTransform.localScale = new Vector3(value * (MaxScale - MinScale) + MinScale, value * (MaxScale - MinScale) + MinScale, 1);  
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Only the right mouse button starts a pan; any other button leaves isDragging false, so
        // OnDrag ignores the drag.
        if (Input.GetMouseButton(1))
        {
            isDragging = true;
            originalMousePosition = eventData.position;
            originalUIPosition = GoalTransform.anchoredPosition;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragging) return;

        // Example with posMultiplier 0.1: a 200 px mouse move shifts the map 20 units, then each
        // axis is clamped separately.
        Vector2 mouseDelta = eventData.position - originalMousePosition;
        GoalTransform.anchoredPosition = new Vector2(
            Mathf.Clamp(originalUIPosition.x + (mouseDelta.x * posMultiplier), MinPos.x, MaxPos.x),
            Mathf.Clamp(originalUIPosition.y + (mouseDelta.y * posMultiplier), MinPos.y, MaxPos.y)
        );
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
    }

}
