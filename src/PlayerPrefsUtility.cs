/*
 * Wraps PlayerPrefs with typed Get and Set for bool, int, float and string, throwing for any other
 * type. Bools are stored as ints 1 or 0. StrictKey overloads forward to the string-key methods.
 */
using UnityEngine;
using System;
using System.Linq;

public static class PlayerPrefsUtility
{
	private static readonly Type BOOL = typeof(bool);
	private static readonly Type INT = typeof(int);
	private static readonly Type FLOAT = typeof(float);
	private static readonly Type STRING = typeof(string);

	public static void AssertType(Type type)
	{
		if (!new Type[] { BOOL, INT, FLOAT, STRING }.Contains(type))
			throw new Exception($"PlayerPrefs for type {type} are NOT SUPPORTED. Feel free to fix this issue by improving the PlayerPrefsUtility.");
	}

	public static T Get<T>(string key, T defaultValue = default(T))
	{
		// The runtime type of a non-null default takes precedence over T, so a boxed int default
		// with T as object is still read as an int.
		Type type = defaultValue?.GetType() ?? typeof(T);
		AssertType(type);

		if (type == BOOL)
		{
			// A bool is true only when the stored int is exactly 1; for example
			// Get<bool>("Mute_Sounds") with no saved key reads the default 0 and returns false.
			return (T)(object)(PlayerPrefs.GetInt(key, (bool)(object)defaultValue ? 1 : 0) == 1);
		}
		else if (type == INT)
		{
			return (T)(object)PlayerPrefs.GetInt(key, (int)(object)defaultValue);
		}
		else if (type == FLOAT)
		{
			return (T)(object)PlayerPrefs.GetFloat(key, (float)(object)defaultValue);
		}
		else if (type == STRING)
		{
			return (T)(object)PlayerPrefs.GetString(key, (string)(object)defaultValue);
		}

		throw new Exception($"Please, provide the \"Get\" method for the PlayerPrefsUtility<{type}>.");
	}

	public static T Get<T>(StrictKey<T> sKey, T defaultValue = default(T))
	{
		return Get(sKey.key, defaultValue);
	}

	public static void Set<T>(string key, T value)
	{
		// The type comes from the value itself, unlike Get, which can fall back to T.
		Type type = value.GetType();
		AssertType(type);

		if (type == BOOL)
		{
			PlayerPrefs.SetInt(key, (bool)(object)value ? 1 : 0);
		}
		else if (type == INT)
		{
			PlayerPrefs.SetInt(key, (int)(object)value);
		}
		else if (type == FLOAT)
		{
			PlayerPrefs.SetFloat(key, (float)(object)value);
		}
		else if (type == STRING)
		{
			PlayerPrefs.SetString(key, (string)(object)value);
		}
		else
		{
			throw new Exception($"Please, provide the \"Set\" method for the PlayerPrefsUtility<{type}>.");
		}
	}

	public static void Set<T>(StrictKey<T> sKey, T value)
	{
		Set(sKey.key, value);
	}

	/// <summary>
	/// Использовать вместо (string) для использования множества одинаковых методов с различными параметрами стиля "Get<string>, Get<int>, Get<Country>
	///  и тд."
	/// Полезен для обеспечения большей строгости кода при вызове методов из PlayerPrefsUtility 
	/// </summary>
	public class StrictKey<T>
	{
		public string key;

		/// <summary>
		/// The implicit conversion lets a string literal bind to the typed overloads, fixing T for
		/// that key at the call site.
		/// </summary>
		public static implicit operator StrictKey<T>(string keyString) => new StrictKey<T> { key = keyString};
	}
}
