/*
 * Checks that replies packed with MessagePack unpack into the game's master-data classes, one
 * element per Unpack call. Map and Arr build nested MessagePackObjects, and Wire packs and unpacks
 * them so each value has the type a real reply would carry. Replies come in named maps, lists of
 * maps and positional arrays. A second fact checks how NetworkDefine builds server URLs from
 * environment variables and the PlayerPrefs environment, and checks FileUtil.GetHashString.
 */
using System;
using System.IO;
using System.Linq;
using MsgPack;
using QuavoTo;
using UnityEngine;
using Xunit;

public class MasterDataTests
{
	// {k1: v1, ...} and [a, b, ...]; values are ints, strings, bools or MessagePackObjects
	internal static MessagePackObject Map(params object[] kv)
	{
		var d = new MessagePackObjectDictionary();
		// Arguments alternate key and value. Keys must be strings, and an odd count throws on the
		// last key.
		for (var i = 0; i < kv.Length; i += 2) d.Add((string)kv[i], Obj(kv[i + 1]));
		return new MessagePackObject(d);
	}
	internal static MessagePackObject Arr(params object[] items) { return new MessagePackObject(items.Select(Obj).ToList()); }
	/// <summary>
	/// A value that is already a MessagePackObject passes unchanged, so Map and Arr can nest.
	/// </summary>
	static MessagePackObject Obj(object o) { return o is MessagePackObject m ? m : MessagePackObject.FromObject(o); }

	// packed and unpacked as on the wire
	internal static MessagePackObject Wire(MessagePackObject o)
	{
		var ms = new MemoryStream();
		// false leaves the stream open after the packer is disposed, so ms.ToArray still works.
		using (var p = Packer.Create(ms, false)) o.PackToMessage(p, null);
		return Unpacking.UnpackObject(ms.ToArray()).Value;
	}

	[Fact]
	public void RepliesUnpackIntoEveryShape()
	{
		// One reply holding every shape. Extra keys such as "unknown" must be ignored, the
		// manifest's empty second map still counts as an entry, and the i18n strings are padded to
		// show trimming.
		var r = Wire(Map(
			"070001", Arr(Map("id", 8, "title", "日本語", "version", "3", "iso", "ja", "unknown", 1)),
			"070002", Map("i18n", Arr(Arr(" OK ", " はい "))),
			"050001", Map("point", 5, "ticket", 2, "ruby", 30, "lang", 8, "free_ticket_time_stamp", 1700000000, "email", "a@b", "identifier", "u1"),
			"050005", Arr(Map("drama_id", 1, "episode_id", 2, "story_id", 3, "language_id", 8, "chapter_id", 4, "command_id", 5, "save_slot", 1,
				"point", 4, "serial", 2, "last_played_at", "2024-01-02 03:04:05", "version", "1.0", "data", "{\"trust\":\"3\"}")),
			"050014", Arr(Map("drama_id", 1, "nickname", "Ann", "version", "1.0")),
			"020007", Arr(Map("url", "u", "hash", "h", "version", "1", "key", "k", "serial", 2, "drama_id", 1), Map()),
			"020004", Map("drama_group", Arr(Map("name", "QUAVOTO_TITLE", "type", 1, "banner_list", Arr(Map("dr", 1, "ep", 2, "thumb", 4))))),
			"020005", Arr(Map("drama_id", 1, "title", "T", "comment", "C", "new_flg", 1, "package_name", "pkg")),
			"060002", Arr(Map("asset_id", 1, "asset_group_id", 3, "asset_num", 2, "ex_asset_group_id", 4, "ex_asset_num", 100, "title", "T", "desc", "D")),
			"060001", Arr(Arr(1, 2, "T", "D", "sku1", "$1"), Arr(2, 2, "T2", "D2", "sku2", "$2", 10, 3, true)),
			"080001", Arr(Arr(7, "gift", 1, 1, 2, 3, 50, 0, "ignored")),
			"020002", Arr(Arr("http://x/a", "bg/cafe.png", "h1", "", 12))
		)).AsDictionary();

		var lang = LanguageMasterData.Unpack(r["070001"].AsList()[0]);
		Assert.Equal((8, "日本語", "3", "ja"), (lang.LanguageId, lang.Title, lang.Version, lang.isoName));
		var text = I18nMasterData.Unpack(r["070002"].AsDictionary()["i18n"].AsList()[0]);
		Assert.Equal(("OK", "はい"), (text.I18nKey, text.I18nValue));
		var st = UserStatusData.Unpack(r["050001"]);
		Assert.Equal((5, 2, 30, 8, 1700000000, "a@b", "u1"), (st.Point, st.TicketNum, st.Ruby, st.LanguageId, st.NextTicketTimeStamp, st.email, st.identifier));
		var save = UserSaveData.Unpack(r["050005"].AsList()[0]);
		Assert.Equal((1, 2, 3, 8, 4, 5, 1, 4, 2, "2024-01-02 03:04:05", "1.0"), (save.DramaId, save.EpisodeId, save.StoryId, save.LanguageId,
			save.ChapterId, save.CommandId, save.SaveSlot, save.Point, save.Serial, save.LastPlayedAt, save.Version));
		Assert.Equal("3", save.Data.Variables["trust"]);
		var ds = UserDramaSaveData.Unpack(r["050014"].AsList()[0]);
		Assert.Equal((1, "Ann", "1.0"), (ds.DramaId, ds.NickName, ds.Version));
		var mf = ManifestData.Unpack(r["020007"]);
		Assert.Equal(2, mf.Count);
		Assert.Equal(("u", "h", "1", "k", 2, 1), (mf[0].url, mf[0].hash, mf[0].version, mf[0].encryption_key, mf[0].serial, mf[0].drama_id));
		var group = DramaGroupData.Unpack(r["020004"].AsDictionary()["drama_group"].AsList()[0]);
		// The banner keys dr, ep and thumb are read out as drama_id, episode_id and
		// thumbnail_type_id.
		Assert.Equal(("QUAVOTO_TITLE", 1, 1, 2, 4), (group.Name, group.DisplayType, group.BannerList[0]["drama_id"],
			group.BannerList[0]["episode_id"], group.BannerList[0]["thumbnail_type_id"]));
		var simple = SimpleDramaMasterData.Unpack(r["020005"].AsList()[0]);
		Assert.Equal((1, "T", "C", 1, "pkg"), (simple.DramaId, simple.title, simple.comment, simple.NewFlg, simple.PackageName));
		var ex = ExchangeProductMasterData.Unpack(r["060002"].AsList()[0]);
		Assert.Equal((1, 3, 2, 4, 100, "T", "D"), (ex.AssetId, ex.AssetGroupId, ex.AssetNum, ex.ExchangeAssetGroupId, ex.ExchangeAssetNum, ex.Title, ex.Description));

		// positional arrays
		var shop = r["060001"].AsList().Select(ShopProductMasterData.Unpack).ToList();
		// The first array stops after the price, so num, bonus and the deal flag default to 0, 0
		// and false.
		Assert.Equal((1, 2, "T", "D", "sku1", "$1", 0, 0, false), (shop[0].ShopProductId, shop[0].AssetGroupId, shop[0].Title, shop[0].Description,
			shop[0].Sku, shop[0].Price, shop[0].Num, shop[0].Bonus, shop[0].DealFlg));
		Assert.Equal((10, 3, true), (shop[1].Num, shop[1].Bonus, shop[1].DealFlg));
		var lp = LocalProductMasterData.Unpack(r["080001"].AsList()[0]);
		// The ninth element is past the fields read and is skipped.
		Assert.Equal((7, "gift", 1, 1, 2, 3, 50, 0), (lp.ID, lp.Key, lp.TypeID, lp.DramaId, lp.EpisodeId, lp.ChapterId, lp.Rubies, lp.Tickets));
		var res = DramaResourceMasterData.Unpack(r["020002"].AsList()[0]);
		// An empty encryption key stays an empty string.
		Assert.Equal(("http://x/a", "bg/cafe.png", "h1", "", 12), (res.Url, res.Path, res.Hash, res.EncryptionKey, res.Kb));

		// strict types: a deal flag sent as 1 is refused
		Assert.ThrowsAny<Exception>(() => ShopProductMasterData.Unpack(Wire(Arr(1, 2, "T", "D", "s", "$", 1, 1, 1))));
	}

	[Fact]
	public void ServerUrlsComeFromSettingsAndIconNamesAreMd5()
	{
		var settings = new[] { "QUAVOTO_SERVER_URL", "QUAVOTO_DEV_SERVER_URL", "UNITY_DEBUG_BUILD" };
		// Cleared first so variables left by other facts cannot choose the URL.
		foreach (var v in settings) Environment.SetEnvironmentVariable(v, null);
		SaveTests.NewIO();
		PlayerPrefs.SetString("environment", "development");
		// With no server variables and the development environment, the asset URL points at
		// localhost:5080.
		Assert.Equal("http://localhost:5080/files/", NetworkDefine.GetAssetURL());
		try
		{
			Environment.SetEnvironmentVariable("QUAVOTO_SERVER_URL", "http://game.test:81");
			Environment.SetEnvironmentVariable("QUAVOTO_DEV_SERVER_URL", "http://dev.test/");
			// A base URL without a trailing slash gets "/api", "/oauth" or "/files/" appended.
			Assert.Equal(("http://game.test:81/api", "http://game.test:81/oauth", "http://game.test:81/files/"),
				(NetworkDefine.GetApiURL(), NetworkDefine.GetOauthURL(), NetworkDefine.GetAssetURL()));
			Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
			// UNITY_DEBUG_BUILD switches to the dev URL, whose trailing slash is not doubled.
			Assert.Equal("http://dev.test/api", NetworkDefine.GetApiURL());
		}
		finally
		{
			foreach (var v in settings) Environment.SetEnvironmentVariable(v, null);
		}
		// GetHashString gives the digest as 32 lowercase hex characters.
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", FileUtil.GetHashString("abc"));
	}
}
