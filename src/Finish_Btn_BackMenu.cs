/*
 * Returns from the finished tutorial to the menu: a click loads the saved ArchiveInfo, clears
 * NeedGuide, writes it back to the same save path, then loads the begin scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Finish_Btn_BackMenu : MonoBehaviour
{
    private void Start()
    {
        Check();
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void Check()
    {
    }

    public void OnClick()
    {
        var Info = ES3.Load<ArchiveInfo>("Info", SaveManager._instance.ArchiveSavePath);
        Info.NeedGuide = false;
        ES3.Save<ArchiveInfo>("Info", Info, SaveManager._instance.ArchiveSavePath);

        SceneManager.LoadScene("Scene_Begin");
    }
}
