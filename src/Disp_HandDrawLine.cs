/*
 * Draws a jittered dashed line between startPoint and endPoint. The line is cut into segmentCount
 * equal pieces, and every other piece is drawn as its own two-point LineRenderer. Init must run
 * first to fetch this object's LineRenderer, which holds the first dash. Later dashes use child
 * renderers that are created when needed and kept for reuse.
 */
using NaughtyAttributes;
using UnityEngine;

public class Disp_HandDrawLine : MonoBehaviour
{
    public int segmentCount = 20; // 控制锯齿密度
    public float dashLength = 0.5f; // 每个锯齿的长度
    public float dashSpacing = 0.2f; // 锯齿之间的间隔
    public float offsetStrength = 0.1f; // 抖动强度，模拟手绘效果

    public Vector3 startPoint;
    public Vector3 endPoint;

    private LineRenderer lineRenderer;
    private System.Collections.Generic.List<LineRenderer> dashRenderers = new(); // 其余锯齿段的渲染器

    public void Init()
    {
        lineRenderer = GetComponent<LineRenderer>();
        GenerateHandDrawnDashedLine();
    }

    [Button]
    void GenerateHandDrawnDashedLine()
    {
        // 手绘虚线实现
        System.Collections.Generic.List<Vector3> points = new();

        Vector3 direction = (endPoint - startPoint).normalized; // 获取两点之间的方向
        float distance = Vector3.Distance(startPoint, endPoint); // 获取两点之间的距离
        // For example, distance 10 and segmentCount 20 give 0.5-unit pieces. The even pieces (0,
        // 2, …, 18) become 10 dashes, separated by equal gaps.
        float segmentLength = distance / segmentCount; // 每段的长度

        // 每个锯齿段添加点
        for (int i = 0; i < segmentCount; i++)
        {
            Vector3 currentStart = startPoint + i * segmentLength * direction;
            // The same random offset is added to both ends, so each dash shifts but stays parallel
            // to the line. A new set of offsets is rolled on every call.
            Vector3 offset = new Vector3(Random.Range(-offsetStrength, offsetStrength),
                                          Random.Range(-offsetStrength, offsetStrength), 0);

            Vector3 currentEnd = currentStart + segmentLength * direction;

            if (i % 2 == 0) // 偶数段绘制锯齿虚线
            {
                points.Add(currentStart + offset);// 添加起点
                points.Add(currentEnd + offset); // 绘制出虚线
            }
        }

        // Each dash gets its own LineRenderer (the first uses this object's), so the gaps stay empty.
        foreach (LineRenderer dash in dashRenderers) dash.positionCount = 0;
        for (int d = 0; d < points.Count / 2; d++)
        {
            // The list grows by one exactly when dash d needs renderer d-1 and it does not exist
            // yet. Renderers left over from a longer earlier line stay cleared with no points.
            if (d > 0 && dashRenderers.Count < d)
                dashRenderers.Add(HandDrawnDashedLine.NewDashRenderer(lineRenderer));
            LineRenderer target = d == 0 ? lineRenderer : dashRenderers[d - 1];
            target.positionCount = 2;
            target.SetPosition(0, points[2 * d]); // 起点
            target.SetPosition(1, points[2 * d + 1]); // 终点
        }
    }
}
