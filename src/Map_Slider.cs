/*
 * Scrolls the map content from a UI slider. The slider value (0–1) is mapped by
 * OnSliderValueChange onto a lerp between a stage's start and end positions. Update adds
 * mouse-wheel and drag input to that value while the pointer is over the area, and plays a gear
 * sound as the content travels. needOnChange and canInteract lock input during the new-game intro
 * in SetNewGameContentPos and NewGameShowMap. ScrollActiveNodeToCenter tweens the slider toward a
 * node's position.
 */
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Map_Slider : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public GameObject Btn_BackToCurrentNode;

    public Slider MapSlider;
    public float ScrollMultiplier;
    public Transform ScrollContent;
    public Vector3[] MapOriginPos = new Vector3[3];
    public Vector3[] MapTargetPos = new Vector3[3];
    public float[] Map1Limit;
    public float[] Map2Limit;
    public float[] Map3Limit;
    public float DragMultiplier;

    public bool needOnChange = true;

    public bool isIn;
    public bool isDrag;
    private Vector3 lastMousePosition;
    private int nowGameStage;
    private bool canInteract = true;
    public int DragGearInterval;
    private Vector3 contentLastPos;
    private float TotalXMove;

    public AnimationCurve myCurve;

    private void OnEnable()
    {
        Debug.Log("MapSliderEnable");
    }

    private void OnDisable()
    {
        ImageManager.instance.SetCursor(CursorType.Normal);
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    public bool CloseScrollShow;

    // Update is called once per frame
    void Update()
    {
        // Adds up horizontal travel from any source, including tweens. For example, with
        // DragGearInterval 100 and 30 units per frame, the sound plays on the fourth frame (120 >
        // 100). The total then resets to 0, and the extra 20 is dropped.
        TotalXMove += Mathf.Abs(ScrollContent.localPosition.x - contentLastPos.x);
        if (TotalXMove > DragGearInterval)
        {
            RuntimeManager.PlayOneShot("event:/Map/Map_DragGear");
            TotalXMove = 0;
        }
        contentLastPos = ScrollContent.localPosition;
        if (!isIn || !canInteract)
            return;
        float mouseScroll = Input.GetAxis("Mouse ScrollWheel");
        if (mouseScroll != 0)
            MapSlider.value -= mouseScroll * ScrollMultiplier;

        if (isDrag)
        {
            Vector3 nowMousePos = Input.mousePosition;
            // Moving the mouse right lowers the value. The drag amount scales with pixels moved
            // times DragMultiplier and is clamped to the slider's range.
            float dragAmount = -(nowMousePos - lastMousePosition).x * DragMultiplier;
            MapSlider.value = Mathf.Clamp((MapSlider.value + dragAmount), MapSlider.minValue, MapSlider.maxValue);
            lastMousePosition = nowMousePos;
        }
    }

    private void LateUpdate()
    {
        // Ends a drag when the button is no longer held, which covers a release that the
        // pointer-up event did not catch.
        if (isDrag && !Input.GetMouseButton(0))
        {
            isDrag = false;
            ImageManager.instance.SetCursor(CursorType.Normal);
        }
    }

    public void OnSliderValueChange(float value)
    {
        if (!needOnChange)
            return;
        // The value maps linearly from MapOriginPos (0) to MapTargetPos (1) for the current stage
        // index.
        ScrollContent.localPosition = Vector3.Lerp(MapOriginPos[nowGameStage], MapTargetPos[nowGameStage], value);
        float dis = 1500 - MapManager.instance.NowNodePosX - ScrollContent.localPosition.x;
        // The return button shows only when dis, computed from the current node x and the content
        // x, is outside ±1700.
        if (dis > 1700 || dis < -1700)
            Btn_BackToCurrentNode.SetActive(true);
        else
            Btn_BackToCurrentNode.SetActive(false);
    }

    public void SetNewGameContentPos()
    {
        ScrollContent.localPosition = new Vector3(-19949, ScrollContent.localPosition.y, ScrollContent.localPosition.z);
        // Turning off needOnChange keeps slider changes from moving the content while the intro
        // runs. Input and the slider stay locked until NewGameShowMap completes.
        needOnChange = false;
        if (tweener != null)
        {
            if (tweener.IsActive())
                tweener.Kill();
        }
        canInteract = false;
        MapSlider.value = 1;
        MapSlider.interactable = false;
    }

    public void NewGameShowMap()
    {
        Vector3 StartPos = ScrollContent.localPosition;
        Vector3 GoalPos = new Vector3(Map1Limit[0], ScrollContent.localPosition.y, ScrollContent.localPosition.z);
        bool triggered_Boss3 = false;
        bool triggered_Boss2 = false;
        bool triggered_Boss1 = false;

        MapManager.instance.BossNode[2].ShowUp();
        ScrollContent.DOLocalMove(GoalPos, 2.3f, false).SetEase(myCurve).OnComplete(() =>
        {
            canInteract = true;
            MapSlider.interactable = true;
            needOnChange = true;
        }).OnUpdate(() =>
        {
            // Turns tween progress into a slider value running from 1 at the start to 0 at the
            // goal. Because needOnChange is off, setting it does not move the content again.
            float nowValue = 1 - (ScrollContent.localPosition.x - StartPos.x) / (GoalPos.x - StartPos.x);
            MapSlider.value = nowValue;
            // Each boss pops once as the value first passes its threshold: index 2 at 0.936, index
            // 1 at 0.644 and index 0 at 0.322. Index 2 also pops before the tween starts.
            if (!triggered_Boss3 && nowValue <= 0.936f)
            {
                triggered_Boss3 = true;
                MapManager.instance.BossNode[2].ShowUp();
            }
            if (!triggered_Boss2 && nowValue <= 0.644f)
            {
                triggered_Boss2 = true;
                MapManager.instance.BossNode[1].ShowUp();
            }
            if (!triggered_Boss1 && nowValue <= 0.322f)
            {
                triggered_Boss1 = true;
                MapManager.instance.BossNode[0].ShowUp();
            }
        });
    }

    Tweener tweener;
    public void ScrollActiveNodeToCenter(float x)
    {
        // Does nothing while the intro has input locked.
        if (!canInteract)
            return;
        // 计算当前节点滚动条比例
        float correctValue = Mathf.Clamp((1500 - x - Map1Limit[0]) / (Map1Limit[1] - Map1Limit[0]), 0f, 1f);

        // 滚动到比例对应的位置
        if (tweener != null)
        {
            if (tweener.IsActive())
                tweener.Kill();
        }
        // Any earlier tween is killed first so only one tween drives the value. The move lasts 0.5
        // s and starts after a 0.2 s delay.
        tweener = MapSlider.DOValue(correctValue, 0.5f).SetDelay(0.2f);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isIn = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the area also ends any drag, so no drag input is applied once the pointer is
        // back inside.
        isIn = false;
        isDrag = false;
        ImageManager.instance.SetCursor(CursorType.Normal);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isDrag = true;
        lastMousePosition = Input.mousePosition;
        ImageManager.instance.SetCursor(CursorType.Move);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDrag = false;
        ImageManager.instance.SetCursor(CursorType.Normal);
    }
}
