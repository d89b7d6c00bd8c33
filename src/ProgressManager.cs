/*
 * Keeps string key/value settings in a static in-memory dictionary. Init loads it once from a JSON
 * blob in PlayerPrefs, and Save writes it back only when called. Init must run before any getter
 * or setter, because they use the dictionary directly. Ints and bools are stored as text and
 * parsed back on read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class ProgressManager
{
	public const string PLAYERPREFS_KEY = "json";
	private static Dictionary<string, string> _data;
	/// <summary>
	/// JsonUtility writes no dictionary, so the pairs are saved as two lists.
	/// </summary>
	[Serializable]
	private class Pairs
	{
		public List<string> keys = new List<string>();
		public List<string> values = new List<string>();
	}
	public static void Init()
	{
		//initialize data from playerprefs
		if(PlayerPrefs.HasKey(PLAYERPREFS_KEY))
		{
			string json = PlayerPrefs.GetString(PLAYERPREFS_KEY);
			Pairs pairs = JsonUtility.FromJson<Pairs>(json);
			_data = new Dictionary<string, string>();
			// Keys and values are matched by index; a repeated key keeps its last value.
			for (int i = 0; i < pairs.keys.Count; i++)
				_data[pairs.keys[i]] = pairs.values[i];
		}	
		else
		{
			_data = new Dictionary<string, string>();
		}

	}
	public static void Save()
	{
		// Keys and Values of one dictionary enumerate in matching order, so the two lists stay
		// aligned.
		string json = JsonUtility.ToJson(new Pairs { keys = new List<string>(_data.Keys), values = new List<string>(_data.Values) });
		PlayerPrefs.SetString(PLAYERPREFS_KEY, json);
		PlayerPrefs.Save();
	}
	public static string GetString(string a_key, string a_default)
	{
		if(_data.ContainsKey(a_key))
			return _data[a_key];
		return a_default;
	}
	public static void SetString(string a_key, string a_value)
	{
		_data[a_key] = a_value;
	}
	public static int GetInt(string a_key, int a_default)
	{
		if (_data.ContainsKey(a_key))
			return Int32.Parse(_data[a_key]);
		return a_default;
	}
	public static void SetInt(string a_key, int a_value)
	{
		_data[a_key] = a_value.ToString();
	}
	public static bool GetBool(string a_key, bool a_default)
	{
		if (_data.ContainsKey(a_key))
			return bool.Parse(_data[a_key]);
		return a_default;
	}
	public static void SetBool(string a_key, bool a_value)
	{
		_data[a_key] = a_value.ToString();
	}
	public static void SetIntArray(string a_key, bool a_value)
	{
		_data[a_key] = a_value.ToString();
	}
}
