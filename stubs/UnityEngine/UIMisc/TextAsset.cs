// Stand-in for UnityEngine.TextAsset (Unity engine): a text file asset holding its text and bytes.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty); }

        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString() { return text; }
    }
}
