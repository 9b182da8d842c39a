/*
 * A canvas raycast filter that accepts every point with any camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRaycastPriority : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        return true;
    }
}
