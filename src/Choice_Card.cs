/*
 * Drives one selectable reward card in a card collection: Award_CardCollection fills it through
 * SetData, it moves and flips face-up through LocalMove and Turn, and it reports clicks back
 * through ChooseChoice and CancelChoice. Update tilts the face-up card toward the mouse while
 * hovered, and otherwise runs a looping idle sway through four corner angles, moving the shine
 * image against the tilt. Mouse handling stays off until a Turn finishes, and it is switched off
 * again by Fade (a dissolve) and TakeAway (a curved flight away). Both exits end in the card's own
 * Destroy, which only deactivates the object, so SetData must reset every flag before the card is
 * reused.
 */
using System.Collections.Generic;
using AllIn1SpriteShader;
using Common;
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Choice_Card : MonoBehaviour
{
    #region 摇摆变量

    /// <summary>
    /// Stays true until Turn shows the front; while true, Update does nothing at all.
    /// </summary>
    public bool isBack = true;
    public float RotateSpeed = 0.2f;
    public float RotateBackSpeed = 5;

    public float RotateOffset = 0.1f;

    public float limitAngle = 60;

    [Header("Idle")] public float IdleOffset = 3f;
    public float IdleDuration = 1f;
    public float ShineIdleOffset = 1f;
    public float ShineMouseEnterOffset = 2f;


    /// <summary>
    /// Each state names the corner the idle sway is heading to: A (+x,+y), B (-x,+y), C (-x,-y), D
    /// (+x,-y), in units of IdleOffset degrees.
    /// </summary>
    private enum CardState
    {
        RotateToA,
        RotateToB,
        RotateToC,
        RotateToD
    }

    #endregion

    public Disp_Card Disp_Card;
    public CardInfo thisCardInfo;

    public int Index;

    Award_CardCollection AwardParent;

    public GameObject Back;


    public GameObject Display_GlowOut;
    public GameObject Display_Shine;

    [ReadOnly] public bool isMouseIn;

    [Header("Entry")] public Transform EntryParent;

    public CanvasGroup EntryCanvasGroup;

    public Disp_Entry Prefab_Entry;

    /// <summary>
    /// Entry rows built for the current card; SetData destroys and rebuilds them on each call.
    /// </summary>
    List<Disp_Entry> Disp_Entries;

    Tweener EntreyTweener;

    CardState currentState;
    float rotationStartTime;

    Tweener tweener_Scale;


    Vector3 originRotation;
    Vector3 originScale;

    [Header("动画")] public GameObject Mask;

    public Material FadeMaterial;
    Material _tempFadeMaterial;

    public TextMeshProUGUI[] TMP_NeedFade;

    public ParticleSystem VFX_FadeSmoke;

    /// <summary>
    /// Set by TakeAway so Update stops overriding the rotation that the fly-out sequence animates.
    /// </summary>
    bool isTakeAway;

    [Header("飞入弃牌堆或者背包")] public float TakeMoveHeight = 4f;
    public int pathCount = 10;
    public float TakeDuration = 0.5f;
    public float XPar = 0.5f;
    public float YPar = 0.5f;

    #region Unity周期函数

    void Awake()
    {
        originRotation = transform.localRotation.eulerAngles;
        originScale = transform.localScale;
    }


    void Start()
    {
        // Back-dating the start by up to IdleDuration and picking a random state puts cards
        // created together at different points of the sway cycle.
        rotationStartTime = Time.time - Random.Range(0, IdleDuration);
        currentState = (CardState)Random.Range(0, 4);
    }

    #endregion


    #region 数据相关

    [Header("Scale")] public Vector3 MaxScale;
    public Vector3 NormalScale;

    [Header("Shine")] public Transform Display_ShineImage;
    Vector3 Shine_OriginPos;
    public void SetData(CardInfo cardInfo, int index, Award_CardCollection parent)
    {
        // Resets every flag and transform that Turn, Fade or TakeAway changed, so a deactivated
        // card can be filled again; interaction stays off until the next Turn completes.
        Mask.SetActive(true);

        thisCardInfo = cardInfo;
        Index = index;
        isTakeAway = false;

        AwardParent = parent;
        transform.localRotation = Quaternion.Euler(originRotation);
        transform.localScale = originScale;
        Back.SetActive(true);

        canMouseInteract = false;
        isChosen = false;

        isBack = true;
        Display_GlowOut.SetActive(false);


        if (Disp_Entries == null || Disp_Entries.Count == 0)
            Disp_Entries = new List<Disp_Entry>();
        else
        {
            // Old rows are destroyed in reverse order, and the list is cleared so the loop below
            // starts from an empty list.
            for (int i = Disp_Entries.Count - 1; i >= 0; i--)
                Destroy(Disp_Entries[i].gameObject);
            Disp_Entries.Clear();
        }

        for (int i = 0; i < cardInfo.EntryIDs.Count; i++)
        {
            Disp_Entry tempEntry = Instantiate(Prefab_Entry, EntryParent);
            // Each EntryID is resolved through DataManager, and its name and explanation fill one
            // new row under EntryParent.
            Class_Entry tempClassEntry = DataManager.instance.GetEntryByID(cardInfo.EntryIDs[i]);
            tempEntry.SetText(tempClassEntry.Name, tempClassEntry.Explain);
            Disp_Entries.Add(tempEntry);
        }

        UpdateView();
    }


    private void UpdateView()
    {
        Disp_Card.UpdateView(thisCardInfo, false);

        // The sub card starts hidden and is shown only while the mouse hovers.
        Disp_Card.SubCardDisappear();
    }

    #endregion


    public bool canMouseInteract;
    bool isChosen;

    public FMODUnity.StudioEventEmitter SFX_Turn, SFX_MouseEnter;

    #region 交互

    public void OnMouseDown()
    {
        if (!canMouseInteract)
            return;

        ChangeChoose(!isChosen);
    }

    public void ChangeChoose(bool needChoose)
    {
        // The parent is told before isChosen changes; the glow and the shine are always shown in
        // opposite states.
        if (needChoose)
            AwardParent.ChooseChoice(this);
        else
            AwardParent.CancelChoice(this);

        isChosen = needChoose;
        Display_GlowOut.SetActive(needChoose);
        Display_Shine.SetActive(!needChoose);
    }

    /// <summary>
    /// Only deactivates the object; inside lambdas, Destroy(x) with an argument is Unity's
    /// Object.Destroy, while Destroy() is this method.
    /// </summary>
    public void Destroy()
    {
        gameObject.SetActive(false);
    }


    void Update()
    {
        if (isBack || isTakeAway)
            return;

        if (isMouseIn)
        {
            // Mouse offset from the card centre, scaled by RotateOffset: a vertical offset tilts
            // about x and a horizontal one about -y, then the card eases toward that clamped
            // target at RotateSpeed per second.
            Vector3 temdir = CommonFunc.GetMousePos() - transform.position;
            float x = temdir.y * RotateOffset;
            float y = -temdir.x * RotateOffset;

            transform.localRotation = Quaternion.Slerp(transform.localRotation,
                ClampRotation(Quaternion.Euler(x, y, 0) * transform.localRotation),
                RotateSpeed * Time.deltaTime);

            // The shine slides against the tilt by ShineMouseEnterOffset per degree, with the
            // angles passed through CommonFunc.GetAngleAroundZero first.
            Display_ShineImage.localPosition = Shine_OriginPos -
                                               ShineMouseEnterOffset *
                                               new Vector3(
                                                   -CommonFunc.GetAngleAroundZero(transform.localRotation.eulerAngles
                                                       .y),
                                                   CommonFunc.GetAngleAroundZero(transform.localRotation.eulerAngles
                                                       .x), 0);
        }
        else
        {
            float elapsedTime = Time.time - rotationStartTime;

            if (elapsedTime < IdleDuration)
            {
                // Example: with IdleOffset 3 and halfway through RotateToA, t = 0.5 lerps (3,-3,0)
                // to (3,3,0), giving euler angles (3,0,0).
                float t = elapsedTime / IdleDuration;

                Vector3 start = Vector3.zero;
                Vector3 end = Vector3.zero;

                switch (currentState)
                {
                    case CardState.RotateToA:
                        start = new Vector3(IdleOffset, -IdleOffset, 0); // D
                        end = new Vector3(IdleOffset, IdleOffset, 0); // A

                        break;

                    case CardState.RotateToB:
                        start = new Vector3(IdleOffset, IdleOffset, 0); // A
                        end = new Vector3(-IdleOffset, IdleOffset, 0); // B

                        break;

                    case CardState.RotateToC:
                        start = new Vector3(-IdleOffset, IdleOffset, 0); // B
                        end = new Vector3(-IdleOffset, -IdleOffset, 0); // C


                        break;

                    case CardState.RotateToD:
                        start = new Vector3(-IdleOffset, -IdleOffset, 0); // C
                        end = new Vector3(IdleOffset, -IdleOffset, 0); // D

                        break;
                }

                // 实现旋转
                transform.eulerAngles = Vector3.Lerp(start, end, t);

                // Same shine shift as when hovered, but with the smaller ShineIdleOffset factor.
                Display_ShineImage.localPosition = Shine_OriginPos - ShineIdleOffset *
                    new Vector3(-CommonFunc.GetAngleAroundZero(transform.localRotation.eulerAngles.y),
                        CommonFunc.GetAngleAroundZero(transform.localRotation.eulerAngles.x), 0);
            }
            else
            {
                // 切换到下一个状态
                currentState = (CardState)(((int)currentState + 1) % 4);

                // 设置下一个旋转的开始时间
                rotationStartTime = Time.time;
            }
        }
    }

    private Quaternion ClampRotation(Quaternion q)
    {
        // Rebuilds the rotation about the same axis with its angle limited to the range
        // -limitAngle..limitAngle.
        q.ToAngleAxis(out float angle, out Vector3 axis);
        angle = Mathf.Clamp(angle, -limitAngle, limitAngle);
        return Quaternion.AngleAxis(angle, axis);
    }

    public void OnMouseEnter()
    {
        if (!canMouseInteract)
            return;

        SFX_MouseEnter.Play();
        ImageManager.instance.SetCursor(CursorType.Click);

        isMouseIn = true;

        // Any running scale tween is killed first so two tweens never fight over localScale.
        if (tweener_Scale != null && tweener_Scale.IsActive())
            tweener_Scale.Kill();

        // The x of MaxScale is negated to match the sign the face-up card ends with after Turn,
        // and the whole scale is enlarged by 13%.
        tweener_Scale = transform.DOScale(new Vector3(-MaxScale.x, MaxScale.y, MaxScale.z) * 1.13f, 0.1f)
            .SetEase(Ease.OutSine);

        Disp_Card.SubCardAppear();

        if (Disp_Entries.Count != 0)
        {
            // Turning the VerticalLayoutGroup off and on again makes it lay the entry rows out
            // anew before they fade in 0.3 s later.
            EntryCanvasGroup.GetComponent<VerticalLayoutGroup>().enabled = false;
            EntryCanvasGroup.GetComponent<VerticalLayoutGroup>().enabled = true;

            if (EntreyTweener != null && EntreyTweener.IsActive())
                EntreyTweener.Kill();

            EntreyTweener = EntryCanvasGroup.DOFade(1, 0.1f).SetEase(Ease.OutSine).SetDelay(0.3f);
        }

        // Moved to last among its siblings so the hovered card draws above its neighbours.
        transform.SetAsLastSibling();
    }

    public void OnMouseExit()
    {
        if (!canMouseInteract)
            return;

        ImageManager.instance.SetCursor(CursorType.Normal);

        isMouseIn = false;

        if (tweener_Scale != null && tweener_Scale.IsActive())
            tweener_Scale.Kill();

        tweener_Scale = transform.DOScale(new Vector3(-MaxScale.x, MaxScale.y, MaxScale.z), 0.1f)
            .SetEase(Ease.OutSine);
        Disp_Card.SubCardDisappear();
        if (EntreyTweener != null && EntreyTweener.IsActive())
            EntreyTweener.Kill();

        EntreyTweener = EntryCanvasGroup.DOFade(0, 0.1f).SetEase(Ease.OutSine);
    }

    #endregion

    #region Turn

    Tweener _moveTweener;

    public void LocalMove(Vector3 pos, float duration, bool needSpring = false)
    {
        if (_moveTweener != null && _moveTweener.IsActive())
            _moveTweener.Kill();

        // The target is saved before the overshoot so the spring-back tween can return to it.
        var originPos = pos;

        if (needSpring)
        {
            // Spring overshoot: 15 units further outward on the side of x, then back to the saved
            // target over the same duration, and only then Turn; without a spring Turn is not
            // called here.
            if (pos.x > 0)
                pos += Vector3.right * 15;
            else
                pos += Vector3.left * 15;
        }


        _moveTweener = transform.DOLocalMove(pos, duration).SetEase(Ease.OutSine)
            .OnComplete(() =>
            {
                if (needSpring)
                {
                    transform.DOLocalMove(originPos, duration).SetEase(Ease.OutSine)
                        .OnComplete(Turn);
                }
            });
    }

    public void LocalScale(float duration1)
    {
        transform.DOScale(MaxScale, duration1).SetEase(Ease.OutSine);
    }

    public void Turn()
    {
        SFX_Turn.Play();

        float duration = 0.3f;
        bool backSet = false;

        // The flip tweens localScale.x to its own negative; halfway through, x crosses zero and
        // changes sign.
        Vector3 temScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
        transform.DOScale(temScale, duration).OnComplete(() => canMouseInteract = true).OnUpdate(() =>
        {
            // On the first frame where x has its new sign, Back is toggled and isBack flipped
            // once; backSet stops further toggles within this flip.
            if (!backSet)
            {
                if (isBack)
                {
                    if (transform.localScale.x > 0)
                    {
                        Back.SetActive(!isBack);
                        isBack = !isBack;

                        Display_ShineImage.gameObject.SetActive(true);
                        backSet = true;
                    }
                }
                else
                {
                    if (transform.localScale.x < 0)
                    {
                        Back.SetActive(!isBack);
                        isBack = !isBack;

                        Display_ShineImage.gameObject.SetActive(true);
                        backSet = true;
                    }
                }
            }
        });
    }

    #endregion


    #region 动画

    public float FadeTime = 0.2f;

    public float FadePauseTime = 0.1f;


    public void Fade()
    {
        canMouseInteract = false;

        Mask.SetActive(false);

        // A per-card copy of FadeMaterial, so dissolving one card leaves the shared material
        // alone; AllIn1Shader then applies it to the card's child renderers.
        _tempFadeMaterial = new Material(FadeMaterial);
        GetComponent<SpriteRenderer>().material = _tempFadeMaterial;
        GetComponent<AllIn1Shader>().ApplyMaterialToHierarchy();


        Sequence sequence = DOTween.Sequence();

        // AutoPlay cards wait FadePauseTime before the dissolve starts.
        if (thisCardInfo.AutoPlay)
            sequence.AppendInterval(FadePauseTime);

        // The smoke is scheduled apart from the sequence, at FadePauseTime / 1.5 after this call.
        DOVirtual.DelayedCall(FadePauseTime / 1.5f, () => { VFX_FadeSmoke.gameObject.SetActive(true); });

        sequence.Append(_tempFadeMaterial.DOFloat(0.89f, "_FadeAmount", FadeTime).SetEase(Ease.OutSine));

        // Each text fade is joined at the dissolve's position and runs for half of FadeTime, e.g.
        // 0.1 s when FadeTime is 0.2.
        foreach (var textMeshProUGUI in TMP_NeedFade)
            sequence.Join(textMeshProUGUI.DOFade(0, FadeTime / 2));

        sequence.OnComplete(() =>
        {
            // The copied material is freed before the card deactivates itself.
            Destroy(_tempFadeMaterial);
            Destroy();
        });
    }

    #endregion


    #region 收牌

    [Button]
    public void TakeAway()
    {
        canMouseInteract = false;
        isTakeAway = true;

        // Rotation is reset because Update no longer drives it once isTakeAway is set.
        transform.localRotation = Quaternion.identity;

        Vector3 startPos = transform.localPosition;

        Vector3 endPos = new Vector3(1128, -1061);

        Vector3 controlPoint = new Vector3((startPos.x + endPos.x) * XPar, (startPos.x + endPos.x) * YPar +
            TakeMoveHeight, 0);

        Vector3[] Paths = new Vector3[pathCount];

        // Samples start at t = 1/pathCount, not 0, and end at t = 1, so the last point is exactly
        // endPos; with pathCount 10 the t values are 0.1, 0.2 … 1.0.
        for (int i = 0; i < pathCount; i++)
        {
            float time = (i + 1) / (float)pathCount;
            Paths[i] = GetBezierPoint(time, startPos, controlPoint, endPos);
        }

        Vector3 directionVector = endPos - startPos;
        var angleInRadians = Mathf.Atan2(directionVector.y, directionVector.x);
        // Subtracting 90 degrees turns the card's local up axis toward the travel direction; a
        // move straight down gives atan2 = -90, so the card turns to -180.
        var angleInDegrees = angleInRadians * Mathf.Rad2Deg - 90;

        DOVirtual.DelayedCall(TakeDuration / 7, () => { });
        var sequence = DOTween.Sequence();
        sequence.Append(transform.DOLocalPath(Paths, TakeDuration, PathType.Linear).SetEase(Ease.InSine));
        // Shrinking takes the first sixth of TakeDuration and turning the first third, both
        // starting with the path.
        sequence.Join(transform.DOScale(new Vector3(0.2f, 0.2f, 0.2f), TakeDuration / 6).SetEase(Ease.OutQuad));
        sequence.Join(transform.DORotate(angleInDegrees * Vector3.forward, TakeDuration / 3, RotateMode.Fast));
        sequence.OnComplete(Destroy);
    }

    public static Vector3 GetBezierPoint(float t, Vector3 start, Vector3 center, Vector3 end)
    {
        // Quadratic Bezier; at t = 0.5 it weighs start, center and end by 0.25, 0.5 and 0.25.
        return (1 - t) * (1 - t) * start + 2 * t * (1 - t) * center + t * t * end;
    }

    #endregion
}
