/*
 * Each time the object is enabled, invokes Event once after Delay seconds; every enable schedules
 * a separate call.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class Disp_Timing : MonoBehaviour
{
    public float Delay;
    public UnityEvent Event;
    public void OnEnable()
    {
        DOVirtual.DelayedCall(Delay, () => Event.Invoke());
    }
}
