// Stands in for UnityEngine.MonoBehaviour: coroutines and delayed calls by name.
using System.Collections;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Scheduler.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine) { Scheduler.Stop(this, routine, null); }
		public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, null, routine); }

		public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time); }
		public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
	}
}
