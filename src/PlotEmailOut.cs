/*
 * Plays a run of typewriter sentences after a PlotEmail finishes typing, fading older sentences as
 * new ones appear, then enables the exit button. OnEnable subscribes EmailOut to the email's
 * finish event and gathers the sentences under SentenceParent, inactive ones included.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using System.Linq;

public class PlotEmailOut : MonoBehaviour
{
    public Animator Animator_Email;
    public PlotEmail Email;

    public List<TypewriterWithRichText> Sentences;
    public Transform SentenceParent;
    public float SentenceDelay;
    public float WaitBeforeDelete;
    public bool needDelete;

    private void OnEnable()
    {
        Email.TMPTypeWriter_Email.OnFinish += EmailOut;
        Sentences = SentenceParent.GetComponentsInChildren<TypewriterWithRichText>(true).ToList();
    }

    public void EmailOut()
    {
        BeginSentences();
    }


    #region Plots
    private void BeginSentences()
    {
        StartCoroutine(PlaySentences());
    }
    private IEnumerator PlaySentences()
    {
        yield return StartCoroutine(Sentences[0].Appear());
        yield return new WaitForSeconds(SentenceDelay/2);
        // Half a SentenceDelay after the first sentence appears, the email animator plays its
        // Email state.
        Animator_Email.Play("Email");
        for (int i = 1; i < Sentences.Count; i++)
        {
            yield return new WaitForSeconds(SentenceDelay);
            // Before each new sentence, the one just before drops to 0.3 alpha, two back to 0.2,
            // three back to 0.1 and four back to 0; at i = 5, sentences 4, 3, 2 and 1 get 0.3,
            // 0.2, 0.1 and 0.
            Sentences[i - 1].SetAlpha(.3f);
            if(i-2>=0) Sentences[i - 2].SetAlpha(.2f);
            if(i-3>=0) Sentences[i - 3].SetAlpha(.1f);
            if(i-4>=0) Sentences[i - 4].SetAlpha(.0f);
            yield return StartCoroutine(Sentences[i].Appear());
        }
        if (needDelete)
        {
            yield return new WaitForSeconds(WaitBeforeDelete);
            // Later sentences start glitching together without waiting, and only the first one's
            // glitch is awaited.
            for (int i = Sentences.Count - 1; i > 0; i--)
            {
                Sentences[i].GlithAndDelete();
            }
            yield return StartCoroutine(Sentences[0].PlayGlitchAndDelete());
        }

        OpenExit();
    }
    public void OpenExit()
    {
        PlotManager.instance.ActiveExitBtn();
    }
    #endregion




}
