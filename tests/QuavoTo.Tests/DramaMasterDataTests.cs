/*
 * Unpacks a recommended-drama reply built with MasterDataTests' helpers. It checks that the drama
 * is registered with the master data manager, then reads back its fields, episodes, prologue,
 * manifest lookups and icon URL.
 */
using QuavoTo;
using UnityEngine;
using Xunit;
using static MasterDataTests;

public class DramaMasterDataTests
{
	[Fact]
	public void DramaRepliesUnpackAndRegister()
	{
		Host.Reset();
		// The manager is created before Unpack so that the unpacked drama can be read back through
		// MasterDataManager.Instance.
		new GameObject("master").AddComponent<MasterDataManager>();
		var rec = RecommendDramaData.Unpack(Wire(Map("title", "R", "dmd", Map("drama_id", 1, "version", "1", "serial", 2, "title", "T",
			"package_name", "pkg", "comment", "C", "desc", "D", "drama_type_id", 1,
			"episode_list", Arr(Map("episode_id", 10, "key", "k", "title", "E", "desc", "ED", "story_id", 100, "episode_type", 1, "chapter_num", 4, "drama_id", 1),
				Map("episode_id", 11, "episode_type", 2, "story_id", 101, "drama_id", 1)),
			"manifest_list", Arr(Map("serial", 1, "hash", "a"), Map("serial", 3, "hash", "b"))))));
		Assert.Equal(("R", 1), (rec.Title, rec.DramaId));

		var d = MasterDataManager.Instance.GetDramaMasterData(1);
		Assert.Equal(("1", 2, "T", "pkg", "C", "D", 1), (d.Version, d.Serial, d.title, d.PackageName, d.comment, d.description, d.DramaTypeId));
		var ep = d.EpisodeList[0];
		Assert.Equal((10, "k", "E", "ED", 100, 1, 4, 1), (ep.EpisodeId, ep.key, ep.title, ep.description, ep.StoryId, ep.EpisodeTypeId, ep.ChapterNum, ep.DramaId));
		// Episode 11, the one with episode_type 2, is reported as the prologue.
		Assert.Equal((11, 101), (d.PrologueEpisodeId, d.GetStoryId(11)));
		// Manifests exist for serials 1 and 3: asking for serial 9 returns the serial-3 entry, and
		// asking for 2 returns null.
		Assert.Equal(("b", null), (d.GetManifestData(9).hash, d.GetManifestData(2)));
		Assert.Equal(NetworkDefine.GetAssetURL() + "icon/pkg/" + FileUtil.GetHashString("episode10-3-1-pkg"), ep.GetUrl(EpisodeMasterData.Size.B320x180));
	}
}
