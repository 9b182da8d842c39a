/*
 * Shows a card or pendant pack and runs it from placement to opening. SetData picks a sprite by
 * guarantee level and plays the "In" Spine animation; when "In" completes, hover is enabled. A
 * click opens the pack through AwardManager and plays a glow chosen by the returned id. Each
 * frame, Update either tilts the pack toward the mouse while hovered or steps an idle wobble
 * through four corner rotations, and moves the shine image against the tilt. canClick and
 * canMouseInteract gate input, and SetData re-arms both for the next pack.
 */
using Common;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class CardPack : MonoBehaviour {
    /// <summary>
    /// Scales how far the shine moves per unit of idle tilt; ShineMouseEnterOffset does the same
    /// while hovered.
    /// </summary>
    public float ShineIdleOffset = 1;
    public float ShineMouseEnterOffset = 2;
    /// <summary>
    /// Multiplied by deltaTime to give the Slerp fraction per frame: 0.2 at 60 fps moves about
    /// 0.33% of the remaining way each frame.
    /// </summary>
    public float RotateSpeed = 0.2f;
    public float RotateBackSpeed = 5;
    public float RotateOffset = 0.1f;
    public float limitAngle = 60;
    /// <summary>
    /// Degrees of tilt at each idle corner; IdleDuration is seconds per leg, so a full cycle takes
    /// four times IdleDuration.
    /// </summary>
    public float IdleOffset = 3;
    public float IdleDuration = 1f;
    public bool isCard;
    public Animator Animator_CardPack;
    public SkeletonGraphic skeletonGraphic;
    public GameObject[] OpenPackVFX;
    public GameObject VFX_Keep;
    public Transform Display_ShineImage;
    /// <summary>
    /// Captured in Start; every shine offset is applied relative to it.
    /// </summary>
    Vector3 Shine_OriginPos;
    [Header("MouseEnter")]
    public bool canMouseInteract;
    public bool isMouseIn;
    [Header("Idle")]

    private CardState currentState = CardState.RotateToA;
    /// <summary>
    /// Starts at 0, so if Time.time already exceeds IdleDuration on the first frame, the first leg
    /// is skipped and timing restarts.
    /// </summary>
    private float rotationStartTime;

    public FMODUnity.StudioEventEmitter SFX_PackOpen;
    public FMODUnity.StudioEventEmitter SFX_PackPlace;
    public FMODUnity.StudioEventEmitter SFX_MouseEnter;

     /// <summary>
     /// Allows one open per pack until SetData sets it true again.
     /// </summary>
     bool canClick=true;
    #region Tween
    /// <summary>
    /// Kept so a new hover tween can kill the one still running.
    /// </summary>
    Tweener tweener_Scale;
    #endregion

    [Header("保底设置")]
    public Sprite[] PackSprites;
    public Sprite[] BigPackSprites;
    public Award_ChangeSpineSlot SlotChanger;

    private enum CardState
    {
        RotateToA = 0,
        RotateToB = 1,
        RotateToC = 2,
        RotateToD = 3,
    }

    void Start()
    {
        if (skeletonGraphic != null)
        {
            // Matched by the unsubscribe in OnDestroy, so no callback reaches a destroyed object.
            skeletonGraphic.AnimationState.Complete += HandleAnimationComplete;
        }
        Shine_OriginPos=Display_ShineImage.localPosition;
    }

    private void OnDestroy()
    {
        if (skeletonGraphic != null)
        {
            skeletonGraphic.AnimationState.Complete -= HandleAnimationComplete;
        }
    }

    void HandleAnimationComplete(Spine.TrackEntry trackEntry)
    {
        // Only the end of "In" enables hover; the end of "Open_Write" changes nothing here.
        if(trackEntry.Animation.Name== "In")
        {
            canMouseInteract = true;
        }

    }

    public void OnMouseDown()
    {
        if(canClick==false)
            return;
        SFX_PackOpen.Play();
        Display_ShineImage.gameObject.SetActive(false);

        // Cleared before opening, so repeated clicks during the open animation are ignored.
        canClick=false;
        int packId=0;
        if(isCard) 
        {
            packId=AwardManager.instance.OpenCardPack();
        }else
         {
            packId = AwardManager.instance.OpenPendantPack();
         }

        // Ids outside 1 to 5 play no glow, but the effects and the open animation below still run.
        switch(packId)
        {
            case 1:
                Animator_CardPack.Play("OpenPackBGlight_White");
                break;
            case 2:
                Animator_CardPack.Play("OpenPackBGlight_Blue");
                break;
            case 3:
                Animator_CardPack.Play("OpenPackBGlight_Red");
                break;
            case 4:
                Animator_CardPack.Play("OpenPackBGlight_Yellow");
                break;
            case 5:
                Animator_CardPack.Play("OpenPackBGlight_Colorful");
                break;
        }
        foreach (var vfx in OpenPackVFX)
        {
            vfx.SetActive(true);
        }
        skeletonGraphic.timeScale = 1.3f;
        skeletonGraphic.AnimationState.SetAnimation(0, "Open_Write", false);
    }

    void Update()
    {

        if (skeletonGraphic != null)
        {
            var currentEntry = skeletonGraphic.AnimationState.GetCurrent(0);
            if (currentEntry != null && currentEntry.Animation.Name == "In")
            {
                // The shine appears 0.2 s into "In" and stays on until the pack is clicked.
                if (currentEntry.TrackTime > 0.2f)
                {
                    Display_ShineImage.gameObject.SetActive(true);
                }
            }
        }

        //鼠标跟随
        if(isMouseIn==true)
        {
            // Mouse offset from the card's centre: y drives pitch and negated x drives yaw, so a
            // mouse 10 units right with RotateOffset 0.1 gives angleY of -1 degree.
            Vector3 mousePos=CommonFunc.GetMousePos() - transform.position;
            float angleX = mousePos.y * RotateOffset;
            float angleY = -mousePos.x * RotateOffset;
            // The small rotation is composed onto the current one every frame, so tilt keeps
            // growing while the mouse stays off-centre, bounded by ClampRotation.
            transform.localRotation =Quaternion.Slerp(transform.localRotation, ClampRotation(Quaternion.Euler(angleX, angleY,0) * transform.localRotation), RotateSpeed * Time.deltaTime);
            // The shine shifts against the tilt, with yaw moving it horizontally and pitch moving
            // it vertically.
            Display_ShineImage.localPosition= Shine_OriginPos-ShineMouseEnterOffset* new Vector3(-CommonFunc.GetAngleAroundZero(transform.localRotation.eulerAngles.y),CommonFunc.GetAngleAroundZero(transform.localRotation.eulerAngles.x) ,0);
        }else//自动旋转
        {
            float elapsedTime = Time.time - rotationStartTime;

            if (elapsedTime < IdleDuration)
            {
                float t = elapsedTime / IdleDuration;
                Vector3 startRotation = Vector3.zero;
                Vector3 endRotation = Vector3.zero;

                switch (currentState)
                {
                    case CardState.RotateToA:
                        startRotation = new Vector3(IdleOffset, -IdleOffset, 0);
                        endRotation = new Vector3(IdleOffset, IdleOffset, 0);
                        break;

                    case CardState.RotateToB:
                        startRotation = new Vector3(IdleOffset, IdleOffset, 0);
                        endRotation = new Vector3(-IdleOffset, IdleOffset, 0);
                        break;

                    case CardState.RotateToC:
                        startRotation = new Vector3(-IdleOffset, IdleOffset, 0);
                        endRotation = new Vector3(-IdleOffset, -IdleOffset, 0);
                        break;

                    case CardState.RotateToD:
                        startRotation = new Vector3(-IdleOffset, -IdleOffset, 0);
                        endRotation = new Vector3(IdleOffset, -IdleOffset, 0);
                        break;
                }
                // Idle sets world euler angles directly, so each leg snaps to its start corner
                // instead of blending from a hover tilt.
                transform.eulerAngles = Vector3.Lerp(startRotation, endRotation, t);
                Display_ShineImage.localPosition = Shine_OriginPos - ShineIdleOffset * new Vector3(-CommonFunc.GetAngleAroundZero(transform.localRotation.eulerAngles.y), CommonFunc.GetAngleAroundZero(transform.localRotation.eulerAngles.x), 0);
            }
            else
            {
                // Steps A, B, C, D and back to A; each leg ends where the next begins, so with
                // IdleOffset 3 the path is (3,-3), (3,3), (-3,3), (-3,-3).
                currentState = (CardState)(((int)currentState + 1) % 4);
                rotationStartTime = Time.time;
            }

        }
    }

    Quaternion ClampRotation(Quaternion q)
    {
        float angle;
        Vector3 axis;

        q.ToAngleAxis(out angle, out axis);

        // For example, an angle of 75 with limitAngle 60 becomes 60 about the same axis.
        angle = Mathf.Clamp(angle, -limitAngle, limitAngle);

        return Quaternion.AngleAxis(angle, axis);
    }

    public void OnMouseEnter()
    {
        // Hover is ignored until "In" completes.
        if (!canMouseInteract)
            return;
        SFX_MouseEnter.Play();
        isMouseIn = true;
        // Killing the running scale tween keeps quick enter and exit events from fighting over the
        // scale.
        if (tweener_Scale != null && tweener_Scale.IsActive())
        {
            tweener_Scale.Kill();
        }
        tweener_Scale = transform.DOScale(Vector3.one * 1.13f, 0.1f).SetEase(Ease.OutSine);
    }

    public void OnMouseExit()
    {
        if (!canMouseInteract)
            return;
        isMouseIn = false;
        if (tweener_Scale != null && tweener_Scale.IsActive())
        {
            tweener_Scale.Kill();
        }
        tweener_Scale = transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutSine);
    }


    public void SetData(int guaranteeLevel = 1, bool isBig = false)
    {
        // Big packs use their own sprites except at level 5, which uses the normal array; level 1
        // maps to index 0.
        if(isBig && guaranteeLevel != 5)
        {
            SlotChanger.PackSprite = BigPackSprites[guaranteeLevel - 1];
        }
        else
        {
            SlotChanger.PackSprite = PackSprites[guaranteeLevel - 1];
        }
        SlotChanger.Apply();

        // Hover stays off until the new "In" completes, while clicking is allowed again at once.
        canMouseInteract = false;
        canClick =true;
        skeletonGraphic.AnimationState.SetAnimation(0, "In", false);

        SFX_PackPlace.Play();
        VFX_Keep.SetActive(true);
    }

}
