/*
 * Passes OnDoorActive on to the frog controller's DoorActive rise.
 */
using UnityEngine;
using DG.Tweening;

public class FrogAnimationTest : MonoBehaviour
{
    public Animator Animator_Frog;
    public FrogController Frog;

    private void OnDoorActive()
    {
        Frog.DoorActive();
    }
}
