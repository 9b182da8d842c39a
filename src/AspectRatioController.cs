using UnityEngine;

/// <summary>
/// Lets the player drag the window's size in windowed mode (SettingPage's free-drag toggle) while
/// keeping the game's aspect ratio: after a drag the other side follows the side that was dragged.
/// </summary>
public class AspectRatioController : MonoBehaviour
{
    public float aspectRatioWidth = 16;
    public float aspectRatioHeight = 9;
    public int minWidth = 640;

    [SerializeField] private bool allowWindowResize;
    private int lastWidth;
    private int lastHeight;

    /// <summary>
    /// 是否允许拖动窗口改变大小
    /// </summary>
    public void SetWindowResizable(bool resizable)
    {
        allowWindowResize = resizable;
        lastWidth = Screen.width;
        lastHeight = Screen.height;
    }

    void Update()
    {
        if (!allowWindowResize || Screen.fullScreen)
            return;
        if (Screen.width == lastWidth && Screen.height == lastHeight)
            return;

        // 窗口被拖动：拖的是宽就按宽算高，拖的是高就按高算宽，保持比例
        int width, height;
        if (Screen.width != lastWidth)
        {
            width = Mathf.Max(Screen.width, minWidth);
            height = Mathf.RoundToInt(width * aspectRatioHeight / aspectRatioWidth);
        }
        else
        {
            width = Mathf.Max(Mathf.RoundToInt(Screen.height * aspectRatioWidth / aspectRatioHeight), minWidth);
            height = Mathf.RoundToInt(width * aspectRatioHeight / aspectRatioWidth);
        }
        if (width != Screen.width || height != Screen.height)
            Screen.SetResolution(width, height, false);
        lastWidth = Screen.width;
        lastHeight = Screen.height;
    }
}
