/*
 * Ends an endless run in the save file. It marks the saved flow as passed if it is endless,
 * appends an end timestamp to the node log and increments the stored pass count, which starts from
 * 0 when absent. It then sends the final analytics, unloads the sprites loaded under the
 * "HandleGameEnd" label and activates the end animation.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_Btn_EndEndless : MonoBehaviour
{
    public GameObject GameEndAni;
    public void OnClick()
    {
        Debug.Log("无尽存档结算！");
        string archivePath = SaveManager._instance.ArchiveSavePath;
        //标记为通关
        Class_GameFlowManagerSave gameFlowManagerSave = ES3.Load<Class_GameFlowManagerSave>(nameof(GameFlowManager), archivePath);
        // IsPassed is set only for endless saves, but the flow entry is written back in either
        // case.
        if (gameFlowManagerSave.isEndlessMode)
        {
            gameFlowManagerSave.IsPassed = true;
        }

        //保存
        ES3.Save(nameof(GameFlowManager), gameFlowManagerSave, archivePath);


        //游戏存档日志添加结算时间
        string gameNodLog = ES3.Load<string>("GameNodeLog", archivePath);
        gameNodLog += "游戏结束时间:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        //游戏通关次数
        int passedTimes = 0;
        ES3.Save<string>("GameNodeLog", gameNodLog, archivePath);

        //通关次数++
        if (ES3.KeyExists("PassedTimes", archivePath))
        {
            passedTimes = ES3.Load<int>("PassedTimes", archivePath);

        }
        passedTimes++;
        ES3.Save<int>("PassedTimes", passedTimes, archivePath);

        //游戏数据收尾上传
        AnalyticsIntergration.instance.HandleGameData(true);
        //卸载动态加载
        AddressableAssetManager.instance.UnloadSprites("HandleGameEnd");

        GameEndAni.SetActive(true);
    }
}
