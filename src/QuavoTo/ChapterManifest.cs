/*
 * Holds one chapter's manifest entry: id, name, canvas and script paths, and assets.
 */
using System.Collections.Generic;

namespace QuavoTo
{
	public class ChapterManifest
	{
		public int ChapterId;
		public string Name;
		/// <summary>キャンバスXMLの論理パス</summary>
		public string Canvas;
		/// <summary>スクリプトの論理パス</summary>
		public string Path;
		public List<AssetManifest> Assets = new List<AssetManifest>();
	}
}
