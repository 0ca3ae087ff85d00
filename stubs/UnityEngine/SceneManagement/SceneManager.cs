// Stands in for UnityEngine.SceneManagement.SceneManager: scenes are builders the host registers by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public static partial class SceneManager
	{
		static readonly Dictionary<string, Action> registered = new Dictionary<string, Action>();
		static readonly List<SceneData> loaded = new List<SceneData>();
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
		static SceneData active, building;

		// Stand-in only: objects created while build runs belong to the scene; they wake once it returns.
		public static void RegisterScene(string name, Action build) { registered[name] = build; }

		internal static bool IsRegistered(string name) { return name != null && registered.ContainsKey(name); }
		internal static bool HasPending() { return pending.Count > 0; }

		public static int sceneCount { get { return loaded.Count; } }
		public static Scene GetSceneAt(int index) { return new Scene(loaded[index]); }
		public static Scene GetSceneByName(string name) { return new Scene(loaded.FirstOrDefault(s => s.name == name)); }

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded) return false;
			active = scene.data;
			return true;
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!IsRegistered(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			var op = new AsyncOperation();
			pending.Add((sceneName, mode, op));
			return op;
		}

		/// <summary>
		/// Unity finishes loading on the next frame, but this stub builds the scene at once, before
		/// LoadScene returns.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (IsRegistered(sceneName)) Build(sceneName, mode);
			else Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
		}

		public static bool UnloadScene(string sceneName)
		{
			var scene = loaded.FirstOrDefault(s => s.name == sceneName);
			if (scene == null) return false;
			Unload(scene);
			return true;
		}

		static void Unload(SceneData scene)
		{
			var roots = new Scene(scene).GetRootGameObjects();
			loaded.Remove(scene);
			scene.loaded = false;
			foreach (var go in roots) Engine.DestroyNow(go);
			if (active == scene) active = loaded.FirstOrDefault();
		}

		static void Build(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (var s in loaded.ToArray()) Unload(s);
			var scene = new SceneData { name = name };
			loaded.Add(scene);
			if (active == null) active = scene;
			var outer = building;
			building = scene;
			Engine.deferDepth++;
			try { registered[name](); }
			catch (Exception e) { Debug.LogException(e); }
			finally { Engine.deferDepth--; building = outer; }
			scene.loaded = true;
			if (mode == LoadSceneMode.Single) active = scene;
			foreach (var root in new Scene(scene).GetRootGameObjects()) Engine.Sync(root);
		}

		internal static void ProcessPending()
		{
			var now = pending.ToArray();
			pending.Clear();
			foreach (var p in now)
			{
				Build(p.name, p.mode);
				p.op.Complete();
			}
		}

		internal static SceneData SceneForNewObject()
		{
			if (building != null) return building;
			if (active == null)
			{
				active = new SceneData { name = "Untitled", loaded = true };
				loaded.Add(active);
			}
			return active;
		}

		internal static void Reset()
		{
			registered.Clear();
			loaded.Clear();
			pending.Clear();
			active = building = null;
		}
	}
}
