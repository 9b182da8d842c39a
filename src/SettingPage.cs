/*
 * Holds the player's settings in a Class_Setting object, shows them in the settings UI, and
 * applies them to the screen, frame rate, localization, FMOD volumes and game managers. Start runs
 * OriginSet, which rebuilds the resolution list and then either loads saved settings into the
 * controls or builds defaults from the first listed resolution. UpdateSettingData then pushes the
 * values through the same handlers the controls call. Each handler applies its value and records
 * it in SettingInfo, which Save writes on Back, on a language change and after defaults are built.
 * The upload-data flag lives separately in the save's Info entry.
 */
using DG.Tweening;
using FMODUnity;
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingPage : MonoBehaviour
{
    /// <summary>
    /// Current settings; replaced wholesale by NewSet and Load, and updated field by field by each
    /// handler.
    /// </summary>
    public Class_Setting SettingInfo;
    public List<GameObject> SubPages;
    [Header("设置引用")]
    public TMPro.TMP_Dropdown DropDown_Language;
    public TMPro.TMP_Dropdown DropDown_ViewMode;
    public TMPro.TMP_Dropdown DropDown_Resolution;
    public TMPro.TMP_Dropdown DropDown_MaxFPS;
    public Toggle Toggle_UploadData;
    public Toggle Toggle_DrawDependOnSeed;
    public Toggle Toggle_FreeDragScreen;
    public Toggle Toggle_ExplosionChance;
    public Toggle Toggle_NeedShortcut;
    public Toggle Toggle_ShowShortcut;
    public Toggle Toggle_CloseMoneyVFX;
    public Toggle Toggle_CloseDerivativeBagVFX;

    public Slider Slider_MainVolume; // 已知范围0-100
    public Slider Slider_MusicVolume;
    public Slider Slider_SoundVolume;
    public Slider Slider_DerivativeMax;

    public List<GameObject> GO_Shortcuts;

    public UI_InteractableChange Disp_dropDown_Resolution;
    public Vector2Int[] AllResolutions;
    /// <summary>
    /// Refers to the same array as AllResolutions, not to a copy.
    /// </summary>
    private Vector2Int[] _allResolutions;
    #region 代码    
    private void Start()
    {
        OriginSet();
    }
    public void ChangeSettingSubPage(int index)
    {
        // Shows only the sub page at index; an out-of-range index hides them all.
        for (int i = 0; i < SubPages.Count; i++) SubPages[i].SetActive(i == index);
    }
    #region Set设置
    /// <summary>
    /// Builds defaults: the first filtered option becomes the resolution and is applied in
    /// fullscreen now, and again 0.1 s later through a DOTween delayed call.
    /// </summary>
    public void NewSet()
    {
        OriginalSetResolutionList();
        // Options are formatted as widthxheight, so for "1920x1080" the regex groups give 1920 and
        // 1080.
        string resolution = DropDown_Resolution.options[0].text;
        string pattern = @"(\d+)x(\d+)";
        Match match = Regex.Match(resolution, pattern);
        int width = int.Parse(match.Groups[1].Value);
        int height = int.Parse(match.Groups[2].Value);
        Screen.SetResolution(width, height, true);
        DOVirtual.DelayedCall(0.1f, () =>
        {
            Debug.Log($"{Time.time} 当前屏幕分辨率: {Screen.currentResolution.width}x{Screen.currentResolution.height}"+"\n初始延迟设置分辨率：x"+width.ToString()+"y"+height.ToString());
            Screen.SetResolution(width, height, true);
        });

        Debug.Log($"{Time.time} 宽度: {width}, 高度: {height}");
        // The remaining fields keep Class_Setting's defaults; the language is taken from
        // GameManager, so OnLanguageChange sees no change and skips the scene reload.
        SettingInfo = new Class_Setting();
        SettingInfo.LanguageIndex = GameManager.instance.LocaleIndex;
        Debug.Log($"{Time.time} SettingInfo宽度: {width}, 高度: {height}");
        SettingInfo.Resolution = new(width,height);
        UpdateSettingData();
    }
    /// <summary>
    /// A save without a SettingInfo key gets defaults that are saved immediately; otherwise the
    /// stored settings are loaded into the controls and then applied.
    /// </summary>
    public void OriginSet()
    {
        OriginalSetResolutionList();
        if (ES3.KeyExists("SettingInfo", SaveManager._instance.ArchiveSavePath))
        {
            Load();
            UpdateSettingData();
        }
        else
        {
            NewSet();
            Save();
        }
    }
    /// <summary>
    /// Changes made through the handlers are persisted when the page closes, apart from the
    /// language, which saves at once.
    /// </summary>
    public void Back() {
        Save();
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// Applies SettingInfo by calling the handlers directly rather than through the controls; the
    /// upload toggle is set from Info only when that key exists.
    /// </summary>
    private void UpdateSettingData(bool originset=false)
    {
        if (ES3.KeyExists("Info", SaveManager._instance.ArchiveSavePath))
        {
            ArchiveInfo I = ES3.Load<ArchiveInfo>("Info", SaveManager._instance.ArchiveSavePath);
            Toggle_UploadData.isOn=I.canUploadData;
        }
        // Set 对象
        OnLanguageChange(SettingInfo.LanguageIndex);
        OnDrawDependOnSeedChange(SettingInfo.isDrawDependOnSeed);
        OnisFreeDragScreenChange(SettingInfo.isFreeDragScreen);
        OnViewModeChange(SettingInfo.ViewModeIndex);
        OnExplosionChanceDisplay(SettingInfo.isExplosionChanceDisplay);
        // Show-tip runs before need-shortcut, and OnNeedShortcutChange re-applies the stored tip
        // flag after setting NeedShortcut.
        OnShowShorcutChange(SettingInfo.isShowShortcutTip);
        OnNeedShortcutChange(SettingInfo.isNeedShortcut);
        OnCloseMoneyVFX(SettingInfo.CloseMoneyVFX);
        OnCloseDerivativeBagVFX(SettingInfo.CloseDerivativeBagVFX);

        // Mono动作
        #region Mono
        if (!(SettingInfo.isFreeDragScreen && SettingInfo.ViewModeIndex == 1))
        {
            // Skipped in windowed mode with free dragging on, which leaves the current window size
            // in place.
            Debug.Log("设置分辨率：x" + SettingInfo.Resolution.x.ToString() + "y" + SettingInfo.Resolution.y.ToString());
            Screen.SetResolution(SettingInfo.Resolution.x, SettingInfo.Resolution.y, Screen.fullScreen);
            Debug.Log("设置分辨率结束：x" + SettingInfo.Resolution.x.ToString() + "y" + SettingInfo.Resolution.y.ToString());
        }
        OnMaxFPSChange(SettingInfo.MaxFPSIndex);

        // Stored volumes are on the 0–100 slider scale and are converted to FMOD levels in the
        // handlers.
        OnMainVolumeChange(SettingInfo.MainVolume);
        OnDerivativeMaxChange(SettingInfo.DerivativeMaxNum);
        OnMusicVolumeChange(SettingInfo.MusicVolume);
        OnSoundVolumeChange(SettingInfo.SoundVolume);
        #endregion
    }
    #endregion
    /// <summary>
    /// Rebuilds the resolution dropdown from AllResolutions, keeping each distinct entry that is
    /// 16:9 and fits the main display, and selects the entry that matches the current screen
    /// resolution.
    /// </summary>
    [Tooltip("分辨率设置的DropDown")]
    public void OriginalSetResolutionList()
    {
        _allResolutions = AllResolutions;
        Debug.Log("_allResolutions:"+_allResolutions.Length.ToString());
        // 创建一个字符串列表来存储过滤后的选项
        List <string> filteredOptions = new List<string>();
        // 找到目前分辨率在 DropDown_Resolution（过滤后）的索引值，用于后续设置自动选定状态
        int currentResolutionIndex= -1; // 默认值为 -1，表示未找到

        // 获取过滤后的选项
        for (int i = 0; i < _allResolutions.Length; i++)
        {
            // The ratio test uses integer division: 1920x1080 gives 1080/9*16 = 1920 and passes,
            // while 1366x768 gives 768/9*16 = 1360 and is dropped.
            if (
                _allResolutions[i].x == (_allResolutions[i].y / 9) * 16
                // 当前设备的分辨率要在Display支持的范围内，其实不太重要，因为本来就是极其手滑才出现的情况
                && _allResolutions[i].x <= Display.main.systemWidth
                && _allResolutions[i].y <= Display.main.systemHeight
                )
            {
                string option = string.Format("{0}x{1}", _allResolutions[i].x, _allResolutions[i].y);
                // Duplicate entries are listed once, so their first occurrence fixes the index.
                if (!filteredOptions.Contains(option))
                {
                    filteredOptions.Add(option);
                    if(_allResolutions[i].x == Screen.currentResolution.width)
                        if (_allResolutions[i].y == Screen.currentResolution.height)
                        {
                            // The index counts positions in the filtered list, which match the
                            // dropdown positions set below.
                            currentResolutionIndex = filteredOptions.Count-1;
                        }
                }
            }
        }
        // currentResolutionIndex is still -1 here when the current screen resolution was filtered
        // out or never listed.
        DropDown_Resolution.ClearOptions();
        DropDown_Resolution.AddOptions(filteredOptions);
        DropDown_Resolution.value = currentResolutionIndex;// 使得选项一定会选择当前的分辨率
        DropDown_Resolution.RefreshShownValue();
        Debug.Log("DropDown_Resolution大小:" + DropDown_Resolution.options.Count.ToString());
    }

    public void Save()
    {
        // Settings are written only when an archive index above 0 is chosen; with index 0, changes
        // stay in memory.
        if (SaveManager._instance.NowChosenArchiveIndex > 0) { ES3.Save("SettingInfo", SettingInfo, SaveManager._instance.ArchiveSavePath); }
    }
    /// <summary>
    /// Copies the stored settings into the controls and into GameManager's locale; OriginSet
    /// follows it with UpdateSettingData to apply them.
    /// </summary>
    public void Load()
    {
        SettingInfo = ES3.Load<Class_Setting>("SettingInfo", SaveManager._instance.ArchiveSavePath);
        // 界面刷新
        DropDown_Language.value = SettingInfo.LanguageIndex;
        GameManager.instance.LocaleIndex = SettingInfo.LanguageIndex;
        Toggle_DrawDependOnSeed.isOn = SettingInfo.isDrawDependOnSeed;
        Toggle_FreeDragScreen.isOn = SettingInfo.isFreeDragScreen;
        Toggle_ExplosionChance.isOn = SettingInfo.isExplosionChanceDisplay;
        Toggle_NeedShortcut.isOn = SettingInfo.isNeedShortcut;
        Toggle_ShowShortcut.isOn = SettingInfo.isShowShortcutTip;
        Toggle_CloseMoneyVFX.isOn = SettingInfo.CloseMoneyVFX;
        Toggle_CloseDerivativeBagVFX.isOn = SettingInfo.CloseDerivativeBagVFX;
        // Reads the view-mode dropdown's earlier value, since the stored index is only assigned on
        // the next line.
        if (DropDown_ViewMode.value ==0) // 默认版本和全屏下设置异常，这里不知道为啥要特判
            Disp_dropDown_Resolution.ChangeInteractable(!Toggle_FreeDragScreen.isOn);
        DropDown_ViewMode.value = SettingInfo.ViewModeIndex;
        // Selects the option whose text matches the stored resolution; if none matches, the value
        // ends at 0.
        foreach (var option in DropDown_Resolution.options)
        {
            if (option.text == $"{SettingInfo.Resolution.x}x{SettingInfo.Resolution.y}")
            {
                DropDown_Resolution.value = DropDown_Resolution.options.IndexOf(option);
                break;
            }
            DropDown_Resolution.value = 0;
        }
        Slider_MainVolume.value = SettingInfo.MainVolume;
        Slider_DerivativeMax.value = SettingInfo.DerivativeMaxNum;
        Slider_MusicVolume.value = SettingInfo.MusicVolume;
        Slider_SoundVolume.value = SettingInfo.SoundVolume;
        DropDown_MaxFPS.value = SettingInfo.MaxFPSIndex;
        // The upload flag comes from Info, not from SettingInfo; passing it on also starts or
        // stops collection and rewrites Info.
        var info = ES3.Load<ArchiveInfo>("Info", SaveManager._instance.ArchiveSavePath);
        OnUploadDataChange(info.canUploadData);
    }
    #endregion

    #region Toggle的绑定函数
    /// <summary>
    /// Selects the locale at index in the available list and saves. The active scene is reloaded
    /// only when index differs from the stored one, and the initial call from UpdateSettingData
    /// passes the stored index.
    /// </summary>
    public void OnLanguageChange(int index)
    {
        // 记录初始语言时间
        int oldlang = SettingInfo.LanguageIndex;
        // 更改
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales[index];
        SettingInfo.LanguageIndex = index;
        Save();
        if (oldlang != index)// 只有在改变后执行。防止第一次执行报错
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
    public void OnDrawDependOnSeedChange(bool isOn)
    {
        GameManager.instance.isDrawDependOnSeed = isOn;
        SettingInfo.isDrawDependOnSeed = isOn;
    }
    public void OnExplosionChanceDisplay(bool isOn)
    {
        GameManager.instance.ChangeExplosionChanceDisplay(isOn);
        SettingInfo.isExplosionChanceDisplay = isOn;
    }
    public void OnShowShorcutChange(bool isOn)
    {
        InputManager.Instance.ChangeShowShortcut(isOn);
        SettingInfo.isShowShortcutTip = isOn;
    }
    public void OnNeedShortcutChange(bool isOn)
    {
        foreach (GameObject go in GO_Shortcuts)
            go.SetActive(isOn);
        InputManager.Instance.NeedShortcut = isOn;
        InputManager.Instance.ChangeShowShortcut(SettingInfo.isShowShortcutTip);
        SettingInfo.isNeedShortcut = isOn;
    }
    /// <summary>
    /// Starts or stops analytics collection, then reads the save's Info entry, changes its flag and
    /// writes it back.
    /// </summary>
    public void OnUploadDataChange(bool isOn)
    {
        if (isOn)
            AnalyticsIntergration.instance.BeginCollect();
        else
            AnalyticsIntergration.instance.StopCollect();
        var info = ES3.Load<ArchiveInfo>("Info", SaveManager._instance.ArchiveSavePath);
        info.canUploadData = isOn;
        ES3.Save<ArchiveInfo>("Info", info, SaveManager._instance.ArchiveSavePath);
    }
    public void OnDerivativeMaxChange(float value)
    {
        // GameManager and the stored setting both get the value as rounded by
        // Common.CommonFunc.RoundToInt.
        GameManager.instance.DerivativeMaxPlayNum = Common.CommonFunc.RoundToInt(value);
        SettingInfo.DerivativeMaxNum = Common.CommonFunc.RoundToInt(value);
    }
    /// <summary>
    /// Index 0 is exclusive fullscreen, 1 is windowed and 2 is a fullscreen window. Each case sets
    /// window resizing and whether the free-drag toggle and resolution dropdown can be used, and
    /// the index is recorded afterwards.
    /// </summary>
    public void OnViewModeChange(int index)
    {
        switch (index)
        {
            case 0: 
                GameManager.instance.aspectRatioController.SetWindowResizable(false);
                Toggle_FreeDragScreen.interactable=false;
                // fullScreenMode 用于设置全屏模式。FullScreenMode 枚举包括全屏、最大化窗口和窗口模式等不同的全屏模式
                Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
                // fullScreen 用于设置是否处于全屏模式
                Screen.fullScreen = true;
                Disp_dropDown_Resolution.ChangeInteractable(true);
                // The stored resolution is applied again 0.1 s later through DOTween, after the
                // mode change above.
                DOVirtual.DelayedCall(0.1f, () =>
                {
                    Debug.Log("延迟设置分辨率：x" + SettingInfo.Resolution.x.ToString() + "y" + SettingInfo.Resolution.y.ToString());
                    Screen.SetResolution(SettingInfo.Resolution.x, SettingInfo.Resolution.y, true);
                });

                break;
            case 1: 
                Screen.fullScreenMode = FullScreenMode.Windowed;
                Screen.fullScreen = false;
                // In windowed mode, the resolution dropdown is usable only while free dragging is
                // off.
                Disp_dropDown_Resolution.ChangeInteractable(!Toggle_FreeDragScreen.isOn);
                Toggle_FreeDragScreen.interactable = true;
                GameManager.instance.aspectRatioController.SetWindowResizable(Toggle_FreeDragScreen.isOn);
                // With free dragging on, no resolution is forced, so the window keeps its size.
                if (!SettingInfo.isFreeDragScreen)
                {
                    DOVirtual.DelayedCall(0.1f, () =>
                    {
                        GameManager.instance.aspectRatioController.SetWindowResizable(Toggle_FreeDragScreen.isOn);
                        Debug.Log("延迟设置分辨率：x" + SettingInfo.Resolution.x.ToString() + "y" + SettingInfo.Resolution.y.ToString());
                        Screen.SetResolution(SettingInfo.Resolution.x, SettingInfo.Resolution.y,false);
                    });
                }
                break;
            case 2: 
                // 全屏
                GameManager.instance.aspectRatioController.SetWindowResizable(false);
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                Toggle_FreeDragScreen.interactable = false;
                // No resolution can be chosen in mode 2, but the stored one is still applied after
                // the delay.
                Disp_dropDown_Resolution.ChangeInteractable(false);
                Screen.fullScreen = true;
                DOVirtual.DelayedCall(0.1f, () =>
                {
                    Debug.Log("延迟设置分辨率：x" + SettingInfo.Resolution.x.ToString() + "y" + SettingInfo.Resolution.y.ToString());
                    Screen.SetResolution(SettingInfo.Resolution.x, SettingInfo.Resolution.y, true);
                });

                break;
            default:
                break;

        }
        SettingInfo.ViewModeIndex = index;
    }
    /// <summary>
    /// Parses the chosen option text, applies it in the current fullscreen state and stores it;
    /// text that does not match the widthxheight pattern is only logged.
    /// </summary>
    public void OnResolutionChange(int value)
    {
        string resolution = DropDown_Resolution.options[value].text;
        string pattern = @"(\d+)x(\d+)";
        Match match = Regex.Match(resolution, pattern);
        if (match.Success)
        {
            int width = int.Parse(match.Groups[1].Value);
            int height = int.Parse(match.Groups[2].Value);
            Screen.SetResolution(width, height,Screen.fullScreen);
            SettingInfo.Resolution = new(width, height);
            Debug.Log($"宽度: {width}, 高度: {height}");
        }
        else
        {
            Debug.Log("输入的字符串 " + resolution + " 不匹配所需格式。");
        }
    }
    public void OnisFreeDragScreenChange(bool isOn)
    {
        // Free dragging changes the window only while the view-mode dropdown is on windowed;
        // otherwise only the flag is stored.
        if (DropDown_ViewMode.value == 1)
        {
            GameManager.instance.aspectRatioController.SetWindowResizable(isOn);
            Disp_dropDown_Resolution.ChangeInteractable(!isOn);
        }
        SettingInfo.isFreeDragScreen = isOn;
    }
    public void OnMaxFPSChange(int value)
    {
        // Indices outside 0–2 leave fpsvalue at 0.
        int fpsvalue = 0;
        switch (value)
        {
            case 0:fpsvalue = 144;break;
            case 1: fpsvalue = 60; break;
            case 2: fpsvalue = 30; break;
        }
        Application.targetFrameRate = fpsvalue;
        SettingInfo.MaxFPSIndex = value;
    }
    public void OnCloseMoneyVFX(bool isOn)
    {
        // The setting stores a close flag, so GameManager's enable flag is its inverse.
        GameManager.instance.EnableVFXMoney = !isOn;
        SettingInfo.CloseMoneyVFX = isOn;
    }
    public void OnCloseDerivativeBagVFX(bool isOn)
    {
        GameManager.instance.EnableVFXDerivativeInBag = !isOn;
        SettingInfo.CloseDerivativeBagVFX = isOn;
    }
    #endregion
    #region  音频相关

    public void OnMainVolumeChange(float value)
    {
        FMOD.Studio.VCA vca = RuntimeManager.GetVCA("vca:/Main");
        // The 0–100 slider maps linearly to a VCA volume of 0–2: 50 gives 1 and 100 gives 2.
        vca.setVolume(Mathf.Lerp(0, 2, value / 100));
        SettingInfo.MainVolume = value;
    }
    public void OnMusicVolumeChange(float value)
    {
        FMOD.Studio.VCA vca = RuntimeManager.GetVCA("vca:/Music");
        vca.setVolume(Mathf.Lerp(0, 2, value / 100));
        SettingInfo.MusicVolume = value;
    }
    public void OnSoundVolumeChange(float value)
    {
        FMOD.Studio.VCA vca = RuntimeManager.GetVCA("vca:/Sound");
        vca.setVolume(Mathf.Lerp(0, 2, value / 100));
        SettingInfo.SoundVolume = value;
    }

    /// <summary>
    /// NaughtyAttributes shows this as an inspector button that logs the three VCA volumes.
    /// </summary>
    [Button]
    public void PrintVCAs()
    {
        RuntimeManager.GetVCA("vca:/Music").getVolume(out float a);
        RuntimeManager.GetVCA("vca:/Main").getVolume(out float b);
        RuntimeManager.GetVCA("vca:/Sound").getVolume(out float c);
        Debug.Log($"Music: {a}, Main: {b}, Sound: {c}");
    }
    /// <summary>
    /// Inspector button that plays a UI click event once.
    /// </summary>
    [Button]
    public void TestSound()
    {
        RuntimeManager.PlayOneShot("event:/UI/BeginBtn_Click");
    }
    #endregion
}
