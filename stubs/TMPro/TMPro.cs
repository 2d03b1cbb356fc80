// Stand-in for TextMesh Pro (TMPro): text components whose text info and quads are laid out along one line.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum TextAlignmentOptions
    {
        // Horizontal part in the low byte, vertical part in the next one.
        TopLeft = 0x101, Top = 0x102, TopRight = 0x104, TopJustified = 0x108,
        Left = 0x201, Center = 0x202, Right = 0x204, Justified = 0x208,
        BottomLeft = 0x401, Bottom = 0x402, BottomRight = 0x404, BottomJustified = 0x408,
    }

    [Flags]
    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public bool isVisible;
        public int vertexIndex;
        public int materialReferenceIndex;
        public Color32 color;
        public Vector3 bottomLeft, topRight;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Color32[] colors32;
        public int vertexCount;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];
    }

    public class TMP_SpriteAsset : ScriptableObject
    {
        public Texture spriteSheet;
        public Material material;
    }

    public abstract class TMP_Text : Graphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] float m_fontSize = 36;
        [SerializeField] float m_characterSpacing;
        [SerializeField] float m_lineSpacing;
        [SerializeField] TextAlignmentOptions m_alignment = TextAlignmentOptions.TopLeft;
        [SerializeField] bool m_isRightToLeft;
        TMP_TextInfo m_textInfo;
        bool m_changed = true;
        // What was last pushed to the screen by UpdateVertexData / ForceMeshUpdate.
        Vector3[] m_shownVertices = new Vector3[0];
        Color32[] m_shownColors = new Color32[0];

        public virtual string text { get => m_text; set { if (m_text != value) { m_text = value; m_changed = true; } } }
        public float fontSize { get => m_fontSize; set { if (m_fontSize != value) { m_fontSize = value; m_changed = true; } } }
        public float characterSpacing { get => m_characterSpacing; set { m_characterSpacing = value; m_changed = true; } }
        public float lineSpacing { get => m_lineSpacing; set { m_lineSpacing = value; m_changed = true; } }
        public TextAlignmentOptions alignment { get => m_alignment; set { m_alignment = value; m_changed = true; } }
        public bool isRightToLeftText { get => m_isRightToLeft; set { m_isRightToLeft = value; m_changed = true; } }

        // A new colour or alpha regenerates the mesh, so per-vertex colours go back to the text colour.
        public override Color color { get => base.color; set { if (base.color != value) { base.color = value; m_changed = true; } } }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }

        // Rebuilt when the text or a property changed since the last build (or when copied from another text).
        public TMP_TextInfo textInfo
        {
            // Reading textInfo rebuilds the layout whenever something changed, unlike TextMesh
            // Pro, whose getter returns the stored text info and leaves the rebuild to
            // ForceMeshUpdate or the next render.
            get { if (m_changed || m_textInfo == null || m_textInfo.textComponent != this) ForceMeshUpdate(); return m_textInfo; }
        }

        public string GetParsedText()
        {
            string s = m_text ?? "";
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                // Any <...> with something inside is dropped, unlike TextMesh Pro, which removes
                // only the tags it recognises and shows the rest as text.
                int close = s[i] == '<' ? s.IndexOf('>', i + 1) : -1;
                if (close > i + 1) { i = close; continue; }  // a rich-text tag <...>
                sb.Append(s[i]);
            }
            return sb.ToString();
        }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            string parsed = GetParsedText();
            int n = parsed.Length, visible = 0;
            foreach (char ch in parsed) if (!char.IsWhiteSpace(ch)) visible++;
            Color32 c = color;
            // Every character gets the same cell, 0.6 of the font size wide, on a single line, and
            // alignment, character spacing, line spacing and right-to-left are ignored, whereas
            // TextMesh Pro places glyphs from the font's metrics.
            float w = m_fontSize * 0.6f, h = m_fontSize;
            var info = new TMP_TextInfo { textComponent = this, characterCount = n, characterInfo = new TMP_CharacterInfo[n] };
            var mesh = new TMP_MeshInfo { vertices = new Vector3[4 * visible], colors32 = new Color32[4 * visible], vertexCount = 4 * visible };
            int v = 0;
            for (int i = 0; i < n; i++)
            {
                bool vis = !char.IsWhiteSpace(parsed[i]);
                // Character i takes the cell from i*w to (i+1)*w, 0 to fontSize high; quads go BL, TL, TR, BR.
                var bl = new Vector3(i * w, 0, 0);
                var tr = new Vector3((i + 1) * w, h, 0);
                info.characterInfo[i] = new TMP_CharacterInfo
                {
                    character = parsed[i], index = i, isVisible = vis, vertexIndex = 4 * v,
                    materialReferenceIndex = 0, color = c, bottomLeft = bl, topRight = tr,
                };
                if (!vis) continue;
                mesh.vertices[4 * v] = bl;
                mesh.vertices[4 * v + 1] = new Vector3(bl.x, tr.y, 0);
                mesh.vertices[4 * v + 2] = tr;
                mesh.vertices[4 * v + 3] = new Vector3(tr.x, bl.y, 0);
                for (int k = 0; k < 4; k++) mesh.colors32[4 * v + k] = c;
                v++;
            }
            info.meshInfo[0] = mesh;
            m_textInfo = info;
            m_changed = false;
            UpdateVertexData();
        }

        // Pushes the text info's current vertices / colours to what is shown.
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags = TMP_VertexDataUpdateFlags.All)
        {
            if (m_textInfo == null) return;
            var mi = m_textInfo.meshInfo[0];
            if ((flags & TMP_VertexDataUpdateFlags.Vertices) != 0) m_shownVertices = (Vector3[])mi.vertices.Clone();
            if ((flags & TMP_VertexDataUpdateFlags.Colors32) != 0) m_shownColors = (Color32[])mi.colors32.Clone();
        }

        public bool IsDestroyed() => this == null;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
