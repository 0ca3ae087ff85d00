// Stands in for UnityEngine.UI.Scrollbar: value and handle size in [0, 1], onValueChanged when the value changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		[SerializeField] float m_Value;
		[SerializeField] float m_Size = 0.2f;
		[SerializeField] UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

		public UnityEvent<float> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }

		/// <summary>
		/// Unity also snaps to numberOfSteps and moves the handle; this stub only stores the value.
		/// </summary>
		public float value
		{
			get { return m_Value; }
			set
			{
				var v = Mathf.Clamp01(value);
				if (v == m_Value) return;
				m_Value = v;
				if (!gameObject.limbo) m_OnValueChanged.Invoke(v);
			}
		}
	}
}
