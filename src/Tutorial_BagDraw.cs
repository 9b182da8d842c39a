/*
 * Drives the tutorial's bag button. Pointer enter and exit play Spine animations plus a DOTween
 * scale and tilt, a click draws a card from BagManager with scripted filters, and round events
 * reset state and start automatic derivative draws. After a successful click draw, ContinueDraw
 * repeats every 0.1 seconds, picking filters from drawCount, until the explode percent is nonzero,
 * the round ends or the bag is empty. Start subscribes the round listeners that OnDestroy removes.
 */
using DG.Tweening;
using FMODUnity;
using Manager;
using NaughtyAttributes;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.UI;

public class Tutorial_BagDraw : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public SkeletonGraphic skeletonGraphic;
    public StudioEventEmitter SFX_Click;
    public StudioEventEmitter SFX_Hover;
    public StudioEventEmitter SFX_DeflateClick;
    public ParticleSystem Particle_DeflateClick;
    /// <summary>
    /// Seconds the pointer must stay inside before Update sets isStay.
    /// </summary>
    private float stayTime = 0.3f;

    private Tweener tweener_Scale;
    private Tweener tweener_Rotate;
    bool isIn;
    bool isStay;
    float nowTime;

    public float DrawSpeed;

    /// <summary>
    /// Set by RoundEnd and cleared by RoundBegin or a successful click; while it is true,
    /// ContinueDraw stops its chain.
    /// </summary>
    bool roundEnd;

    string Str_ThisRoundExplode;
    public LocalizedString LocalizedStr_ThisRoundExplode;

    void Start()
    {
        Str_ThisRoundExplode = LocalizedStr_ThisRoundExplode.GetLocalizedString();

        skeletonGraphic.Initialize(true);
        InitScale();

        EventManager.AddListener<Manager.RoundEnd>(OnRoundEnd);
        EventManager.AddListener<Manager.RoundBegin>(OnRoundBegin);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<Manager.RoundEnd>(OnRoundEnd);
        EventManager.RemoveListener<Manager.RoundBegin>(OnRoundBegin);
    }

    public void OnRoundEnd(Manager.RoundEnd evt)
    {
        roundEnd = true;
        BagManager.Instance.StopDrawDerivative();
    }

    private void Update()
    {
        if (isIn)
        {
            // Example: entering at time 5.0 sets isStay on the first frame after 5.3.
            if (Time.time - nowTime > stayTime && isStay == false)
            {
                isStay = true;
            }
        }
    }

    public void OnRoundBegin(Manager.RoundBegin evt)
    {
        roundEnd = false;
        // A 0.2-second mix blends into the Empty animation instead of cutting to it.
        skeletonGraphic.AnimationState.SetAnimation(0, "Empty", false).MixDuration = 0.2f;
        BagManager.Instance.RoundBeginAutoDrawDerivative();
    }



    /// <summary>
    /// Repeats itself through Invoke while DerivativeNum is above zero, even when a draw fails. The
    /// delay is a third of NowAutoIntervalTime, so 0.9 gives 0.3 seconds. The filter string asks
    /// for derivatives whose type is neither Insect nor DisasterInsect.
    /// </summary>
    public void AutoDrawDerivative()
    {
        if (BagManager.Instance.DerivativeNum > 0)
        {
            if (BagManager.Instance.DrawCard(true, "Category,Is,Derivative&Type'IsNot'Insect&Type'IsNot'DisasterInsect"))
            {
                skeletonGraphic.timeScale = DrawSpeed;
                skeletonGraphic.AnimationState.SetAnimation(0, "Draw", false);
            }
            // Invoke looks the method up by name, so renaming AutoDrawDerivative breaks the repeat
            // without a compile error.
            Invoke("AutoDrawDerivative", CardManager.Instance.NowAutoIntervalTime / 3);
        }
    }



    IEnumerator RollAnimation()
    {
        // Picks a new left or right roll at a random interval between minWaitTime and maxWaitTime
        // while the pointer stays.
        while (isStay)
        {
            RandomPlayRollAnimation();
            float waitTime = Random.Range(minWaitTime, maxWaitTime);
            yield return new WaitForSeconds(waitTime);
        }
    }


    private int lastIndex = -1;
    public float minWaitTime = 0.3f;
    public float maxWaitTime = 1f;
    private void RandomPlayRollAnimation()
    {
        // Values other than 1 and 2 would only change the time scale and leave the current
        // animation.
        var nowIndex = Common.CommonFunc.RandomInt(1, 2);

        skeletonGraphic.timeScale = RollSpeed;
        switch (nowIndex)
        {
            case 1:
                skeletonGraphic.AnimationState.SetAnimation(0, "L", true);
                break;
            case 2:
                skeletonGraphic.AnimationState.SetAnimation(0, "R", true);
                break;
        }

        lastIndex = nowIndex;
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        SFX_Hover.Play();

        isIn = true;
        nowTime = Time.time;

        // When drawing is blocked, only the deflate animation plays and the tilt tween is left
        // alone.
        if (BagManager.Instance.CanDraw == false)
        {
            skeletonGraphic.AnimationState.SetAnimation(0, "Deflate_In", false);

            return;
        }

        skeletonGraphic.timeScale = 2f;
        skeletonGraphic.AnimationState.SetAnimation(0, "IN", false);
        // Both tweens are killed together before new ones start, so enter and exit never drive the
        // same transform at once.
        if (tweener_Scale != null && tweener_Scale.IsActive())
        {
            tweener_Scale.Kill();
            tweener_Rotate.Kill();
        }
        tweener_Scale = transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.4f).SetEase(Ease.OutCubic);
        tweener_Rotate = transform.DORotate(new Vector3(0, 0, -6), 0.4f).SetEase(Ease.OutCubic);
    }


    /// <summary>
    /// Starts at 1 and is not reset here, so ContinueDraw calls see 2, 3, 4, 5, 6 and on: two draws
    /// with TimeLabel 0, two with TimeLabel 1, then unfiltered draws.
    /// </summary>
    private int drawCount = 1;
    public void OnPointerClick(PointerEventData eventData)
    {
        // There is no return here, so the draw attempt below still runs after the deflate
        // feedback.
        if (BagManager.Instance._canDraw == false)
        {
            Message.instance.AddMessage(Str_ThisRoundExplode, true);

            skeletonGraphic.AnimationState.SetAnimation(0, "Deflate_Click", false);

            Particle_DeflateClick.Play();

            SFX_DeflateClick.Play();

        }

        // With exactly one card the draw is unfiltered, with more the card must have TimeLabel 2,
        // and with none an unfiltered attempt is made. Each success plays the click sound and the
        // draw animation, clears roundEnd and starts ContinueDraw 0.1 seconds later.
        if (BagManager.Instance.allCardsInBag.Count == 1)
        {
            if (BagManager.Instance.DrawCard(false, ""))
            {
                SFX_Click.Play();
                skeletonGraphic.timeScale = DrawSpeed;
                roundEnd = false;
                skeletonGraphic.AnimationState.SetAnimation(0, "Draw", false);
                Invoke("ContinueDraw", 0.1f);
                return;
            }
        }
        else if (BagManager.Instance.allCardsInBag.Count > 1)
        {
            if (BagManager.Instance.DrawCard(false, "TimeLabel,Equal,2"))
            {
                SFX_Click.Play();
                skeletonGraphic.timeScale = DrawSpeed;
                roundEnd = false;
                skeletonGraphic.AnimationState.SetAnimation(0, "Draw", false);
                Invoke("ContinueDraw", 0.1f);
                return;
            }
        }
        else
        {
            if (BagManager.Instance.DrawCard(false, ""))
            {
                SFX_Click.Play();
                skeletonGraphic.timeScale = DrawSpeed;
                roundEnd = false;
                skeletonGraphic.AnimationState.SetAnimation(0, "Draw", false);

                Invoke("ContinueDraw", 0.1f);
                return;
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isStay = false;
        isIn = false;

        if (BagManager.Instance.CanDraw == false)
        {
            skeletonGraphic.AnimationState.SetAnimation(0, "Deflate_Out", false);

            return;
        }

        skeletonGraphic.timeScale = 2f;
        skeletonGraphic.AnimationState.SetAnimation(0, "OUT", false);
        if (tweener_Scale != null && tweener_Scale.IsActive())
        {
            tweener_Scale.Kill();
            tweener_Rotate.Kill();
        }
        tweener_Scale = transform.DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetEase(Ease.OutCubic);
        tweener_Rotate = transform.DORotate(new Vector3(0, 0, 0), 0.4f).SetEase(Ease.OutCubic);
    }

    public void ContinueDraw()
    {
        // GetTimeExplodePercent(false) must be exactly zero to continue; any other value ends the
        // chain.
        if (BagManager.Instance.GetTimeExplodePercent(false) == 0 && roundEnd == false)
        {
            if (BagManager.Instance.allCardsInBag.Count > 0)
            {
                drawCount++;
                switch (drawCount)
                {
                    case 1:
                        BagManager.Instance.DrawCard(false, "TimeLabel,Equal,2");
                        skeletonGraphic.timeScale = DrawSpeed;
                        skeletonGraphic.AnimationState.SetAnimation(0, "Draw", false);
                        break;
                    case 2:
                    case 3:
                        BagManager.Instance.DrawCard(false, "TimeLabel,Equal,0");
                        skeletonGraphic.timeScale = DrawSpeed;
                        skeletonGraphic.AnimationState.SetAnimation(0, "Draw", false);
                        break;
                    case 4:
                    case 5:
                        BagManager.Instance.DrawCard(false, "TimeLabel,Equal,1");
                        skeletonGraphic.timeScale = DrawSpeed;
                        skeletonGraphic.AnimationState.SetAnimation(0, "Draw", false);
                        break;
                    default:
                        BagManager.Instance.DrawCard(false, "");
                        skeletonGraphic.timeScale = DrawSpeed;
                        skeletonGraphic.AnimationState.SetAnimation(0, "Draw", false);
                        break;
                }
                // Reschedules whether or not the filtered draw found a card.
                Invoke("ContinueDraw", 0.1f);
            }
        }
    }
    public float RollSpeed;

    //----------------------------------------------------------------------动画相关

    [Header("Hover动画")]
    public float Multiplier;
    Sequence seq;
    public float UpTime;
    public float DownTime;

    public Vector3 OriginScale;
    public Vector3 GoalScale;

    [Button]
    public void InitScale()
    {
        // Example: a local scale of (1, 1, 1) with Multiplier 1.2 gives GoalScale (1.2, 1.2, 1.2);
        // Start calls this once, after the skeleton is initialised.
        OriginScale = skeletonGraphic.transform.localScale;
        GoalScale = OriginScale * Multiplier;
    }

    [Button]
    public void Disp_Scale()
    {
        // Killing the old sequence lets a new pulse restart from the current scale, going up to
        // GoalScale over UpTime, then back to OriginScale over DownTime.
        if (seq != null && seq.IsActive())
        {
            seq.Kill();
        }

        seq = DOTween.Sequence();
        seq.Append(skeletonGraphic.transform.DOScale(GoalScale, UpTime));
        seq.Append(skeletonGraphic.transform.DOScale(OriginScale, DownTime));
    }
}
