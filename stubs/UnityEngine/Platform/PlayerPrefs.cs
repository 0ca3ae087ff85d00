// Stands in for UnityEngine.PlayerPrefs: kept in <persistentDataPath>/PlayerPrefs.json, written on each change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static partial class PlayerPrefs
	{
		static Dictionary<string, string> prefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Prefs
		{
			get
			{
				if (prefs == null)
				{
					var path = FilePath;
					prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return prefs;
			}
		}

		/// <summary>
		/// Values are kept as a type letter, a colon, then the text, so SetInt("lives", 3) stores
		/// "i:3"; a key stored with another type reads as absent and gives the default.
		/// </summary>
		static string Get(string key, char type)
		{
			return Prefs.TryGetValue(key, out var v) && v.Length > 1 && v[0] == type ? v.Substring(2) : null;
		}

		static void Set(string key, char type, string value)
		{
			Prefs[key] = type + ":" + value;
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs)); }

		internal static void Reset() { prefs = null; }
	}
}
