using System.Collections.Generic;
using UnityEngine;

public static class Escape
{
	private static readonly List<EscapeBehaviour> connected = new List<EscapeBehaviour>();
	private static int handledFrame = -1;

	public static void Connect(EscapeBehaviour behaviour)
	{
		if (behaviour == null || connected.Contains(behaviour))
			return;
		connected.Add(behaviour);
	}

	public static void Disconnect(EscapeBehaviour behaviour)
	{
		connected.Remove(behaviour);
	}

	/// <summary>
	/// The receiver of this frame's press: the last connected behaviour that is alive and enabled,
	/// or null when the press was taken already this frame.
	/// </summary>
	internal static EscapeBehaviour TakePress()
	{
		if (handledFrame == Time.frameCount)
			return null;
		handledFrame = Time.frameCount;

		// Behaviours destroyed with a previous scene are dropped.
		connected.RemoveAll(b => b == null);
		for (int i = connected.Count - 1; i >= 0; i--)
		{
			var behaviour = connected[i];
			if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
				return behaviour;
		}
		return null;
	}
}
