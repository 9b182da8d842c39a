/*
 * Turns the yellow and blue gears by one fixed step each time Rotate is called, both with the same
 * duration and ease.
 */
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;

public class Display_GenreGears : MonoBehaviour
{
    public RectTransform YellowGear;
    public RectTransform BlueGear;
    public RectTransform GreyGear;
    public float YellowIntervalAngle;
    public float BlueIntervalAngle;
    public float GreyIntervalAngle;
    public Ease ease;


    // 分别是两个齿轮现在的角度
    private float YellowAngle;
    private float BlueAngle;
    private float GreyAngle;
    public float Duration;

    Sequence Seq;
    // Start is called before the first frame update
    void Start()
    {
        YellowAngle = 0;
        BlueAngle = 0;

    }

    [Button]
    public void Rotate()
    {
        YellowAngle += YellowIntervalAngle;
        BlueAngle += BlueIntervalAngle;

        
        if (Seq != null && Seq.IsActive()) {
            Seq.Kill(false);
        }

        Seq = DOTween.Sequence();
        // WorldAxisAdd adds the step to the gear's current rotation. Because the earlier sequence
        // is killed without completing, a Rotate during a turn starts from wherever the gear
        // stopped, and the rest of the earlier step is not applied.
        Seq.Append(YellowGear.DOLocalRotate(new Vector3(0, 0, YellowIntervalAngle), Duration, RotateMode.WorldAxisAdd).SetEase(ease));
        Seq.Join(BlueGear.DOLocalRotate(new Vector3(0, 0, BlueIntervalAngle), Duration, RotateMode.WorldAxisAdd).SetEase(ease));
    }
}
