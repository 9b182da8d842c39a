/*
 * Runs one node of the endless-mode map. SetType or SetBossData picks the node's sprite and makes
 * it clickable. MoveToLeft, ToBlack and Appear each animate through the single shared sequence
 * `seq`, and each kills the running one before building its own. While idle and not hovered, a
 * node with isScaling set keeps `target` pulsing on a looping tween. Hovering enlarges `target`
 * and changes the cursor, and clicking sends `_type` and ID to MapManager and hides the node.
 */
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;

/// <summary>
/// 节点界面
/// </summary>
public class Map_EndlessNodeDisplay : MonoBehaviour
{
    [Header("数据")]
    public string ID;
    /// <summary>
    /// When set, Update skips the idle pulse and the inspector shows the left-side position, scale
    /// and timing fields.
    /// </summary>
    public bool isLeft;
    public bool isBoss;
    [ShowIf("isLeft")]
    public Vector3 LeftPos;
    [ShowIf("isLeft")]
    public Vector3 LeftBossPos;
    public Color OriginColor_Node;
    public Color OriginColor_NodeBG;
    public Color OriginColor_Line;

    [Header("引用")]
    public SpriteRenderer Image_Node;
    public SpriteRenderer Image_NodeBG;
    public LineRenderer Line;
    [ShowIf("isBoss")] public Disp_BossDetail BossDetail;

    private MapNodeType _type; // 添加私有变量存储传入值
    private PendantInfo _bossData;
    /// <summary>
    /// Scale the whole node snaps back to in Appear, unlike originalScale, which applies only to
    /// `target`.
    /// </summary>
    public Vector3 SelfOriginScale;

    #region 设值
    public void SetType(MapNodeType type)
    {
        // Re-enables clicks, since ToBlack and OnMouseDown both clear CanInteract.
        CanInteract = true;
        _type = type;
        Image_Node.sprite = MapManager.instance.GetSpriteByType(type, 0);
    }

    /// <summary>
    /// 为BOSS赋值
    /// </summary>
    /// <param name="bossData"></param>
    public void SetBossData(PendantInfo bossData)
    {
        CanInteract = true;
        _type = MapNodeType.Boss;
        _bossData = bossData;
        // The boss data is also published on MapManager, not only kept locally in `_bossData`.
        MapManager.instance.NextBossData = bossData;
        Image_Node.sprite = ImageManager.instance.GetBossPictureByID(bossData.ID);
        BossDetail.SetData(bossData);
        // The detail panel is filled now but hidden; OnMouseEnter shows it.
        BossDetail.Disappear();
    }

    #endregion

    #region 节点页面动画组件
    [Header("动画参数")]
    public float BlackTime = 0.3f;
    public float AppearTime = 0.3f;
    [ShowIf("isLeft")]
    public float MoveLeftTime = 0.3f;

    /// <summary>
    /// Copies only the transform, image and sprite state plus isBoss; ID, `_type`, `_bossData` and
    /// the line colours keep their own values.
    /// </summary>
    public void CopyView(Map_EndlessNodeDisplay copy)
    {
        transform.localPosition = copy.transform.localPosition;
        transform.localScale = copy.transform.localScale;
        Image_NodeBG.transform.localScale = copy.Image_NodeBG.transform.localScale;
        Image_NodeBG.color = copy.Image_NodeBG.color;
        Image_Node.transform.localScale = copy.Image_Node.transform.localScale;
        Image_Node.sprite = copy.Image_Node.sprite;
        Image_Node.color = copy.Image_Node.color;
        isBoss = copy.isBoss;
    }

    /// <summary>
    /// Shared by MoveToLeft, ToBlack and Appear, so starting one transition cancels any other still
    /// running.
    /// </summary>
    private Sequence seq;

    #region 移动
    [Button]
    public void MoveToLeft()
    {
        // Killing first stops two sequences from tweening the same colour or transform at once.
        if (seq != null && seq.IsActive())
        {
            seq.Kill();
        }
        seq = DOTween.Sequence();
        seq.Join(Image_Node.DOColor(OriginColor_Node, MoveLeftTime));
        seq.Join(Image_NodeBG.DOColor(OriginColor_NodeBG, MoveLeftTime));
        // Boss nodes go to LeftBossPos at originBossScale, others to LeftPos at originalScale;
        // every tween is joined, so they all run together over MoveLeftTime.
        if (isBoss)
        {
            seq.Join(transform.DOLocalMove(LeftBossPos, MoveLeftTime));
            seq.Join(transform.DOScale(originBossScale, MoveLeftTime));
        }
        else
        {
            seq.Join(transform.DOLocalMove(LeftPos, MoveLeftTime));
            seq.Join(transform.DOScale(originalScale, MoveLeftTime));
        }

        seq.Play();
    }

    // Reset to original color if needed
    public void InitAni(bool colorBlack = false)
    {
        // Snaps the colours instantly with no tween; Line is optional.
        Image_Node.color = colorBlack ? Color.black : OriginColor_Node;
        Image_NodeBG.color = colorBlack ? Color.black : OriginColor_NodeBG;
        if (Line != null)
        {
            Line.startColor = colorBlack ? Color.black : OriginColor_Line;
            Line.endColor = colorBlack ? Color.black : OriginColor_Line;
        }
    }
    #endregion
    #region 消失
    [Header("鼠标事件")]
    public bool CanInteract = true;
    [Button]
    public void ToBlack(bool onlyLine = false)
    {
        // Cleared first so a fading node can't be clicked and StartScaling won't start a pulse on
        // it.
        CanInteract = false;
        // Resets to full colour so the fade always starts from the original colours, even if it
        // interrupts another sequence.
        InitAni();
        if (seq != null && seq.IsActive())
        {
            seq.Kill();
        }
        seq = DOTween.Sequence();
        if (!onlyLine)
        {
            seq.Join(Image_Node.DOColor(Color.black, BlackTime));
            seq.Join(Image_NodeBG.DOColor(Color.black, BlackTime));
        }
        else
        {
            // With onlyLine the node images go black at once and only the line fades.
            Image_Node.color = Color.black;
            Image_NodeBG.color = Color.black;
        }

        if (Line != null)
        {
            // 添加线条颜色变化动画
            seq.Join(DOTween.To(() => Line.startColor,
                                      x => Line.startColor = x,
                                      Color.black,
                                      BlackTime));
            seq.Join(DOTween.To(() => Line.endColor,
                                      x => Line.endColor = x,
                                      Color.black,
                                      BlackTime));
        }

        seq.Play();
        // Hides the node once the fade finishes; if another transition kills `seq` first, this
        // callback doesn't run and the node stays active.
        seq.OnComplete(()
            =>
        {
            gameObject.SetActive(false);
        });
    }

    #endregion

    [Button]
    public void Appear(bool needLine=true)
    {
        // Resets the pulse target too and starts from black before fading in; CanInteract isn't
        // restored here.
        transform.localScale = SelfOriginScale;
        target.localScale = originalScale;
        InitAni(true);
        if (seq != null && seq.IsActive())
        {
            seq.Kill();
        }
        seq = DOTween.Sequence();
        // The first tween is appended and the rest joined, so the colour and line tweens run in
        // parallel over AppearTime.
        seq.Append(Image_Node.DOColor(OriginColor_Node, AppearTime));
        seq.Join(Image_NodeBG.DOColor(OriginColor_NodeBG, AppearTime));
        if (needLine && Line != null)
        {
            // 添加线条颜色变化回原始动画
            seq.Join(DOTween.To(() => Line.startColor,
                                      x => Line.startColor = x,
                                      OriginColor_Line,
                                      AppearTime));
            seq.Join(DOTween.To(() => Line.endColor,
                                      x => Line.endColor = x,
                                      OriginColor_Line,
                                      AppearTime));
        }
    }
    #endregion
    #region 鼠标悬浮后节点动画
    public float baseDuration = 0.5f; // 基础持续时间
    public float randomDurationOffset = 0.2f; // 持续时间的随机偏移范围
    public float randomStartDelay = 0.3f; // 随机启动延迟最大值

    private void Update()
    {
        // Left and boss nodes never pulse.
        if(isLeft || isBoss)
        {
            return;
        }
        if (isScaling)
        {
            if (!isMouseOver)
            {
                // A pulse restarts only when none is alive; isMouseOver stays true until the exit
                // shrink finishes, so the pulse can't restart during it.
                if (scaleTween == null || !scaleTween.IsActive())
                {
                    StartScaling();
                }
            }
            if (isMouseOver)
            {
                if (scaleTween != null)
                {
                    StopScaling();
                }
            }
        }
        else
        {
            // With isScaling off, target is forced back to originalScale every frame.
            StopScaling();
        }
    }

    void StartScaling()
    {
        // 1、如果节点不可点击，则直接返回
        if (!CanInteract || !MapManager.instance.MapCanInteract)
        {
            return;
        }

        // 随机化持续时间
        float duration = baseDuration + UnityEngine.Random.Range(-randomDurationOffset, randomDurationOffset);

        // 随机化启动延迟
        float randomDelay = UnityEngine.Random.Range(0f, randomStartDelay);

        // -1 loops with Yoyo grows and shrinks forever until StopScaling kills it.
        scaleTween = target.DOScale(enlargedScale, duration)
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.InOutSine)
            .SetDelay(randomDelay);
    }

    void StopScaling()
    {
        if (scaleTween != null)
        {
            scaleTween.Kill();
            scaleTween = null;
        }
        target.localScale = originalScale;
    }
    public bool isScaling;
    // 用于存储原始缩放值
    public Transform target;
    private Tween scaleTween;
    public Vector3 originalScale ;
    [ShowIf("isLeft")]
    public Vector3 originBossScale;
    public Vector3 enlargedScale; // 放大的目标缩放比例

    bool isMouseOver =false;
    void OnMouseEnter()
    {
        // The boss detail opens before the interaction check, so it shows even on a locked node.
        if (isBoss) {
            BossDetail.Appear();
        }
        //1、节点不可点击，则返回
        if (!CanInteract || !MapManager.instance.MapCanInteract) {
            return;
        }
        if (HoverTweener != null && HoverTweener.IsActive()) HoverTweener.Kill();
        // Grows to 5% past enlargedScale; Update then sees isMouseOver and kills any running
        // pulse.
        HoverTweener = target.DOScale(enlargedScale * 1.05f, 0.2f);
        ImageManager.instance.SetCursor(CursorType.Click);
        isMouseOver = true;
    }
    private DG.Tweening.Tweener HoverTweener;
    void OnMouseExit()
    {
        if (isBoss)
        {
            BossDetail.Disappear();
        }
        // The cursor is reset before the check, so it returns to normal even on locked nodes.
        ImageManager.instance.SetCursor(CursorType.Normal);
        //1、节点不可点击，则返回
        if (!CanInteract || !MapManager.instance.MapCanInteract) {
            return;
        }
        if (HoverTweener != null && HoverTweener.IsActive()) HoverTweener.Kill();
        HoverTweener = target.DOScale(originalScale, 0.15f).OnComplete(()
            =>
        {
            // If a new hover kills this tween, the flag simply stays true.
            isMouseOver = false;
        });
    }
    public void OnMouseDown()
    {
        //1、节点不可点击，则返回
        if (!CanInteract || !MapManager.instance.MapCanInteract) {
            return;
        }
        // The node hides right after reporting, which also stops its Update.
        MapManager.instance.OnEndlessNodeClick(_type, ID);
        CanInteract = false;
        this.gameObject.SetActive(false);
    }
    #endregion
}
