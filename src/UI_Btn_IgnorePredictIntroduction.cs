/*
 * When the toggle is on, saves needPredictIntroduction as false to the archive save path;
 * otherwise it leaves the stored value untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Btn_IgnorePredictIntroduction : MonoBehaviour
{
    public Toggle Toggle_NotNeedIntroduction;

    public void TryIgnoreIntroduction()
    {
        if (Toggle_NotNeedIntroduction.isOn)
        {
            ES3.Save("needPredictIntroduction", false, SaveManager._instance.ArchiveSavePath);
        }
    }
}
