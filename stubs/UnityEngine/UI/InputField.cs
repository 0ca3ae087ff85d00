// Stands in for UnityEngine.UI.InputField: text raises onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Text m_TextComponent;
		[SerializeField] Graphic m_Placeholder;
		[SerializeField] UnityEvent<string> m_OnValueChanged = new UnityEvent<string>();

		public UnityEvent<string> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; Show(); } }
		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; Show(); } }

		public string text
		{
			get { return m_Text; }
			// Unlike Unity's InputField, no character limit or character validation is applied to
			// the new text.
			set
			{
				value = value ?? "";
				if (m_Text == value) return;
				m_Text = value;
				Show();
				if (!gameObject.limbo) m_OnValueChanged.Invoke(value);
			}
		}

		// The label shows the text; the placeholder shows while it is empty.
		void Show()
		{
			if (m_TextComponent != null) m_TextComponent.text = m_Text;
			if (m_Placeholder != null) m_Placeholder.enabled = m_Text.Length == 0;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Show();
		}
	}
}
