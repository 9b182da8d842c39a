using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class Disp_NewGameText : MonoBehaviour
{
    //文字
    public TextMeshProUGUI TMP_NewGameText1;
    public TextMeshProUGUI TMP_NewGameText2;
    public TextMeshProUGUI TMP_NewGameText3;
    /// <summary>
    /// Authored text of each line, read in OnEnable before the labels are cleared, so typing and
    /// skipping can rebuild it.
    /// </summary>
    private string Str1;
    private string Str2;
    private string Str3;

    public float typingInterval = 0.05f; // 打字间隔时间
    public float TMPInterval;
    public float MoveDuration;

    public GameObject Loading;

    /// <summary>
    /// Set by the first counted click and never cleared, so it stops every typing loop and makes
    /// later clicks do nothing.
    /// </summary>
    private bool isSkipping;
    private Coroutine typingCoroutine;

    private Sequence seq;

    /// <summary>
    /// Kept so OnFinish can set allowSceneActivation once the intro is done.
    /// </summary>
    private AsyncOperation asyncOperation;

    //教学
    public GameObject LearnTip;
    public Button Btn_NoLearn;


    private void OnEnable()
    {
        //初始化
        Str1 = TMP_NewGameText1.text;
        Str2 = TMP_NewGameText2.text;
        Str3 = TMP_NewGameText3.text;

        TMP_NewGameText1.text = "";
        TMP_NewGameText2.text = "";
        TMP_NewGameText3.text = "";

        Appear();
    }

    [Button]
    public void Appear()
    {
        Loading.SetActive(true);
        asyncOperation = SceneManager.LoadSceneAsync("Scene_Game");
        // The scene keeps loading but does not switch in until OnFinish sets this to true.
        asyncOperation.allowSceneActivation = false;

        typingCoroutine = StartCoroutine(ShowText());
    }

    private IEnumerator ShowText()
    {
        // The loading object stays visible for this first half second.
        yield return new WaitForSeconds(.5f);

        Loading.SetActive(false);

        yield return StartCoroutine(TypeText(TMP_NewGameText1, Str1));
        //等待一段时间
        yield return new WaitForSeconds(TMPInterval);
        yield return StartCoroutine(MoveText(TMP_NewGameText1));

        yield return StartCoroutine(TypeText(TMP_NewGameText2, Str2));
        yield return StartCoroutine(TypeText(TMP_NewGameText3, Str3));

        TMP_NewGameText1.color = new Color(TMP_NewGameText1.color.r, TMP_NewGameText1.color.g, TMP_NewGameText1.color.b, .5f);

        // Once all three lines are typed, OnFinish runs one second later.
        Invoke("OnFinish", 1f);
    }
    private IEnumerator TypeText(TextMeshProUGUI textMeshPro, string text)
    {
        foreach (char letter in text)
        {
            // Checked before each letter, so a skip also ends any typing loop started from
            // ShowText.
            if (isSkipping)
                break;

            textMeshPro.text += letter;
            yield return new WaitForSeconds(typingInterval);
        }
    }

    private IEnumerator MoveText(TextMeshProUGUI textMeshPro)
    {
        // The target is the current anchored position raised 100 units, so (0, -20) becomes (0,
        // 80).
        Vector3 endPos = textMeshPro.GetComponent<RectTransform>().anchoredPosition + Vector2.up * 100f;

        seq = DOTween.Sequence();
        seq.Append(textMeshPro.transform.GetComponent<RectTransform>().DOAnchorPos(endPos, MoveDuration));
        seq.Join(textMeshPro.DOFade(.5f, MoveDuration));

        yield return new WaitForSeconds(MoveDuration);
    }

    private void Update()
    {
        // 检测鼠标左键点击以跳过打字机效果
        if (Input.GetMouseButtonDown(0))
        {
            // A click counts only while the intro coroutine exists and no skip has happened yet.
            if (typingCoroutine != null && !isSkipping)
            {
                isSkipping = true;
                StopCoroutine(typingCoroutine);

                if (seq != null)
                {
                    seq.Kill();
                }

                ImmediateFinishText();
            }
        }
    }

    // 立即显示所有文本并做后续操作的方法
    private void ImmediateFinishText()
    {
        TMP_NewGameText1.text = Str1;
        TMP_NewGameText2.text = Str2;
        TMP_NewGameText3.text = Str3;
        // Sets y to 100 outright rather than 100 above the start as MoveText does, and keeps x.
        TMP_NewGameText1.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(TMP_NewGameText1.transform.GetComponent<RectTransform>().anchoredPosition.x, 100);
        TMP_NewGameText1.color = new Color(TMP_NewGameText1.color.r, TMP_NewGameText1.color.g, TMP_NewGameText1.color.b, 0.5f);

        Invoke("OnFinish", 2f);
    }

    private void OnFinish()
    {
        // The saved "Info" entry decides whether the tutorial prompt is offered.
        if(ES3.Load<ArchiveInfo>("Info",SaveManager._instance.ArchiveSavePath).NeedGuide)
        {
            LearnTip.SetActive(true);
            // While the prompt is shown, the scene activates only when Btn_NoLearn is clicked, and
            // NeedGuide is saved as false so this check skips the prompt on later runs.
            Btn_NoLearn.onClick.AddListener(() =>
            {
                asyncOperation.allowSceneActivation = true;
                // Reloads the saved entry at click time and writes the changed copy back.
                var info = ES3.Load<ArchiveInfo>("Info",SaveManager._instance.ArchiveSavePath);
                info.NeedGuide = false;
                ES3.Save<ArchiveInfo>("Info",info,SaveManager._instance.ArchiveSavePath);

            });
        }
        else
        {
            asyncOperation.allowSceneActivation = true;
        }
    }

}
