// Stand-in for Gamelogic's GLPlayerPrefs plug-in, which cannot be had here: player prefs with a
// namespace in front of each key, kept through UnityEngine.PlayerPrefs.
using UnityEngine;

namespace Gamelogic
{
	public static class GLPlayerPrefs
	{
		static string Key(string nameSpace, string key) { return nameSpace + "." + key; }

		public static bool HasKey(string nameSpace, string key) { return PlayerPrefs.HasKey(Key(nameSpace, key)); }
		public static int GetInt(string nameSpace, string key) { return PlayerPrefs.GetInt(Key(nameSpace, key)); }
		public static float GetFloat(string nameSpace, string key) { return PlayerPrefs.GetFloat(Key(nameSpace, key)); }
		public static string GetString(string nameSpace, string key) { return PlayerPrefs.GetString(Key(nameSpace, key)); }
		public static bool GetBool(string nameSpace, string key) { return GetInt(nameSpace, key) != 0; }
		public static void SetInt(string nameSpace, string key, int value) { PlayerPrefs.SetInt(Key(nameSpace, key), value); }
		public static void SetFloat(string nameSpace, string key, float value) { PlayerPrefs.SetFloat(Key(nameSpace, key), value); }
		public static void SetString(string nameSpace, string key, string value) { PlayerPrefs.SetString(Key(nameSpace, key), value); }
		public static void SetBool(string nameSpace, string key, bool value) { SetInt(nameSpace, key, value ? 1 : 0); }

		/// <summary>Every key of every namespace.</summary>
		public static void DeleteAll() { PlayerPrefs.DeleteAll(); }
	}
}
