/*
 * Adds click-to-buy and a hover tilt that follows the mouse to shop items. On pointer enter the
 * item moves under WorldCanvas, its hover target is pushed to a depth from the perspective camera
 * and switched to the CardPreview layer. Each frame while hovered, the target rotates toward the
 * mouse offset, capped at limitAngle. Pointer exit reverses each change: parent, local z, UI layer
 * and rotation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Shop_Commodity_MouseRotate : Shop_Commodity, IPointerClickHandler
{
    [Header("卡牌随鼠标旋转")] bool isMouseIn = false;
    public float RotateSpeed = 100;
    public float RotateBackSpeed = 5;
    public float RotateOffset = 0.5f;

    /// <summary>
    /// Parent captured in Start and restored on pointer exit.
    /// </summary>
    Transform originCanvas;
    public Transform WorldCanvas;
    
    public float limitAngle = 3;

    [Header("相机调整")] public Camera orthographicCamera;
    public Camera perspectiveCamera;
    public float canvasZPosition = -9;

    public override void Start()
    {
        base.Start();
        originCanvas = transform.parent;
    }

    public override void Update()
    {
        base.Update();
        if (isMouseIn)
        {
            // Offset from the hover target to the mouse; vertical offset drives the x tilt and
            // horizontal offset the y tilt, e.g. x 2 with RotateOffset 0.5 gives −1° about y.
            var mousePos = Common.CommonFunc.GetMousePos() - OnMouseTransform.position;

            var x_offset = mousePos.y * RotateOffset;
            var y_offset = -mousePos.x * RotateOffset;

            // The target tilt is applied on top of the current rotation and capped; Slerp clamps
            // its factor to 1, so RotateSpeed 100 at 60 fps snaps straight to the target.
            OnMouseTransform.localRotation = Quaternion.Slerp(OnMouseTransform.localRotation,
                ClampRotation(Quaternion.Euler(x_offset, y_offset, 0) * OnMouseTransform.transform.localRotation),
                RotateSpeed * Time.deltaTime);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Shop_SharedItem.instance.CanInteract)
        {
            return;
        }
        Purchase();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (!Shop_SharedItem.instance.CanInteract)
        {
            return;
        }
        base.OnPointerEnter(eventData);
        transform.SetParent(WorldCanvas);

        var pos = RectTransformUtility.WorldToScreenPoint(orthographicCamera, OnMouseTransform.position);
        var viewpos = orthographicCamera.ScreenToViewportPoint(pos);

        // The screen point is projected at distance canvasZPosition from the perspective camera;
        // only its z is used below.
        var viewWorldpos = perspectiveCamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, canvasZPosition));

        //卡牌位置转世界坐标
        var targetPos = OnMouseTransform.position;
        targetPos.z = viewWorldpos.z;
        OnMouseTransform.position = targetPos;
        OnMouseTransform.gameObject.layer = (int) Common.LayerMask.CardPreview;

        isMouseIn = true;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!Shop_SharedItem.instance.CanInteract)
        {
            return;
        }
        base.OnPointerExit(eventData);
        transform.SetParent(originCanvas);
        // Local z returns to 0, undoing the depth change from pointer enter.
        OnMouseTransform.transform.localPosition =
            new Vector3(OnMouseTransform.transform.localPosition.x, OnMouseTransform.transform.localPosition.y, 0);
        OnMouseTransform.gameObject.layer = (int) Common.LayerMask.UI;

        OnMouseTransform.transform.localRotation = Quaternion.identity;

        

        isMouseIn = false;
    }

    Quaternion ClampRotation(Quaternion q)
    {
        // Rotation is split into angle and axis, and only the angle is capped, e.g. 5° with
        // limitAngle 3 becomes 3° about the same axis.
        q.ToAngleAxis(out float angle, out Vector3 axis);
        angle = Mathf.Clamp(angle, -limitAngle, limitAngle);
        return Quaternion.AngleAxis(angle, axis);
    }
}
