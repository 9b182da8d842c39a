/*
 * Places and animates the frog transform. RunIn tweens it from a start pose to an end pose, and
 * SetEndPos snaps straight to that end pose. DoorActive raises it from below, and SetRotation
 * picks a preset facing by name.
 */
using UnityEngine;
using DG.Tweening;

public class FrogController : MonoBehaviour
{
    public Transform Frog;
    public Animator Animator;
    public Vector3 StartRotation;
    public Vector3 StartPos;
    public Vector3 EndRotation;
    public Vector3 EndPos;

    public Vector3 FishingRotation;
    public Vector3 TouchFishRotation;

    private Sequence seq;
    public void RunIn(float duration)
    {
        Frog.localRotation = Quaternion.Euler(StartRotation);
        Frog.localPosition = StartPos;

        seq = DOTween.Sequence();

        // The move runs at constant speed for duration seconds; when it completes, the animator
        // crossfades to Idle over 0.2 and the 0.15 second turn to EndRotation follows.
        seq.Append(Frog.DOLocalMove(EndPos, duration).SetEase(Ease.Linear).OnComplete(()=>
        {
            Animator.CrossFade("Idle", 0.2f, 0);
        }));

        seq.Append(Frog.DOLocalRotate(EndRotation, 0.15f).SetEase(Ease.OutSine));
    }

    public void DoorActive()
    {
        // Snaps y to -849, then tweens it to -249 over one second, a rise of 600 units.
        Frog.localPosition = new Vector3(Frog.localPosition.x, -849, Frog.localPosition.z);
        Frog.DOLocalMoveY(-249, 1);
    }

    public void SetEndPos()
    {
        Frog.localPosition = EndPos;
        Frog.localRotation = Quaternion.Euler(EndRotation);
    }

    public void SetRotation(string state)
    {
        // Any state name other than the two cases leaves the rotation unchanged.
        switch (state)
        {
            case "Fishing":
                Frog.localRotation = Quaternion.Euler(FishingRotation);
                break;
            case "TouchFish":
                Frog.localRotation = Quaternion.Euler(TouchFishRotation);
                break;
            default:
                break;
        }
    }
}
