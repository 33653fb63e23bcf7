// Stand-in for UnityEngine.UI.Text (Unity UI): keeps its string, font and spacing; measures the text with an average glyph width.
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        // No font metrics are held: a glyph is taken as half the font size wide and a line as the font size high.
        private const float GlyphWidth = 0.5f;
        private static readonly Regex s_RichTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private bool m_RichText = true;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }

        private string[] Lines()
        {
            string s = m_RichText ? s_RichTag.Replace(m_Text, string.Empty) : m_Text;
            return s.Replace("\r\n", "\n").Split('\n');
        }

        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var l in Lines()) if (l.Length > longest) longest = l.Length;
                return longest * m_FontSize * GlyphWidth;
            }
        }

        // Lines wrap at the width of the rectangle, as a Text with horizontal wrapping does.
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (var l in Lines())
                {
                    float w = l.Length * m_FontSize * GlyphWidth;
                    lines += width > 0f && w > width ? Mathf.CeilToInt(w / width) : 1;
                }
                return lines * m_FontSize * m_LineSpacing;
            }
        }
    }
}
