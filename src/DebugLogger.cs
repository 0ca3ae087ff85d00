// Debug.Log などの代理
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Each method carries `[Conditional("DEVELOPMENT_BUILD")]`, so when that symbol is undefined the
/// compiler removes every call, including the evaluation of its arguments.
/// </summary>
public static class DebugLogger
{
	[Conditional ("DEVELOPMENT_BUILD")]
	public static void Log (object message)
	{
		// `ToString()` is called on the message, so the message must be non-null.
		Debug.Log(message.ToString());
	}

	[Conditional ("DEVELOPMENT_BUILD")]
	public static void LogFormat (string format, params object[] args)
	{
		Debug.LogFormat(format, args);
	}

	[Conditional ("DEVELOPMENT_BUILD")]
	public static void LogError (object message)
	{
		Debug.LogError(message.ToString());
	}

	[Conditional ("DEVELOPMENT_BUILD")]
	public static void LogErrorFormat (string format, params object[] args)
	{
		Debug.LogErrorFormat(format, args);
	}

	[Conditional ("DEVELOPMENT_BUILD")]
	public static void LogAssertion (object message)
	{
	}

	[Conditional ("DEVELOPMENT_BUILD")]
	public static void LogAssertionFormat (string format, params object[] args)
	{
	}

	[Conditional ("DEVELOPMENT_BUILD")]
	public static void LogWarning (object message)
	{
		Debug.LogWarning(message.ToString());
	}

	[Conditional ("DEVELOPMENT_BUILD")]
	public static void LogWarningFormat (string format, params object[] args)
	{
		Debug.LogWarningFormat(format, args);
	}

	[Conditional ("DEVELOPMENT_BUILD")]
	public static void LogException (Exception exception)
	{
		Debug.LogException(exception);
	}
}
