// Stands in for UnityEngine.AndroidJavaObject: calls are printed on Host.Output and answer defaults (an empty string, a stand-in object named after its source).
using System;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public void Call(string methodName, params object[] args) { Report(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { Report(methodName, args); return Default<T>(className + "." + methodName); }
		public T Get<T>(string fieldName) { return Default<T>(className + "." + fieldName); }

		internal void Report(string methodName, object[] args)
		{
			var shown = (args ?? new object[0]).Select(a => a is Array arr ? "[" + string.Join(",", arr.Cast<object>()) + "]" : a == null ? "null" : a.ToString());
			Host.Output.WriteLine("android: " + className + "." + methodName + "(" + string.Join(", ", shown) + ")");
		}

		internal static T Default<T>(string source)
		{
			if (typeof(T) == typeof(string)) return (T)(object)"";
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(source);
			return default(T);
		}

		/// <summary>
		/// Releases nothing and keeps no state, unlike Unity, where Dispose frees the reference to
		/// the Java object.
		/// </summary>
		public void Dispose() { }
	}
}
