/*
 * Maps one logical asset path to its hashed stored file.
 */
namespace QuavoTo
{
	public class AssetManifest
	{
		/// <summary>論理パス</summary>
		public string Path;
		/// <summary>キャッシュとサーバー上のファイル名</summary>
		public string Hash;
	}
}
