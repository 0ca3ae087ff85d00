/*
 * Checks that the game's binary saves and its JSON local settings come back unchanged after a
 * write and a read. UseFolder puts Unity's persistent and cache paths under one folder through
 * environment variables and then resets Host. NewIO does the same and then adds a FileIOManager to
 * the scene, so the paths are set before the manager exists. Each record is written through the
 * manager, read into a fresh object and compared field by field. Broken files must then make
 * ReadBinary return false. The helpers are internal static, so other test classes reuse them with
 * a game's own folder to inspect what it wrote.
 */
using System;
using System.IO;
using System.Linq;
using QuavoTo;
using UnityEngine;
using Xunit;

public class SaveTests
{
	// Application paths in dir (a game's folder; by default a fresh temp folder) and a clean host.
	internal static string UseFolder(string dir = null)
	{
		// Only the default folder is wiped (recursively), so each run starts without old files; a
		// folder passed in is left as it is, so its files can still be read.
		if (dir == null)
		{
			dir = Path.Combine(Path.GetTempPath(), "QuavoTo.Tests");
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}
		// Both paths sit side by side under one root, e.g. dir/persistent for saves and dir/cache
		// for cached masters.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(dir, "persistent"));
		Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(dir, "cache"));
		Host.Reset();
		return dir;
	}

	// The same and a FileIOManager in the scene (to read what a game wrote in its folder).
	internal static FileIOManager NewIO(string dir = null)
	{
		UseFolder(dir);
		new GameObject("io").AddComponent<FileIOManager>();
		// Instance is read after AddComponent, so it is expected to be the manager just added.
		return FileIOManager.Instance;
	}

	[Fact]
	public void SavesStatusI18nAndAnalyticsReadBack()
	{
		var io = NewIO();
		// A drama, episode and slot save under persistent/data/ep; the same path is reused for the
		// read and for the broken files below.
		var path = FileUtil.CombinePath(FileIOManager.PersistentDataPath, "data", "ep", "1", "2", "1");
		var save = new UserSaveData(path) { DramaId = 1, EpisodeId = 2, ChapterId = 3, CommandId = 14, SaveSlot = 1, Point = 2,
			LastPlayedAt = "2024-01-02 03:04:05", Version = "1.0", IsDirty = true };
		save.Data.Assign("trust = 3");
		save.Data.Assign("trial = 1");
		save.EnableHistoryLog();
		save.HistoryTextIDs.AddRange(new[] { 4, 9 });
		Assert.True(io.WriteBinary(save));
		// The read goes into a new object built on the same path, so every asserted value must
		// come from the file.
		var back = new UserSaveData(path);
		Assert.True(io.ReadBinary(back));
		Assert.Equal((1, 2, 3, 14, 1, 2, "2024-01-02 03:04:05", "1.0", true), (back.DramaId, back.EpisodeId, back.ChapterId, back.CommandId,
			back.SaveSlot, back.Point, back.LastPlayedAt, back.Version, back.IsDirty));
		Assert.Equal(new[] { "trust" }, back.Data.Variables.Keys);
		Assert.Equal(new[] { 4, 9 }, back.HistoryTextIDs);

		var drama = new UserDramaSaveData(FileUtil.CombinePath(FileIOManager.PersistentDataPath, "data", "dm", "1")) { DramaId = 1, NickName = "Ann", Version = "1.0" };
		Assert.True(io.WriteBinary(drama));
		var dramaBack = new UserDramaSaveData(drama.Path);
		Assert.True(io.ReadBinary(dramaBack));
		Assert.Equal((1, "Ann", "1.0"), (dramaBack.DramaId, dramaBack.NickName, dramaBack.Version));

		var statusPath = FileUtil.CombinePath(FileIOManager.PersistentDataPath, "usr", "user_status");
		// Records without their own path go through the overloads that take a path plus a writer
		// or reader delegate.
		io.WriteBinary(statusPath, new UserStatusData { Point = 5, TicketNum = 2, Ruby = 30, LanguageId = 8 }.Write);
		var status = new UserStatusData();
		Assert.True(io.ReadBinary(statusPath, status.Read));
		Assert.Equal((5, 2, 30, 8), (status.Point, status.TicketNum, status.Ruby, status.LanguageId));

		var i18nPath = FileUtil.CombinePath(FileIOManager.TemporaryCachePath, "ms", "lang", "8");
		var i18n = new I18nMaster { Version = "3", LanguageId = 8 };
		// Each entry is keyed by its own I18nKey, so the dictionary key and the stored key agree.
		foreach (var (k, v) in new[] { ("OK", "はい"), ("NO", "いいえ") }) i18n.I18nDict[k] = new I18nMasterData { I18nKey = k, I18nValue = v };
		io.WriteBinary(i18nPath, i18n.Write);
		var i18nBack = new I18nMaster();
		Assert.True(io.ReadBinary(i18nPath, i18nBack.Read));
		Assert.Equal(("3", 8, "いいえ"), (i18nBack.Version, i18nBack.LanguageId, i18nBack.I18nDict["NO"].I18nValue));
		// A count of 2 shows the read neither dropped nor duplicated entries.
		Assert.Equal(2, i18nBack.I18nDict.Count);

		var analyticsPath = FileUtil.CombinePath(FileIOManager.PersistentDataPath, "usr", "analytics");
		var analytics = new AnalyticsData();
		analytics.Items.Add(new ReviewAnalyticsData { star = 4 });
		analytics.Items.Add(new UserClickBehavior { did = 1, eid = 2, thtype = 3, order = 4, group = "g" });
		io.WriteBinary(analyticsPath, analytics.Write);
		var analyticsBack = new AnalyticsData();
		Assert.True(io.ReadBinary(analyticsPath, analyticsBack.Read));
		var review = Assert.IsType<ReviewAnalyticsData>(analyticsBack.Items[0]);
		var click = Assert.IsType<UserClickBehavior>(analyticsBack.Items[1]);
		// The review's id is compared with the written item's id, so ids survive the trip instead
		// of being made anew.
		Assert.Equal((analytics.Items[0].id, 4), (review.id, review.star));
		Assert.Equal((1, 2, 3, 4, "g"), (click.did, click.eid, click.thtype, click.order, click.group));

		// another file's magic, a missing file, a wrong version: refused
		io.WriteBinary(path, w => { w.Write(FileIOManager.ToMagicID('X', 'x', 'X', 'x')); w.Write(5); });
		Assert.False(io.ReadBinary(new UserSaveData(path)));
		// Nothing was ever written at this path, so the read has no file to open.
		Assert.False(io.ReadBinary(new UserSaveData(path + "0")));
		// The status file now holds only the int 2, and Read has to refuse it.
		io.WriteBinary(statusPath, w => w.Write(2));
		Assert.False(io.ReadBinary(statusPath, status.Read));
		// Deleting the whole data folder also removes the drama save beneath it.
		io.Delete(FileUtil.CombinePath(FileIOManager.PersistentDataPath, "data"));
		Assert.False(io.Exists(drama.Path));
	}

	[Fact]
	public void UserLocalDataJsonRoundTrip()
	{
		var local = new UserLocalData { LastLoginAt = 1700000000.5, IsReviewed = true, IsPlayed = true, DefaultName = "Ann", LangCode = "ja",
			BGMVolume = 0.25f, DialogBoxAlpha = 0.5f, LastPlayedDramaId = 1, LastPlayedEpisodeId = 2, LangCodeFirstSelection = true };
		local.SetDownloadFirstFlg(7, true);
		Assert.True(local.ToJson(out var json));
		Assert.True(UserLocalData.FromJson(json, out var back));
		// MainVolume was never set, yet 1f is expected back, so its default survives the JSON.
		Assert.Equal((1700000000.5, true, true, "Ann", "ja", 0.25f, 0.5f, 1f, 1, 2, true), (back.LastLoginAt, back.IsReviewed, back.IsPlayed,
			back.DefaultName, back.LangCode, back.BGMVolume, back.DialogBoxAlpha, back.MainVolume, back.LastPlayedDramaId, back.LastPlayedEpisodeId,
			back.LangCodeFirstSelection));
		Assert.True(back.IsDownloadFirst(7));
		// Malformed JSON is reported through the false result rather than an exception.
		Assert.False(UserLocalData.FromJson("{oops", out _));
	}
}
