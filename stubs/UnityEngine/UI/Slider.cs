// Stands in for UnityEngine.UI.Slider: value clamped to [minValue, maxValue], onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;
		[SerializeField] UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

		public UnityEvent<float> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }

		public float value
		{
			get { return m_Value; }
			set
			{
				var v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (v == m_Value) return;
				m_Value = v;
				if (!gameObject.limbo) m_OnValueChanged.Invoke(v);
			}
		}
	}
}
