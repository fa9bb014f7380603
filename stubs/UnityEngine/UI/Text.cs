// Stand-in of the Unity engine's UI: Text label. Nothing is drawn; sizes are estimated from the font size. Plain replacement so the game's code runs here.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font;
        public int fontSize = 14;
        public float lineSpacing = 1f;
        public TextAnchor alignment = TextAnchor.UpperLeft;

        // Estimated advance of one character: full width for wide (CJK) characters, half otherwise.
        float CharWidth(char c) { return c >= '\u2E80' ? fontSize : fontSize * 0.5f; }

        float LineWidth(string line)
        {
            float w = 0;
            foreach (char c in line) w += CharWidth(c);
            return w;
        }

        public virtual float preferredWidth
        {
            get
            {
                float w = 0;
                foreach (string line in m_Text.Split('\n')) w = Mathf.Max(w, LineWidth(line));
                return w;
            }
        }

        // Lines after wrapping at the rect's width, times the line height.
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    lines += width > 0 ? Mathf.Max(1, Mathf.CeilToInt(LineWidth(line) / width)) : 1;
                }
                return lines * fontSize * lineSpacing;
            }
        }
    }
}
