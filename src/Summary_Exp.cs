/*
 * Animates the current character's experience bar at the end of a run. The level index and
 * experience are saved per character under keys built from the CharacterID. The level table comes
 * from an encrypted JSON file in StreamingAssets. Display shows the panel once and then starts
 * PlayExpRoutine. That routine fills the bar level by level, queues each reached level's unlocks
 * on Summary_Unlock, shows them and saves. CompleteAni instead recomputes the same result
 * instantly from the values saved when Display started.
 */
using DG.Tweening;
using NaughtyAttributes;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Summary_Exp : MonoBehaviour
{
    public Summary_Unlock Unlock;
    public Slider Slider_Exp;
    public TextMeshProUGUI TMP_Exp;

    /// <summary>
    /// Seconds of animation per 100 experience. For example, 250 experience at 0.4 takes 1 second.
    /// </summary>
    public float DurationVerHundred;
    public Ease ease;

    [Header("自身显示")]
    public float Duration_ShowSelf;
    public float Duration_ShowSlider;
    /// <summary>
    /// OriginIndex, OriginExp and Score are captured in Display, and CompleteAni replays the gain
    /// from them.
    /// </summary>
    private int OriginIndex;
    private int OriginExp;
    private Coroutine expRoutine;
    private int Score;
    private Sequence Seq_Self;
    private bool hasDisplay = false;
    [Header("数据存储和读取")]
    public List<Class_UnlockLevel> UnlockLevelData;
    public int index=0;
    public int nowExp = 0;




    private void Start()
    {
        Init();
    }



    private void Init()
    {
        LoadData();

    }
    #region 获取等级对应内容
    /// <summary>
    /// Queues every card and pendant ID listed for the given level index.
    /// </summary>
    public void HandleArriveLevel(int index)
    {
        foreach(var item in UnlockLevelData[index].UnlockCardID)
        {
            Unlock.AddUnlockUnit(UnlockType.Card,item);
        }
        foreach (var item in UnlockLevelData[index].UnlockPendantID)
        {
            Unlock.AddUnlockUnit(UnlockType.Pendant,item);
        }
    }
    #endregion
    #region 存储与读取
    private void LoadData()
    {
        string savePath = SaveManager._instance.ArchiveSavePath;
        // CharacterID must already be in the save; the keys read are "Unlock-" plus the ID plus
        // "-Index" or "-nowExp".
        string CharacterID=ES3.Load<string>("CharacterID", savePath);
        if (ES3.KeyExists("Unlock-"+ CharacterID + "-Index", savePath))
        {
            index = ES3.Load<int>("Unlock-" + CharacterID + "-Index", savePath);
            nowExp = ES3.Load<int>("Unlock-" + CharacterID + "-nowExp", savePath);
        }
        else
        {
            index = 0;
            nowExp = 0;
        }
        // The file name is the CharacterID followed by "Unlock.json". On a read, decrypt or parse
        // failure, the error is logged and UnlockLevelData keeps its previous contents.
        string path = Application.streamingAssetsPath + "/" + CharacterID + "Unlock.json";
        if (System.IO.File.Exists(path))
        {
            try
            {
                string encryptedJson = System.IO.File.ReadAllText(path);
                string decryptedJson = Common.CommonFunc.Decrypt(encryptedJson);
                UnlockLevelData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Class_UnlockLevel>>(decryptedJson);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("读取或转换 JSON 失败: " + ex.Message);
            }
        }
        else
        {
            Debug.LogError("指定的 JSON 文件"+path+"不存在");
        }
    }

    private void SaveData()
    {
        string savePath = SaveManager._instance.ArchiveSavePath;
        string CharacterID = ES3.Load<string>("CharacterID", savePath);
        ES3.Save<int>("Unlock-" + CharacterID + "-Index", index, savePath);
        ES3.Save<int>("Unlock-" + CharacterID + "-nowExp", nowExp, savePath);
    }
    #endregion

    #region 显示经验
    public void Display(int score)
    {
        // hasDisplay makes Display run once per instance; later calls return without effect.
        if (hasDisplay)
        {
            return;
        }
        //更新指数
        OriginIndex = index;
        OriginExp = nowExp;
        hasDisplay = true;
        Score = score;


        Seq_Self = DOTween.Sequence();
        // An index past the table means every level is complete, so the bar shows full at the last
        // level's requirement.
        if (index >= UnlockLevelData.Count)
        {
            UpdateUI(1f, UnlockLevelData[UnlockLevelData.Count - 1].NextLevelExp, UnlockLevelData[UnlockLevelData.Count - 1].NextLevelExp);
        }
        else
        {
            UpdateUI((float)nowExp / (float)UnlockLevelData[index].NextLevelExp, nowExp, UnlockLevelData[index].NextLevelExp);
        }

        Seq_Self.Append(gameObject.transform.DOScale(Vector3.one, Duration_ShowSelf).SetEase(Ease.OutBack));
        Seq_Self.Append(Slider_Exp.transform.DOScale(Vector3.one, Duration_ShowSlider).SetEase(Ease.OutSine));
        Seq_Self.OnComplete(() =>
        {
            // The experience animation starts only after both the panel and slider scale-ins
            // finish.
            expRoutine = StartCoroutine(PlayExpRoutine(score));
        });
        Seq_Self.Play();
    }


    private void UpdateUI(float sliderValue, int exp, int totalExp)
    {
        Slider_Exp.value = sliderValue;
        TMP_Exp.text = string.Format("{0}/{1}", exp, totalExp);
    }

    /// <summary>
    /// Example with requirements [100, 200], nowExp 50 and score 300. Level 0 needs 50 more, so it
    /// fills and 250 remains. Level 1 needs 200, so it fills, and because it is the last level the
    /// unlocks are shown, the index is set to 2 and the data is saved. The 50 left over is dropped.
    /// </summary>
    private IEnumerator PlayExpRoutine(int score)
    {
        int remainScore = score;
        while (remainScore > 0 && index < UnlockLevelData.Count)
        {
            int requiredExp = UnlockLevelData[index].NextLevelExp;
            // A requirement of zero or less ends the routine without showing unlocks or saving.
            if (requiredExp <= 0)
            {
                yield break;
            }

            int remainToLevelUp = requiredExp - nowExp;

            if (remainScore >= remainToLevelUp)
            {
                // 达到等级 → 完全写入
                yield return AnimateExp(nowExp, requiredExp, requiredExp); // 写满
                remainScore -= remainToLevelUp;

                HandleArriveLevel(index);
                // On the final level the index moves past the end to mark completion, and the
                // routine returns at once.
                if (index == UnlockLevelData.Count - 1)
                {
                    Unlock.Display(0.5f);
                    index++;
                    SaveData();
                    yield break;
                }

                index++;
                nowExp = 0;

                // 切换下个等级要更新UI
                UpdateUI(0f, nowExp, UnlockLevelData[index].NextLevelExp);
                continue;
            }
            else
            {
                // 不达等级，只加当前等级部分
                yield return AnimateExp(nowExp, nowExp + remainScore, requiredExp);
                // Experience is added only after its animation, so a skip during the tween leaves
                // nowExp unchanged.
                nowExp += remainScore;
                remainScore = 0;
            }
        }
        Unlock.Display(0.5f);

        SaveData();
    }


    private IEnumerator AnimateExp(int from, int to, int total)
    {
        // The tween drives an int, so the text counts in whole numbers. The coroutine waits the
        // computed duration instead of the tween. SetTarget(this) lets SkipAnimation kill it by
        // target.
        float duration = (to - from) / 100f * DurationVerHundred;
        DOTween.To(() => from, x =>
        {
            float t = (float)x / total;
            Slider_Exp.value = t;
            TMP_Exp.text = string.Format("{0}/{1}", x, total);
        }, to, duration).SetEase(ease).SetTarget(this);
        yield return new WaitForSeconds(duration);
    }

    public void SkipAnimation()
    {
        // Stops both the running tween and the routine that is driving the levels.
        DOTween.Kill(this);
        if (expRoutine != null)
        {
            StopCoroutine(expRoutine);
            expRoutine = null;
        }
    }


    [Button]
    public void Test()
    {
        // Runs Display with a fixed score of 4560.
        Display(4560);

    }
    /// <summary>
    /// Finishes instantly by replaying the gain from the level and experience saved at Display.
    /// Unlocks are cleared first so they are not queued twice.
    /// </summary>
    public void CompleteAni()
    {
        if (Seq_Self != null && Seq_Self.IsActive())
        {
            Seq_Self.Complete();
        }
        SkipAnimation();
        Unlock.Clear();
        index = OriginIndex;
        nowExp = OriginExp;
        int score = Score;
        // Mirrors PlayExpRoutine without animation, with two differences. A requirement of zero or
        // less adds the whole score and stops. The last level is not special: with the example
        // above the loop ends at index 2, nowExp 0, and the 50 left over is dropped.
        while (score > 0 && index < UnlockLevelData.Count)
        {

            int requiredExp = UnlockLevelData[index].NextLevelExp;
            if (requiredExp <= 0)
            {
                nowExp += score;
                break;
            }

            int remainToLevelUp = requiredExp - nowExp;

            if (score >= remainToLevelUp)
            {
                // 已达成等级 → 加到等级上限
                HandleArriveLevel(index);

                index++;
                score -= remainToLevelUp;
                nowExp = 0;
            }
            else
            {
                // 还没到下一等级，全部加到当前
                nowExp += score;
                score = 0;
            }
        }
        // 修正UI显示
        float t = 1f;
        // In range, the bar shows nowExp over the current requirement, and shows full when that
        // requirement is zero or less.
        int requiredExpForDisplay = 1;
        if (index < UnlockLevelData.Count)
        {
            requiredExpForDisplay = UnlockLevelData[index].NextLevelExp;
            t = (requiredExpForDisplay > 0) ? (float)nowExp / requiredExpForDisplay : 1f;
            UpdateUI(t, nowExp, requiredExpForDisplay);
        }
        else
        {
            // 如果index已经超出范围（比如最后一级已满），直接显示最后一级满值
            UpdateUI(1f, UnlockLevelData[UnlockLevelData.Count - 1].NextLevelExp, UnlockLevelData[UnlockLevelData.Count - 1].NextLevelExp);
        }
        // Shows the queued unlocks and saves, as the routine does at its end; a second save writes
        // the same values.
        Unlock.Display(0.5f);

        SaveData();
    }

    #endregion
}
