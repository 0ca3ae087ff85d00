/*
 * Holds one episode's manifest entry: its id and chapter list.
 */
using System.Collections.Generic;

namespace QuavoTo
{
	public class EpisodeManifest
	{
		/// <summary>ストーリーID (UserSaveData.StoryId)</summary>
		public int EpisodeId;
		public List<ChapterManifest> Chapters = new List<ChapterManifest>();
	}
}
