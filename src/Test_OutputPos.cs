/*
 * Inspector buttons that log this object's world position, local position or UI anchored position.
 */
using Common;
using NaughtyAttributes;
using UnityEngine;

public class Test_OutputPos : MonoBehaviour
{
    [Button]
    public void Position()
    {
        UnityEngine.Debug.Log(transform.position);
    }
    [Button]
    public void LocalPosition()
    {
        UnityEngine.Debug.Log(transform.localPosition);
    }
    [Button]
    public void AnchorPos()
    {
        // The anchored-position button needs a RectTransform on this object.
        UnityEngine.RectTransform rt = this.GetComponent<RectTransform>();
        UnityEngine.Debug.Log(rt.anchoredPosition);
    }
}
