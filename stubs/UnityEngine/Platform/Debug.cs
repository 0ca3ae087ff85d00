// Stands in for UnityEngine.Debug: logs go to stderr (UNITY_LOG=0 silences them); isDebugBuild from UNITY_DEBUG_BUILD.
using System;

namespace UnityEngine
{
	public static partial class Debug
	{
		/// <summary>
		/// Both "1" and "true" in any case count; an unset or other value gives false, whereas
		/// Unity reports how the player was built.
		/// </summary>
		public static bool isDebugBuild
		{
			get
			{
				var v = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD");
				return v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>
		/// Logging is also off for "off" in any case.
		/// </summary>
		static void Write(string level, object message)
		{
			var v = Environment.GetEnvironmentVariable("UNITY_LOG");
			if (v == "0" || string.Equals(v, "off", StringComparison.OrdinalIgnoreCase)) return;
			Console.Error.WriteLine(level + message);
		}

		public static void Log(object message) { Write("", message); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
	}
}
