// Stand-in for UnityEngine's PlayerPrefs: typed key/value pairs kept in a JSON file in Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		static Dictionary<string, string> d;
		static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Dictionary<string, string> D => d ??= File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
		static string Get(string key, char type) { return D.TryGetValue(key, out var v) && v[0] == type ? v.Substring(2) : null; }
		/// <summary>
		/// Each set, like DeleteKey and DeleteAll, rewrites the file at once, whereas Unity keeps
		/// changes in memory until Save or a normal quit.
		/// </summary>
		static void Set(string key, char type, string v) { D[key] = type + ":" + v; Save(); }

		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value); }
		public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue = 0f) { var v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
		public static bool HasKey(string key) { return D.ContainsKey(key); }
		public static void DeleteKey(string key) { D.Remove(key); Save(); }
		public static void DeleteAll() { D.Clear(); Save(); }
		public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(D)); }
		internal static void Reset() { d = null; }
	}
}
