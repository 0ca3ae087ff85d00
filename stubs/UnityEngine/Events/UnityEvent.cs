// Stands in for UnityEngine.Events.UnityEvent: view-wired listeners first, then those added in code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> m_Calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
		public void RemoveAllListeners() { m_Calls.Clear(); }

		public void Invoke()
		{
			InvokePersistent(null, false);
			foreach (var call in m_Calls.ToArray()) call();
		}
	}
}
