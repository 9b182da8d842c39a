// Stand-in for TextMesh Pro's TMPro.TMP_VertexDataUpdateFlags: which vertex data UpdateVertexData pushes.
namespace TMPro
{
    [System.Flags]
    public enum TMP_VertexDataUpdateFlags
    {
        Vertices = 1
    }
}
