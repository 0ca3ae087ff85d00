// Stands in for UnityEngine.ExecuteInEditModeAttribute (marker only).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditModeAttribute : Attribute { }
}
