// Stands in for UnityEngine.UI.Text: a label; its preferred size is estimated from the text and the font size.
using System;
using System.Linq;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		// Estimates: a narrow (Latin) glyph is half the font size wide, a wide (CJK) one the full size; a line is 1.2 sizes high.
		const float NarrowGlyph = 0.5f, WideGlyph = 1f, LineHeight = 1.2f;

		[SerializeField] protected string m_Text = "";
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

		float Width(string line) { return line.Sum(c => c < '\u1100' ? NarrowGlyph : WideGlyph) * m_FontSize; }

		string[] Lines() { return m_Text.Replace("\r", "").Split('\n'); }

		public virtual float preferredWidth { get { return Lines().Max(l => Width(l)); } }

		// Lines wrap at the width of the rect, as a wrapping Text does.
		public virtual float preferredHeight
		{
			get
			{
				float wrap = rectTransform != null ? rectTransform.rect.width : 0f;
				int lines = Lines().Sum(l => wrap > 0f ? Math.Max(1, (int)Math.Ceiling(Width(l) / wrap)) : 1);
				return lines * m_FontSize * LineHeight;
			}
		}
	}
}
