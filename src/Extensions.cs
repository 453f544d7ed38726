using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
	private static readonly Dictionary<string, GameObject> keptObjects = new Dictionary<string, GameObject>();

	/// <summary>
	/// Keeps the object across scene loads, one per name: a later object with the name of a kept
	/// one that still lives is destroyed instead.
	/// </summary>
	public static void DontDestroyOnLoad(this GameObject go, bool isMakeRootObject)
	{
		if (keptObjects.TryGetValue(go.name, out var kept) && kept != null && kept != go)
		{
			Object.Destroy(go);
			return;
		}

		if (isMakeRootObject)
			go.transform.SetParent(null);

		Object.DontDestroyOnLoad(go);
		keptObjects[go.name] = go;
	}

	public static Color WithAlpha(this Color c, float a)
	{
		return new Color(c.r, c.g, c.b, a);
	}

	/// <summary>
	/// Keeps y and z, sets x.
	/// </summary>
	public static Vector3 YZ(this Vector3 v, float x)
	{
		return new Vector3(x, v.y, v.z);
	}

	/// <summary>
	/// Keeps x, sets y.
	/// </summary>
	public static Vector2 X(this Vector2 v, float y)
	{
		return new Vector2(v.x, y);
	}

	/// <summary>
	/// Keeps y, sets x.
	/// </summary>
	public static Vector2 Y(this Vector2 v, float x)
	{
		return new Vector2(x, v.y);
	}
}
