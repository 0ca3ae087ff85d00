// Stands in for UnityEngine.DisallowMultipleComponentAttribute (marker only).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponentAttribute : Attribute { }
}
