/*
 * Keeps one persistent GameManager that holds session and player settings, loads the encrypted
 * difficulty table, tracks the saved star count and relays locale changes. Awake claims the static
 * instance, survives scene loads and reads the difficulty list, which NowDifficultyInfo and
 * GetDifficultyLocalization then read and which both expect to be filled. A locale change updates
 * LocaleIndex, broadcasts a LocalizationChange event and refreshes the difficulty descriptions.
 * Star changes go through ChangeStarCount or TrySubStarCount, which fire OnStarChange and write
 * the count with ES3 under the same key and archive path that LoadPlayInfo reads.
 */
using DG.Tweening;
using FMODUnity;
using NaughtyAttributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime;
using System.Threading;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;//用于单例模式：确保游戏中只有一个 GameManager 实例

    public AspectRatioController aspectRatioController;
    public TextMeshProUGUI versionText;

    public bool needPrintNameONGUI;
    public bool needEditorCheat;
    public bool needTestGermen;

    public int DerivativeMaxPlayNum = 5;

    #region 游戏数据
    [Header("游戏数据")]
    public int CharacterIndex = 0;//玩家图片索引
    public int Difficulty = 0;//游戏难度
    public string SetSeed;
    public float GameStartTime = 0;
    public float ThisGameTime = 0;

    /// <summary>
    /// Play time so far: time saved from earlier sessions plus the time since GameStartTime; e.g.
    /// ThisGameTime 120, GameStartTime 30 and Time.time 90 give 180 seconds.
    /// </summary>
    public float PassedTime
    {
        get { return ThisGameTime + Time.time - GameStartTime; }
    }

    public string[] GenreStr;
    #endregion

    #region 玩家数据

    [Header("玩家数据")]
    public int StarCount = 0;

    /// <summary>
    /// Sets the flag and marks the bag view dirty so it redraws; the null check covers scenes
    /// without a BagManager.
    /// </summary>
    public void ChangeExplosionChanceDisplay(bool isOn)
    {
        isExplosionChanceDisplay = isOn;
        if(BagManager.Instance != null)
        {
            BagManager.Instance.SetUpdateViewDirty();
        }
    }

    //===========================================================================================下面是新数据
    public string BagSkinName;//背包皮肤
    public string BeginEffect;//初始有的被动效果
    public string BeginEffectID;//初始有的被动效果ID

    #endregion

    #region 设置相关
    [Header("设置相关")]
    public bool isDrawDependOnSeed;//抽牌相关是否依赖种子
    public bool isExplosionChanceDisplay;
    public bool needPredictDraw;//是否能预测抽牌次数
    public bool isDerivativeCombo;
    public bool EnableVFXMoney;
    public bool EnableVFXDerivativeInBag;
    public bool CloseVFXDerivativeSub;
    public bool NeedUnlockProcess;
    #endregion

    #region 国际化相关
    public int LocaleIndex = 0;
    #endregion

    #region 难度相关
    public string DifficultyName;
    public List<DifficultyDataClass> DifficultyList;
    #endregion

    public Action OnStarChange;

    #region BGM控制器

    public BGMManager BGMController;

    #endregion

    private void Awake()//在对象创建时运行
    {
        //检测是否已有其他 GameManager，则销毁新的
        if (instance != null && instance != this)
        {
            // A second copy destroys itself and returns before the lookup build and the singleton
            // assignment, so only the first instance initializes.
            Destroy(gameObject);
            return;
        }

        Common.CommonFunc.BuildChineseLookup();

        instance = this;

        DontDestroyOnLoad(gameObject);//告诉 Unity：即使加载新场景，也不要销毁这个 GameObject

        // The version label gets an extra suffix when needPrintNameONGUI is set.
        string text = "v" + Application.version;
        if (needPrintNameONGUI) text += "  内测版本";
        versionText.text = text;

        LoadDifficultyJson();//加载难度表
    }

    private void Start()
    {
        // Only when this flag is set, the thread culture becomes es-ES, which changes
        // culture-sensitive number and date formatting on the main thread.
        if (needTestGermen)
        {
            // 强制改为西班牙语
            System.Threading.Thread.CurrentThread.CurrentCulture =
                new System.Globalization.CultureInfo("es-ES");
        }
    }

    // 当事件被订阅时
    private void OnEnable()
    {
        // Paired with the removal in OnDisable so a disabled or destroyed manager gets no locale
        // callbacks.
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged += OnLanguageChanged;
    }

    // 当事件被取消订阅时
    private void OnDisable()
    {
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged -= OnLanguageChanged;
    }

    private void OnLanguageChanged(UnityEngine.Localization.Locale newLocale)
    {
        // Matches the locale's display name exactly; any other locale leaves LocaleIndex at its
        // previous value, yet the broadcast and description refresh still run.
        if (newLocale.name == "Chinese (Simplified) (zh-CN)")
        {
            LocaleIndex = 0;
        }
        else if (newLocale.name == "English (en)")
        {
            LocaleIndex = 1;
        }
        else if (newLocale.name == "Japanese (ja)")
        {
            LocaleIndex = 2;
        }

        Manager.LocalizationChange evt = Manager.Events.LocalizationChange;
        evt.LocaleIndex = LocaleIndex;
        Manager.EventManager.Broadcast(evt);
        GetDifficultyLocalization();
    }

    public string GetLocaleString(int index)
    {
        // Index 2 has no case here, so it returns an empty string like any other unknown index.
        switch (index)
        {
            case 0:
                return "简体中文";
            case 1:
                return "English";
            default:
                return "";
        }
    }

    public DifficultyDataClass NowDifficultyInfo
    {
        // Indexes the loaded list by Difficulty, so Difficulty must be within 0 to Count - 1 and
        // the load in Awake must have succeeded.
        get { return DifficultyList[Difficulty]; }
    }

    private string _DifficultyFilePath
    {
        get
        {
            // Builds StreamingAssets/<DifficultyName>.json; a name X gives streamingAssetsPath +
            // "/X.json".
            return Application.streamingAssetsPath + "/" + DifficultyName + ".json";
        }
    }

    private void LoadDifficultyJson()
    {
        if (System.IO.File.Exists(_DifficultyFilePath))
        {
            try
            {
                // 读取并解密 JSON 文件
                string decryptedJson = Common.CommonFunc.Decrypt(File.ReadAllText(_DifficultyFilePath));

                // 将 JSON 转换为难度数据列表
                DifficultyList = JsonConvert.DeserializeObject<List<DifficultyDataClass>>(decryptedJson);
            }
            catch (Exception ex)
            {
                Debug.LogError("读取或转换 JSON 失败: " + ex.Message);
            }
        }
        else
        {
            Debug.LogError("指定的 JSON 文件不存在");
        }
    }

    public void GetDifficultyLocalization()
    {
        // Replaces each entry's Description with the string stored under its ID in the
        // "Difficulty" table for the current locale; it runs on every locale change.
        foreach (var item in DifficultyList)
        {
            item.Description = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString(
            "Difficulty",
            item.ID
            );
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.U))
        {
            // Debug aid: pressing U logs the current screen resolution through the legacy Input
            // API.
            Debug.Log(string.Format("[分辨率]当前分辨率{0}-{1}", UnityEngine.Screen.width, UnityEngine.Screen.height));
        }
    }

    #region 记录玩家数据

    /// <summary>
    /// 加载数据
    /// </summary>
    public void LoadPlayInfo()
    {
        // A missing key is written as 0, so the key exists in the archive after the first load.
        if (ES3.KeyExists("StarCount", SaveManager._instance.ArchiveSavePath))
        {
            StarCount = ES3.Load<int>("StarCount", SaveManager._instance.ArchiveSavePath);
        }
        else
        {
            StarCount = 0;
            ES3.Save<int>("StarCount", StarCount, SaveManager._instance.ArchiveSavePath);
        }
    }

    /// <summary>
    /// 改变星星数量
    /// </summary>
    /// <param name="changeVal"></param>
    public void ChangeStarCount(int changeVal)
    {
        // No range check here; TrySubStarCount is the path that refuses to go below zero.
        StarCount += changeVal;

        // Listeners are notified before the save, so they see the new count even if the write
        // fails.
        OnStarChange?.Invoke();

        ES3.Save<int>("StarCount", StarCount, SaveManager._instance.ArchiveSavePath);
    }

    public bool TrySubStarCount(int subVal)
    {
        // Subtracts only when enough stars exist: with 5 stars, 3 leaves 2 and returns true, while
        // 7 logs a warning, changes nothing and returns false.
        if (StarCount >= subVal)
        {
            StarCount -= subVal;

            OnStarChange?.Invoke();
            
            ES3.Save<int>("StarCount", StarCount, SaveManager._instance.ArchiveSavePath);
            return true;
        }
        else
        {
            Debug.LogWarning(string.Format("【星星】不足{0}，无法扣除{1}", StarCount, subVal));
            return false;
        }
        
    }

    #endregion

    #region BGM相关

    /// <summary>
    /// 改变BGM
    /// </summary>
    /// <param name="bgm"></param>
    public void ChangeBGM(EventReference bgm)
    {
        // Every BGM change goes to BGMController with a fixed second argument of 2f.
        BGMController.ChangeBGM(bgm, 2f);
    }

    #endregion
}
