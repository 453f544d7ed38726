/*
 * Turns off Unity's default logger so Debug log calls produce no output.
 */
using UnityEngine;

public static class LogUtility
{
	private static void DisableRuntimeLogs()
	{
		Debug.unityLogger.logEnabled = false;
	}
}
