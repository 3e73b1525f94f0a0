// Stand-in for MiniJSON's Json: parses and writes JSON through System.Text.Json, in MiniJSON's shapes.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON {
	public static class Json {
		// Objects become Dictionary<string, object>, arrays List<object>, integers long, other numbers double.
		public static object Deserialize(string json) {
			if (json == null)
				return null;
			// Malformed text makes JsonDocument.Parse throw a JsonException here, where MiniJSON's
			// parser gives back null instead of throwing.
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Read(doc.RootElement);
		}

		static object Read(JsonElement e) {
			switch (e.ValueKind) {
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
						d[p.Name] = Read(p.Value);
					return d;
				case JsonValueKind.Array:
					var l = new List<object>();
					foreach (JsonElement i in e.EnumerateArray())
						l.Add(Read(i));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long n) ? n : (object)e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj) {
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(w, obj);
			return System.Text.Encoding.UTF8.GetString(ms.ToArray());
		}

		static void Write(Utf8JsonWriter w, object v) {
			switch (v) {
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case char c: w.WriteStringValue(c.ToString()); break;
				case float f: w.WriteNumberValue(f); break;
				case double x: w.WriteNumberValue(x); break;
				case decimal m: w.WriteNumberValue(m); break;
				case ulong u: w.WriteNumberValue(u); break;
				case sbyte or byte or short or ushort or int or uint or long: w.WriteNumberValue(System.Convert.ToInt64(v)); break;
				case IDictionary dict:
					w.WriteStartObject();
					foreach (DictionaryEntry p in dict) {
						w.WritePropertyName(p.Key.ToString());
						Write(w, p.Value);
					}
					w.WriteEndObject();
					break;
				case IEnumerable list:
					w.WriteStartArray();
					foreach (object i in list)
						Write(w, i);
					w.WriteEndArray();
					break;
				default: w.WriteStringValue(v.ToString()); break;
			}
		}
	}
}
