using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scratch-off cover of the lottery cards. While the left mouse button is held over it, the brush
/// clears the cells of a grid laid over its rect (along the path the pointer moved); once
/// FinishPercent of the cells are cleared the rest of the cover fades out and OnFinish is raised.
/// </summary>
public class EraseMask : MonoBehaviour
{
    [Header("引用")]
    [Tooltip("被擦除的遮罩，不填则取自身的RawImage")]
    public RawImage Mask;

    [Header("擦除")]
    [Tooltip("笔刷半径（遮罩本地坐标）")] public float BrushRadius = 40f;
    [Tooltip("遮罩被分成 GridSize x GridSize 个格子")] public int GridSize = 20;
    [Tooltip("擦除比例达到后完成")] [Range(0, 1)] public float FinishPercent = 0.7f;
    [Tooltip("完成后剩余遮罩消失的时间")] public float FadeDuration = 0.3f;

    public event Action OnFinish;

    private RectTransform rectTransform;
    private bool[] erased;
    private int erasedCount;
    private bool canErase;
    private bool hasLastPos;
    private Vector2 lastPos;
    private Tweener tweener_Fade;

    /// <summary>
    /// Covers the card again: no cell cleared, the cover fully opaque, erasing allowed.
    /// </summary>
    public void Init()
    {
        if (Mask == null)
            Mask = GetComponent<RawImage>();
        rectTransform = Mask != null ? Mask.rectTransform : GetComponent<RectTransform>();

        erased = new bool[GridSize * GridSize];
        erasedCount = 0;
        hasLastPos = false;
        canErase = true;

        if (tweener_Fade != null && tweener_Fade.IsActive())
            tweener_Fade.Kill();
        if (Mask != null)
        {
            Color color = Mask.color;
            color.a = 1;
            Mask.color = color;
        }
    }

    private void Update()
    {
        if (!canErase)
            return;

        if (!Input.GetMouseButton(0))
        {
            hasLastPos = false;
            return;
        }

        // On a screen-space canvas a UI transform's world space is screen space, so the pointer is
        // brought into the cover's local space directly.
        Vector2 pos = rectTransform.InverseTransformPoint(Input.mousePosition);
        if (hasLastPos)
            EraseLine(lastPos, pos);
        else
            EraseAt(pos);
        lastPos = pos;
        hasLastPos = true;

        if (erasedCount >= FinishPercent * erased.Length)
            Finish();
    }

    /// <summary>
    /// Brush stamps every half radius from the last pointer position to the new one.
    /// </summary>
    private void EraseLine(Vector2 from, Vector2 to)
    {
        float step = Mathf.Max(BrushRadius / 2, 1f);
        int count = Mathf.CeilToInt(Vector2.Distance(from, to) / step);
        for (int i = 1; i <= count; i++)
        {
            EraseAt(Vector2.Lerp(from, to, (float)i / count));
        }
        if (count == 0)
            EraseAt(to);
    }

    private void EraseAt(Vector2 local)
    {
        Rect rect = rectTransform.rect;
        float cellWidth = rect.width / GridSize;
        float cellHeight = rect.height / GridSize;
        for (int y = 0; y < GridSize; y++)
        {
            for (int x = 0; x < GridSize; x++)
            {
                int key = y * GridSize + x;
                if (erased[key])
                    continue;
                Vector2 center = new Vector2(rect.xMin + (x + 0.5f) * cellWidth, rect.yMin + (y + 0.5f) * cellHeight);
                if (Vector2.Distance(center, local) <= BrushRadius)
                {
                    erased[key] = true;
                    erasedCount++;
                }
            }
        }
    }

    private void Finish()
    {
        canErase = false;
        hasLastPos = false;
        if (Mask != null)
            tweener_Fade = Mask.DOFade(0, FadeDuration);
        OnFinish?.Invoke();
    }
}
