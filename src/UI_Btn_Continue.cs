/*
 * Drives a continue button that is visible only when a save exists. When the saved flow is in
 * endless mode it also reveals the end-endless button. On click it shows a language-mismatch tip
 * or starts loading the saved game with its character index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;

public class UI_Btn_Continue : MonoBehaviour
{

    public GameObject ObjectEmitter;
    public SceneLoader StartGame;

    //无尽模式
    public GameObject GO_BtnEndEndless;

    //语言提示
    public LocalizedString LocalStr_LanguageSaveDiffTip;
    public GameObject GO_LanguageTip;
    public TMPro.TextMeshProUGUI TMP_LanguageTip;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);

        CheckHasSave();
    }

    void CheckHasSave()
    {
        if (SaveManager._instance.IsHasSave())
        {
            gameObject.SetActive(true);
            // The key is checked first, so Load is reached only when the flow entry exists.
            if (ES3.KeyExists(nameof(GameFlowManager), SaveManager._instance.ArchiveSavePath) && ES3.Load<Class_GameFlowManagerSave>(nameof(GameFlowManager), SaveManager._instance.ArchiveSavePath).isEndlessMode)
            {
                GO_BtnEndEndless.SetActive(true);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void OnClick()
    {
        //存档语言判断
        if (ES3.KeyExists("NowLanguage", SaveManager._instance.ArchiveSavePath))
        {
            int nowLanguageIndex = ES3.Load<int>("NowLanguage", SaveManager._instance.ArchiveSavePath);
            // A save made under a different locale blocks loading. The tip names the save's
            // language, and the method returns before any state is changed.
            if (nowLanguageIndex != GameManager.instance.LocaleIndex)
            {
                //语言冲突，则提示
                GO_LanguageTip.SetActive(true);
                TMP_LanguageTip.text = LocalStr_LanguageSaveDiffTip.GetLocalizedString().Replace("{locale}", GameManager.instance.GetLocaleString(nowLanguageIndex));
                return;
            }
        }


        // The emitter is hidden and NeedLoad is set before the SceneLoader is activated with the
        // saved CharacterIndex.
        ObjectEmitter.SetActive(false);
        SaveManager._instance.NeedLoad = true;
        var index = ES3.Load<int>("CharacterIndex", SaveManager._instance.ArchiveSavePath);
        StartGame.CharacterIndex = index;
        StartGame.gameObject.SetActive(true);
    }
}
