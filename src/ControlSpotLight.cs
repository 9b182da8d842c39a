/*
 * Opens or closes the tutorial spotlight when this object is enabled or disabled. Each trigger has
 * its own switch and its own Open or Close action. Opening sends the circle flag, anchor and size
 * to TutorialManager.SetLight; closing calls ChangeLight(false, 0.3f). The execution order of 1000
 * places these calls after those of default-order scripts.
 */
using NaughtyAttributes;
using UnityEngine;

[DefaultExecutionOrder(1000)]
public class ControlSpotLight : MonoBehaviour
{
    public bool isCircle;
    public UnityEngine.Vector2 AnchorPos;
    public UnityEngine.Vector2 Size;

    [Header("触发方式")]
    public bool IsOnEnable;
    public SpotLightControlType OnEnableType;
    public bool IsOnDisable;
    public SpotLightControlType OnDisableType;
    private void OnEnable()
    {
        if (IsOnEnable)
        {
            HandleControl(OnEnableType == SpotLightControlType.Open);
        }
    }
    private void OnDisable()
    {
        if (IsOnDisable)
        {
            HandleControl(OnDisableType == SpotLightControlType.Open);
        }
    }
    /// <summary>
    /// Any action other than Open reaches the close branch.
    /// </summary>
    private void HandleControl(bool isSet)
    {
        if (isSet)
        {
            SetLight();
        }
        else
        {
            TutorialManager.instance.ChangeLight(false, 0.3f);
        }
    }
    [Button]
    public void SetLight()
    {
        TutorialManager.instance.SetLight(isCircle, AnchorPos, Size);
    }
}
public enum SpotLightControlType
{
    Close,
    Open,
}
