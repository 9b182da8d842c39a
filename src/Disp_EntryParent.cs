/*
 * Places a UI element by anchored position and, when needCheckDownY is set, shifts it upward so
 * its computed bottom edge stays at or above LimitYMin; the RectTransform is cached in Awake or
 * OnEnable.
 */
using UnityEngine;
using NaughtyAttributes;

public class Disp_EntryParent : MonoBehaviour
{
    public RectTransform rectTransform;

    public bool needCheckDownY;
    public float LimitYMin;
    private Vector2 NowSetPos;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    private void OnEnable()
    {
        if(rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }
    }

    public void SetPos(Vector2 pos)
    {
        NowSetPos = pos;
        rectTransform.anchoredPosition = NowSetPos;
        if(needCheckDownY)
        {
            // Example: pos y 50, height 200, LimitYMin -100 gives bottom -150 and checkNum -50, so
            // the element is raised by 50.
            float checkNum = GetNowDownY() - LimitYMin;
            if(checkNum < 0)
            {
                rectTransform.anchoredPosition = NowSetPos - new Vector2(0, checkNum);
            }
        }
    }


    public Vector2 TestPos;
    /// <summary>
    /// NaughtyAttributes shows this as an inspector button that calls SetPos with TestPos.
    /// </summary>
    [Button]
    void Test()
    {
        SetPos(TestPos);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    float GetNowDownY()
    {
        // Takes the bottom edge as anchored y minus height.
        return rectTransform.anchoredPosition.y - rectTransform.sizeDelta.y;
    }
}
