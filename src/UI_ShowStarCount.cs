/*
 * Keeps a label showing GameManager's star count after a star sign, refreshed on enable and
 * whenever GameManager raises OnStarChange while this component is enabled.
 */
using UnityEngine;
using TMPro;

public class UI_ShowStarCount : MonoBehaviour
{
    public TextMeshProUGUI TMP_StarCount;

    public void OnEnable()
    {
        OnStarChange();
        GameManager.instance.OnStarChange += OnStarChange;
    }

    public void OnDisable()
    {
        OnStarChange();
        // Unsubscribing here stops refreshes while the label is disabled.
        GameManager.instance.OnStarChange -= OnStarChange;
    }

    public void OnStarChange()
    {
        TMP_StarCount.text = string.Format("★ {0}", GameManager.instance.StarCount);
    }
}
