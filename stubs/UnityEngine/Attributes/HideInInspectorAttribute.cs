// Stands in for UnityEngine.HideInInspectorAttribute (marker only).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspectorAttribute : Attribute { }
}
