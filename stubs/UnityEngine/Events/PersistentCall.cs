// Stands in for a listener wired in a view (Unity's inspector wiring): a method of a target, with an optional constant.
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	internal sealed class PersistentCall
	{
		internal Object target;
		internal MethodInfo method;
		internal object argument;
		internal bool constant;

		internal void Invoke(object eventArg, bool hasEventArg)
		{
			if (!target) return;
			object[] args = null;
			if (method.GetParameters().Length == 1) args = new[] { constant || !hasEventArg ? argument : eventArg };
			try { method.Invoke(target, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
	}
}
