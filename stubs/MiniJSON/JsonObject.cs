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

		object Get(string key, object defaultValue = null) {
			object v;
			return dictionary.TryGetValue(key, out v) && v != null ? v : defaultValue;
		}

		public int GetInt(string key, int defaultValue = 0) { return Convert.ToInt32(Get(key, defaultValue)); }
		public string GetString(string key, string defaultValue = null) { return Get(key, defaultValue)?.ToString(); }
		public List<object> GetList(string key) { return Get(key) as List<object>; }

		public JsonObject GetObject(string key) {
			var d = Get(key) as Dictionary<string, object>;
			return d == null ? null : new JsonObject(d);
		}

		public void SetInt(string key, int value) { dictionary[key] = value; }
	}
}
