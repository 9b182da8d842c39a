/*
 * Runs once when the game scene starts and either restores a saved run or begins a new one, using
 * the chosen slot's file from SaveManager.ArchiveSavePath. A load applies the difficulty tables
 * without resetting health or land. It then broadcasts a GameLoad event carrying the path, and
 * rebuilds the screen for the saved node type. A new game records seed, difficulty and run
 * metadata, applies the difficulty with a full reset, generates the map and runs the start
 * effects. Both paths fade the covering canvas out and then deactivate this object.
 */
using System;
using System.Collections.Generic;
using Common;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

[DefaultExecutionOrder(100)] // after the managers' Start, where they add their GameLoad listeners
public class LoadGame : MonoBehaviour
{
    public CanvasGroup canvasGroup;

    // 读档时需要更新的显示
    public UI_Disp_NowPlaceMove Round_NowPlace;
    public Map_Slider MapSlider;
    public Disp_Conclusion Conclusion;
    public UI_ShowGlobalValue GlobalValShow;
    public Display_Disaster Disaster;
    public UI_Disp_TimeScale TimeScaleHandler;
    public SettingPage SettingPage;
    public GameObject Page_PredictIntroduction;

    /// <summary>
    /// Set from ArchiveSavePath at the start of HandleLoadOrNew; every load and save below uses it.
    /// </summary>
    string path;
    public void Start()
    {
        canvasGroup.alpha = 1;
        this.SettingPage.OriginSet();
        HandleLoadOrNew();
    }

    void HandleLoadOrNew()
    {
        path = SaveManager._instance.ArchiveSavePath;
        GameManager.instance.GameStartTime = Time.time;
        if (SaveManager._instance.NeedLoad)
        {
            // The counter is read from the slot on the title screen by InitLoadTimes, then
            // incremented and saved here on every resume.
            SaveManager._instance.AddLoadTimes();
            GameManager.instance.Difficulty = ES3.Load<int>("Difficulty", path);
            // The difficulty tables are applied before HandleLoad broadcasts GameLoad, so they are
            // already in place when the listeners run.
            HandleDifficulty(true);
            HandleUnlockData();
            GameManager.instance.needPredictDraw = ES3.Load<bool>("IsPredict", path);

            HandleLoad();

            GameManager.instance.ThisGameTime = ES3.Load<float>("ThisGameTime", path);
        }
        else
        {
            GameManager.instance.ThisGameTime = 0;
            SaveManager._instance.ClearLoadTimes();
            string seed = GameManager.instance.SetSeed;
            CommonFunc.initialized = false;
            // A non-empty seed string is decoded into GameFlowManager.Seed and also stored as
            // entered; an empty one sets NeedRandomSeed instead.
            if (seed != "")
            {
                GameFlowManager.instance.Seed = IntObfuscator.Decode(seed);
                ES3.Save("Seed", seed, path);
            }
            GameFlowManager.instance.NeedRandomSeed = seed == "";

            MapManager.instance.AppendNodeLog("版本号：" + Application.version);
            MapManager.instance.AppendNodeLog("难度：" + GameManager.instance.Difficulty);
            MapManager.instance.AppendNodeLog("游戏模式" + (GameManager.instance.needPredictDraw ? "预知模式" : "普通模式"));
            MapManager.instance.AppendNodeLog("游戏开始时间:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            // A later resume reads these keys: IsPredict and Difficulty are loaded at the top of
            // the NeedLoad branch.
            ES3.Save("NowLanguage", GameManager.instance.LocaleIndex, path);
            ES3.Save("IsPredict", GameManager.instance.needPredictDraw, path);
            // ---------------保存难度信息以便读档---------------
            ES3.Save("Difficulty", GameManager.instance.Difficulty, path);
            // A second copy is keyed by character, e.g. Difficulty-X for character X, next to the
            // plain Difficulty key.
            ES3.Save("Difficulty-" + DataManager.instance.nowCharacterName, GameManager.instance.Difficulty, path);
            // ---------------日志记录---------------
            ES3.Save("GameDate", DateTime.Now, path);
            ES3.Save("CharacterID", DataManager.instance.nowCharacterName, path);
            ES3.Save("Version", Application.version, path);
            // ---------------统计---------------
            HandleUnlockData();
            // Passing false resets health and initializes the lands, which a resumed game must
            // keep as they are.
            HandleDifficulty(false);
            MapManager.instance.GenerateMap();
            if (this.MapSlider != null)
            {
                this.MapSlider.SetNewGameContentPos();
            }
            HandleBeginEffect();

            // Waits 1 second, fades the canvas alpha from 1 to 0 over 1 second, and then runs
            // HandleNewGame, about 2 seconds after start.
            DOTweenModuleUI.DOFade(canvasGroup, 0, 1).SetDelay(1).OnComplete(() =>
            {
                HandleNewGame();
            });
        }
    }

    #region 读档
    void HandleLoad()
    {
        // ---------------获取类型信息---------------
        MapNodeType type = ES3.Load<MapNodeType>("LastNodeType", path);
        if (type == MapNodeType.Normal)
        {
            GameFlowManager.instance.isBoss = false;
        }
        // ---------------发送事件---------------
        Manager.GameLoad timeEvent = Manager.Events.GameLoad;
        timeEvent.path = path;
        // When true, the switch below reopens the conclusion screen with the saved income instead
        // of resuming play.
        bool isConclusion = ES3.Load<bool>("IsConclusion", timeEvent.path);
        timeEvent.isConclusion = isConclusion;
        Manager.EventManager.Broadcast(timeEvent);
        // ---------------设置地图类型---------------
        MapManager.instance.NowNodeType = type;
        // ---------------读档Map---------------
        Class_MapManagerSave map = ES3.Load<Class_MapManagerSave>("MapManager", timeEvent.path);
        long income = 0;
        if (isConclusion)
        {
            // Income is read only for a conclusion save, with 0 passed as the default; otherwise
            // it stays 0 and is never shown.
            income = CommonFunc.LoadNum("ConclusionIncome", timeEvent.path, 0);
        }
        // Normal, Debuff and Boss nodes close the map with 0, 1 and 2 respectively and may show
        // the conclusion; Chest, Shop and Event instead add one passed year and reopen their own
        // page.
        switch (type)
        {
            case MapNodeType.Normal:
                MapManager.instance.CloseMap(0, isConclusion);
                HandleConclusion(isConclusion, income);
                break;
            case MapNodeType.Chest:
                GameFlowManager.instance.AddPassedYear(1);
                MapManager.instance.BoxEventPage();
                break;
            case MapNodeType.Shop:
                GameFlowManager.instance.AddPassedYear(1);
                MapManager.instance.OpenAllShop(true);
                break;
            case MapNodeType.Debuff:
                // The disaster is set up again only when the stage was still in progress; for a
                // conclusion save, ConclusionDisplay removes it instead.
                if (!isConclusion)
                {
                    GameFlowManager.instance.hasDisaster = true;
                    MapManager.instance.AddNewNodeLog(GameFlowManager.instance.Disaster.ID);
                }
                MapManager.instance.CloseMap(1, isConclusion);
                HandleConclusion(isConclusion, income);
                break;
            case MapNodeType.Boss:
                if (!isConclusion)
                {
                    MapManager.instance.OpenBoss();
                    MapManager.instance.AddNewNodeLog(GameFlowManager.instance.Disaster.ID);
                }
                MapManager.instance.CloseMap(2, isConclusion);
                HandleConclusion(isConclusion, income);
                break;
            case MapNodeType.Event:
                GameFlowManager.instance.AddPassedYear(1);
                MapManager.instance.MapCanInteract = false;
                // The event page is rebuilt from the EventID stored in the map snapshot, and the
                // map is locked while that page is open.
                MapManager.instance.AddNewNodeLog(map.EventID);
                MapManager.instance.UpdateEventPage(DataManager.instance.GetMapEventByID(map.EventID, true));
                break;
        }
        // Uses the same 1-second delay and 1-second fade as a new game, then switches this object
        // off.
        DOTweenModuleUI.DOFade(canvasGroup, 0, 1).SetDelay(1).OnComplete(() =>
        {
            this.gameObject.SetActive(false);
        });
    }
    // ---------------处理结算---------------
    void HandleConclusion(bool isConclusion, long income)
    {
        if (!isConclusion)
            return;
        Conclusion.LoadDictionary();
        // Since the fade starts at 1 second, the conclusion appears at 1.2 seconds, while the
        // canvas is still fading out.
        DOVirtual.DelayedCall(1.2f, () =>
        {
            ConclusionDisplay(income);
        });
    }
    void ConclusionDisplay(long income)
    {
        Round_NowPlace.SetToEnd();
        Conclusion.Display(income);
        // 手动触发一下（否则进入游戏后轻易不会触发）
        this.Disaster.LoadOnConclusion();
        // 结算显示上轮KPI
        GlobalValShow.SetKPIFinish(); // 结算开启后载入游戏，修改KPI显示
        // 骰子计数器恢复
        TimeScaleHandler.LoadSetTimeLabel();
        // ---------------无灾无头---------------
        GameFlowManager.instance.isBoss = false;
        GameFlowManager.instance.RemoveDisaster();
    }

    #endregion

    #region 难度数据
    /// <summary>
    /// With isLoad true, the health and land reset is skipped; everything else is copied in both
    /// cases. Array.Copy into the existing shop, map and conclusion arrays throws if a difficulty
    /// array is longer than its target.
    /// </summary>
    public void HandleDifficulty(bool isLoad)
    {
        DifficultyDataClass data = GameManager.instance.NowDifficultyInfo;
        // ---------------读档---------------

        LandManager.instance.OriginLandIndex = new int[data.OriginLandIndex.Length];
        Array.Copy(data.OriginLandIndex, LandManager.instance.OriginLandIndex, data.OriginLandIndex.Length);
        if (!isLoad)
        {
            GameFlowManager.instance.HealthLimit = data.Health;
            GameFlowManager.instance.Health = data.Health;
            GameFlowManager.instance.UpdateHealthView();
            LandManager.instance.InitLands();
        }
        // ---------------记录读档信息---------------
        Array.Copy(data.MapTypeRate, MapManager.instance.TypeRate, data.MapTypeRate.Length);
        // ---------------新存档需要更新---------------
        Array.Copy(data.CardPackPrices, Shop_SharedItem.instance.CardPackPrice, data.CardPackPrices.Length);
        Array.Copy(data.PendantPrices, Shop_SharedItem.instance.PendantPrice, data.PendantPrices.Length);

        Shop_SharedItem.instance.HealthPrice = data.HealthPrice;
        Shop_SharedItem.instance.HealthPricePlusInterval = data.HealthPricePlusInterval;
        Shop_SharedItem.instance.RefreshPriceInterval = data.RefreshPriceInterval;

        // Clearing first stops repeated calls from appending a second copy of the multipliers.
        GameFlowManager.instance.KPIDisasterMultiplier.Clear();
        GameFlowManager.instance.KPIDisasterMultiplier.AddRange(data.KPIDisasterMultiplier);
        GameFlowManager.instance.KPIVerStageMultiplier.Clear();
        GameFlowManager.instance.KPIVerStageMultiplier.AddRange(data.KPIStageMultiplier);
        GameFlowManager.instance.HealthPunish = data.HealthPunish;
        GameFlowManager.instance.HaveHealthShield = data.HaveHealthShield;

        Array.Copy(data.BossAwardMoney, Conclusion.BossAwardMoney, data.BossAwardMoney.Length);
        Array.Copy(data.DisasterAwardMoney, Conclusion.DisasterAwardMoney, data.DisasterAwardMoney.Length);
        Array.Copy(data.NormalAwardMoney, Conclusion.NormalAwardMoney, data.NormalAwardMoney.Length);

        DataManager.instance.DisasterStageStart = data.DisasterStageStart;
        DataManager.instance.BossStageStart = data.BossStageStart;
    }
    #endregion

    #region 读取解锁信息
    public void HandleUnlockData()
    {
        DataManager.instance.HandleUnlock();
    }
    #endregion

    #region 新游戏选择难度
    public void HandleNewGame()
    {
        if (GameManager.instance.needPredictDraw)
        {
            // The introduction is shown when the key is absent or true; only a stored false goes
            // straight to the map.
            if (!ES3.KeyExists("needPredictIntroduction", SaveManager._instance.ArchiveSavePath) || ES3.Load<bool>("needPredictIntroduction", SaveManager._instance.ArchiveSavePath) == true)
            {
                Page_PredictIntroduction.SetActive(true);
            }
            else
            {
                if (this.MapSlider != null)
                {
                    this.MapSlider.NewGameShowMap();
                }
            }
        }
        else
        {
            if (this.MapSlider != null)
            {
                this.MapSlider.NewGameShowMap();
            }
        }
        this.gameObject.SetActive(false);
    }

    #endregion
    // ---------------开局效果显示---------------
    public void HandleBeginEffect()
    {
        // Entries are separated by '#', so A#B runs A and then B; an empty BeginEffect still
        // yields one empty entry. The score output is ignored.
        foreach (string str in GameManager.instance.BeginEffect.Split('#'))
        {
            EffectHandle.ExecuteResult(str, "BeginEffect", out int score);
        }
    }
}
