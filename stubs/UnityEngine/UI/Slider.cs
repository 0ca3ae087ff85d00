// Stands in for UnityEngine.UI.Slider: value clamped to [0, 1], onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[SerializeField] float m_Value;
		[SerializeField] UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

		public UnityEvent<float> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		/// <summary>
		/// The range is fixed at 0 to 1; Unity's Slider has settable min and max values.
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
