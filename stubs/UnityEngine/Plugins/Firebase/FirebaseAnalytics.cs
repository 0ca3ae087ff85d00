// Stands in for the Firebase analytics SDK (Firebase.Analytics.FirebaseAnalytics): events are printed on Host.Output.
using UnityEngine;

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public static void LogEvent(string name) { Host.Output.WriteLine("firebase: event " + name); }
		public static void LogEvent(string name, string parameterName, string parameterValue) { Host.Output.WriteLine("firebase: event " + name + " " + parameterName + "=" + parameterValue); }
		public static void LogEvent(string name, string parameterName, long parameterValue) { LogEvent(name, parameterName, parameterValue.ToString()); }
	}
}
