// Stands in for UnityEngine.AndroidJavaClass: static calls are printed on Host.Output and answer defaults.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public void CallStatic(string methodName, params object[] args) { Report(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Report(methodName, args); return Default<T>(className + "." + methodName); }
		public T GetStatic<T>(string fieldName) { return Default<T>(className + "." + fieldName); }
	}
}
