/*
 * Runs the story scenes. PlotManager is a per-scene singleton that holds the frog animator, the
 * chat UI and the face material, and the plot players read these through it. At start it loads how
 * many times the player has passed. From that count it turns on one plot GameObject, shows the
 * exit button, or leaves to the begin scene. Leaving fades a glitch post effect and shrinks a logo
 * mask, and the scene load waits for that shrink to finish. PlotPlayer types a list of sentences
 * one by one and fades the older ones. When the last sentence is done it calls
 * PlotManager.instance to show the exit button.
 */
using DG.Tweening;
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XPostProcessing;
public class PlotManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so whichever PlotManager wakes last is the one the plot players see
    /// through their expression-bodied properties.
    /// </summary>
    public static PlotManager instance;
    public Summary_Main Summary_Main;
    public Material Mat_FrogFace;
    public List<Sprite> FrogFaces;

    public Animator Animator_Frog;
    public TextMeshProUGUI TMP_Chat;
    public bool AutoNext = true;
    public Material Mat_Flower;
    public Color originColor;


    [Header("对话框控制")]
    public Plot_FrogChat Prefab_Chat;
    public Transform ParentChat;
    public Transform Chat;
    public RectTransform ChatFrame;
    public float ChatFramePadding;
    public GameObject Triangle;

    [Header("初始激活")]
    public List<GameObject> Plots;
    public int passedTimes;
    public bool isBeginScene;

    [Header("离开")]
    public GameObject ExitBtn;
    public PostProcessVolume volume;
    public Transform Mask_Logo;
    public float Duration_Leave;
    public float Delay_Logo;
    private GlitchLineBlock glitch;
    public Action OnEmailFinish;
    private void Awake()
    {
        instance = this;
        // Material assets are shared across scenes, so the flower color is restored to originColor
        // on every load.
        Mat_Flower.SetColor("_Color", originColor);
    }
    private void Start()
    {
        Init();
    }
    public void SetAutoNext(bool active)
    {
        AutoNext = active;
    }
    public void Init()
    {
        // When the key is absent, passedTimes keeps its Inspector value.
        if (ES3.KeyExists("PassedTimes", SaveManager._instance.ArchiveSavePath))
        {
            passedTimes = ES3.Load<int>("PassedTimes", SaveManager._instance.ArchiveSavePath);
        }
        // In plot scenes the plot is chosen at once. In the begin scene, Init only checks the
        // postcard threshold, and HandlePlot is left to other callers.
        if (!isBeginScene)
        {
            HandlePlot();
            return;
        }
        // Any count of 26 or more turns on Plots[1], and the achievement is unlocked only if it is
        // not already unlocked.
        if (passedTimes >= 26)//集齐全部卡片
        {
            Plots[1].SetActive(true);
            if (!AchivementManager.instance.IsAchUnlock("ACH_Postcard"))
                AchivementManager.instance.UnlockAch("ACH_Postcard", false);
        }
    }
    [Button]
    public void HandlePlot()
    {
        // In the begin scene the FrogBack key makes the frog plot play only once. The first run at
        // 30 or more passes activates Plots[0] and writes the key. Every later run, and any run
        // under 30, only shows the exit button.
        if (isBeginScene)
        {
            if(ES3.KeyExists("FrogBack", SaveManager._instance.ArchiveSavePath))//先前解锁过
            {
                ActiveExitBtn();
                return;
            }
            if (passedTimes >= 30)
            {
                Plots[0].SetActive(true);
                ES3.Save<bool>("FrogBack", true, SaveManager._instance.ArchiveSavePath);
            }
            else
                ActiveExitBtn();
            return;
        }
        // Plots are indexed by pass count minus one; for example, passedTimes 3 activates
        // Plots[2]. A count of 0, a count beyond Plots.Count, or a summary that did not pass sends
        // the player back through Exit.
        if (Summary_Main.IsPassed && passedTimes>0 && passedTimes<=Plots.Count)
        {
            Plots[passedTimes - 1].SetActive(true);
        }
        else
        {
            Exit();
        }
    }
    public void ActiveExitBtn()
    {
        ExitBtn.SetActive(true);
    }

    public void Exit()
    {
        // overrideState must be on for the volume to apply the tweened Amount. If the profile has
        // no GlitchLineBlock, only the logo shrink runs.
        if (volume.profile.TryGetSettings(out glitch))
        {
            glitch.Amount.overrideState = true;
            DOTween.To(()=> glitch.Amount.value,x=> glitch.Amount.value=x,0,Duration_Leave);
        }
        // The scene load is chained to the logo tween's completion, so it fires after Delay_Logo
        // plus Duration_Leave seconds.
        Mask_Logo.DOScale(Vector3.zero, Duration_Leave).SetDelay(Delay_Logo).OnComplete(()=>
        SceneManager.LoadScene("Scene_Begin"));
    }

    public void HandleEmailFinish()
    {
        // The null-conditional call makes this a no-op when nothing has subscribed.
        OnEmailFinish?.Invoke();
    }
}

public class PlotPlayer : MonoBehaviour
{
    public List<TypewriterWithRichText> Sentences;  // 句子UI
    public Transform SentenceParent;
    public float SentenceDelay;                // 每条句子间的等待时间
    public List<LocalizedString> AllLocalizedStr; //本地化的所有字符串
    public List<string> AllSentenceContent; //所有的字符串
    /// <summary>
    /// Set by any left click. It is cleared only after the loop's wait, so a click made while a
    /// sentence is appearing ends the following wait at once.
    /// </summary>
    private bool skipRequested = false; // 是否请求跳过
    public void Skip()
    {
        skipRequested = true;
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0)) // 鼠标左键点击跳过
        {
            Skip();
        }
    }
    public void OnEnable()
    {
        GetLocalization();
        // Children are collected in hierarchy order, including inactive ones. Text is assigned by
        // position, so AllLocalizedStr needs at least as many entries as there are typewriter
        // children.
        Sentences = SentenceParent.GetComponentsInChildren<TypewriterWithRichText>(true).ToList();
        for(int i = 0;i<Sentences.Count;i++)
        {
            Sentences[i].fullText= AllSentenceContent[i];
        }
        // Localized text is fetched again on each enable, so a language change is picked up the
        // next time the object is turned on.
        BeginSentences();
    }
    private void GetLocalization()
    {
        AllSentenceContent = new List<string>();
        foreach (LocalizedString localizedStr in AllLocalizedStr)
        {
            AllSentenceContent.Add(localizedStr.GetLocalizedString());
        }
    }

    public void OpenExit()
    {
        PlotManager.instance.ActiveExitBtn();
    }
    void BeginSentences()
    {
        StartCoroutine(PlaySentences());
    }

    /// <summary>
    /// The first sentence is followed by half a delay, and every later one by a full delay. Before
    /// each new sentence, the four before it are set to 0.3, 0.2, 0.1 and 0 alpha. For example, at
    /// i = 4 sentence 3 gets 0.3 and sentence 0 gets 0; older sentences were already set to 0 on
    /// earlier passes.
    /// </summary>
    IEnumerator PlaySentences()
    {
        yield return StartCoroutine(Sentences[0].Appear());
        yield return WaitWithSkip(SentenceDelay/2);
        for (int i = 1; i < Sentences.Count; i++)
        {
            yield return WaitWithSkip(SentenceDelay);
            skipRequested = false;
            Sentences[i - 1].SetAlpha(0.3f);
            if (i - 2 >= 0)
            {
                Sentences[i - 2].SetAlpha(0.2f);
            }
            if (i - 3 >= 0)
            {
                Sentences[i - 3].SetAlpha(0.1f);
            }
            if (i - 4 >= 0)
            {
                Sentences[i - 4].SetAlpha(0f);
            }
            yield return StartCoroutine(Sentences[i].Appear());
        }
        // Shows the exit button only after the last sentence has finished appearing.
        OpenExit();



    }
    /// <summary>
    /// Counts deltaTime frame by frame and ends early once a skip is requested. A duration of zero
    /// or less ends without yielding a frame.
    /// </summary>
    IEnumerator WaitWithSkip(float duration)
    {
        float timer = 0f;
        while (timer < duration)
        {
            if (skipRequested) yield break; // 如果跳过被触发，立即退出协程
            timer += Time.deltaTime;
            yield return null;
        }
    }


}
