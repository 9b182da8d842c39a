/*
 * Types the same kind of formatted email as PlotEmail, then fills the {Frog1} and {Frog2} spots
 * one at a time with a red scrambled-text effect that reveals a localized message and then erases
 * it. FormatEmail keeps str_EmailWaitHack with both tags still in place and gives the typewriter a
 * copy with them removed. When typing finishes, Hack sets replaceTag, str_EmailHack and str_Hack
 * for each tag in turn and runs PlayEffect, which writes straight into textDisplay. After both
 * effects it enables the exit button. PlayEffect relies on those three fields being set first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class PlotEmailHack : MonoBehaviour
{
    public LocalizedString LocalStr_EmailContent;
    public TypewriterWithRichText TMPTypeWriter_Email;

    private string str_EmailContent;
    private string str_EmailWaitHack;
    private string str_Hack;

    [Header("Hack替换")]
    public TextMeshProUGUI textDisplay;
    /// <summary>
    /// The tag PlayEffect splits the email at; Hack sets it before each effect.
    /// </summary>
    private string replaceTag = "{Frog1}";
    public LocalizedString LocalStr_EmailHack1;
    public LocalizedString LocalStr_EmailHack2;

    private string str_EmailHack1;
    private string str_EmailHack2;
    private string str_EmailHack;

    public float typeSpeed = 0.1f;
    public float waitBeforeDelete = 1f;
    public float deleteSpeed = 0.05f;

    public Summary_Main Summary => PlotManager.instance.Summary_Main;

    private void OnEnable()
    {
        GetLocalization();
        FormatEmail();

        TMPTypeWriter_Email.OnFinish += BeginHack;
    }

    private void GetLocalization()
    {
        str_EmailContent = LocalStr_EmailContent.GetLocalizedString();

        str_EmailHack1 = LocalStr_EmailHack1.GetLocalizedString();
        str_EmailHack2 = LocalStr_EmailHack2.GetLocalizedString();
    }

    [Button]
    public void FormatEmail()
    {
        var _SteamID = "123";
        if (Steamworks.SteamClient.IsValid)
        {
            _SteamID = Steamworks.SteamClient.Name;
        }
        var _PassedYear = Summary.PassedYear.ToString();

        var _BeginJob = "T1" + "-" + LocalizationSettings.StringDatabase.GetLocalizedString("Job", "T1");
        var T_EndJob = Summary.JobIndex;
        var _EndJob = "T" + T_EndJob + "-" + LocalizationSettings.StringDatabase.GetLocalizedString("Job", "T" + T_EndJob);

        var _Year = (System.DateTime.Now.Year + 1019).ToString();
        var _Month = System.DateTime.Now.Month.ToString("D2");
        var _Day = System.DateTime.Now.Day.ToString("D2");

        // All placeholders except the two frog tags are filled, so those tags stay in place for
        // the hack step.
        str_EmailWaitHack = str_EmailContent.Replace("{SteamID}", _SteamID).Replace("{PassedYear}", _PassedYear)
                            .Replace("{DateYear+1019}", _Year).Replace("{BeginJob}",_BeginJob).Replace("{EndJob}",_EndJob)
                            .Replace("{DateMonth}", _Month).Replace("{DateDay}", _Day);

        TMPTypeWriter_Email.fullText = str_EmailWaitHack.Replace("{Frog1}", "").Replace("{Frog2}", "");

        TMPTypeWriter_Email.StartTyping();
    }

    #region Plots
    private void BeginHack()
    {
        StartCoroutine(Hack());
    }

    private IEnumerator Hack()
    {
        replaceTag = "{Frog1}";
        str_EmailHack = str_EmailHack1;
        // Only the other tag is removed, so {Frog1} remains as the split point and {Frog2}
        // disappears.
        str_Hack = str_EmailWaitHack.Replace("{Frog2}", "");
        yield return StartCoroutine(PlayEffect());

        yield return new WaitForSeconds(.3f);

        replaceTag = "{Frog2}";
        str_EmailHack = str_EmailHack2;
        // Starts again from the saved email, so the first message is gone; {Frog1} is dropped and
        // {Frog2} now marks the spot.
        str_Hack = str_EmailWaitHack.Replace("{Frog1}", "");
        yield return StartCoroutine(PlayEffect());

        PlotManager.instance.ActiveExitBtn();
    }

    private IEnumerator PlayEffect()
    {
        // The tag must be present in str_Hack; the text before and after it stays fixed while the
        // middle animates.
        int replaceIndex = str_Hack.IndexOf(replaceTag);
        string before = str_Hack.Substring(0, replaceIndex);
        string after = str_Hack.Substring(replaceIndex + replaceTag.Length);

        // The scramble buffer has one slot per character of the message.
        int length = str_EmailHack.Length;
        char[] displayChars = new char[length];

        // 初始化随机字符
        for (int i = 0; i < length; i++)
        {
            displayChars[i] = GetRandomChar();
        }

        float scrambleInterval = 0.03f; // 控制乱码刷新的固定间隔
        float timeSinceLastScramble = 0f; // 记录上次刷新的时间
        float scrambleTimer = 0f; // 乱码时间计时器
        int revealIndex = 0;

        // 一开始固定乱码刷新时间
        while (revealIndex < length)
        {
            // Two timers run independently: every 0.03 seconds the hidden tail is rerolled, and
            // every typeSpeed seconds one more real character appears.
            scrambleTimer += Time.deltaTime;

            // 刷新一次乱码，后续逐步揭示真实字符
            if (scrambleTimer >= scrambleInterval)
            {
                scrambleTimer = 0f; // 重置计时器

                // 刷新未揭示区域
                for (int i = revealIndex; i < length; i++)
                {
                    // Only slots not yet revealed are rerolled, so revealed characters stay put.
                    displayChars[i] = GetRandomChar();
                }
            }

            // Reveals at most one character per frame; with typeSpeed 0.1 a 20-character message
            // takes about 2 seconds.
            timeSinceLastScramble += Time.deltaTime;

            // 打字机效果逐步揭示真实字符
            if (timeSinceLastScramble >= typeSpeed)
            {
                timeSinceLastScramble = 0f;

                // 显示当前字符为真实字符
                displayChars[revealIndex] = str_EmailHack[revealIndex];
                revealIndex++;
            }

            string currentDisplay = new string(displayChars);
            // The animated block starts on a new line inside the red color tag, between the
            // untouched text on either side of the tag.
            textDisplay.text = before + "<color=#FF5353>\n" + currentDisplay + "</color>" + after;

            yield return null; // 等待下一帧更新
        }

        yield return new WaitForSeconds(waitBeforeDelete);

        // 逐字符删除并显示乱码
        int deleteIndex = length;

        // Erasing continues from the timer values left by the reveal and drops one character every
        // deleteSpeed seconds.
        while (deleteIndex > 0)
        {
            scrambleTimer += Time.deltaTime;

            // 刷新未删除部分的乱码
            if (scrambleTimer >= scrambleInterval)
            {
                scrambleTimer = 0f; // 重置计时器
                // Rerolls only slots at or past deleteIndex, which the substring below leaves out.
                for (int i = deleteIndex; i < length; i++)
                {
                    displayChars[i] = GetRandomChar();
                }
            }

            timeSinceLastScramble += Time.deltaTime;

            // 按照删除速度逐步减少字符
            if (timeSinceLastScramble >= deleteSpeed)
            {
                timeSinceLastScramble = 0f;
                deleteIndex--;
                displayChars[deleteIndex] = GetRandomChar();
            }

            // Shows the first deleteIndex characters, so the message shrinks from its end.
            string deleteDisplay = new string(displayChars, 0, deleteIndex);
            textDisplay.text = before + "<color=#FF5353>\n" + deleteDisplay + "</color>" + after;

            yield return null; // 等待下一帧更新
        }

        // Leaves an empty color tag where the message was, so only the surrounding email remains.
        textDisplay.text = before + "<color=#FF5353></color>" + after;
    }


    char GetRandomChar()
    {
        // Random.Range with int bounds excludes the upper bound, so the index always falls within
        // these 62 letters and digits.
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        return chars[Random.Range(0, chars.Length)];
    }



    #endregion
}
