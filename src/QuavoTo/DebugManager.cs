/*
 * Holds debug-only switches and a per-package index of files found in the override folder.
 * InitOverride creates the folder and scans it, and RefreshOverride rescans. IsOverridable checks
 * only that cached index, so files added after a scan stay unseen until the next refresh.
 * getOverridablePath builds the path whether or not the file exists. Keys are normalized to
 * forward slashes without a leading slash, so "\a\b.png" and "a/b.png" match.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// デバッグビルド用の機能: デバッグ表示、ドラマの書き出し、上書きリソース。
	/// 上書きフォルダ (persistentDataPath/override/パッケージ名/論理パス) にあるファイルがダウンロードしたものに代わる
	/// </summary>
	public class DebugManager : SingletonMonoBehaviour<DebugManager>
	{
		const string OVERRIDE_DIRECTORY = "override";

		[SerializeField]
		private bool m_ShowDebugInfo;
		[SerializeField]
		private bool m_ExportCurrentDrama;
		[SerializeField]
		private bool m_ResourcesOverride;

		// パッケージごとの上書きファイル (論理パス)
		private readonly Dictionary<string, HashSet<string>> overrides = new Dictionary<string, HashSet<string>>();

		public void Awake()
		{
			// A duplicate removes only this component, not its GameObject.
			if (this != SingletonMonoBehaviour<DebugManager>.Instance)
			{
				Destroy(this);
			}
		}

		public bool IsDebugBuild { get { return Debug.isDebugBuild; } }

		public bool ShowDebugInfo
		{
			get { return m_ShowDebugInfo; }
			set { m_ShowDebugInfo = value; }
		}

		/// <summary>復号したマニフェストとアセットを上書きフォルダへ書き出す</summary>
		public bool ExportCurrentDrama { get { return IsDebugBuild && m_ExportCurrentDrama; } }

		/// <summary>上書きフォルダのファイルを使う</summary>
		public bool ResourcesOverride { get { return IsDebugBuild && m_ResourcesOverride; } }

		/// <summary>
		/// パッケージの上書きフォルダを用意して中身を読み直す
		/// </summary>
		public void InitOverride(string packageName)
		{
			Directory.CreateDirectory(GetOverrideRoot(packageName));
			RefreshOverride(packageName);
		}

		/// <summary>
		/// 上書きフォルダの中身を読み直す (書き出しの後など)
		/// </summary>
		public void RefreshOverride(string packageName)
		{
			var files = new HashSet<string>();
			string root = GetOverrideRoot(packageName);
			if (Directory.Exists(root))
			{
				foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
				{
					// Stored relative to the package root, so keys compare directly with logical
					// paths.
					files.Add(ToKey(Path.GetRelativePath(root, file)));
				}
			}
			overrides[packageName] = files;
		}

		/// <summary>
		/// 上書きが有効で、path の上書きファイルがあるか
		/// </summary>
		public bool IsOverridable(string packageName, string path)
		{
			HashSet<string> files;
			// Export also enables reading overrides; a package never scanned gives false.
			return (ResourcesOverride || ExportCurrentDrama) && !string.IsNullOrEmpty(path)
				&& overrides.TryGetValue(packageName, out files) && files.Contains(ToKey(path));
		}

		public string getOverridablePath(string packageName, string path)
		{
			return FileUtil.CombinePath(GetOverrideRoot(packageName), ToKey(path));
		}

		private static string GetOverrideRoot(string packageName)
		{
			return FileUtil.CombinePath(FileIOManager.PersistentDataPath, OVERRIDE_DIRECTORY, packageName);
		}

		private static string ToKey(string path)
		{
			return path.Replace('\\', '/').TrimStart('/');
		}
	}
}
