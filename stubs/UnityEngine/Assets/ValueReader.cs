// Stand-in helper: turns JSON (or bare text) into a value of a field's type, for views and .asset files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	internal static class ValueReader
	{
		// resolve: text naming an object (a path in the view, or "res:" + a Resources path) -> the object of that type.
		internal static object Read(string text, Type type, Func<string, Type, object> resolve)
		{
			text = text.Trim();
			JsonElement e;
			try { using (var doc = JsonDocument.Parse(text)) e = doc.RootElement.Clone(); }
			catch (JsonException)
			{
				if (!text.StartsWith("[") || !text.EndsWith("]")) return FromText(text, type, resolve);
				var items = text.Substring(1, text.Length - 2).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
				var elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elem));
				foreach (var item in items) list.Add(Read(item, elem, resolve));
				if (!type.IsArray) return list;
				var arr = Array.CreateInstance(elem, list.Count);
				list.CopyTo(arr, 0);
				return arr;
			}
			return Convert(e, type, resolve);
		}

		internal static object Convert(JsonElement e, Type type, Func<string, Type, object> resolve)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Null:
					return type.IsValueType ? Activator.CreateInstance(type) : null;
				case JsonValueKind.String:
					return FromText(e.GetString(), type, resolve);
				case JsonValueKind.True:
				case JsonValueKind.False:
					return type == typeof(string) ? e.GetRawText() : (object)e.GetBoolean();
				case JsonValueKind.Number:
					if (type == typeof(string)) return e.GetRawText();
					if (type.IsEnum) return Enum.ToObject(type, e.GetInt64());
					return System.Convert.ChangeType(e.GetDecimal(), type, CultureInfo.InvariantCulture);
				case JsonValueKind.Array:
					var items = e.EnumerateArray().ToList();
					if (type.IsArray)
					{
						var arr = Array.CreateInstance(type.GetElementType(), items.Count);
						for (int i = 0; i < items.Count; i++) arr.SetValue(Convert(items[i], type.GetElementType(), resolve), i);
						return arr;
					}
					if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
					{
						var list = (IList)Activator.CreateInstance(type);
						foreach (var item in items) list.Add(Convert(item, type.GetGenericArguments()[0], resolve));
						return list;
					}
					var s = Activator.CreateInstance(type);
					var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
					for (int i = 0; i < items.Count && i < fields.Length; i++) fields[i].SetValue(s, Convert(items[i], fields[i].FieldType, resolve));
					return s;
				default:
					object o;
					try { o = Activator.CreateInstance(type, true); }
					catch (MissingMethodException) { o = RuntimeHelpers.GetUninitializedObject(type); }
					Fill(o, e, resolve);
					return o;
			}
		}

		// Sets the serialized fields of o named by the JSON object's keys (case-insensitive).
		internal static void Fill(object o, JsonElement e, Func<string, Type, object> resolve)
		{
			var fields = Cloner.SerializedFields(o.GetType());
			foreach (var p in e.EnumerateObject())
			{
				// A key that matches no field name exactly falls back to a case-insensitive match,
				// unlike Unity's serializer, which binds a key only to a field of exactly that
				// name.
				var f = fields.FirstOrDefault(x => x.Name == p.Name) ?? fields.FirstOrDefault(x => string.Equals(x.Name, p.Name, StringComparison.OrdinalIgnoreCase));
				// When no field matches, a public writable property of that name is set instead,
				// and any other key except "$type" gives a warning; Unity's serializer fills only
				// serialized fields and never sets properties.
				var prop = f == null ? o.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase) : null;
				if (f != null) f.SetValue(o, Convert(p.Value, f.FieldType, resolve));
				else if (prop != null && prop.CanWrite) prop.SetValue(o, Convert(p.Value, prop.PropertyType, resolve));
				else if (p.Name != "$type") Debug.LogWarning(o.GetType().Name + " has no serialized field " + p.Name);
			}
		}

		static object FromText(string text, Type type, Func<string, Type, object> resolve)
		{
			if (type == typeof(string) || type == typeof(object)) return text;
			if (text == "null") return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type)) return resolve(text, type);
			if (type.IsEnum) return Enum.Parse(type, text, true);
			if (type == typeof(bool)) return bool.Parse(text);
			if (type == typeof(Color) && text.StartsWith("#"))
			{
				var hex = text.Substring(1);
				Func<int, float> ch = i => i * 2 + 2 <= hex.Length ? System.Convert.ToByte(hex.Substring(i * 2, 2), 16) / 255f : 1f;
				return new Color(ch(0), ch(1), ch(2), ch(3));
			}
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
