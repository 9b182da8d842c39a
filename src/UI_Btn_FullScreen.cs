/*
 * Syncs a toggle with Screen.fullScreen: the value is read once at start, and each toggle change
 * writes it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Btn_FullScreen : MonoBehaviour
{
    public Toggle fullscreenToggle;

    void Start()
    {
        fullscreenToggle.isOn = Screen.fullScreen;
        fullscreenToggle.onValueChanged.AddListener(ToggleFullscreen);
    }

    void ToggleFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
    }
}
