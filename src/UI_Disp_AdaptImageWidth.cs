/*
 * Puts a given sprite on this object's Image and sizes the rect to fixedHeight with a width that
 * keeps the sprite's aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Disp_AdaptImageWidth : MonoBehaviour
{
    public float fixedHeight = 100;
    public void AdjustWidthToHeight(Sprite image)
    {
        if (image == null)
        {
            Debug.LogError("The Image component has no sprite set.");
            return;
        }
        
        // Only the ratio of the bounds is used: a 200 by 100 sprite gives 2, so with fixedHeight
        // 100 the width becomes 200.
        float aspectRatio = image.bounds.size.x / image.bounds.size.y;
        
        float newWidth = fixedHeight * aspectRatio;


        // 获取RectTransform组件来修改大小
        RectTransform rectTransform = GetComponent<RectTransform>();
        GetComponent<Image>().sprite = image;
        // SetNativeSize is overwritten by the next line, so only the computed size remains.
        GetComponent<Image>().SetNativeSize();
        rectTransform.sizeDelta = new Vector2(newWidth, fixedHeight);
    }
}
