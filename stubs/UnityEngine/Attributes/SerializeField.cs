// Stands in for UnityEngine.SerializeField: a non-public field that views set and Instantiate copies.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true)]
	public sealed class SerializeField : Attribute { }
}
