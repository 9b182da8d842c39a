using DG.Tweening;
using UnityEngine;

/// <summary>
/// Hover scaling for objects seen through a camera that renders only on request (the gallery and
/// the begin-effect pages): the camera renders on every step of the hover tween and once at its end.
/// </summary>
public class Display_UI_Hover_RefreshCamera : Display_UI_Hover
{
    public CameraManualRender camera;

    protected override Tweener ScaleTo(Vector3 goal)
    {
        return base.ScaleTo(goal).OnUpdate(RefreshCamera).OnComplete(RefreshCamera);
    }

    private void RefreshCamera()
    {
        // Objects whose owner did not hand over a camera simply scale without a redraw.
        if (camera != null)
            camera.RenderOnce();
    }
}
