// Stands in for the Firebase analytics SDK (Firebase.Analytics.FirebaseAnalytics): events and user data are printed on Host.Output.
using UnityEngine;

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public static void LogEvent(string name) { Host.Output.WriteLine("firebase: event " + name); }
		public static void LogEvent(string name, string parameterName, string parameterValue) { Host.Output.WriteLine("firebase: event " + name + " " + parameterName + "=" + parameterValue); }
		public static void LogEvent(string name, string parameterName, long parameterValue) { LogEvent(name, parameterName, parameterValue.ToString()); }
		public static void SetUserId(string id) { Host.Output.WriteLine("firebase: user " + id); }
		public static void SetUserProperty(string name, string property) { Host.Output.WriteLine("firebase: user property " + name + "=" + property); }
	}
}
