// Stands in for UnityEngine.Application: data paths from settings, platform, URLs and quit reported on Host.Output.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class Application
	{
		internal static bool quitRequested;

		public static string persistentDataPath { get { return DataPath("UNITY_PERSISTENT_DATA_PATH", "persistent"); } }
		public static string temporaryCachePath { get { return DataPath("UNITY_TEMPORARY_CACHE_PATH", "cache"); } }

		static string DataPath(string setting, string folder)
		{
			var path = Environment.GetEnvironmentVariable(setting);
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "QuavoTo", folder);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Always Android here; Unity reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// Always true here; Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

		public static bool CanStreamedLevelBeLoaded(string levelName) { return SceneManager.IsRegistered(levelName); }

		public static void OpenURL(string url) { Host.Output.WriteLine("OpenURL " + url); }

		public static void Quit()
		{
			quitRequested = true;
			Host.Output.WriteLine("Quit");
		}

		internal static void Reset()
		{
			quitRequested = false;
			targetFrameRate = -1;
		}
	}
}
