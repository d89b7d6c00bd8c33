using System;
using UnityEngine;

/// <summary>
/// PlayerPrefs helpers for bools, dates and arrays. Every value is kept under its plain key, so
/// PlayerPrefs.HasKey(key) tells whether it was ever set. Bools are ints 0/1, dates the text of
/// DateTime.ToBinary, int arrays comma lists, and string arrays a count followed by the entries,
/// each split by a unit separator (entries such as "id|date" may hold any printable character).
/// </summary>
public static class PlayerPrefsX
{
	private const char SEPARATOR = '\u001F';

	public static bool GetBool(string a_key, bool a_default = false)
	{
		return PlayerPrefs.GetInt(a_key, a_default ? 1 : 0) == 1;
	}

	public static void SetBool(string a_key, bool a_value)
	{
		PlayerPrefs.SetInt(a_key, a_value ? 1 : 0);
	}

	public static DateTime GetDate(string a_key, DateTime a_default = default(DateTime))
	{
		long binary;
		if (!PlayerPrefs.HasKey(a_key) || !long.TryParse(PlayerPrefs.GetString(a_key, string.Empty), out binary))
			return a_default;
		return DateTime.FromBinary(binary);
	}

	public static void SetDate(string a_key, DateTime a_date)
	{
		PlayerPrefs.SetString(a_key, a_date.ToBinary().ToString());
	}

	/// <summary>
	/// A missing key gives a_defaultSize entries of a_defaultValue.
	/// </summary>
	public static int[] GetIntArray(string a_key, int a_defaultValue = 0, int a_defaultSize = 0)
	{
		if (!PlayerPrefs.HasKey(a_key))
			return filled(a_defaultValue, a_defaultSize);
		string data = PlayerPrefs.GetString(a_key, string.Empty);
		if (data == string.Empty)
			return new int[0];
		string[] parts = data.Split(',');
		int[] result = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
			int.TryParse(parts[i], out result[i]);
		return result;
	}

	public static void SetIntArray(string a_key, int[] a_values)
	{
		PlayerPrefs.SetString(a_key, string.Join(",", a_values ?? new int[0]));
	}

	/// <summary>
	/// A missing key gives a_defaultSize entries of a_defaultValue.
	/// </summary>
	public static string[] GetStringArray(string a_key, string a_defaultValue = "", int a_defaultSize = 0)
	{
		if (!PlayerPrefs.HasKey(a_key))
			return filled(a_defaultValue, a_defaultSize);
		string[] parts = PlayerPrefs.GetString(a_key, string.Empty).Split(SEPARATOR);
		int count;
		if (!int.TryParse(parts[0], out count) || count < 0 || count > parts.Length - 1)
			count = parts.Length - 1;
		string[] result = new string[count];
		Array.Copy(parts, 1, result, 0, count);
		return result;
	}

	public static void SetStringArray(string a_key, string[] a_values)
	{
		a_values = a_values ?? new string[0];
		PlayerPrefs.SetString(a_key, a_values.Length + SEPARATOR.ToString() + string.Join(SEPARATOR.ToString(), a_values));
	}

	private static T[] filled<T>(T a_value, int a_size)
	{
		T[] result = new T[Math.Max(0, a_size)];
		for (int i = 0; i < result.Length; i++)
			result[i] = a_value;
		return result;
	}
}
