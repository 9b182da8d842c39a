/*
 * Keyboard test of display settings. A shows the current screen size, and S lists every entry in
 * Screen.resolutions, both on the TMP text and in the log. D, F and G switch to exclusive
 * fullscreen, windowed and fullscreen window. Q, W and E set 2560×1440, 1920×1080 and 1600×900 and
 * keep the current fullscreen flag.
 */
using UnityEngine;
using TMPro;

public class Test_Resolution : MonoBehaviour
{
    /// <summary>
    /// Filled again on each S press, so it shows the list reported at that moment.
    /// </summary>
    private Resolution[] _allResolutions;

    public TextMeshProUGUI TMP;

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.A))
        {
            this.TMP.text = "当前分辨率:"+Screen.width.ToString()+"-"+Screen.height.ToString();
            Debug.Log("当前分辨率:" + Screen.width.ToString() + "-" + Screen.height.ToString());
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            string outputString = "当前可用分辨率列表如下：\n";

            _allResolutions = Screen.resolutions;
            Debug.Log("当前可用分辨率列表如下：");
            foreach (var res in _allResolutions)
            {
                // Each resolution becomes one line, e.g. "x1920y1080".
                outputString += "x" + res.width.ToString() + "y" + res.height.ToString() + "\n";
                Debug.Log("x" + res.width.ToString() + "y" + res.height.ToString());
            }
            this.TMP.text = outputString;
            Debug.Log("分辨率列表结束！");
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
            Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
            Screen.fullScreen = true;
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            Screen.fullScreenMode = FullScreenMode.Windowed;
            Screen.fullScreen = false;
        }
        if (Input.GetKeyDown(KeyCode.G))
        {
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
            Screen.fullScreen = true;
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            // Passing Screen.fullScreen keeps the current fullscreen state when only the size
            // changes.
            Screen.SetResolution(2560, 1440, Screen.fullScreen);
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            Screen.SetResolution(1920, 1080, Screen.fullScreen);
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            Screen.SetResolution(1600, 900, Screen.fullScreen);
        }
    }
}
