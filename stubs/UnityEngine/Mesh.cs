// Stand-in for Unity's UnityEngine.Mesh: keeps its vertices (a copy in and out, as Unity does). Nothing is drawn.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set => m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }
    }
}
