using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows this year's disaster or boss on the round display: picture, name, effect and, for a boss,
/// which of its years is running. GameFlowManager shows it at year begin and removes it at year end.
/// While it is on show its effect triggers run as an owned pendant's do, through a Pendant on a
/// child object (not under the pointer, so hovering opens no pendant detail).
/// </summary>
public class Display_Disaster : MonoBehaviour
{
    [Header("引用")]
    public GameObject RoundDisplay;
    public Image Image_Pic;
    public TextMeshProUGUI TMP_Name;
    public TextMeshProUGUI TMP_Description;
    public GameObject GO_Boss;
    public TextMeshProUGUI TMP_BossYear;

    [Header("动画")]
    public float AppearDuration = 0.3f;
    public float DisappearDuration = 0.2f;

    public PendantInfo NowDisaster;
    private bool isDisplaying;
    private Tweener tweener_Scale;
    private Pendant effect;

    void Awake()
    {
        var go = new GameObject("Effect");
        go.SetActive(false); // the Pendant and its Listener_GlobalValue both on it before their Awake, as on a prefab
        effect = go.AddComponent<Pendant>();
        effect.transform.SetParent(transform, false);
        go.SetActive(true);
    }

    /// <summary>
    /// needAni pops the display in from zero scale; otherwise it is shown at once.
    /// </summary>
    public void DisplayDisaster(PendantInfo disaster, bool isBoss, int bossYear, bool needAni)
    {
        NowDisaster = disaster;
        isDisplaying = true;
        RunEffect(disaster);

        Image_Pic.sprite = ImageManager.instance.GetPictureByID(disaster.ID);
        TMP_Name.text = disaster.Name;
        TMP_Description.text = disaster.EffectDescription;
        GO_Boss.SetActive(isBoss);
        TMP_BossYear.text = bossYear.ToString();

        KillTween();
        RoundDisplay.SetActive(true);
        if (needAni)
        {
            RoundDisplay.transform.localScale = Vector3.zero;
            tweener_Scale = RoundDisplay.transform.DOScale(Vector3.one, AppearDuration).SetEase(Ease.OutBack);
        }
        else
        {
            RoundDisplay.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// A year without disaster: the round display is hidden at once.
    /// </summary>
    public void HideRoundDisplay()
    {
        KillTween();
        isDisplaying = false;
        NowDisaster = null;
        RunEffect(null);
        RoundDisplay.SetActive(false);
    }

    /// <summary>
    /// At year end: a disaster on show shrinks away; with none shown nothing happens.
    /// </summary>
    public void CheckRemoveDisaster()
    {
        if (!isDisplaying)
            return;

        isDisplaying = false;
        NowDisaster = null;
        RunEffect(null);
        KillTween();
        tweener_Scale = RoundDisplay.transform.DOScale(Vector3.zero, DisappearDuration).SetEase(Ease.InSine)
            .OnComplete(() => RoundDisplay.SetActive(false));
    }

    /// <summary>
    /// A run resumed at the year-end conclusion: the year's disaster is put back on show as it was
    /// when the year ended, so the removal that follows clears it as at a normal year end.
    /// </summary>
    public void LoadOnConclusion()
    {
        var gameFlow = GameFlowManager.instance;
        if (gameFlow.isDisasterYear && gameFlow.Disaster != null)
        {
            DisplayDisaster(gameFlow.Disaster, gameFlow.isBoss, gameFlow.BossYear, false);
        }
        else
        {
            HideRoundDisplay();
        }
    }

    /// <summary>
    /// Binds the effect pendant as PendantManager binds an owned one and registers its triggers
    /// (Pendant.Start clears the previous ones first); null only removes them.
    /// </summary>
    private void RunEffect(PendantInfo disaster)
    {
        effect.thisPendantInfo = disaster;
        effect.Start();
    }

    private void KillTween()
    {
        if (tweener_Scale != null && tweener_Scale.IsActive())
            tweener_Scale.Kill();
    }
}
