// Stands in for UnityEngine.Resources: loads files of the Resources folder (UNITY_RESOURCES_PATH), case-insensitive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Video;

namespace UnityEngine
{
	public static partial class Resources
	{
		static readonly string[] Views = { ".prefab" }, Assets = { ".asset" }, Texts = { ".txt", ".xml", ".json", ".bytes" },
			Images = { ".png", ".jpg", ".jpeg" }, Sounds = { ".wav", ".ogg", ".mp3" }, Movies = { ".mp4" };

		static Dictionary<string, List<string>> index;
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static string Root
		{
			get
			{
				// Assets are read from loose files in this folder each time they load. This
				// differs from Unity, which loads Resources assets that were packed into the
				// build.
				var path = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
				return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Resources") : path;
			}
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			var type = systemTypeInstance;
			var key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
			if (index == null) BuildIndex();
			if (!index.TryGetValue(key, out var files)) return null;
			string[] kinds;
			if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) kinds = Views;
			else if (typeof(ScriptableObject).IsAssignableFrom(type)) kinds = Assets;
			else if (typeof(TextAsset).IsAssignableFrom(type)) kinds = Texts;
			else if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite)) kinds = Images;
			else if (typeof(AudioClip).IsAssignableFrom(type)) kinds = Sounds;
			else if (typeof(VideoClip).IsAssignableFrom(type)) kinds = Movies;
			else kinds = Views.Concat(Assets).Concat(Texts).Concat(Images).Concat(Sounds).Concat(Movies).ToArray();
			var file = kinds.SelectMany(k => files.Where(f => string.Equals(Path.GetExtension(f), k, StringComparison.OrdinalIgnoreCase))).FirstOrDefault();
			if (file == null) return null;

			bool sprite = type == typeof(Sprite);
			var cacheKey = file + (sprite ? "|sprite" : typeof(ScriptableObject).IsAssignableFrom(type) ? "|" + type.FullName : "");
			if (!cache.TryGetValue(cacheKey, out var obj) || !obj)
			{
				obj = LoadFile(file, type, sprite);
				if (obj == null) return null;
				obj.name = Path.GetFileNameWithoutExtension(file);
				cache[cacheKey] = obj;
			}
			if (obj is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return type.IsInstanceOfType(obj) ? obj : null;
		}

		static Object LoadFile(string file, Type type, bool sprite)
		{
			var ext = Path.GetExtension(file).ToLowerInvariant();
			if (Views.Contains(ext)) return ViewLoader.Load(file);
			if (Texts.Contains(ext)) return new TextAsset(File.ReadAllBytes(file));
			if (Sounds.Contains(ext)) return new AudioClip { path = file };
			if (Movies.Contains(ext)) return new VideoClip { path = file };
			if (Images.Contains(ext))
			{
				// Only the header's pixel size is read, so the texture or sprite holds no image
				// data. This differs from Unity, which loads the pixels.
				ImageSize.Read(File.ReadAllBytes(file), out var w, out var h);
				var tex = new Texture2D(w, h) { name = Path.GetFileNameWithoutExtension(file) };
				return sprite ? Sprite.Create(tex, new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f)) : (Object)tex;
			}
			using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
			{
				var root = doc.RootElement;
				if (root.TryGetProperty("$type", out var tn))
				{
					var named = ViewLoader.FindType(tn.GetString());
					if (named != null && type.IsAssignableFrom(named)) type = named;
				}
				if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
				{
					Debug.LogError("Resources: " + file + " needs a ScriptableObject type to load");
					return null;
				}
				var asset = (ScriptableObject)Activator.CreateInstance(type, true);
				ValueReader.Fill(asset, root, (text, t) => Load(text.StartsWith("res:") ? text.Substring(4) : text, t));
				return asset;
			}
		}

		static void BuildIndex()
		{
			index = new Dictionary<string, List<string>>();
			var root = Root;
			if (!Directory.Exists(root)) return;
			foreach (var f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
			{
				var rel = Path.GetRelativePath(root, f).Replace('\\', '/');
				var key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
				if (!index.TryGetValue(key, out var list)) index[key] = list = new List<string>();
				list.Add(f);
			}
		}

		/// <summary>
		/// Nothing is unloaded, and the cache keeps every asset. The operation completes before it
		/// is returned, unlike Unity, which frees unreferenced assets asynchronously.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

		internal static void Reset()
		{
			index = null;
			cache.Clear();
		}
	}
}
