/*
 * Drives one card in the player's hand, from being dealt into a slot to being played, discarded,
 * sold or consumed. SetData resets a pooled instance, binds its effect triggers to delegates and
 * redraws it, and SetTransformData tweens it into its hand slot and records the resting pose that
 * hover and return animations restore later. Mouse input moves the card through hover enlarge,
 * dragging (with tilt for untargeted spells) and release. Release plays it through UseCard, places
 * an item on an empty Land, discards it on a TrashCan or sends it back. Round and time events
 * reach the card through EventManager listeners and go to per-trigger delegates, which run
 * ExecuteEffect a multiplied number of times. Consumption, discarding and selling all end in the
 * parameterless Destroy, which hands the instance back to CardManager's pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DG.Tweening;
using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Common;
using FMODUnity;
using NaughtyAttributes;
using Random = UnityEngine.Random;

/// <summary>
/// Uses isDestroyed, _watchType, _watchValue and AddWatchListener from Watcher, and overrides its
/// OnDestroy and ExecuteWatch.
/// </summary>
public class Drag_HandCard : Watcher
{
    /// <summary>
    /// Replaced on every SetData; category, effect-string, cost and multiplier checks throughout
    /// read from it.
    /// </summary>
    public CardInfo thisCardInfo;

    #region Set
    [Header("Set")]
    public Disp_Card Disp_Card;
    public Transform MoneyPos;
    public float RotationSpeed;
    public float limitAngle;   // 允许的最大旋转角度（度）
    public float RotationBackSpeed; // 鼠标慢下来或者不动时恢复到默认朝向的速度
    private float lastMouseDragMoveTime; // 上次鼠标移动时间
    #endregion

    #region Entry
    [Header("Entry")]
    public Transform EntryParent;     
    public Disp_Entry Prefab_Entry; 
    /// <summary>
    /// Entry labels built by UpdateView; each UpdateView destroys and recreates all of them, so the
    /// list always mirrors thisCardInfo.EntryIDs.
    /// </summary>
    private List<Disp_Entry> Disp_Entries;
    #endregion

    #region Reference
    [Header("Reference")]
    public Canvas Canvas;
    public Transform Card;
    public GameObject CardPage;
    public GameObject Card_Outline;
    public GameObject Item;
    public GameObject Trail;
    public Material Mat_Outline;
    public TextMeshProUGUI TMP_CountBack;
    public GameObject CountBack;
    public GameObject Page_FastDiscard;
    public FastDiscardAndSell Script_FastDiscardAndSell;
    #endregion

    #region 右键放回的提示
    
    [Header("右键放回的提示")]
    public Vector3 Offset_TipRightClick;
    /// <summary>
    /// After this many seconds of one drag, Update reparents the shared right-click tip onto this
    /// card's canvas; hasRightClickTip keeps that to once per drag, and releases detach it again.
    /// </summary>
    public float TipRightClickTime = 2f;
    private float _nowTipRightClickTime;
    private bool hasRightClickTip;
    #endregion

    #region 配置

    [Header("配置")]
    public float UpTime;
    public float BackTime;
    /// <summary>
    /// Local y threshold for the play area: above it the outline shows, items switch to their
    /// sprite, and a left release plays the card.
    /// </summary>
    public float PosY_TransformToItem;
    /// <summary>
    /// World y that the enlarged Card child moves to on hover; only y changes, x and z stay where
    /// they are.
    /// </summary>
    public float PosY_ShowCard;
    /// <summary>
    /// Local pose that a targeted spell snaps to while CardManager's bezier arrow is being aimed.
    /// </summary>
    public Vector2 SpellAppointPos;
    public Vector2 SpellAppointScale;
    /// <summary>
    /// World-space bounds for the dragged card's x and y, filled by the SetMaxPos and SetMinPos
    /// context-menu commands.
    /// </summary>
    public Vector3 MaxPos;
    public Vector3 MinPos;
    private Vector3 _offset; // 鼠标点击时的偏移量
    /// <summary>
    /// Resting pose, recorded only when a SetTransformData tween completes; BackToOrigin returns
    /// here and OnMouseExit restores _originLayer.
    /// </summary>
    private Vector3 _originPos;
    private Vector3 _originRotation;
    private int _originLayer;
    /// <summary>
    /// Tweener_SetPos, Tweener_Rotation, Tweener_Move and Tweener_Scale animate the layout or the
    /// inner Card child for hover; the Tweener_this* fields animate this root transform for
    /// dragging and returns.
    /// </summary>
    private Tweener Tweener_SetPos;
    private Tweener Tweener_Rotation;
    private Tweener Tweener_Move;
    private Tweener Tweener_Scale;
    private Tweener Tweener_thisMove;
    private Tweener Tweener_thisScale;
    private Tweener Tweener_thisRotation;
    /// <summary>
    /// Set for the first layout tween after SetData and for the discard flight; OnMouseDown, Drag,
    /// MouseUp and the hover handlers all return early while it is true.
    /// </summary>
    private bool _isLockMoving; // 是否锁定移动
    private bool _isDrag;
    [ReadOnly]
    public bool _isMoving;
    /// <summary>
    /// Set once auto-play commits; while it is true SetTransformData ignores reflow requests, so
    /// the hand layout cannot pull the card back mid-play.
    /// </summary>
    public bool _isPlay;
    /// <summary>
    /// Makes UseCard() run at most once per SetData, even if drag release and auto-play both reach
    /// it.
    /// </summary>
    public bool _isUsed;
    private Vector3 _mousePos
    {
        get
        {
            return CommonFunc.GetMousePos();
        }
    }

    private bool _isSpell
    {
        get{
            // Category is stored as a string, so it is compared against the enum member's name.
            return thisCardInfo.Category == CardCategory.Spell.ToString();
        }
    }
    private bool _isItem
    {
        get{
            return thisCardInfo.Category == CardCategory.Item.ToString();
        }
    }
    /// <summary>
    /// Land coordinate passed to effect conditions and results; only UseCard(Drag_LandItem) assigns
    /// it.
    /// </summary>
    private Vector2Int Coordinate;
    /// <summary>
    /// Makes only the first SetTransformData after SetData lock input until that tween finishes.
    /// </summary>
    private bool firstSetMove;

    private bool _haveTarget
    {
        get{
            // An effect string containing "Chosen" marks a card that needs a target; such spells
            // are aimed with the bezier arrow and excluded from auto-play.
            return thisCardInfo.EffectString.Contains("Chosen");
        }
    }
    public bool IsChosen; // 是否正在被选中
    #endregion

    #region 生命周期
    private BoxCollider2D boxCollider;

    private void Start()
    {
        EventManager.AddListener<RoundEnd>(HandleRoundEnd);
        EventManager.AddListener<RoundBegin>(HandleRoundBegin);
        EventManager.AddListener<TimeExplode>(HandleTimeExplode);
        EventManager.AddListener<TimeSafe>(HandleTimeSafe);
        
        boxCollider = GetComponent<BoxCollider2D>();
        // OnConsume starts with Fade, so consuming the card always animates it out and pools it.
        OnConsume += Fade;
    }

    public override void OnDestroy()
    {
        // Also called by hand from Destroy() and DiscardMove, so a card on its way to the pool
        // stops reacting to global events; SetData re-adds the listeners through Start.
        base.OnDestroy();
        EventManager.RemoveListener<RoundEnd>(HandleRoundEnd);
        EventManager.RemoveListener<RoundBegin>(HandleRoundBegin);
        EventManager.RemoveListener<TimeExplode>(HandleTimeExplode);
        EventManager.RemoveListener<TimeSafe>(HandleTimeSafe);
    }

    /// <summary>
    /// Drops every trigger subscription, so a pooled instance cannot keep firing the previous
    /// card's effects.
    /// </summary>
    private void ClearEffect()
    {
        OnDraw = null;
        OnPlay = null;
        OnConsume = null;
        OnRoundEnd = null;
        OnTimeSafe = null;
        OnTimeExplode = null;
        OnRoundBegin = null;
    }

    #endregion

    #region 数据

    /// <summary>
    /// Resets a pooled instance for cardInfo: it kills leftover tweens, restores the default pose
    /// and flags, subscribes one handler per trigger type found in EffectInfo and redraws the view.
    /// When needInvokeDraw is false, Draw handlers are bound but not fired.
    /// </summary>
    public void SetData(CardInfo cardInfo, bool needInvokeDraw = true)
    {
        // ClearEffect has to run before Start, so that Start's Fade subscription survives and
        // stays first in OnConsume's invocation list, ahead of OnConsumeHandler.
        ClearEffect();
        Start();
        if (Tweener_Rotation != null && Tweener_Rotation.IsActive())
        {
            Tweener_Move.Kill(false);
            Tweener_Scale.Kill(false);
            Tweener_Rotation.Kill(false);
        }

        if (Tweener_thisRotation != null && Tweener_thisRotation.IsActive())
        {
            Tweener_thisRotation.Kill(false);
        }


        // Both the inner Card child and the root are reset, so the next SetTransformData tween
        // starts from this fixed local position with no leftover hover or drag pose.
        Card.localRotation = Quaternion.identity;
        Card.localScale = Vector3.one;
        Card.localPosition = Vector3.zero;
        transform.localPosition = new Vector3(11, -5.58f);
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;

        Page_FastDiscard.SetActive(false);
        
        // Cleared so HandleRoundEnd and the other event forwarders fire again for this reused
        // instance.
        isDestroyed = false;

        _isUsed = false;
        firstSetMove = true;

        thisCardInfo = cardInfo;
        Script_FastDiscardAndSell.SetData(thisCardInfo, false);
        
        boxCollider.enabled = true;
        EntryParent.gameObject.SetActive(true);
        // Entries stay active but invisible until OnMouseEnter raises the alpha to 1.
        EntryParent.GetComponent<CanvasGroup>().alpha = 0;
        _isPlay = false;
        IsChosen = false;
        Trail.SetActive(false);
        thisCardInfo.SetPos(CardPos.Hand, -1);

        foreach (var item in TMP_NeedFade)
        {
            item.alpha = 1;
        }
        Card_Outline.GetComponent<Image>().material = Mat_Outline;
        // The ContainsMethod checks subscribe each handler once, even when several effects share a
        // trigger. That handler then runs every EffectInfo whose Trigger matches, so nothing runs
        // twice.
        for (int i = 0; i < thisCardInfo.EffectInfo.Count; i++)
        {
            switch (thisCardInfo.EffectInfo[i].Trigger)
            {
                case "Draw":
                    if(OnDraw == null || !OnDraw.GetInvocationList().ContainsMethod(OnDrawHandler)){
                        OnDraw += OnDrawHandler;
                    }
                    break;
                
                case "Play":
                    if(OnPlay == null || !OnPlay.GetInvocationList().ContainsMethod(OnPlayHandler)){
                        OnPlay += OnPlayHandler;
                    }
                    break;

                case "Consume": 
                    if(OnConsume == null || !OnConsume.GetInvocationList().ContainsMethod(OnConsumeHandler)){
                        OnConsume += OnConsumeHandler;
                    }
                    break;

                case "RoundEnd": 
                // Item cards skip RoundEnd, RoundBegin, TimeExplode, TimeSafe and Watch listening
                // while in hand; their Draw, Play and Consume handlers still bind.
                if(thisCardInfo.Category != "Item"){
                    if(OnRoundEnd == null || !OnRoundEnd.GetInvocationList().ContainsMethod(OnRoundEndHandler))
                    {
                        OnRoundEnd += OnRoundEndHandler;
                    }
                }
                    break;
                
                case "RoundBegin": 
                if(cardInfo.Category != "Item"){
                    if(OnRoundBegin == null || !OnRoundBegin.GetInvocationList().ContainsMethod((OnRoundBeginHandler)))
                    {
                        OnRoundBegin += OnRoundBeginHandler;
                    }
                }
                    break;
                
                case "TimeExplode": 
                if(thisCardInfo.Category != "Item"){
                    if(OnTimeExplode == null || !OnTimeExplode.GetInvocationList().ContainsMethod(OnTimeExplodeHandler))
                    {
                        OnTimeExplode += OnTimeExplodeHandler;
                    }
                }
                    break;
                
                case "TimeSafe": 
                if(thisCardInfo.Category != "Item"){
                    if(OnTimeSafe == null || !OnTimeSafe.GetInvocationList().ContainsMethod(OnTimeSafeHandler))
                    {
                        OnTimeSafe += OnTimeSafeHandler;
                    }
                }
                    break;

                default: 

                // The lazy groups split "Watch(type,value)" at the first comma and the first
                // closing parenthesis, so "Watch(Money,3)" adds type "Money" and value "3". A
                // trigger containing Watch that does not match throws, which aborts SetData; any
                // other unknown trigger is ignored.
                if (thisCardInfo.EffectInfo[i].Trigger.Contains("Watch"))
                {
                    string trigger = "Watch\\((.*?),(.*?)\\)";
                    Match match = Regex.Match(thisCardInfo.EffectInfo[i].Trigger, trigger);
                    if (match.Success)
                    {
                        string type = match.Groups[1].Value;
                        string value = match.Groups[2].Value;
                        _watchType.Add(type);
                        _watchValue.Add(value);
                        if(thisCardInfo.Category != "Item")
                        {
                            AddWatchListener();
                        }
                    }
                    else
                    {
                        throw new Exception("Watch字符串 " + thisCardInfo.EffectInfo[i].Trigger + " 不合规！");
                    }
                }
                break;
        }

        }

        // Draw effects fire only after every binding is in place and before UpdateView, so the
        // redraw reflects whatever they changed.
        if (needInvokeDraw)
        {
            OnDraw?.Invoke();
        }

        UpdateView();
    }

    /// <summary>
    /// Tweens the card to a hand slot over 0.25s. The resting pose, sorting layer and auto-play
    /// offset are committed only on completion, so hover and return animations always use a settled
    /// pose.
    /// </summary>
    public void SetTransformData(Vector3 pos, Vector3 rotation, int sortingOrder)
    {
        if (_isPlay)
        {
            return;
        }

        if (firstSetMove)
        {
            _isLockMoving = true;
            firstSetMove = false;
        }
        _isMoving = true;

        // Killing the previous position tween lets rapid reflows retarget smoothly; the rotation
        // tween is not stored and simply runs alongside.
        if (Tweener_SetPos != null && Tweener_SetPos.IsActive())
        {
            Tweener_SetPos.Kill(false);
        }
        Tweener_SetPos = (transform.DOLocalMove(pos, 0.25f,false))
            .SetEase(Ease.OutSine)
            .OnComplete(() =>
            {
                // The pose is stored in world space even though the move is local; BackToOrigin
                // uses world DOMove to match.
                _originPos = transform.position;
                _originRotation = transform.rotation.eulerAngles;
                _originLayer = sortingOrder;
                _isMoving = false;
                // Distance left to the auto-play goal: with AutoPlay_GoalY 2 and a resting local y
                // of -3 the offset is 5, and AutoPlay later rises two thirds of it.
                AutoPlay_OffsetY = AutoPlay_GoalY - transform.localPosition.y;
                // If the cursor already rests on the card when it settles, the hover state is
                // applied without waiting for a fresh OnMouseEnter.
                DetectMouse();
                _isLockMoving = false;
            });
         (transform.DOLocalRotate(rotation,0.25f))
            .SetEase(Ease.OutSine);
        // The sorting order applies at once, but _originLayer only updates on completion, so an
        // early OnMouseExit restores the previous layer.
        Canvas.sortingOrder = sortingOrder;
    }

    #endregion

    #region 外观方法

    /// <summary>
    /// Rebuilds the effect description, refreshes the card face, swaps the item sprite and
    /// regenerates one entry label per EntryID.
    /// </summary>
    public void UpdateView()
    {
        thisCardInfo.RebuildEffectDescription();
        Disp_Card.UpdateView(thisCardInfo);
        Disp_Card.SubCardDisappear();
        // When an AddressableAssetManager instance exists the sprite is looked up by ID; otherwise
        // it is looked up by name and spell flag.
        if (AddressableAssetManager.instance != null)
        {
            Item.GetComponent<Image>().sprite = ImageManager.instance.GetPictureByID(thisCardInfo.ID);
        }else{
            Item.GetComponent<Image>().sprite = ImageManager.instance.GetPictureByName(thisCardInfo.Name, _isSpell);
        }
        
        Item.GetComponent<Image>().SetNativeSize();
        if (Disp_Entries == null ||Disp_Entries.Count == 0)
        {
            Disp_Entries = new List<Disp_Entry>();
        }
        else
        {
            for (int i = Disp_Entries.Count - 1; i >= 0; i--)
            {
                Destroy(Disp_Entries[i].gameObject);
            }
            Disp_Entries.Clear();
        }
        
        for (int i = 0; i < thisCardInfo.EntryIDs.Count; i++)
        {
            Disp_Entry disp_Entry = Instantiate(Prefab_Entry, EntryParent);
            var entry = DataManager.instance.GetEntryByID(thisCardInfo.EntryIDs[i]);
            disp_Entry.SetText(entry.Name, entry.Explain);
            Disp_Entries.Add(disp_Entry);
        }
        // Forces the entry layout now, so the labels have their final sizes on the same frame they
        // are created.
        LayoutRebuilder.ForceRebuildLayoutImmediate(EntryParent.GetComponent<RectTransform>());
    }

    #endregion

    #region 输入

    /// <summary>
    /// Update only drives an active drag. A left release above the threshold plays the card; a
    /// right release always cancels back to the hand.
    /// </summary>
    private void Update()
    {
        if (_isDrag)
        {
            if (!hasRightClickTip && Time.time - _nowTipRightClickTime > TipRightClickTime)
            {
                hasRightClickTip = true;
                CardManager.Instance.Tip_RightClickToHand.parent = Canvas.transform;
                CardManager.Instance.Tip_RightClickToHand.localPosition = Offset_TipRightClick;
            }
            Drag();
            // Left releases elsewhere are handled by Unity's OnMouseUp callback below.
            if (Input.GetMouseButtonUp(0) && transform.localPosition.y > PosY_TransformToItem)
            {
                MouseUp(true);
            }

            if (Input.GetMouseButtonUp(1))
            {
                // A right-button release passes IsLeft false, which skips playing, trash and land
                // checks and just returns the card.
                MouseUp(false);
            }
        }
    }
    
    /// <summary>
    /// Starts a drag unless a manager state, card flag, input lock, the fast-discard page or
    /// auto-play blocks it. In hand-choosing mode a click toggles selection instead.
    /// </summary>
    public void OnMouseDown()
    {
        if (!CardManager.Instance.CanInteract ||
            CardManager.Instance.IsPointItem ||
            thisCardInfo.CannotPlay ||
            _isLockMoving ||
            CardManager.Instance.IsDragCard ||
            Page_FastDiscard.activeInHierarchy ||
            thisCardInfo.AutoPlay)
        {
            return;
        }

        EntryParent.gameObject.SetActive(false);
        Disp_Card.SubCardDisappear();
        
        // CardManager decides whether a choice or cancellation is accepted; IsChosen only flips
        // when it returns true.
        if (CardManager.Instance.IsChoosingHandCard)
        {
            if (IsChosen)
            {
                if (CardManager.Instance.CancelChooseHandCard(this))
                {
                    IsChosen = false;
                }
            }
            else
            {
                if(CardManager.Instance.ChooseHandCard(this))
                {
                    IsChosen = true;
                }
            }

            return;
        }

        // A spell cannot be picked up when playing is blocked or its health cost is not strictly
        // below current health: with cost 5 and health 5 the click is ignored.
        if (thisCardInfo.Category == CardCategory.Spell.ToString())
        {
            if (CardManager.Instance.CannotPlayCard == 1 ||
                thisCardInfo.GetHealthCost() >= GameFlowManager.instance.Health)
            {
                return;
            }
        }

        if (_isDrag == false)
        {
            ImageManager.instance.SetCursor(CursorType.Draging);
            // Pulls the card forward in z while dragging, above the other hand cards.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -6f);
            // The grab offset keeps the point clicked under the cursor instead of snapping the
            // card's centre to it.
            _offset = transform.position - _mousePos;

            if (Tweener_Rotation != null && Tweener_Rotation.IsActive())
            {
                Tweener_Move.Kill(false);
                Tweener_Scale.Kill(false);
                Tweener_Rotation.Kill(false);
            }

            if (Tweener_thisRotation != null && Tweener_thisRotation.IsActive())
            {
                Tweener_thisRotation.Kill(false);
            }

            // Levels the root and returns the Card child from any hover pose to flat, unscaled and
            // centred.
            Tweener_thisRotation = transform.DOLocalRotate(Vector3.zero, UpTime)
                .SetEase(Ease.OutSine);
            Tweener_Rotation = Card.DOLocalRotate(Vector3.zero, UpTime)
                .SetEase(Ease.OutSine);
            Tweener_Scale = Card.DOScale(Vector3.one, UpTime)
                .SetEase(Ease.OutSine);
            Tweener_Move = Card.DOLocalMove(Vector3.zero, UpTime, false)
                .SetEase(Ease.OutSine);
            Canvas.sortingOrder = 10;
            _isDrag = true;
            hasRightClickTip = false;
            _nowTipRightClickTime = Time.time;

            CardManager.Instance.IsDragCard = true;
            lastMouseDragMoveTime = Time.time; // 初始化上次移动时间
            // Only tilting (untargeted) spells move to the CardPreview layer; MouseUp puts the
            // whole hierarchy back on layer 0.
            if (NeedRotate())
            {
                SetLayerRecursively(gameObject, (int)Common.LayerMask.CardPreview);
            }
            LandManager.instance.isDragItem = true;

            RuntimeManager.PlayOneShot("event:/TakeCard");
        }


    }

    /// <summary>
    /// A right click on an idle card opens the fast-discard page; OnMouseDown refuses drags while
    /// that page is open.
    /// </summary>
    private void OnMouseOver()
    {
        if (CardManager.Instance.IsChoosingHandCard || _isDrag)
        {
            return;
        }
        if (Input.GetMouseButtonDown(1))
        {
            Page_FastDiscard.SetActive(true);
        }
    }

    /// <summary>
    /// Runs every frame of a drag: it tilts untargeted spells, follows the cursor within bounds and
    /// switches presentation when crossing the play threshold.
    /// </summary>
    public void Drag()
    {
        if(CardManager.Instance.IsPointItem || 
            CardManager.Instance.IsChoosingHandCard ||
            thisCardInfo.AutoPlay ||
            thisCardInfo.CannotPlay ||
            !_isDrag || _isLockMoving)
        {
            return;
        }
        if (thisCardInfo.Category == CardCategory.Spell.ToString())
        {
            if (CardManager.Instance.CannotPlayCard == 1 ||
                thisCardInfo.GetHealthCost() >= GameFlowManager.instance.Health)
            {
                return;
            }
        }
        
        if (NeedRotate())
        {
            // The direction is normalized, so its magnitude is 1, or 0 when the cursor has not
            // moved, which falls to the ease-back branch. Speed is therefore 1/timeDelta: a 0.02s
            // frame gives 50, and with RotationSpeed 2 each axis turns by direction × 1 degree
            // that frame.
            Vector3 mouseMoveDirection = (PosClamp(_offset + _mousePos) - transform.position).normalized;
            float timeDelta = Time.time - lastMouseDragMoveTime;
            if (mouseMoveDirection.magnitude > 0.05f && timeDelta > 0)
            {
                float mouseMoveSpeed = mouseMoveDirection.magnitude / timeDelta;
                float xAngle = mouseMoveDirection.y * RotationSpeed * mouseMoveSpeed / 100;
                float yAngle = -mouseMoveDirection.x * RotationSpeed * mouseMoveSpeed / 100;
                // The new turn is stacked on the current rotation and then clamped, so tilt builds
                // up while the cursor moves and stops at limitAngle.
                transform.localRotation = ClampRotation(Quaternion.Euler(xAngle, yAngle, 0f) * transform.localRotation);
            }
            else
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.identity, 
                    RotationBackSpeed * Time.deltaTime);
            }
        }
        // lastMouseDragMoveTime updates every frame, so timeDelta above is really the frame
        // interval.
        transform.position = PosClamp(_offset + _mousePos);
        lastMouseDragMoveTime = Time.time;

        if (transform.localPosition.y > PosY_TransformToItem)
        {
            ActiveOutline();
            // A targeted spell leaves free dragging here: it snaps to the aim pose, hands control
            // to CardManager's bezier arrow and clears _isDrag, so Update stops calling Drag and
            // MouseUp.
            if ((_isSpell &&  _haveTarget))
            {
                if(Tweener_thisMove != null && Tweener_thisMove.IsActive()){
                    Tweener_thisMove.Kill(false);
                }
                if(Tweener_thisScale != null && Tweener_thisScale.IsActive()){
                    Tweener_thisScale.Kill(false);
                }
                Tweener_thisMove = transform.DOLocalMove(SpellAppointPos, 0.1f)
                    .SetEase(Ease.OutSine);
                Tweener_thisScale = transform.DOScale(SpellAppointScale, 0.1f)
                    .SetEase(Ease.OutSine);
                CardManager.Instance.BeginBezierArrow(this);
                _isDrag = false;
                CardManager.Instance.Tip_RightClickToHand.parent = null;
            }
            else if (_isItem )
            {
                CardPage.SetActive(false);
                Item.SetActive(true);
                Item.transform.position = _mousePos;
            }
        }
        else
        {
            DisactiveOutline();
            // Below the threshold the face is restored, except for targeted spells, which were
            // already taken out of the drag.
            if (!(_isSpell && _haveTarget))
            {
                CardPage.SetActive(true);
                Item.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Resets the cursor on every release. MouseUp runs only when the card is above the play
    /// threshold or at a local x below -6.
    /// </summary>
    public void OnMouseUp()
    {
        ImageManager.instance.SetCursor(CursorType.Drag);
        LandManager.instance.isDragItem = false;
        if (transform.localPosition.y > PosY_TransformToItem || transform.localPosition.x < -6f)
        {
            MouseUp(true);
            
        }
    }

    /// <summary>
    /// Ends a drag. A left release of a non-item above the threshold plays it; otherwise a left
    /// release raycasts for a TrashCan or an empty Land, and the card is sent back to its slot.
    /// </summary>
    public void MouseUp(bool IsLeft)
    {
        if(!CardManager.Instance.CanInteract ||
            CardManager.Instance.IsPointItem || 
            thisCardInfo.AutoPlay || 
            CardManager.Instance.IsChoosingHandCard ||
            _isLockMoving)
        {
            return;        
        }
        // Undoes the CardPreview layer that OnMouseDown may have set.
        SetLayerRecursively(gameObject, 0);
        CardManager.Instance.BezierArrow.gameObject.SetActive(false);  
        _isDrag = false;
        CardManager.Instance.Tip_RightClickToHand.parent = null;
        CardManager.Instance.IsDragCard = false;
        if (transform.localPosition.y > PosY_TransformToItem & IsLeft && !_isItem)
        {
            ImageManager.instance.SetCursor(CursorType.Normal);
            UseCard();
        }
        else
        {
            if (IsLeft)
            {
                // A raycast with zero direction only reports the collider under the cursor point.
                var hit = Physics2D.Raycast(_mousePos, Vector2.zero);
                if (hit.collider != null)
                {
                    if (hit.collider.CompareTag("TrashCan"))
                    {
                        // The trash can discards straight away, without the flight animation.
                        DiscardThis(false);
                    }
                    else if (hit.collider.CompareTag("Land"))
                    {
                        // Only item cards may be placed, and only onto a Land reporting IsEmpty.
                        if (hit.collider.GetComponent<Land>().IsEmpty && _isItem)
                        {
                            ImageManager.instance.SetCursor(CursorType.Normal);
                            UseCard(hit.collider.GetComponent<Land>());
                        }
                    }
                }
            }
           
            EntryParent.gameObject.SetActive(true);
            BackToOrigin();
            
            CardPage.SetActive(true);
            Item.SetActive(false);
        }
    }

    #endregion

    #region 动画

    /// <summary>
    /// Derivative cards get no hover effects; other cards are enlarged only when no drag, choice or
    /// lock is in progress.
    /// </summary>
    public void OnMouseEnter()
    {
        if (thisCardInfo.Category == "Derivative")
        {
            return;
        }
        if(_isDrag || !CardManager.Instance.CanInteract ||
            CardManager.Instance.IsPointItem ||
            CardManager.Instance.IsChoosingHandCard ||
            CardManager.Instance.IsDragCard ||
            _isLockMoving)
        {
            return;
        }
        Disp_Card.SubCardAppear();
        EntryParent.GetComponent<CanvasGroup>().alpha = 1;
        Canvas.sortingOrder = 10;
        AniLarger();
    }

    /// <summary>
    /// Scales the inner Card to 1.5 and lifts it in world space to PosY_ShowCard, replacing any
    /// running hover tweens.
    /// </summary>
    public void AniLarger()
    {
        if (Tweener_Rotation != null && Tweener_Rotation.IsActive())
        {
            Tweener_Move.Kill(false);
            Tweener_Scale.Kill(false);
            Tweener_Rotation.Kill(false);
        }
        Tweener_Rotation = Card.DORotate(new Vector3(0, 0,0), UpTime)
            .SetEase(Ease.OutSine);
        Tweener_Scale = Card.DOScale(new Vector3(1.5f,1.5f,1.5f), UpTime)
            .SetEase(Ease.OutSine);
        Vector3 pos_Move = new Vector3(Card.position.x, PosY_ShowCard, Card.position.z);
        Tweener_Move = Card.DOMove(pos_Move, UpTime, false)
            .SetEase(Ease.OutSine);
    }

    /// <summary>
    /// Reverses the hover: it closes the fast-discard page, hides the entries and restores the
    /// sorting layer recorded by the last layout.
    /// </summary>
    public void OnMouseExit()
    {
        if (thisCardInfo.Category == "Derivative")
        {
            return;
        }
        if(_isDrag || !CardManager.Instance.CanInteract ||
            CardManager.Instance.IsPointItem ||
            CardManager.Instance.IsChoosingHandCard ||
            CardManager.Instance.IsDragCard||
            _isLockMoving)
        {
            return;
        }
        Page_FastDiscard.SetActive(false);
        ImageManager.instance.SetCursor(CursorType.Normal);
        Disp_Card.SubCardDisappear();
        EntryParent.GetComponent<CanvasGroup>().alpha = 0;
        Canvas.sortingOrder = _originLayer;
        AniSmaller();
    }

    /// <summary>
    /// Returns the inner Card to its local identity pose over BackTime.
    /// </summary>
    public void AniSmaller()
    {
        if (Tweener_Rotation != null && Tweener_Rotation.IsActive())
        {
            Tweener_Move.Kill(false);
            Tweener_Scale.Kill(false);
            Tweener_Rotation.Kill(false);
        }
        Tweener_Rotation = Card.DOLocalRotate(Vector3.zero, BackTime)
            .SetEase(Ease.OutSine);
        Tweener_Scale = Card.DOScale(Vector3.one, BackTime)
            .SetEase(Ease.OutSine);
        Tweener_Move = Card.DOLocalMove(Vector3.zero, BackTime, false)
            .SetEase(Ease.OutSine);
    }

    

    /// <summary>
    /// Tweens the root back to the pose recorded by the last finished SetTransformData, in world
    /// space.
    /// </summary>
    public void BackToOrigin()
    {
        DisactiveOutline();
        CardManager.Instance.IsDragCard = false;
        Canvas.sortingOrder = _originLayer;
        if (Tweener_thisMove != null && Tweener_thisMove.IsActive())
        {
            Tweener_thisScale.Kill(false);
            Tweener_thisRotation.Kill(false);
            Tweener_thisMove.Kill(false);
        }
        Tweener_thisRotation = transform.DOLocalRotate(_originRotation, BackTime)
            .SetEase(Ease.OutSine);
        Tweener_thisScale = transform.DOScale(Vector3.one, BackTime)
            .SetEase(Ease.OutSine);
        Tweener_thisMove = transform.DOMove(_originPos, BackTime, false)
            .SetEase(Ease.OutSine);
    }

    /// <summary>
    /// Kills the discard and auto-play sequences, detaches listeners and returns the instance to
    /// CardManager's pool. Calls that pass an object, such as Destroy(gameObject), go to Unity's
    /// Object.Destroy instead.
    /// </summary>
    public void Destroy()
    {
        if(seq != null && seq.IsActive()){
            seq.Kill();
        }
        if(AutoplaySeq != null && AutoplaySeq.IsActive()){
            AutoplaySeq.Kill();
        }
        OnDestroy();
        CardManager.Instance.ReturnToPool(this);
    }

    #endregion

    /// <summary>
    /// Parameterless wrapper, because TryAutoPlay schedules it through a string-based Invoke, which
    /// cannot pass arguments.
    /// </summary>
    public void AutoPlayNoPar()
    {
        AutoPlay(0.2f,0.7f);
    }

    #region 自动功能

    /// <summary>
    /// The AutoPlay and DetectAutoPlay parameters of the same name shadow this field.
    /// </summary>
    public float AutoPlay_UpTime = 0.2f;
    [Header("自动打出")]
    private float AutoPlay_OffsetY;
    public float AutoPlay_GoalY;
    private Sequence AutoplaySeq;
    private Sequence seq;

    /// <summary>
    /// Calls OnMouseEnter when the cursor point already lies inside the card's collider.
    /// </summary>
    private void DetectMouse()
    {
        if (boxCollider != null)
        {
            Vector2 mousePosition = CommonFunc.GetMousePos();
            bool isHovering = boxCollider.OverlapPoint(mousePosition);
            if (isHovering)
            {
                OnMouseEnter();
            }
        }
    }

    /// <summary>
    /// Returns true whenever it calls AutoPlay, even if AutoPlay's own checks then stop it; it
    /// returns false for cards already playing, still moving or not flagged AutoPlay.
    /// </summary>
    public bool DetectAutoPlay(float AutoPlay_UpTime = 0.2f, float percent = 0.8f)
    {
        if (_isPlay || _isMoving || !thisCardInfo.AutoPlay)
        {
            return false;
        }
        AutoPlay(AutoPlay_UpTime, percent);
        return true;
    }

    [Button]
    public void AutoPlay(float AutoPlay_UpTime = 0.2f, float percent = 0.7f)
    {
        if(thisCardInfo.EffectString.Contains("Chosen") 
            || thisCardInfo.Category == CardCategory.Item.ToString() ||
            thisCardInfo.CannotPlay || _isPlay || isDestroyed)
        {
            return;
        }
        // A spell that fails the cost check stops here; other categories continue to UseCard,
        // which applies the same check again.
        if (CardManager.Instance.CannotPlayCard == 1 ||
            thisCardInfo.GetHealthCost() >= GameFlowManager.instance.Health)
        {
            if (thisCardInfo.Category == CardCategory.Spell.ToString())
            {
                return;
            }
        }
        // Sorting order 1 and a disabled collider take the card out of hover and click handling
        // for the rest of its life.
        Canvas.sortingOrder = 1;
        boxCollider.enabled = false;
        _isPlay = true;
        _isMoving = true;
        // The final true makes the delay ignore timeScale, so the CardManager flag clears even
        // while the game is paused or slowed.
        DOVirtual.DelayedCall(0.005f, () =>
        {
            CardManager.Instance.IsAutoPlay = false;
        }, true);
        //先跟随下落
        Vector3 tempPos = new Vector3(transform.localPosition.x, transform.localPosition.y + AutoPlay_OffsetY / 3 * 2
            , transform.localPosition.z);

        // With AutoPlay_OffsetY 6 the card rises 4 local units while rotating level.
        bool hasReachedHalfway = false;
        Sequence AutoplaySeq = DOTween.Sequence();
        AutoplaySeq.Append(transform.DOLocalRotate(Vector3.zero, AutoPlay_UpTime)
                .SetEase(Ease.InSine))
            .Join(transform.DOLocalMove(tempPos, AutoPlay_UpTime, false)
                .SetEase(Ease.OutSine));
        AutoplaySeq.OnUpdate(() => 
        {
            // UseCard fires once when elapsed progress reaches percent: with 0.2s and 0.7 that is
            // about 0.14s in; hasReachedHalfway blocks later frames.
            if (!hasReachedHalfway && AutoplaySeq.ElapsedPercentage() >= percent)
            {
                UseCard(); // 只在刚过半程时调用一次
                hasReachedHalfway = true;
            }
        });
    }
    
    /// <summary>
    /// Applies the same gates as AutoPlay, but fails any card on cost, not just spells. It then
    /// schedules AutoPlayNoPar after delayTime, which always uses 0.2s and 0.7.
    /// </summary>
    public void TryAutoPlay(float delayTime = 0)
    {
        if (thisCardInfo.EffectString.Contains("Chosen")
            || thisCardInfo.Category == CardCategory.Item.ToString() || thisCardInfo.CannotPlay || _isPlay)
        {
            return;
        }
        if (CardManager.Instance.CannotPlayCard == 1 ||
            thisCardInfo.GetHealthCost() >= GameFlowManager.instance.Health)
        {
            return;
        }
        
        Invoke("AutoPlayNoPar", delayTime);
    }
    #endregion

    #region 弃牌或卖牌

    /// <summary>
    /// Removes the card from the hand; with needAni false it is pooled at once, otherwise it flies
    /// off through DiscardMove.
    /// </summary>
    public void DiscardThis(bool needAni = true)
    {
        ImageManager.instance.SetCursor(CursorType.Normal);
        CardManager.Instance.DiscardItem(thisCardInfo);
        CardManager.Instance.DeleteHandCard(this);
        if (!needAni)
        {
            Destroy();
            return;
        }
        DiscardMove();
    }

    #region 飞入弃牌堆

    [Header("飞入弃牌堆或者背包")] 
    public float DicardMoveHeight = 4;
    /// <summary>
    /// Number of sampled Bezier points the discard flight follows.
    /// </summary>
    public int pathCount = 10;
    
    /// <summary>
    /// Flies the card along a sampled quadratic Bezier curve to the left end point when isDiscard
    /// is true, or the mirrored right one when false, then pools it on completion.
    /// </summary>
    public void DiscardMove(bool isDiscard = true)
    {
        Debug.Log(thisCardInfo.Name + "飞入弃牌堆/背包");
        _isLockMoving = true;
        _isMoving = true;
        EntryParent.gameObject.SetActive(false);
        Page_FastDiscard.SetActive(false);
        Card_Outline.SetActive(false);
        // Listeners are detached first, so the card in flight ignores round and time events.
        OnDestroy();
        transform.localRotation = Quaternion.identity;
        float moveDuration = 0.55f;
        Vector3 startPos = transform.localPosition;
        Vector3 endPos = isDiscard ? new Vector3(-7.62f, -4.22f, 1.3f) : new Vector3(7.62f, -4.22f, 1.3f);
        
        // 2. 计算抛物线路径点
        Vector3 midDown = (startPos + endPos) * 0.1f;
        Vector3 controlPoint = midDown + Vector3.up * DicardMoveHeight;
        Vector3[] path = new Vector3[pathCount];
        
        for (int i = 0; i < pathCount; i++) {
            // Samples run from t = 1/pathCount to 1: with 10 points, t is 0.1 to 1.0, so the path
            // skips the start and ends exactly at endPos.
            float t = (i + 1) / (float)pathCount;
            path[i] = GetBezierPoint(t, startPos, controlPoint, endPos);
        }

        // 3. 计算精确旋转角度
        Vector3 pathDirection = endPos - startPos;
        // The -90 turns the card's up axis along the straight start-to-end direction: a path going
        // straight left gives atan2 180 and a final angle of 90.
        float exactAngle = Mathf.Atan2(pathDirection.y, pathDirection.x) * Mathf.Rad2Deg - 90f;

        // The trail appears after a seventh of the flight, about 0.079s.
        DOVirtual.DelayedCall(moveDuration / 7, () =>
        {
            Trail.SetActive(true);
        }, true);

        seq = DOTween.Sequence();
        // The card shrinks to 0.3 in the first sixth of the flight and finishes its turn within
        // the first third, while the path eases in.
        seq.Append(transform.DOLocalPath(path, moveDuration, PathType.Linear)
                .SetEase(Ease.InSine))
            .Join(transform.DOScale(new Vector3(0.3f, 0.3f, 0.3f), moveDuration / 6)
                .SetEase(Ease.OutQuad))
            .Join(transform.DORotate(exactAngle * Vector3.forward, moveDuration /3))
            .OnComplete(() =>
            {
                Destroy();
            });
    }
    
    /// <summary>
    /// Quadratic Bezier: t=0 gives start, t=1 gives end, and t=0.5 gives 0.25·start + 0.5·center +
    /// 0.25·end.
    /// </summary>
    public static Vector3 GetBezierPoint(float t, Vector3 start, Vector3 center, Vector3 end)
    {
        float u = 1 - t;
        return u * u * start + 2 * t * u * center + t * t * end;
    }

    #endregion

    /// <summary>
    /// Broadcasts a money gain of SellPrice from MoneyPos, records it as card income, removes the
    /// card from the hand and pools it without animation.
    /// </summary>
    public void SellThis()
    {
        MoneyChangeEvent evt = Events.MoneyChangeEvent;
        evt.Source = "Sell";
        evt.ChangeValue = thisCardInfo.SellPrice;
        evt.SourcePos = MoneyPos.position;
        EventManager.Broadcast(evt);
        Disp_Conclusion.instance.AddCardIncome(thisCardInfo.ID, thisCardInfo.SellPrice);
        ImageManager.instance.SetCursor(CursorType.Normal);
        CardManager.Instance.DeleteHandCard(this);
        Destroy();
    }

    #endregion

    #region 杂项功能

    /// <summary>
    /// Editor context-menu commands that capture the current world position as a drag bound.
    /// </summary>
    [ContextMenu("SetMaxPos")]
    public void SetMaxPos()
    {
        MaxPos = transform.position;
    }

    [ContextMenu("SetMinPos")]
    public void SetMinPos()
    {
        MinPos = transform.position;
    }

    /// <summary>
    /// Clamps x and y to the drag bounds and forces z to -1 for spells and 1 otherwise: x 12 with
    /// MaxPos.x 8 becomes 8.
    /// </summary>
    private Vector3 PosClamp(Vector3 nowPos)
    {
        float tempZ = 0;
        if (_isSpell)
        {
            tempZ = -1;
        }
        else
        {
            tempZ = 1;
        }

        Vector3 newPos = new Vector3
        {
            x = Mathf.Clamp(nowPos.x, MinPos.x, MaxPos.x),
            y = Mathf.Clamp(nowPos.y, MinPos.y, MaxPos.y),
            z = tempZ

        };
        return newPos;
    }

    /// <summary>
    /// Depth-first: the object's layer is set before those of its children.
    /// </summary>
    public void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }


    #region 旋转

    /// <summary>
    /// Keeps the rotation axis and limits the angle to limitAngle degrees: a 30° turn with a limit
    /// of 15 becomes 15°.
    /// </summary>
    private Quaternion ClampRotation(Quaternion q)
    {
        q.ToAngleAxis(out float angle, out Vector3 axis);
        angle = Mathf.Clamp(angle, -limitAngle, limitAngle);
        return Quaternion.AngleAxis(angle, axis);
    }

    /// <summary>
    /// Only spells without a target tilt while dragged.
    /// </summary>
    private bool NeedRotate()
    {
        return _isSpell && !_haveTarget;
    }
    
    #endregion

    #region 触发效果

    /// <summary>
    /// The forwarders check isDestroyed, so an instance marked destroyed stays silent even if a
    /// listener remains registered.
    /// </summary>
    public void HandleRoundEnd(Manager.RoundEnd evt)
    {
        if(!isDestroyed)
        {
            OnRoundEnd?.Invoke();
        }
    }

    public void HandleRoundBegin(Manager.RoundBegin evt)
    {
        if(!isDestroyed)
        {
            OnRoundBegin?.Invoke();
        }
    }

    public void HandleTimeExplode(Manager.TimeExplode evt)
    {
        if(!isDestroyed)
        {
            OnTimeExplode?.Invoke();
        }
    }

    public void HandleTimeSafe(Manager.TimeSafe evt)
    {
        if(!isDestroyed)
        {
            OnTimeSafe?.Invoke();
        }
    }

    #endregion

    #region Watch机制

    /// <summary>
    /// Adds specialNum to SpecialVal and queues the watched effect on LandManager instead of
    /// running it immediately. It then marks this card and all cards dirty for the optimized effect
    /// handler.
    /// </summary>
    public override void ExecuteWatch(string trigger, int specialNum = 1)
    {
        thisCardInfo.SpecialVal += specialNum;
        LandManager.instance.EnqueueWatch(
            () => { ExecuteEffect(trigger); },false);
        EffectHandleOptimized.MarkCardDirty(thisCardInfo);
        EffectHandleOptimized.MarkAllCardsDirty();
    }

    #endregion

    #region 特殊效果

    /// <summary>
    /// Per-trigger delegates filled by SetData and emptied by ClearEffect; the Handle* methods and
    /// UseCard invoke them.
    /// </summary>
    public Action OnRoundEnd;
    
    public Action OnRoundBegin;
    
    public Action OnTimeExplode;
    public Action OnTimeSafe;
    public Action OnPlay;
    public Action OnDraw;
    public Action OnConsume;
    
    #endregion

    #region 卡牌功能

    /// <summary>
    /// Plays a non-item card from the hand: it takes it through CardManager unless it returns to
    /// the bag, fires Play effects, broadcasts PlayCard and consumes it if required.
    /// </summary>
    public void UseCard()
    {
        if (_isUsed)
        {
            return;
        }

        _isUsed = true;

        // A spell that cannot be afforded is restored to an interactive hand state and relaid out
        // by CardManager instead of being played.
        if (CardManager.Instance.CannotPlayCard == 1 ||
            thisCardInfo.GetHealthCost() >= GameFlowManager.instance.Health)
        {
            if (thisCardInfo.Category == CardCategory.Spell.ToString())
            {
                
                _isPlay = false;
                _isMoving = false;
                boxCollider.enabled = true;
                CardManager.Instance.UpdateHandCard();
                OnMouseExit();
                return;
            }
        }

        if (_isItem)
        {
            Debug.Log("不能对物品使用物品！");
            return;
        }
        // TempTimeLabel survives ClearTemp only long enough for the Play effects to read it, then
        // it is cleared again.
        int tempTimeLabel = thisCardInfo.TempTimeLabel;
        thisCardInfo.ClearTemp();
        // A BackBag card that is not consumed skips PlayHandCard here and goes through
        // PlayBackBagCard after its effects.
        if (thisCardInfo.BackBag && !thisCardInfo.NeedConsumed)
        {
            
        }
        else
        {
            CardManager.Instance.PlayHandCard(this, false);
        }
        
        thisCardInfo.TempTimeLabel = tempTimeLabel;
        OnPlay?.Invoke();
        thisCardInfo.ClearTemp();
        SFX_PlayCard();;
        if (thisCardInfo.BackBag && !thisCardInfo.NeedConsumed)
        {
            CardManager.Instance.PlayBackBagCard(this);
        }
        Debug.Log("使用卡牌" + thisCardInfo.Name);
        PlayCard evt = Events.PlayCard;
        evt.Card = thisCardInfo;
        EventManager.Broadcast(evt);
        // Consuming runs Fade first and then OnConsumeHandler, so the fade starts before the
        // consume effects.
        if (thisCardInfo.NeedConsumed)
        {
            OnConsume?.Invoke();
        }
    }
    
    /// <summary>
    /// Places an item card on the given Land, fires its Play effects and removes this object with
    /// Unity's Object.Destroy instead of pooling it.
    /// </summary>
    public void UseCard(Land land)
    {
        if (!_isItem)
        {
            Debug.Log("不能对地面使用法术！");
            return;
        }
        int tempTimeLabel = thisCardInfo.TempTimeLabel;
        thisCardInfo.ClearTemp();
        LandManager.instance.PlaceItem(land.Coordinate, thisCardInfo, true);
        CardManager.Instance.PlayHandCard(this, true);
        thisCardInfo.TempTimeLabel = tempTimeLabel;
        OnPlay?.Invoke();
        thisCardInfo.ClearTemp();
        Destroy(gameObject);
    }
    
    /// <summary>
    /// Like UseCard() but aimed at a land item: it stores that item's coordinate for effect checks
    /// and has no affordability check.
    /// </summary>
    public void UseCard(Drag_LandItem item)
    {
        if (_isItem)
        {
            Debug.Log("不能对物品使用物品！");
            return;
        }
        Coordinate = item.Coordinate;
        int tempTimeLabel = thisCardInfo.TempTimeLabel;
        thisCardInfo.ClearTemp();
        if (thisCardInfo.BackBag && !thisCardInfo.NeedConsumed)
        {
            
        }
        else
        {
            CardManager.Instance.PlayHandCard(this, false);
        }
        
        thisCardInfo.TempTimeLabel = tempTimeLabel;
        OnPlay?.Invoke();
        thisCardInfo.ClearTemp();
        SFX_PlayCard();
        if (thisCardInfo.BackBag && !thisCardInfo.NeedConsumed)
        {
            CardManager.Instance.PlayBackBagCard(this);
        }
        
        PlayCard evt = Events.PlayCard;
        evt.Card = thisCardInfo;
        EventManager.Broadcast(evt);
        Debug.Log("Coordinate: " + item.Coordinate.ToString());
        if (thisCardInfo.NeedConsumed)
        {
            OnConsume?.Invoke();
        }
    }

    /// <summary>
    /// Each trigger repeats the card's multiplier times the global one: 2 × 1 runs twice, and 0 on
    /// either side runs nothing.
    /// </summary>
    public void OnRoundEndHandler()
    {
        int times = thisCardInfo.RoundEndTimes * GameFlowManager.instance.RoundEndTimes;
        ExecuteEffect("RoundEnd", times);
    }
    
    public void OnRoundBeginHandler()
    {
        int times = thisCardInfo.RoundBeginTimes * GameFlowManager.instance.RoundBeginTimes;
        ExecuteEffect("RoundBegin", times);
    }

    public void OnTimeExplodeHandler()
    {
        int times = thisCardInfo.TimeExplodeTimes * GameFlowManager.instance.TimeExplodeTimes;
        ExecuteEffect("TimeExplode", times);
    }
    public void OnTimeSafeHandler()
    {
        int times = thisCardInfo.TimeSafeTimes * GameFlowManager.instance.TimeSafeTimes;
        ExecuteEffect("TimeSafe", times);
    }
    
    public void OnDrawHandler()
    {
        int times = thisCardInfo.DrawTimes * GameFlowManager.instance.DrawTimes;
        ExecuteEffect("Draw", times);
    }

    /// <summary>
    /// Spells add a one-shot bonus: PlayTimes 1, global 2 and bonus 1 give 3 runs, and the bonus is
    /// then lowered by one.
    /// </summary>
    public void OnPlayHandler()
    {
        int nextTimes = 0;
        if (thisCardInfo.Category == CardCategory.Spell.ToString())
        {
            nextTimes = BuffManager.instance.NextSpellPlayTimesPlus;
        }

        if (Disp_Conclusion.instance != null)
        {
            // Only Spell and Derivative cards count toward the play tally in the conclusion
            // screen.
            if (thisCardInfo.Category == CardCategory.Spell.ToString() || 
                thisCardInfo.Category == CardCategory.Derivative.ToString())
            {
                Disp_Conclusion.instance.AddCardNum(thisCardInfo.ID, 1);
            }
        }
        RecordManager.instance.OnCardPlay(thisCardInfo.Name);
        int times = thisCardInfo.PlayTimes * GameFlowManager.instance.PlayTimes + nextTimes;
        if (nextTimes > 0)
        {
            BuffManager.instance.ChangeNextSpellPlayTimesPlus(-1, false);
        }
        ExecuteEffect("Play", times);
    }

    public void OnConsumeHandler()
    {
        int times = thisCardInfo.ConsumeTimes * GameFlowManager.instance.ConsumeTimes;
        ExecuteEffect("Consume", times);
    }
    
    #endregion

    #region 卡牌效果

    /// <summary>
    /// For each EffectInfo whose Trigger equals triggerName, repeats resultTimes times: every
    /// behaviour whose If passes runs each of its Result strings. Zero or negative resultTimes runs
    /// no behaviours.
    /// </summary>
    public void ExecuteEffect(string triggerName, int resultTimes = 1)
    {
        foreach (EffectInfo effectInfo in thisCardInfo.EffectInfo)
        {
            if(effectInfo.Trigger == triggerName)
            {
                for(int i = 0; i < resultTimes; i++)
                {
                    foreach (BehaviourInfo behaviourInfo in effectInfo.Behaviours)
                    {
                        if (EffectHandle.CheckIf(behaviourInfo.If, thisCardInfo, Coordinate))
                        {
                            for (int index = 0; index < behaviourInfo.Result.Count; index++)
                            {
                                string result = behaviourInfo.Result[index];
                                var hasCountVal = EffectHandle.IsResultFunc(result) ? false : result.Split(',')[1] == "CountVal";
                                int temp;
                                // Any non-zero amount reported through temp is credited to this
                                // card's income in the conclusion screen.
                                EffectHandleOptimized.ExecuteResultFast(result,"[" + triggerName + "]" + thisCardInfo.Name, out temp, thisCardInfo, Coordinate, MoneyPos.position);
                                if (Disp_Conclusion.instance != null && temp != 0)
                                {
                                    Disp_Conclusion.instance.AddCardIncome(thisCardInfo.ID, temp);
                                }
                            }
                        }
                    }
                }

                // Runs after each matching EffectInfo, so a card flagged CannotPlay is pushed out
                // through PlayHandCard once per matching entry.
                if (thisCardInfo.CannotPlay)
                {
                    Debug.Log("强制打出了" + thisCardInfo.Name + "！");
                    CardManager.Instance.PlayHandCard(this, false);
                }
            }
        }
    }

    #endregion

    #region 消耗时功能

    [Header("Fade")]
    public Material FadeMaterial;
    public float FadeTime = 0.2f;
    public float FadePauseTime = 0.1f;
    /// <summary>
    /// A per-use copy of FadeMaterial, so animating _FadeAmount leaves the shared asset untouched;
    /// it is destroyed when the fade completes.
    /// </summary>
    private Material _tempFadeMaterial;
    public TextMeshProUGUI[] TMP_NeedFade;

    public ParticleSystem VFX_FadeSmoke;
    
    /// <summary>
    /// Consume animation: it disables input, moves non-derivative cards to a fixed local spot,
    /// dissolves the sprite and fades the texts, then pools the card.
    /// </summary>
    private void Fade()
    {
        Card_Outline.SetActive(false);
        _isMoving = true;
        boxCollider.enabled = false;
        transform.localRotation = Quaternion.identity;
        _tempFadeMaterial = new Material(FadeMaterial);
        transform.GetChild(0).GetComponent<SpriteRenderer>().material = _tempFadeMaterial;
        transform.GetChild(0).GetComponent<AllIn1SpriteShader.AllIn1Shader>().ApplyMaterialToHierarchy();
        var seq = DOTween.Sequence();
        // Auto-played cards hold briefly before fading so their rise is visible.
        if (thisCardInfo.AutoPlay)
        {
            seq.AppendInterval(FadePauseTime);
        }
        DOVirtual.DelayedCall(FadePauseTime / 1.5f, () =>
        {
            VFX_FadeSmoke.gameObject.SetActive(true);
        }, true);

        // Derivatives rise a third of AutoPlay_OffsetY; other cards first move to (-0.8, 0), and
        // the join below then keeps them there during the dissolve.
        Vector3 pos = transform.localPosition + new Vector3(0, AutoPlay_OffsetY /3* 1, 0);;
        if (thisCardInfo.Category != CardCategory.Derivative.ToString())
        {
            transform.localRotation = Quaternion.Euler(0, 0, 0);
            pos = new Vector3(-0.8f, 0 );
            seq.Append(transform.DOLocalMove(pos, 0.25f)
                .SetEase(Ease.OutSine));
        }
        
        // The dissolve stops at 0.89 rather than 1; the object is pooled right after.
        seq.Append(_tempFadeMaterial.DOFloat(0.89f, "_FadeAmount", FadeTime)
            .SetEase(Ease.OutSine));
        seq.Join(transform.DOLocalMove(pos, FadeTime / 2)
            .SetEase(Ease.OutSine));
        foreach (var item in TMP_NeedFade)
        {
            seq.Join(item.DOFade(0, FadeTime / 2));
        }
        seq.OnComplete(() =>
        {
            
            Destroy(_tempFadeMaterial);
            Destroy();
        });
    }

    #endregion

    #endregion

    #region 卡牌外观

    public void ActiveOutline()
    {
        Card_Outline.SetActive(true);
    }

    public void DisactiveOutline()
    {
        Card_Outline.SetActive(false);
    }

    private void SFX_PlayCard()
    {
        RuntimeManager.PlayOneShot("event:/PlayCard");
    }

    #endregion

    /// <summary>
    /// Editor button that calls ChangeEffectPar(0, 1f) on the current card data.
    /// </summary>
    [Button]
    public void TestRebuild()
    {
        thisCardInfo.ChangeEffectPar(0,1f);
    }
}
