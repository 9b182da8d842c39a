/*
 * Makes rectTransform2's top edge follow the bottom offset of rectTransform1. When offsetMin.y
 * goes from 10 to 15, offsetMax.y of the second rect rises by 5.
 */
using UnityEngine;

public class Test_HeightControl : MonoBehaviour
{
    public RectTransform rectTransform1;
    public RectTransform rectTransform2;
    private float oldHeight;
    void Start()
    {
        oldHeight = rectTransform1.offsetMin.y;
    }

    // Update is called once per frame
    void Update()
    {
        if (oldHeight != rectTransform1.offsetMin.y)
        {
            rectTransform2.offsetMax += Vector2.down * (oldHeight - rectTransform1.offsetMin.y);
            oldHeight = rectTransform1.offsetMin.y;
        }
    }
}
