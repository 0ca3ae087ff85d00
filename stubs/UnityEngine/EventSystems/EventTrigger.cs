// Stands in for UnityEngine.EventSystems.EventTrigger: callbacks per pointer event, raised when the player touches it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class EventTrigger : MonoBehaviour
	{
		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public UnityEvent<BaseEventData> callback = new UnityEvent<BaseEventData>();
		}

		[SerializeField] List<Entry> m_Triggers = new List<Entry>();

		public List<Entry> triggers { get { return m_Triggers; } set { m_Triggers = value; } }

		internal void Execute(EventTriggerType id, BaseEventData data)
		{
			// An entry with a null callback throws here; Unity skips it.
			foreach (var e in m_Triggers.ToArray())
				if (e.eventID == id) e.callback.Invoke(data);
		}
	}
}
