/*
 * While NeedDetect is set, swaps the hardware cursor texture every frame based on the tag of the
 * topmost UI raycast hit under the mouse. Tags in DragTags give the drag cursors and tags in
 * ClickTags give the click cursors. Anything else, or no hit at all, gives the normal cursor.
 * Holding the left button picks the pressed variant, and state records which look is showing.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Disp_MouseCursorUpdate : MonoBehaviour
{
    public Texture2D Normal;
    public Texture2D Click;
    public Texture2D Clicking;
    public Texture2D Drag;
    public Texture2D Draging;
    public Texture2D Move;
    public Texture2D Scissors;
    public Texture2D Shovel;
    public List<string> ClickTags;
    public List<string> DragTags;

    private void Start()
    {
        Cursor.SetCursor(Normal, Vector2.zero, CursorMode.Auto);
    }

    /// <summary>
    /// Values: 0 normal, 1 click hover, 2 clicking, 3 drag hover, 4 dragging.
    /// </summary>
    public int state;
    public bool NeedDetect;

    /// <summary>
    /// 鼠标指针事件检测
    /// </summary>
    void Update()
    {
        if(NeedDetect) DetectMouseCursorChange();
    }

    /// <summary>
    /// 发射射线检测鼠标的碰撞并获取物体的tag，切换为对应样式
    /// </summary>
    private void DetectMouseCursorChange()
    {
        PointerEventData eventData = new(EventSystem.current);
        eventData.position = Input.mousePosition;
        List<RaycastResult> results = new();
        EventSystem.current.RaycastAll(eventData, results);
        if (results.Count > 0)
        {

            // Only the frontmost hit is checked, and drag is tested before click, so a tag that is
            // in both lists gets the drag cursor.
            if (JudgeTag(results[0].gameObject.tag, "Draggable")) { UpdateDrag(); return; }
            if (JudgeTag(results[0].gameObject.tag, "Clickable")) { UpdateClick(); return; }
        }
        ResetCursor();
    }

    /// <summary>
    /// 重置鼠标样式
    /// </summary>
    public void ResetCursor()
    {
        // A zero hotspot puts the click point at the top-left corner of the texture.
        Cursor.SetCursor(Normal, Vector2.zero, CursorMode.Auto);
        state = 0;
    }
    /// <summary>
    /// 更新点击样式
    /// </summary>
    public void UpdateClick()
    {
        state = 1;
        if (Input.GetMouseButton(0))
        {
            Cursor.SetCursor(Clicking, Vector2.zero, CursorMode.Auto);
            state = 2;
        }

        else
        {
            Cursor.SetCursor(Click, Vector2.zero, CursorMode.Auto);
        }
    }
    /// <summary>
    /// 更新拖拽样式
    /// </summary>
    public void UpdateDrag()
    {
        state = 3;
        if (Input.GetMouseButton(0))
        {
            Cursor.SetCursor(Draging, Vector2.zero, CursorMode.Auto);
            state = 4;
        }
        else
        {
            Cursor.SetCursor(Drag, Vector2.zero, CursorMode.Auto);
        }
    }
    /// <summary>
    /// 判断Tag是否符合指定标签
    /// </summary>
    /// <param name="originTag">当前对象的Tag</param>
    /// <param name="goal">目标标签（Clickable 或 Draggable）</param>
    /// <returns></returns>
    public bool JudgeTag(string originTag, string goal)
    {
        return goal switch
        {
            "Clickable" => ClickTags.Contains(originTag),// 在可点击列表中
            "Draggable" => DragTags.Contains(originTag),// 在可拖拽列表中
            _ => originTag == goal// 其他情况直接比较
        };
    }
}
