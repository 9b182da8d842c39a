/*
 * Runs in edit and play mode. Each frame it rebuilds the text mesh, then rotates every visible
 * character 2 degrees per index and lifts it 5 units per index, so later characters sit higher and
 * more tilted. The edited vertices are written back to each sub-mesh through UpdateGeometry.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TextMeshProVertexManipulation : MonoBehaviour
{
    public TMPro.TMP_Text textMeshPro;

    /// <summary>
    /// Start replaces the inspector reference with this object's own TMP_Text; if there is none,
    /// Update returns at once.
    /// </summary>
    private void Start()
    {
        // 获取 TextMeshPro 组件
        textMeshPro = GetComponent<TMPro.TMP_Text>();
    }

    private void Update()
    {
        if (textMeshPro == null)
            return;

        // 强制更新文本信息
        textMeshPro.ForceMeshUpdate();
        // ForceMeshUpdate regenerates the vertices first, so the transforms don't pile up on last
        // frame's output.
        var textInfo = textMeshPro.textInfo;

        for (int i = 0; i < textInfo.characterCount; i++)
        {
            var charInfo = textInfo.characterInfo[i];

            if (!charInfo.isVisible)
                continue;

            // 获取字符的顶点索引
            int vertexIndex = charInfo.vertexIndex;

            // 获取字符的顶点坐标
            Vector3[] vertices = textInfo.meshInfo[charInfo.materialReferenceIndex].vertices;

            // 创建一个偏移矩阵，用于调整字符位置
            float angle = i * 2.0f;  // 改变角度
            // E.g. the fourth character (i = 3) turns 6 degrees about the text's local origin, not
            // its own centre, and rises 15 units.
            float offsetY = i * 5.0f;  // 改变位置（使字符之间产生空行）

            Matrix4x4 matrix = Matrix4x4.TRS(Vector3.up * offsetY, Quaternion.Euler(0, 0, angle), Vector3.one);

            // 应用偏移变换到每个顶点
            vertices[vertexIndex] = matrix.MultiplyPoint3x4(vertices[vertexIndex]);
            vertices[vertexIndex + 1] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 1]);
            vertices[vertexIndex + 2] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 2]);
            vertices[vertexIndex + 3] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 3]);
        }

        // 更新 TextMeshPro 的顶点数据
        for (int i = 0; i < textInfo.meshInfo.Length; i++)
        {
            // Looping over every meshInfo writes back characters drawn with other materials or
            // fallback fonts too.
            textInfo.meshInfo[i].mesh.vertices = textInfo.meshInfo[i].vertices;
            textMeshPro.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
        }
    }
}
