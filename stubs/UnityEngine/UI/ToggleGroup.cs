// Stands in for UnityEngine.UI.ToggleGroup: at most one of its enabled toggles is on (exactly one unless allowSwitchOff).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		internal bool AnyOn() { return m_Toggles.Any(t => t.isOn); }

		internal void Add(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
			if (toggle.isOn && isActiveAndEnabled) TurnOthersOff(toggle);
		}

		internal void Remove(Toggle toggle) { m_Toggles.Remove(toggle); }

		internal void TurnOthersOff(Toggle on)
		{
			foreach (var t in m_Toggles.ToArray())
				if (t != on) t.isOn = false;
		}

		protected override void Start()
		{
			if (!m_AllowSwitchOff && !AnyOn() && m_Toggles.Count > 0) m_Toggles[0].isOn = true;
		}
	}
}
