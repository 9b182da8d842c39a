// Stand-in for TextMesh Pro's TMPro.TMP_TextInfo, TMP_CharacterInfo and TMP_MeshInfo: the layout of a text (its
// characters, which are visible and where their four vertices start, and the vertices of the mesh), as filled by
// the stand-in TMP_Text.
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public int materialCount;
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
    }

    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int vertexIndex;
        public int materialReferenceIndex;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public Vector3[] vertices;
    }
}
