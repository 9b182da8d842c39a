/*
 * Turns off the camera's automatic rendering at Start. LateUpdate then renders it by hand each
 * frame while NeedRender is set or renderNeed is above zero. RenderOnce renders one frame on
 * demand and fetches the camera itself if Start has not run yet.
 */
using UnityEngine;
using UnityEngine.Timeline;

[RequireComponent(typeof(Camera))]
public class CameraManualRender : MonoBehaviour
{
    Camera thisCamera;
    public bool NeedRender;
    public int renderNeed;

    void Start()
    {
        thisCamera = GetComponent<Camera>();
        thisCamera.enabled = false;
    }

    void LateUpdate()
    {
        if(!NeedRender && renderNeed <= 0)  return;
        thisCamera.Render();
    }

    public void SetRender(bool need)
    {
        NeedRender = need;
    }

    public void AddRenderNeed(int count)
    {
        renderNeed += count;
    }

    public void RenderOnce()
    {
        if(thisCamera == null)  thisCamera = GetComponent<Camera>();
        thisCamera.Render();
    }
}
