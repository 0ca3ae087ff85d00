// Stands in for UnityEngine.UI.Toggle: isOn raises onValueChanged when it changes; in a group, turning on turns the others off.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;
		[SerializeField] Graphic m_Graphic;
		[SerializeField] UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();

		public UnityEvent<bool> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public Graphic graphic { get { return m_Graphic; } set { m_Graphic = value; } }

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.Remove(this);
				m_Group = value;
				if (value != null && isActiveAndEnabled) value.Add(this);
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				// A group that may not be left empty keeps its last toggle on (and still reports it).
				if (m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled
					&& (m_IsOn || (!m_Group.allowSwitchOff && !m_Group.AnyOn())))
				{
					m_IsOn = true;
					m_Group.TurnOthersOff(this);
				}
				// A view being loaded (a template) raises nothing, here and in the other controls.
				if (!gameObject.limbo) m_OnValueChanged.Invoke(m_IsOn);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null) m_Group.Add(this);
		}

		protected override void OnDisable()
		{
			if (m_Group != null) m_Group.Remove(this);
			base.OnDisable();
		}
	}
}
