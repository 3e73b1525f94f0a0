// Stand-in for the MiniJSON JsonObject wrapper: typed reads and writes over a parsed JSON dictionary.
using System;
using System.Collections.Generic;

namespace MiniJSON {
	public class JsonObject {
		public Dictionary<string, object> dictionary;

		public JsonObject(Dictionary<string, object> dictionary) {
			this.dictionary = dictionary;
		}

		public static JsonObject FromJSON(string json) {
			return new JsonObject((Dictionary<string, object>)Json.Deserialize(json));
		}

		public bool Contains(string key) { return dictionary.ContainsKey(key); }

		public object Get(string key, object defaultValue = null) {
			object v;
			return dictionary.TryGetValue(key, out v) && v != null ? v : defaultValue;
		}

		public int GetInt(string key, int defaultValue = 0) { return Convert.ToInt32(Get(key, defaultValue)); }
		public float GetFloat(string key, float defaultValue = 0) { return Convert.ToSingle(Get(key, defaultValue)); }
		public bool GetBool(string key, bool defaultValue = false) { return Convert.ToBoolean(Get(key, defaultValue)); }
		public string GetString(string key, string defaultValue = null) { return Get(key, defaultValue)?.ToString(); }
		public List<object> GetList(string key) { return Get(key) as List<object>; }

		public JsonObject GetObject(string key) {
			var d = Get(key) as Dictionary<string, object>;
			return d == null ? null : new JsonObject(d);
		}

		public void Set(string key, object value) { dictionary[key] = value; }
		public void SetInt(string key, int value) { dictionary[key] = value; }
		public void SetFloat(string key, float value) { dictionary[key] = value; }
		public void SetBool(string key, bool value) { dictionary[key] = value; }
		public void SetString(string key, string value) { dictionary[key] = value; }
	}
}
