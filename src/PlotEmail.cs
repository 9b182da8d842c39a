/*
 * Builds a localized story email, fills its placeholders with player and run data, and types it
 * out, optionally followed by a run of typewriter sentences. OnEnable fetches the text, formats it
 * and starts typing, then hooks the typewriter's finish event. That event goes straight to the
 * exit button when endOpenExit is set without sentences, or to PlaySentences when needSentence is
 * on. PlaySentences reveals each sentence in turn, may glitch them away, and then enables the exit
 * button through PlotManager.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class PlotEmail : MonoBehaviour
{
    public LocalizedString LocalStr_EmailContent;
    public TypewriterWithRichText TMPTypeWriter_Email;

    private string str_EmailContent;

    /// <summary>
    /// Read from PlotManager on every access, so that manager must exist before FormatEmail runs.
    /// </summary>
    public Summary_Main Summary => PlotManager.instance.Summary_Main;

    public bool endOpenExit;

    public bool needSentence;
    [ShowIf("needSentence")]
    public List<TypewriterWithRichText> Sentences;
    [ShowIf("needSentence")]
    public Transform SentenceParent;
    [ShowIf("needSentence")]
    public float SentenceDelay;
    [ShowIf("needSentence")]
    public float WaitBeforeDelete;
    [ShowIf("needSentence")]
    public bool needDelete;

    private void OnEnable()
    {
        GetLocalization();
        FormatEmail();

        // With needSentence on, the exit opens at the end of the sentences instead, so it is not
        // hooked to the email here.
        if (endOpenExit && !needSentence)
        {
            TMPTypeWriter_Email.OnFinish += OpenExit;
        }
        if (needSentence)
        {
            // Collects every typewriter under SentenceParent, inactive ones included, in hierarchy
            // order.
            Sentences = SentenceParent.GetComponentsInChildren<TypewriterWithRichText>(true).ToList();
            TMPTypeWriter_Email.OnFinish += BeginSentences;
        }
    }

    private void GetLocalization()
    {
        str_EmailContent = LocalStr_EmailContent.GetLocalizedString();
    }

    public void OpenExit()
    {
        PlotManager.instance.ActiveExitBtn();
    }

    [Button]
    public void FormatEmail()
    {
        // This name is used when the Steam client is not valid.
        var _SteamID = "123";
        if (Steamworks.SteamClient.IsValid)
        {
            _SteamID = Steamworks.SteamClient.Name;
        }
        var _PassedYear = Summary.PassedYear.ToString();

        // Job labels join the key and its localized name from the Job table, so JobIndex 3 gives
        // "T3-" followed by that table's T3 entry.
        var _BeginJob = "T1" + "-" + LocalizationSettings.StringDatabase.GetLocalizedString("Job", "T1");
        var T_EndJob = Summary.JobIndex;
        var _EndJob = "T" + T_EndJob + "-" + LocalizationSettings.StringDatabase.GetLocalizedString("Job", "T" + T_EndJob);

        // The year is the current year plus 1019; month and day are zero-padded, so March 5 gives
        // 03 and 05.
        var _Year = (System.DateTime.Now.Year + 1019).ToString();
        var _Month = System.DateTime.Now.Month.ToString("D2");
        var _Day = System.DateTime.Now.Day.ToString("D2");

        // The {Frog1} and {Frog2} tags are simply removed here, while PlotEmailHack plays its
        // effect at those spots.
        TMPTypeWriter_Email.fullText = str_EmailContent.Replace("{SteamID}", _SteamID).Replace("{PassedYear}", _PassedYear)
                            .Replace("{DateYear+1019}",_Year).Replace("{BeginJob}",_BeginJob).Replace("{EndJob}",_EndJob)
                            .Replace("{DateMonth}",_Month).Replace("{DateDay}",_Day)
                            .Replace("{Frog1}", "").Replace("{Frog2}", "");

        TMPTypeWriter_Email.StartTyping();
    }

    #region Plots
    private void BeginSentences()
    {
        StartCoroutine(PlaySentences());
    }
    private IEnumerator PlaySentences()
    {
        // Needs at least one sentence; each later one waits SentenceDelay after the previous one
        // finishes appearing.
        yield return StartCoroutine(Sentences[0].Appear());

        for (int i = 1; i < Sentences.Count; i++)
        {
            yield return new WaitForSeconds(SentenceDelay);
            yield return StartCoroutine(Sentences[i].Appear());
        }

        if (needDelete)
        {
            yield return new WaitForSeconds(WaitBeforeDelete);
            // Later sentences begin glitching in reverse order without waiting, and only the first
            // one's glitch is awaited before the exit opens.
            for (int i = Sentences.Count - 1; i > 0; i--)
            {
                Sentences[i].GlithAndDelete();
            }
            yield return StartCoroutine(Sentences[0].PlayGlitchAndDelete());
        }
        
        OpenExit();
    }
    #endregion



}
