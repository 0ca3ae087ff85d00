using System.Collections.Generic;
using System.Linq;

namespace QuavoTo
{
	/// <summary>
	/// 復号したドラママニフェスト (XML): エピソード → 章 → アセット
	/// </summary>
	public class QuavoToManifest
	{
		public string PackageName;
		public EngineManifest Engine;
		public ResolutionManifest Resolution;
		public List<EpisodeManifest> Episodes = new List<EpisodeManifest>();

		/// <summary>
		/// 全章のアセット (同じパスは一度だけ)
		/// </summary>
		public List<AssetManifest> GetAssets()
		{
			return Episodes.SelectMany(e => e.Chapters).SelectMany(c => c.Assets)
				.GroupBy(a => a.Path).Select(g => g.First()).ToList();
		}

		/// <summary>
		/// 論理パスのアセット、無ければ null
		/// </summary>
		public AssetManifest GetAsset(string path)
		{
			return Episodes.SelectMany(e => e.Chapters).SelectMany(c => c.Assets).FirstOrDefault(a => a.Path == path);
		}
	}
}
