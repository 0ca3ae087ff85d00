// Stands in for the MiniJSON plug-in (UTJ.MiniJSON.Json): JSON to Dictionary<string,object>/List<object>/long/double/string/bool and back, through System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UTJ.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try { using (var doc = JsonDocument.Parse(json)) return Read(doc.RootElement); }
			catch (JsonException) { return null; }
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var map = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) map[p.Name] = Read(p.Value);
					return map;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var v in e.EnumerateArray()) list.Add(Read(v));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (var ms = new MemoryStream())
			{
				using (var w = new Utf8JsonWriter(ms)) Write(w, obj);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object o)
		{
			switch (o)
			{
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case IDictionary d:
					w.WriteStartObject();
					foreach (DictionaryEntry kv in d) { w.WritePropertyName(kv.Key.ToString()); Write(w, kv.Value); }
					w.WriteEndObject();
					break;
				case IEnumerable list:
					w.WriteStartArray();
					foreach (var v in list) Write(w, v);
					w.WriteEndArray();
					break;
				case float f: w.WriteNumberValue(f); break;
				case double x: w.WriteNumberValue(x); break;
				case decimal m: w.WriteNumberValue(m); break;
				case char c: w.WriteStringValue(c.ToString()); break;
				case System.IConvertible n when !(o is System.Enum): w.WriteNumberValue(n.ToInt64(CultureInfo.InvariantCulture)); break;
				default: w.WriteStringValue(o.ToString()); break;
			}
		}
	}
}
