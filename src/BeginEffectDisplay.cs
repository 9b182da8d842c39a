/*
 * Builds and runs the start-effect selection page. Start loads localized UI strings, then Init
 * reads the encrypted effect template from StreamingAssets and the player's saved list from the
 * archive. It merges the two by ID, localizes the result and spawns one BeginEffect card per
 * entry. Only one effect can be chosen at a time. ChooseEffect and Cancle keep NowChooseID and
 * NowChooseEffect in step, and UpdateView mirrors the choice into GameManager and saves.
 * ScreenMove slides the page in or out and holds CanInteract false while the tween runs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using NaughtyAttributes;
using UnityEngine.Localization.Settings;
using Newtonsoft.Json;
using System;
using System.IO;
using Common;
using UnityEngine.UI;
using UnityEngine.Localization.Tables;
using DG.Tweening;


public class BeginEffectDisplay : MonoBehaviour
{
    [Header("开局效果外部显示")]
    public TextMeshProUGUI TMP_OutsideShow;
    /// <summary>
    /// Filled in Start from the "UI" localization table, not from the inspector.
    /// </summary>
    [ReadOnly] public string Str_OutsideShowEnable;
    [ReadOnly] public string Str_OutsideShowDisable;
    public Color Color_HasEffect;
    public Color Color_NoEffect;

    [Header("数据相关")]
    public BeginEffect Prefab_BeginEffect;
    public Transform Parent_BeginEffect;//BeginEffect父节点
    public List<Class_BeginEffect> NowBeginEffectData;
    public List<Class_BeginEffect> JsonBeginEffectData;
    public string BeginEffectDataJsonName;

    [Header("当前效果")]
    public TextMeshProUGUI TMP_NowEffect;
    public GameObject Btn_Cancel;
    [ReadOnly] public BeginEffect NowChooseEffect;
    [ReadOnly] public string NowChooseID;
    /// <summary>
    /// Template containing "{0}" that each locked star-unlock card fills with its StarCount.
    /// </summary>
    [ReadOnly] public string str_UnlockByStar;
    [ReadOnly] public string str_None;
    /// <summary>
    /// Cards ignore clicks while this is false. It starts false and becomes true only when a
    /// ScreenMove sequence completes.
    /// </summary>
    public bool CanInteract = false;
    #region 显示相关

    [Header("显示相关")]
    public CameraManualRender BagEffectCamera;
    public GameObject BagEffectCanvas;
    public GameObject BagEffectPage;
    [Header("屏幕动画")]
    public RectTransform Rect_Screen;
    public float ScreenInY;
    public float ScreenOutY;
    public Transform Exit;
    public float ExitInX;
    public float ExitOutY;
    public Vector3 ExitScaleIn;
    public Vector3 ExitScaleOut;
    public Image BlackBG;
    public float Duration = 0.5f;
    #endregion

    #region 基础
    /// <summary>
    /// The currently running slide tween, kept so a new ScreenMove can kill it first.
    /// </summary>
    Sequence seq;
    private string _BeginEffectFilePath
    {
        get
        {
            // For example, a BeginEffectDataJsonName of "Effects" gives the path
            // streamingAssetsPath + "/Effects.json".
            return Application.streamingAssetsPath + "/" + BeginEffectDataJsonName + ".json";
        }
    }

    private void Start()
    {
        // These strings are fetched before Init because the cards created in Init read
        // str_UnlockByStar, and UpdateView reads str_None and the outside-show texts.
        str_UnlockByStar = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "UnlockByStar");
        str_None = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "None");
        Str_OutsideShowEnable = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "EnableBeginEffect");
        Str_OutsideShowDisable = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "DisableBeginEffect");
        Init();
    }

    private void GetLocalization()
    {
        foreach (var data in NowBeginEffectData)
        {
            // Descriptions come from the "BeginEffect" table keyed by effect ID. For conditions,
            // "-Unlock" is appended to the ID; for example, ID "A1" reads "A1-Unlock".
            data.EffectDescription = LocalizationSettings.StringDatabase.GetLocalizedString("BeginEffect", data.ID);
            if (!data.UnlockByStar)
            {
                // Only non-star effects get a localized condition. For star effects, the JSON
                // value copied in SetBeginEffectData is left in place.
                data.UnlockCondition = LocalizationSettings.StringDatabase.GetLocalizedString("BeginEffect", data.ID + "-Unlock");
            }
        }
    }
    void Init()
    {
        // The order matters. Merging needs both the template and the save, localization needs the
        // merged list, and the cards need the localized descriptions. UpdateView then runs last,
        // once DisplayBeginEffect may have restored the saved choice.
        LoadBeginEffectJson();
        Load();
        SetBeginEffectData();
        GetLocalization();
        DisplayBeginEffect();
        UpdateView();
    }

    public void SetBeginEffectData()
    {
        //新增的BeginEffect
        foreach (var data in JsonBeginEffectData)
        {
            // An ID found in both lists keeps the saved record, including its unlock state. Only a
            // still-locked record takes the template's UnlockCondition and StarCount. EffectString
            // is always refreshed from the template.
            if (NowBeginEffectData.Exists(x => x.ID == data.ID))
            {
                Class_BeginEffect effectData = NowBeginEffectData.Find(x => x.ID == data.ID);
                if (!effectData.isUnLocked)
                {
                    effectData.UnlockCondition = data.UnlockCondition;
                    effectData.StarCount = data.StarCount;
                }
                effectData.EffectString = data.EffectString;
            }
            else
            {
                // IDs only in the template are appended as new entries.
                NowBeginEffectData.Add(data);
            }
        }
        //去除移除的BeginEffect
        for (int i = NowBeginEffectData.Count - 1; i >= 0; i--)
        {
            if (!JsonBeginEffectData.Exists(x => x.ID == NowBeginEffectData[i].ID))
            {
                NowBeginEffectData.RemoveAt(i);
            }
        }
        // Saves the merged result straight away, so the next Load starts from it.
        Save();
    }
    public void LoadBeginEffectJson()
    {

        if (File.Exists(_BeginEffectFilePath))
        {
            try
            {
                string json_EncryptString = File.ReadAllText(_BeginEffectFilePath);
                // The file holds encrypted text. It is decrypted with CommonFunc.Decrypt before
                // JSON parsing.
                string jsonString = CommonFunc.Decrypt(json_EncryptString);
                JsonBeginEffectData = JsonConvert.DeserializeObject<List<Class_BeginEffect>>(jsonString);
            }
            catch (Exception ex)
            {
                // On any read, decrypt or parse error, only a log is written and
                // JsonBeginEffectData keeps whatever value it had before.
                Debug.LogError("读取或转换 JSON 失败: " + ex.Message);
            }
        }
        else
        {
            Debug.LogError("指定的 JSON 文件不存在");
        }
    }
    #endregion


    #region 存档相关
    [Button]
    public void Save()
    {
        // The chosen ID and the effect list are always written together, under two keys in the
        // same archive file.
        ES3.Save(key: "BeginEffect-NowChooseID", NowChooseID, SaveManager._instance.ArchiveSavePath);
        ES3.Save(key: "BeginEffect", NowBeginEffectData, SaveManager._instance.ArchiveSavePath);
    }

    public void Load()
    {
        // Only the "BeginEffect" key is tested, but both keys are loaded on the assumption that
        // Save wrote them as a pair.
        if (ES3.KeyExists("BeginEffect", SaveManager._instance.ArchiveSavePath))
        {
            NowBeginEffectData = ES3.Load<List<Class_BeginEffect>>("BeginEffect", SaveManager._instance.ArchiveSavePath);
            NowChooseID = ES3.Load<string>("BeginEffect-NowChooseID", SaveManager._instance.ArchiveSavePath);
            Debug.Log("【Skin】成功读取开局效果数据");
        }
        else
        {
            Debug.Log("【Skin】初始化开局效果数据");
            // On a first run, the list starts empty and SetBeginEffectData fills it entirely from
            // the template.
            NowBeginEffectData = new List<Class_BeginEffect>();
            NowChooseID = "";
        }

    }
    #endregion

    private void DisplayBeginEffect()
    {
        // This is a placeholder until UpdateView sets the final text and color at the end of Init.
        TMP_OutsideShow.text = Str_OutsideShowDisable;
        foreach (var data in NowBeginEffectData)
        {
            var GO = Instantiate(Prefab_BeginEffect, Parent_BeginEffect);
            GO.SetData(data, this);
            // Each card GameObject is named after its effect ID.
            GO.gameObject.name = data.ID;
            if (data.ID == NowChooseID)
            {
                // Restores the saved choice through the normal toggle, so ChooseEffect sets
                // NowChooseEffect. If the saved ID matches no card, NowChooseEffect stays null and
                // UpdateView treats that as no effect.
                GO.ToggleChosen(true);
            }
        }
    }

    #region 界面相关
    public void ChangePageActive(bool isActive)
    {
        if (isActive)
        {
            // The page is activated before sliding in. When hiding, deactivation waits for
            // ScreenMove's OnComplete so the slide-out stays visible.
            BagEffectCanvas.SetActive(true);
            BagEffectPage.SetActive(true);
        }
        if (isActive)
        {
            UpdateCamera();
        }
        ScreenMove(isActive);
    }

    public void UpdateCamera()
    {
        // RenderOnce is called only while the camera is active in the hierarchy, so calls made
        // while the page is hidden do nothing.
        if (BagEffectCamera.gameObject.activeInHierarchy)
        {
            BagEffectCamera.RenderOnce();
        }
    }
    public void ScreenMove(bool isIn)
    {
        if (seq != null && seq.IsActive())
        {
            // Stops a slide still in progress so two tweens do not drive the same RectTransform
            // and fade at once.
            seq.Kill(); // 结束当前正在执行的次DOTween 动画
        }
        seq = DOTween.Sequence();
        // Join runs the slide and the fade in parallel over Duration. Sliding in moves to
        // ScreenInY and fades the background to 0.9 alpha; sliding out moves to ScreenOutY and
        // fades to 0.
        seq
            .Join(Rect_Screen.DOAnchorPosY(isIn ? ScreenInY : ScreenOutY, Duration).SetEase(Ease.OutBack))
            .Join(BlackBG.DOFade(isIn ? 0.9f : 0f, Duration))
            .OnStart(() => { CanInteract = false; })
            .OnComplete(() =>
            {
                // Interaction is turned back on after a slide-out too. In that case the canvas and
                // page are also deactivated.
                CanInteract = true;
                if (!isIn)
                {
                    BagEffectCanvas.SetActive(false);
                    BagEffectPage.SetActive(false);
                }
            })
            .Play();
    }
    #endregion

    //1、用字符串记录当前选择效果
    //2、若无记录则用传参记录
    public void ChooseEffect(string ID, bool isChoose, BeginEffect beginEffect)
    {
        // Choosing always clears the previous card's check mark first. For example, if A is chosen
        // and the player picks B, A is unchecked and NowChooseID becomes B's ID.
        if (isChoose)
        {
            if (NowChooseEffect != null)
            {
                NowChooseEffect.isChosen = false;
                NowChooseEffect.UpdateChosenDisplay();
            }
        }
        // A deselect only clears the state when it comes from the currently recorded ID; a
        // deselect for any other ID leaves the choice as it is.
        if (!isChoose && ID == NowChooseID)
        {
            NowChooseID = "";
            NowChooseEffect = null;
        }
        else if (isChoose)
        {
            NowChooseEffect = beginEffect;
            NowChooseID = ID;
        }

        UpdateView();
    }

    /// <summary>
    ///  /*状态显示*/
    /// </summary>
    private void UpdateView()
    {
        // The choice counts as empty if either the ID or the card reference is missing, which
        // covers a saved ID with no matching card.
        bool hasNoEffect = NowChooseID == "" || NowChooseEffect == null;//判断没有效果
        Btn_Cancel.SetActive(!hasNoEffect);
        /*当前效果说明*/
        TMP_NowEffect.text = hasNoEffect ? str_None : NowChooseEffect.EffectData.EffectDescription;

        /*标签显示：有无开局效果*/
        GameManager.instance.BeginEffect = hasNoEffect ? "" : NowChooseEffect.EffectData.EffectString;
        // GameManager receives both the effect's EffectString and its ID, or two empty strings
        // when there is no choice.
        GameManager.instance.BeginEffectID = hasNoEffect ? "" : NowChooseID;

        TMP_OutsideShow.text = hasNoEffect ? Str_OutsideShowDisable : Str_OutsideShowEnable;
        TMP_OutsideShow.color = hasNoEffect ? Color_NoEffect : Color_HasEffect;

        // Every view refresh writes the archive, including each toggle during startup.
        Save();/*存档改动*/
    }

    public void Cancle()
    {
        // NowChooseEffect is dereferenced here, so a current choice is required. UpdateView shows
        // Btn_Cancel only in that state.
        NowChooseEffect.isChosen = false;
        NowChooseEffect.UpdateChosenDisplay();
        NowChooseID = "";
        NowChooseEffect = null;
        UpdateView();
        UpdateCamera();
    }
}
