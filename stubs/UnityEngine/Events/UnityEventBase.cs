// Stands in for UnityEngine.Events.UnityEventBase: persistent (view-wired) listeners, copied by Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		internal void AddPersistentListener(PersistentCall call) { m_PersistentCalls.Add(call); }

		protected void InvokePersistent(object arg, bool hasArg)
		{
			foreach (var call in m_PersistentCalls.ToArray()) call.Invoke(arg, hasArg);
		}

		/// <summary>
		/// Targets found in the map are swapped for their copies and all others are kept, which
		/// Unity's Instantiate does for references inside the copied objects.
		/// </summary>
		internal UnityEventBase CloneRemapped(Dictionary<Object, Object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (var c in m_PersistentCalls)
				copy.m_PersistentCalls.Add(new PersistentCall
				{
					target = c.target != null && map.TryGetValue(c.target, out var t) ? t : c.target,
					method = c.method, argument = c.argument, constant = c.constant
				});
			return copy;
		}
	}
}
