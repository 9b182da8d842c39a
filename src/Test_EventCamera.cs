/*
 * Renders a camera only on demand, either every LateUpdate while NeedRender is set or once per
 * ClickRender call. A Camera component on the same object is required.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

public class Test_EventCamera : MonoBehaviour {

    private Camera uiCamera;       // 独立 UI 摄像机
    private CommandBuffer cmdBuffer;

    public RenderTexture uiRenderTexture; // 目标纹理 (RenderTexture)
    public bool NeedRender;
    void Start()
    {
        // 获取独立的 UI 摄像机组件
        uiCamera = GetComponent<Camera>();
        // While the camera is disabled, Unity draws nothing with it, so the explicit Render calls
        // are the only output.
        uiCamera.enabled = false; // 禁用摄像机自动渲染，改为手动控制
    }

    void LateUpdate()
    {
        if(NeedRender==true)
        uiCamera.Render();
    }

    public void ClickRender()
    {
        uiCamera.Render();
    }
}
