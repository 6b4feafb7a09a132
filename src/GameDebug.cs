/*
 * Thin static front over Unity's Debug logging.
 */
using UnityEngine;

/// <summary>
/// Logging wrapper of the game.
/// </summary>
public static class GameDebug
{
	public static void Log(string msg)
	{
		Debug.Log(msg);
	}

	/// <summary>
	/// Tag "A" and sub "B" give "[A][B] msg"; a null or empty sub gives "[A] msg".
	/// </summary>
	public static void Log(string tag, string sub, string msg)
	{
		Debug.Log("[" + tag + "]" + (string.IsNullOrEmpty(sub) ? "" : "[" + sub + "]") + " " + msg);
	}

	public static void LogWarning(string msg)
	{
		Debug.LogWarning(msg);
	}

	public static void LogError(string msg)
	{
		Debug.LogError(msg);
	}

	/// <summary>
	/// Logs an error on false; never throws.
	/// </summary>
	public static void Assert(bool cond, string msg)
	{
		if (!cond)
			Debug.LogError(msg);
	}
}
