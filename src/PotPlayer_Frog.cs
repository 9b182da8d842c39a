/*
 * Plays a list of FrogChatData lines as a conversation each time the object is enabled. For each
 * line it opens the shared chat frame, plays or crossfades the frog's animator state, and swaps
 * the face texture on the shared material. If the line has text, it spawns a Plot_FrogChat bubble
 * that types it and dims the older bubbles. It then waits a timed stay in auto mode, or for a
 * click in manual mode. Update turns left clicks into skip or continue signals. The flags isTyping
 * and isWaitingForNext tell it which one applies. After the last line the frame closes and
 * PlotManager shows the exit button.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using NaughtyAttributes;
using DG.Tweening;
using System;
using UnityEngine.Events;

public class PotPlayer_Frog : MonoBehaviour
{
    public List<FrogChatData> chatDatas;
    public List<Plot_FrogChat> NowChats;
    /// <summary>
    /// These properties query PlotManager.instance on every access, so they follow whichever
    /// manager is current.
    /// </summary>
    public Plot_FrogChat Prefab_Chat => PlotManager.instance.Prefab_Chat;
    public Transform ParentChat => PlotManager.instance.ParentChat;
    public Animator Animator_Frog => PlotManager.instance.Animator_Frog;
    public TextMeshProUGUI TMP_Chat => PlotManager.instance.TMP_Chat;
    public bool AutoNext => PlotManager.instance.AutoNext;
    public Material Mat_FrogFace => PlotManager.instance.Mat_FrogFace;

    public List<Sprite> FrogFaces => PlotManager.instance.FrogFaces;

    //缓冲
    private bool isTyping = false; // 是否正在打字
    /// <summary>
    /// In manual mode only a click in Update clears this flag. In auto mode it is set during the
    /// timed stay, but Update's branch requires AutoNext to be off, so clicks there are handled in
    /// ShowChatText.
    /// </summary>
    private bool isWaitingForNext = false; // 是否等待下一句触发
    private Coroutine currentTypingCoroutine = null; // 当前打字Coroutine
    public float typeSpeed = 0.05f;
    private int currentIndex = 0; // 当前句子的索引
    private bool skipRequested = false; // 是否请求跳过
    /// <summary>
    /// True when the previous auto stay ended early, either from a click or from AutoNext being
    /// switched off. It selects the faster 0.1 second crossfade.
    /// </summary>
    private bool lastIsSkip = false;

    public Transform TestTransform;


    [Header("对话框控制")]
    public float Duration_Show;
    public float Duraiton_Close;

    private Tweener tweener;

    private void OnEnable()
    {
        // Recreated on each enable so the dimming counts only bubbles spawned in this run.
        NowChats = new List<Plot_FrogChat>();
        SafeCoroutine.StartSafe(this, Display());
    }
    private void Update()
    {
        if (Input.GetMouseButtonDown(0)) // 鼠标左键点击跳过
        {
            // Only this component reads skipRequested. The bubble being typed sees the same click
            // through its own Update and finishes its text.
            if (isTyping)
            {
                skipRequested = true; // 请求跳过当前句子的打字
            }
            else if (isWaitingForNext && !AutoNext) // 如果在等待下一句触发
            {
                isWaitingForNext = false; // 解除等待
                Triangle.SetActive(false); // 隐藏下一句触发三角形
            }
        }
        // 动画控制
        if (Animator_Frog == null) return;

        var stateInfo = Animator_Frog.GetCurrentAnimatorStateInfo(0);
    }
    /// <summary>
    /// Each line runs to completion, including its stay, before currentIndex advances. The loop
    /// therefore plays lines strictly in list order.
    /// </summary>
    IEnumerator Display()
    {
        yield return null;
        currentIndex = 0; // 从第一句开始

        while (currentIndex < chatDatas.Count)
        {
            yield return ShowChatText(currentIndex);

            // 如果开启手动模式，等待点击下一步
            if (!AutoNext)
            {
                Triangle.SetActive(true); // 显示三角提示
                isWaitingForNext = true;

                // 等待点击触发
                yield return new WaitUntil(() => !isWaitingForNext);
            }

            // 播放下一句
            currentIndex++;
        }

        // 所有内容播放完毕
        CloseChat();
        OpenExit();
    }


    IEnumerator ShowChatText(int index)
    {
        // Called for every line. An already open frame is simply tweened toward full scale again.
        ShowChat(); // 显示对话框

        // 读取配置
        string content = chatDatas[index].GetContent();
        string aniName = chatDatas[index].aniName;
        int frogFace = chatDatas[index].frogFace;

        // 动画播放逻辑
        if (!string.IsNullOrEmpty(aniName))
        {
            // The first line restarts its state from normalized time 0. Later lines blend over 0.2
            // seconds, or over 0.1 seconds when the previous stay was cut short. An empty aniName
            // leaves the current state playing.
            if (index == 0)
            {
                Animator_Frog.Play(aniName, 0, 0);
            }
            else if (index > 0 && !lastIsSkip)
            {
                Animator_Frog.CrossFade(aniName, 0.2f, 0);
            }
            else
            {
                Animator_Frog.CrossFade(aniName, 0.1f, 0);
            }
        }

        // 替换表情图集
        Mat_FrogFace.SetTexture("_MainTex", FrogFaces[frogFace].texture);

        // 打字效果逻辑
        TMP_Chat.text = "";
        isTyping = true;
        skipRequested = false; // 重置跳过请求
        // A line with empty text spawns no bubble and goes straight to its stay, so it can change
        // only the animation and face.
        if (content != "")
        {
            Plot_FrogChat chat = Instantiate(Prefab_Chat, ParentChat);
            NowChats.Add(chat);
            int num = NowChats.Count;
            // With 4 bubbles, bubble 2 gets 0.5, bubble 1 gets 0.3 and bubble 0 gets 0. Bubbles
            // older than that were already set to 0 on earlier lines.
            if (num - 2 >= 0)
            {
                NowChats[num - 2].SetAlpha(0.5f);
            }
            if (num - 3 >= 0)
            {
                NowChats[num - 3].SetAlpha(0.3f);
            }
            if (num - 4 >= 0)
            {
                NowChats[num - 4].SetAlpha(0f);
            }
            yield return StartCoroutine(chat.ShowChatText(content, typeSpeed));

        }
        isTyping = false;

        // 处理自动播放的行为
        float wait = chatDatas[index].waitToNext;
        if (AutoNext && wait > 0)
        {
            isWaitingForNext = true;
            float timer = 0f;
            while (timer < wait)
            {
                // GetMouseButtonDown is true only in the frame of the press, so the check runs
                // every frame of the wait.
                if (!AutoNext || Input.GetMouseButtonDown(0)) // 用户点击取消等待
                {
                    lastIsSkip = true;
                    break;
                }
                // Reset on every frame that continues waiting, so lastIsSkip ends true only when
                // the loop broke early.
                lastIsSkip = false;
                timer += Time.deltaTime;
                yield return null;
            }
            isWaitingForNext = false;
        }
    }

    public void OpenExit()
    {
        PlotManager.instance.ActiveExitBtn ();
    }

    private List<string> ParseRichText(string input)
    {
        List<string> parts = new List<string>();
        int i = 0;

        while (i < input.Length)
        {
            if (input[i] == '<') // 找到标记起始
            {
                int closingIndex = input.IndexOf('>', i);
                if (closingIndex != -1)
                {
                    string richTextTag = input.Substring(i, closingIndex - i + 1);
                    parts.Add(richTextTag);
                    i = closingIndex + 1;
                }
                else
                {
                    parts.Add(input[i].ToString());
                    i++;
                }
            }
            else
            {
                parts.Add(input[i].ToString());
                i++;
            }
        }

        return parts;
    }




    #region 对话框的显示和关闭
    public Transform Chat => PlotManager.instance.Chat;
    public RectTransform ChatFrame => PlotManager.instance.ChatFrame;
    public float ChatFramePadding => PlotManager.instance.ChatFramePadding;
    public GameObject Triangle => PlotManager.instance.Triangle;
    public void ShowChat()
    {
        // The running scale tween is killed so that opening and closing never tween Chat's scale
        // at the same time.
        if (tweener != null && tweener.IsActive() && tweener.IsPlaying())
        {
            tweener.Kill();
        }
        tweener = Chat.DOScale(Vector3.one, Duration_Show).SetEase(Ease.OutBack);
    }

    public void CloseChat()
    {
        if (tweener != null && tweener.IsActive() && tweener.IsPlaying())
        {
            tweener.Kill();
        }
        // OutSine settles the frame at zero scale without the overshoot used when opening.
        tweener = Chat.DOScale(Vector3.zero, Duraiton_Close).SetEase(Ease.OutSine);
    }
    #endregion
}
