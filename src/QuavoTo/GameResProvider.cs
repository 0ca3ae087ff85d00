/*
 * Resolves a drama asset path to a file on disk and reads its bytes. LoadText and LoadTexture both
 * go through LoadBytes and ToFilePath, and each returns null when no file is found.
 */
using System.IO;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// 実行時の既定プロバイダー: 論理パス → マニフェストのハッシュ → キャッシュのファイル。
	/// デバッグの上書きファイルが優先。エディタプレビューが渡す絶対パスはそのまま読む。
	/// </summary>
	public class GameResProvider : IResourceProvider
	{
		public string LoadText(string path)
		{
			byte[] bytes = LoadBytes(path);
			return bytes != null ? FileUtil.GetTextWithoutBOM(bytes) : null;
		}

		public Texture2D LoadTexture(string path)
		{
			byte[] bytes = LoadBytes(path);
			if (bytes == null) return null;
			// The 2x2 size is only a placeholder, because LoadImage resizes the texture to match
			// the image.
			var tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(path) };
			// Returns null when the bytes are not a decodable image.
			return tex.LoadImage(bytes) ? tex : null;
		}

		static byte[] LoadBytes(string path)
		{
			string file = ToFilePath(path);
			return file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
		}

		static string ToFilePath(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;

			GameManager gm = GameManager.Instance;
			DebugManager debug = DebugManager.Instance;
			string package = gm != null && gm.LoadedDramaData != null ? gm.LoadedDramaData.PackageName : null;
			// Overrides apply only while a drama is loaded, because they are keyed by its package
			// name.
			if (package != null && debug != null && debug.IsOverridable(package, path))
			{
				return debug.getOverridablePath(package, path);
			}

			AssetManifest asset = gm != null && gm.Engine != null && gm.Engine.Manifest != null ? gm.Engine.Manifest.GetAsset(path) : null;
			if (asset != null)
			{
				return GameManager.ToDramaAssetPath(asset.Hash);
			}

			// A relative path that is neither overridden nor in the manifest resolves to nothing.
			return Path.IsPathRooted(path) ? path : null;
		}
	}
}
