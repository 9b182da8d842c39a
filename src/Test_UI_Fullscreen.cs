/*
 * Fills a TMP dropdown with the screen's supported resolutions, preselecting the one that matches
 * the current width, height and refresh rate, or −1 if none match. ChangeFullScreen maps dropdown
 * entries 0, 1 and 2 to exclusive fullscreen, fullscreen window and windowed mode. SetResolution
 * reads width, height and refresh rate back out of the chosen option's text and applies them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Test_UI_Fullscreen : MonoBehaviour
{
    public TMP_Dropdown DropDown_Resolution;
    Resolution[] allResolutions;

    // Start is called before the first frame update
    [System.Obsolete]
    void Start()
    {
#pragma warning disable CS0618 // 类型或成员已过时
        OriginSetResolution();
#pragma warning restore CS0618 // 类型或成员已过时
    }

    public void ChangeFullScreen(int index)
    {
        switch (index)
        {
            case 0:
                Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
                Screen.fullScreen = true;
                break;
            case 1:
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                Screen.fullScreen = true;
                break;
            case 2:
                Screen.fullScreenMode = FullScreenMode.Windowed;
                Screen.fullScreen = false;
                break;
            default:
                break;
        }
    }

    [System.Obsolete]
    public void OriginSetResolution()
    {
        allResolutions = Screen.resolutions;
        List<string> values = new();
        int index = -1;
        for(int i = 0; i < allResolutions.Length; i++)
        {
            values.Add(allResolutions[i].ToString());
            if(allResolutions[i].width == Screen.currentResolution.width && allResolutions[i].height == Screen.currentResolution.height && allResolutions[i].refreshRate == Screen.currentResolution.refreshRate)
            {
                index = i;
            }
        }

        DropDown_Resolution.ClearOptions();
        DropDown_Resolution.AddOptions(values);
        DropDown_Resolution.value = index;
        DropDown_Resolution.RefreshShownValue();
    }

    public void SetResolution(int resolutionID)
    {
        // For an option reading "1920 x 1080 @ 60Hz", removing spaces gives "1920x1080@60Hz", and
        // splitting on x, @, H and z gives "1920", "1080" and "60" as the first three parts.
        string res = DropDown_Resolution.options[resolutionID].text;

        res = res.Replace(" ", "");
        char[] c = { 'x', '@', 'H', 'z'};
        var resArray = res.Split(c);

        Debug.Log(resArray[0] + " " + resArray[1]);

        Screen.SetResolution(int.Parse(resArray[0]), int.Parse(resArray[1]), Screen.fullScreen);
        Debug.Log(resArray[2]);
        // The frame rate cap follows the parsed refresh rate, with any fraction truncated.
        Application.targetFrameRate = (int)float.Parse(resArray[2]);
        Debug.Log(Screen.currentResolution);
    }
}
