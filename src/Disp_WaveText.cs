/*
 * Makes each visible character of a TMP text bob on a sine wave. Every frame it shifts each
 * character's mesh vertices and pushes them back to the renderer.
 */
using TMPro;
using UnityEngine;

public class Disp_WaveText : MonoBehaviour
{
    public TMP_Text textMeshPro;
    public float waveAmplitude = 10f;
    public float waveFrequency = 1f;
    public float speed = 1f;

    void Update()
    {
        if (textMeshPro != null)
        {
            float time = Time.time * speed;
            // Rebuilding the mesh restores the original vertex positions each frame, so the new
            // offsets replace last frame's instead of piling onto them.
            textMeshPro.ForceMeshUpdate();
            TMP_TextInfo textInfo = textMeshPro.textInfo;
            for (int i = 0; i < textInfo.characterCount; i++)
            {
                if (textInfo.characterInfo[i].isVisible)
                {
                    int vertexIndex = textInfo.characterInfo[i].vertexIndex;

                    // 正确计算波动偏移量
                    float waveOffsetY = Mathf.Sin((i + time) * waveFrequency) * waveAmplitude;

                    Vector3[] vertices = textInfo.meshInfo[textInfo.characterInfo[i].materialReferenceIndex].vertices;

                    // 更新 TMP 文本顶点位置
                    vertices[vertexIndex].y += waveOffsetY;
                    vertices[vertexIndex + 1].y += waveOffsetY;
                    vertices[vertexIndex + 2].y += waveOffsetY;
                    vertices[vertexIndex + 3].y += waveOffsetY;
                }
            }

            // 更新 TMP 组件
            for (int i = 0; i < textInfo.materialCount; i++)
            {
                textMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices);
            }
        }
    }
}
