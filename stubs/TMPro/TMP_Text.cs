// Stand-in for TextMesh Pro's TMPro.TMP_Text (the base of TextMeshProUGUI and TextMeshPro): keeps the text, colour
// and font size; lays the text out in a simple way (each character a quad, half the font size wide, or the full size
// for wide CJK characters, one font size per line, rich-text tags not shown) so that textInfo, the vertex data and
// the preferred sizes follow the text. Nothing is drawn.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex RichTextTag = new Regex(@"</?[A-Za-z#][^<>]*>");

        [SerializeField] private string m_text = "";
        [SerializeField] private float m_fontSize = 36f;

        private TMP_TextInfo m_textInfo;
        private bool m_textInfoDirty = true;

        public virtual string text
        {
            get => m_text;
            set
            {
                m_text = value;
                m_textInfoDirty = true;
            }
        }

        public void SetText(string sourceText) => text = sourceText;

        public float alpha
        {
            get => color.a;
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        /// <summary>The layout of the current text: rebuilt when the text changed since the last layout.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null || m_textInfoDirty) GenerateTextInfo();
                return m_textInfo;
            }
        }

        /// <summary>Lays the text out again now (the vertices go back to their places).</summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            GenerateTextInfo();
        }

        /// <summary>Pushes the edited vertex data to the meshes (kept, nothing is drawn).</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
            if ((flags & TMP_VertexDataUpdateFlags.Vertices) == 0) return;
            foreach (TMP_MeshInfo info in textInfo.meshInfo)
                if (info.mesh != null) info.mesh.vertices = info.vertices;
        }

        /// <summary>Uploads a mesh for drawing: nothing is drawn.</summary>
        public void UpdateGeometry(Mesh mesh, int index)
        {
        }

        /// <summary>Size the text would take, wrapped at <paramref name="width"/>.</summary>
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            string shown = StripTags(text);
            if (shown.Length == 0) return Vector2.zero;
            float widest = 0f;
            int lines = 0;
            foreach (string line in shown.Split('\n'))
            {
                float x = 0f;
                int lineCount = 1;
                foreach (char c in line)
                {
                    float advance = Advance(c);
                    if (x > 0f && x + advance > width)
                    {
                        if (x > widest) widest = x;
                        lineCount++;
                        x = 0f;
                    }
                    x += advance;
                }
                if (x > widest) widest = x;
                lines += lineCount;
            }
            return new Vector2(widest, lines * m_fontSize);
        }

        /// <summary>Width of the text on one line per line break.</summary>
        public float preferredWidth => GetPreferredValues(m_text, float.PositiveInfinity, float.PositiveInfinity).x;

        /// <summary>Height of the text wrapped at the width of its rect.</summary>
        public float preferredHeight
        {
            get
            {
                RectTransform rt = rectTransform;
                float width = rt != null && rt.rect.width > 0f ? rt.rect.width : float.PositiveInfinity;
                return GetPreferredValues(m_text, width, float.PositiveInfinity).y;
            }
        }

        private float Advance(char c) => c >= '\u2E80' ? m_fontSize : m_fontSize * 0.5f;

        private static string StripTags(string s) => string.IsNullOrEmpty(s) ? "" : RichTextTag.Replace(s, "");

        private void GenerateTextInfo()
        {
            m_textInfoDirty = false;
            Mesh mesh = m_textInfo?.meshInfo != null && m_textInfo.meshInfo.Length > 0 ? m_textInfo.meshInfo[0].mesh : null;
            if (mesh == null) mesh = new Mesh();
            if (m_textInfo == null) m_textInfo = new TMP_TextInfo();

            string shown = StripTags(m_text);
            int visible = 0;
            foreach (char c in shown)
                if (!char.IsWhiteSpace(c) && !char.IsControl(c)) visible++;

            var characters = new TMP_CharacterInfo[shown.Length];
            var vertices = new Vector3[visible * 4];
            float x = 0f;
            int line = 0;
            int quad = 0;
            for (int i = 0; i < shown.Length; i++)
            {
                char c = shown[i];
                bool isVisible = !char.IsWhiteSpace(c) && !char.IsControl(c);
                characters[i] = new TMP_CharacterInfo
                {
                    isVisible = isVisible,
                    vertexIndex = quad * 4,
                    materialReferenceIndex = 0
                };
                if (c == '\n')
                {
                    line++;
                    x = 0f;
                    continue;
                }
                float advance = Advance(c);
                if (isVisible)
                {
                    float top = -line * m_fontSize;
                    float bottom = top - m_fontSize;
                    vertices[quad * 4] = new Vector3(x, bottom, 0f);
                    vertices[quad * 4 + 1] = new Vector3(x, top, 0f);
                    vertices[quad * 4 + 2] = new Vector3(x + advance, top, 0f);
                    vertices[quad * 4 + 3] = new Vector3(x + advance, bottom, 0f);
                    quad++;
                }
                x += advance;
            }

            mesh.vertices = (Vector3[])vertices.Clone();
            m_textInfo.characterCount = shown.Length;
            m_textInfo.characterInfo = characters;
            m_textInfo.materialCount = 1;
            m_textInfo.meshInfo = new[] { new TMP_MeshInfo { mesh = mesh, vertices = vertices } };
        }
    }
}
