/*
 * Lays out a dashed line between two points, with a small random jitter on each dash and one
 * LineRenderer per dash. The jitter values are cached and reused across calls, so redrawing every
 * frame does not flicker. They are rerolled only when the dash count changes or offsetsInitialized
 * is cleared. Extra renderers are children of the main one and copy its look; they are cleared and
 * refilled on each draw.
 */
using System.Collections.Generic;
using UnityEngine;

public class HandDrawnDashedLine : MonoBehaviour
{
    public LineRenderer lineRenderer;
    public Vector3 points;

    public float dashLength = 0.2f; // 每个虚线段的长
    public float gapLength = 0.1f;   // 每个虚线间隔的长度
    public float offsetRange = 0.025f;    // 锯齿偏移范围（y轴偏移）

    private Vector3[] cachedOffsets;  // 缓存偏移值
    private int totalDashCount;       // 缓存虚线数量
    public bool offsetsInitialized;

    private List<LineRenderer> dashRenderers = new List<LineRenderer>(); // 额外虚线段的渲染器

    public void DrawDashedLine(Vector3 startPoint, Vector3 endPoint)
    {
        // 手绘虚线实现
        Vector3 direction = (endPoint - startPoint).normalized; // 获取方向
        float distance = Vector3.Distance(startPoint, endPoint); // 获取距离

        // Only whole dash-plus-gap units fit. For example, distance 1 with 0.2 + 0.1 gives 3
        // dashes, and the remainder is left undrawn.
        totalDashCount = Mathf.FloorToInt(distance / (dashLength + gapLength)); // 计算虚线数量

        // 重新生成偏移值（如果尚未生成或者数量发生变化）
        if (!offsetsInitialized || cachedOffsets == null || cachedOffsets.Length != totalDashCount)
        {
            cachedOffsets = new Vector3[totalDashCount];
            for (int i = 0; i < totalDashCount; i++)
            {
                // Sideways (X) jitter is a third of the vertical range. Both axes stay fixed and
                // do not turn with the line.
                cachedOffsets[i] = new Vector3(
                    Random.Range(-offsetRange/3, offsetRange/3),
                    Random.Range(-offsetRange, offsetRange), 0);
            }
            offsetsInitialized = true;
        }

        // Clearing first matters because AddLineSegment fills the first renderer that has no points.
        lineRenderer.positionCount = 0; // 清空之前的点
        foreach (LineRenderer dash in dashRenderers) dash.positionCount = 0;
        Vector3 currentPoint = startPoint; // 当前虚线生成到哪里

        // 根据虚线数量进行生成有缓存的虚线
        for (int i = 0; i < totalDashCount; i++)
        {
            // 直接访问排列缓存的偏移值
            Vector3 currentStart = currentPoint;
            Vector3 currentEnd = currentPoint + direction * dashLength;

            currentStart += cachedOffsets[i];
            currentEnd += cachedOffsets[i];

            // 添加当前虚线的起点和终点到 LineRenderer
            AddLineSegment(currentStart, currentEnd);

            // 移动当前虚线生成的点位 + 间隔偏移量
            currentPoint = currentEnd + direction * gapLength;
        }
    }

    private void AddLineSegment(Vector3 start, Vector3 end)
    {
        LineRenderer target = lineRenderer; // 每个虚线段使用独立的LineRenderer
        // The renderer is chosen in this order: the main renderer if it is empty, else the first
        // empty dash renderer, else a new one.
        if (target.positionCount > 0)
            target = dashRenderers.Find(d => d.positionCount == 0);
        if (target == null)
        {
            target = NewDashRenderer(lineRenderer);
            dashRenderers.Add(target);
        }
        target.positionCount = 2;
        target.SetPosition(0, start); // 起点
        target.SetPosition(1, end); // 终点
    }

    /// <summary>
    /// A child LineRenderer of source, drawn as source is, for one more dash.
    /// </summary>
    public static LineRenderer NewDashRenderer(LineRenderer source)
    {
        GameObject dashObject = new GameObject("Dash");
        // Passing false for worldPositionStays puts the child in the parent's frame with zero
        // local offset, so positions mean the same on both renderers.
        dashObject.transform.SetParent(source.transform, false);
        LineRenderer dash = dashObject.AddComponent<LineRenderer>();
        dash.sharedMaterial = source.sharedMaterial;
        dash.startWidth = source.startWidth;
        dash.endWidth = source.endWidth;
        dash.useWorldSpace = source.useWorldSpace;
        dash.sortingLayerName = source.sortingLayerName;
        dash.sortingOrder = source.sortingOrder;
        return dash;
    }
}
