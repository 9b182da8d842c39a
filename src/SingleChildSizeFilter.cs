/*
 * Resizes this RectTransform every frame to one child's size plus padding on both sides, on each
 * enabled axis.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class SingleChildSizeFilter : MonoBehaviour
{
    public RectTransform targetChild;
    public bool horizontalFit = true;
    public bool verticalFit = true;
    public float padding = 10f;

    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    private void Update()
    {
        // Without a child it logs a warning every frame and leaves the size unchanged.
        if (targetChild == null)
        {
            Debug.LogWarning("Target child is not set.");
            return;
        }

        float totalWidth = 0f;
        float maxHeight = 0f;

        if (horizontalFit)
        {
            totalWidth += targetChild.rect.width;
            // Padding applies to both sides, so a child 200 wide with padding 10 gives a width of
            // 220.
            totalWidth += padding * 2;
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalWidth);
        }

        if (verticalFit)
        {
            maxHeight += targetChild.rect.height;
            maxHeight += padding * 2;
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maxHeight);
        }
    }
}
