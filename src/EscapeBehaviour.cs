using UnityEngine;

/// <summary>
/// Receives the Escape (back button) press while it is the last behaviour connected to Escape.
/// </summary>
public class EscapeBehaviour : MonoBehaviour
{
	protected virtual void Update()
	{
		// Any live behaviour picks up the press; Escape hands it to one receiver per frame.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			var receiver = Escape.TakePress();
			if (receiver != null)
				receiver.OnEscape();
		}
	}

	protected virtual void LateUpdate()
	{
	}

	protected virtual void OnEscape()
	{
		Escape.Disconnect(this);
	}
}
