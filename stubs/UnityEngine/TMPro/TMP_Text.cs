// Stands in for TMPro.TMP_Text: the text of a TextMeshPro label.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] protected string m_text = "";

		public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }

		public void SetText(string sourceText) { text = sourceText; }
	}
}
