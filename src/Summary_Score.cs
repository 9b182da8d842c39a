/*
 * Shows the final score panel. SetData stores the score and works out a job tier label from it.
 * Display scales in the frame and title, counts the score text up from 0, reveals the job label,
 * and spawns star icons. The star count comes from the score, the number of bosses passed and the
 * pass flag on Summary_Main, and it is reported to GameManager each time stars are shown.
 * CompleteAni forces the sequence, the job reveal and all spawned stars to their end state.
 */
using DG.Tweening;
using NaughtyAttributes;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class Summary_Score : MonoBehaviour
{
    public int StarPerScore;
    public TextMeshProUGUI TMP_Star;
    public TextMeshProUGUI TMP_Score;
    public TextMeshProUGUI TMP_Job;
    public Display_UIText_Reveal Reveal_Job;
    public int JobIntervalScore;

    private int nowScore;

    public string JobStr;


    [Header("引用")]
    public Transform Frame;
    public Transform Title;
    public float Duration_Star;
    public float Duration_Frame;
    public float Duration_Title;
    public float Duration_ScoreUp;
    public float Duration_Job;
    public float Duration_PerStar;

    [Header("星星")]
    public GameObject StarTextPrefab; // 模板对象
    public Transform StarContainer; // 文本的父对象容器
    public AnimationCurve StarCurve;

    Sequence seq;

    public Transform TestStar;


    List<GameObject> instantiatedStars = new List<GameObject>(); // 用于存储已生成的文本对象

    public void SetData(int score)
    {
        nowScore = score;
        TMP_Score.text = score.ToString();
        // JobIntervalScore must be nonzero, or the integer division throws. For example, with an
        // interval of 100, a score of 250 gives tier 2, a score of 30 gives 0 which is clamped up
        // to 1, and a score of 9000 is clamped down to 50.
        var id = Mathf.Clamp(nowScore / JobIntervalScore, 1, 50);
        // For tier 2 this gives "T2-" followed by the Job table's entry for key "T2".
        JobStr = "T" + id + "-" + LocalizationSettings.StringDatabase.GetLocalizedString("Job","T"+ id);
    }
    
    public void CompleteAni(){
        if (seq != null && seq.IsActive())
        {
            seq.Complete();
        }
        Reveal_Job.CompleteAni();
        // Stars destroyed by ClearStars leave null entries, which are skipped. DOKill stops a
        // star's pending tween without completing it, so its OnStart will not run later; the star
        // is already forced active and at full scale.
        foreach (var rect in instantiatedStars)
        {
            if (rect == null) continue;
            rect.SetActive(true);
            var trans = rect.GetComponent<RectTransform>();
            trans.localScale = Vector3.one;
            trans.DOKill();
        }
    }

    [Button]
    public void Init() {
        Frame.localScale = new Vector3(1, 0, 1);
        Title.localScale = new Vector3(1, 0, 1);
        TMP_Job.text = "";
        TMP_Score.text = "";
    }

    [Button]
    public void Display(float delay = 0) {
        if (seq != null && seq.IsActive()) {
            seq.Kill();
        }
        seq = DOTween.Sequence();
        seq.AppendInterval(delay);
        seq.Append(Frame.DOScale(Vector3.one, Duration_Frame).SetEase(Ease.OutBack));
        seq.JoinCallback(() => FMODUnity.RuntimeManager.PlayOneShot("event:/Summary/Outline"));
        seq.Append(Title.DOScale(Vector3.one, Duration_Title));
        // Init blanks the score text, so it is set to "0" just before the count-up begins.
        seq.AppendCallback(()=> {
            TMP_Score.text = "0";
        });
        // Tweens an int from 0 up to nowScore and writes each value into the text, so the number
        // visibly rolls up.
        seq.Append(DOTween.To(() => 0, x=>TMP_Score.text = x.ToString(), nowScore, Duration_ScoreUp).SetEase(Ease.OutSine));
        // ShowStars adds the frame and title durations itself. The first star therefore starts at
        // delay + frame + title + count-up + Duration_Star, which is one Duration_Star after the
        // count-up ends.
        ShowStars(nowScore, Duration_ScoreUp + delay + Duration_Star);
        // The job reveal is timed only from delay + Duration_Star, not from the frame or title
        // durations.
        Reveal_Job.Display(JobStr, delay + Duration_Star);
    }

    public void ShowStars(int score, float delay = 0)
    {
        TMP_Star.gameObject.SetActive(true);
        ClearStars();
        // For example, with StarPerScore 100, a score of 450 gives 4 stars; 5 bosses passed add
        // only 3, making 7; a passed run adds 1 more, making 8.
        int starCount = score / StarPerScore;
        starCount += Mathf.Min(Summary_Main.instance.PassedBoss, 3);
        if (Summary_Main.instance.IsPassed)
        {
            starCount ++;
        }
        GameManager.instance.ChangeStarCount(starCount);
        // Each star is created hidden at ten times its size and shrinks to normal along StarCurve
        // once its delay elapses.
        for (int i = 0; i < starCount; i++) {
            GameObject starGO = Instantiate(StarTextPrefab, StarContainer);

            RectTransform star = starGO.GetComponent<RectTransform>();
            star.localScale = Vector3.one * 10;
            starGO.SetActive(false);

            instantiatedStars.Add(starGO); // 将生成的文本对象添加到列表中


            // Stars are spread evenly over Duration_Star: with 1 second and 4 stars, the offsets
            // are 0, 0.25, 0.5 and 0.75. With 0 stars the loop never runs, so there is no division
            // by zero.
            float thisDelay = Duration_Frame + Duration_Title + i * Duration_Star / starCount + delay;
            star.DOScale(1, Duration_PerStar)
                .SetEase(StarCurve)
                .SetDelay(thisDelay)
                .OnStart(() => starGO.SetActive(true));
        }
    }
    /// <summary>
    /// Destroys the stars from an earlier call so that calling ShowStars again does not pile up
    /// icons.
    /// </summary>
    void ClearStars()
    {
        foreach (GameObject starGO in instantiatedStars)
        {
            if (starGO != null)
                Destroy(starGO);
        }
        instantiatedStars.Clear(); // 清空列表
    }

    [Button]
    public void TestStarAni()
    {
        TestStar.localScale = Vector3.one * 10;
        TestStar.gameObject.SetActive(false);
        var seq = DOTween.Sequence();
        TestStar.DOScale(1, Duration_PerStar).SetEase(StarCurve).OnStart(() => TestStar.gameObject.SetActive(true));
    }

}
