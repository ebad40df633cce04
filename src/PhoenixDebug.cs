using System;
using System.Diagnostics;

/// <summary>
/// PhoenixDebug class helps you customize the debug system to purpose (using Debug.Log or other method to log information on screen or console)
/// </summary>
public static class PhoenixDebug
{
	/// <summary>
	/// Replacement for Debug.Log function to aid in debugging purpose (disabled when building a final game)
	/// </summary>
    public static void Log(object message, UnityEngine.Object context, string calledClass = "")
	{
	}

	/// <summary>
	/// Replacement for Debug.Log function to aid in debugging purpose (disabled when building a final game)
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="calledClass">Class to show as context instead.</param>
	public static void Log(object message, string calledClass = "")
	{
	}

	/// <summary>
	/// Filtered variant taking the class name first; it also does nothing.
	/// </summary>
	public static void LogFormatFiltered(string format, string CalledClass = "", params object[] args)
	{
	}

	public static void LogFormat(string format, params object[] args)
	{
	}

	/// <summary>
	/// Replacement for Debug.LogError function to aid in debugging purpose (disabled when building a final game)
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="context">Context to show.</param>
	/// <param name="calledClass">Class to show as context instead.</param>
	public static void LogError(object message, UnityEngine.Object context, string calledClass = "")
	{
	}

	/// <summary>
	/// Replacement for Debug.LogError function to aid in debugging purpose (disabled when building a final game)
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="calledClass">Class to show as context instead.</param>
	public static void LogError(object message, string calledClass = "")
	{
	}

	/// <summary>
	/// Error format variants do nothing, so error text built for them is thrown away.
	/// </summary>
	public static void LogErrorFormatFiltered(string format, string calledClass = "", params object[] args)
	{
	}

	public static void LogErrorFormat(string format, params object[] args)
	{
	}

	/// <summary>
	/// Replacement for Debug.LogWarning function to aid in debugging purpose (disabled when building a final game)
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="context">Context to show.</param>
	/// <param name="calledClass">Class to show as context instead.</param>
	public static void LogWarning(object message, UnityEngine.Object context, string calledClass = "")
	{
	}

	/// <summary>
	/// Replacement for Debug.LogWarning function to aid in debugging purpose (disabled when building a final game)
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="calledClass">Class to show as context instead.</param>
	public static void LogWarning(object message, string calledClass = "")
	{
	}

	/// <summary>
	/// Warning format variants do nothing, even though the format arguments are still evaluated by
	/// callers.
	/// </summary>
	public static void LogWarningFormatFiltered(string format, string calledClass = "", params object[] args)
	{
	}

	public static void LogWarningFormat(string format, params object[] args)
	{
	}
}
