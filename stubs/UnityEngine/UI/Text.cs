// Stand-in for Unity's UnityEngine.UI.Text: plain values; sizes are estimated from the characters.
using System;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, ILayoutElement
    {
        private string content = string.Empty;

        public virtual string text
        {
            get { return content; }
            set { content = value ?? string.Empty; }
        }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public FontStyle fontStyle { get; set; }

        public TextAnchor alignment { get; set; }

        // Estimate: half the font size per character of the longest line.
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in Lines)
                {
                    longest = Math.Max(longest, line.Length);
                }
                return longest * fontSize * 0.5f;
            }
        }

        // Estimate: one font size per line.
        public virtual float preferredHeight
        {
            get { return content.Length == 0 ? 0f : Lines.Length * fontSize; }
        }

        private string[] Lines
        {
            get { return content.Split('\n'); }
        }
    }
}
