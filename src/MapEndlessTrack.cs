/*
 * Toggles a track icon; a given sprite replaces its image at native size, while null keeps the
 * current sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapEndlessTrack : MonoBehaviour
{
    public GameObject Icon;

    public Image Image_Icon;
    public Transform RightLine;

    public void SetIcon(bool active, Sprite iconSprite=null)
    {
        Icon.SetActive(active);
        if (iconSprite != null)
        {
            Image_Icon.sprite = iconSprite;
            Image_Icon.SetNativeSize();
        }
    }
}
