using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using GameServer;
using MsgPack;
using MsgPack.Serialization;
using QuavoTo;
using Xunit;

// J3 home, J4 drama page, J5 episode page (MainScene), driven through the player.
public class HomeTests
{
	const string Main = "Canvas/Windows/MainPage(Clone)/", Drama = "Canvas/Windows/DramaPage(Clone)/", Episode = "Canvas/Windows/EpisodePage(Clone)/";
	const string Product = Drama + "Content/ProductDetailItem(Clone)/", Detail = Episode + "Content/EpisodeDetailItem(Clone)/";

	// A first start whose tutorial starts the prologue (named Ann), read on for `taps` lines (the server then keeps
	// a save, so the next start opens MainScene). Returns the game's folder.
	internal static string Played(Server server, int taps = 0)
	{
		using (var game = PlayTests.Named(server))
		{
			for (int i = 0; i < taps; i++) game.Send("tap");
			return game.Folder;
		}
	}

	static GameProcess Home(Server server, string folder)
	{
		var game = new GameProcess(server.Port, folder);
		Assert.Contains(Main + "Content/DramaGroup(Clone)/Content/DramaGroupItem(Clone): [button]", game.Screen);
		return game;
	}

	// Asks the server as the game's user (its uuid is in the game's PlayerPrefs): [code, params...].
	internal static void Ask(Server server, string folder, params MessagePackObject[] request)
	{
		var uuid = Regex.Match(File.ReadAllText(Path.Combine(folder, "persistent", "PlayerPrefs.json")), "\"uuid\":\"s:(\\w+)\"").Groups[1].Value;
		var pack = MessagePackSerializer.Get<MessagePackObject>();
		using (var http = new HttpClient { BaseAddress = new Uri("http://localhost:" + server.Port + "/") })
		{
			Func<string, MessagePackObject[], byte[]> post = (path, body) =>
			{
				var reply = http.PostAsync(path, new ByteArrayContent(pack.PackSingleObject(new MessagePackObject(body)))).Result;
				Assert.True(reply.IsSuccessStatusCode, reply.Content.ReadAsStringAsync().Result);
				return reply.Content.ReadAsByteArrayAsync().Result;
			};
			var token = Unpacking.UnpackObject(post("oauth", new MessagePackObject[] { uuid })).Value.AsDictionary()["token"].AsString();
			http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
			post("api", request);
		}
	}

	// The slot-1 save of an episode of drama 1 as the game wrote it.
	static UserSaveData Save(string folder, int episode)
	{
		var io = SaveTests.NewIO(folder);
		var save = new UserSaveData(FileUtil.CombinePath(FileIOManager.PersistentDataPath, "data", "ep", "1", episode.ToString(), "1"));
		return io.ReadBinary(save) ? save : null;
	}

	static string[] Assets(string folder)
	{
		var dir = Path.Combine(folder, "cache", "assets", "com.quavoto.sample");
		return Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
	}

	// Groups and banners from the drama list; a drama banner opens the drama page, an episode banner the episode page
	// above it; the header shows rubies, tickets and, while a ticket refills, the countdown; its buttons open the shop.
	[Fact]
	public void HomeListsTheDramaGroupsWhoseBannersOpenThePagesAndTheHeaderOpensTheShop()
	{
		var server = StartTests.StartServer();
		try
		{
			var folder = Played(server);
			Ask(server, folder, "080002", 2, 1); // a local product paid with a ticket: 4 of 5 left, one refilling
			using (var game = Home(server, folder))
			{
				var screen = game.Screen;
				var groups = Regex.Matches(screen, "DramaGroup\\(Clone\\)/Title: \"(.*)\"").Select(m => m.Groups[1].Value);
				Assert.Equal(new[] { "ピックアップ", "エピソード", "あなたの作品" }, groups);
				Assert.Equal(2, Regex.Matches(screen, "/DramaGroupItem\\(Clone\\): \\[button\\]").Count);
				Assert.Equal(3, Regex.Matches(screen, "/DramaHorizontalGroupItem\\(Clone\\): \\[button\\]").Count);
				Assert.Contains(Main + "ShopHeader(Clone)/HeaderRubyItem(Clone)/NumText: \"11\"", screen);
				Assert.Contains(Main + "ShopHeader(Clone)/HeaderTicketItem(Clone)/NumText: \"4\"", screen);
				Assert.Matches("HeaderTicketItem\\(Clone\\)/CountDown/CountDownText: \"00:(29:[0-5]\\d|30:00)\"", screen);

				screen = game.Send("tap DramaGroupItem(Clone)");
				Assert.Contains(Product + "Title: \"Moonlit Café\"", screen);
				Assert.Contains(Drama + "ShopHeader(Clone)/HeaderTicketItem(Clone)/NumText: \"4\"", screen);
				Assert.DoesNotContain("DramaPage", game.Send("tap BtnBack"));
				screen = game.Send("tap DramaHorizontalGroupItem(Clone)");
				Assert.Contains(Detail + "Title: \"Daily: Morning Roast\"", screen);
				Assert.DoesNotContain("DramaPage", screen);
				Assert.Contains(Product + "Title: \"Moonlit Café\"", game.Send("tap BtnBack"));
				Assert.Contains(Main + "Content/DramaGroup(Clone)", game.Send("tap BtnBack"));

				Assert.Contains("ModalShop(Clone)/NavTab/rubiesToggle: [x]", game.Send("tap HeaderRubyItem(Clone)/BtnOpenShop"));
				Assert.Contains(Main + "ShopHeader(Clone)/HeaderTicketItem(Clone)/BtnOpenShop", game.Send("tap ModalShop(Clone)/BtnClose"));
				Assert.Contains("ModalShop(Clone)/NavTab/ticketsToggle: [x]", game.Send("tap HeaderTicketItem(Clone)/BtnOpenShop"));
			}
		}
		finally { server.Stop(); }
	}

	// The drama's detail and its episodes (the prologue is not listed); ModalProductSetting deletes the downloaded
	// data once confirmed, resets the prologue to its first command and turns download-all-first on, which the next
	// start of the prologue follows.
	[Fact]
	public void DramaPageShowsTheDramaAndItsSettingsDeleteResetAndDownloadAllFirst()
	{
		var server = StartTests.StartServer();
		try
		{
			var folder = Played(server, 1);
			int chapterAssets = Assets(folder).Length;
			Assert.True(Save(folder, 101).CommandId > 1);
			using (var game = Home(server, folder))
			{
				var screen = game.Send("tap DramaGroupItem(Clone)");
				Assert.Contains(Product + "Title: \"Moonlit Café\"", screen);
				Assert.Contains(Product + "Description: \"You find shelter from the rain", screen);
				Assert.Contains(Product + "Progress: \"1 / 2 章\"", screen);
				Assert.Contains(Product + "StartButton/Text: \"つづきから\"", screen);
				var episodes = Regex.Matches(screen, "EpisodeItem\\(Clone\\)/Title: \"(.*)\"").Select(m => m.Groups[1].Value);
				Assert.Equal(new[] { "Episode 1: Night Shift", "Daily: Morning Roast" }, episodes);

				const string Modal = "Canvas/Modals/ModalProductSetting(Clone)/Content/";
				screen = game.Send("tap BtnSetting");
				Assert.Contains(Modal + "ResetItem(Clone)/Title: \"プロローグをリセット\"", screen);
				Assert.Contains(Modal + "DeleteItem(Clone)/Title: \"データ削除\"", screen);
				Assert.Contains(Modal + "DownloadAllItem(Clone): [ ]", screen);

				Assert.Contains("ModalMessage(Clone)/message: \"この作品のダウンロードデータを削除しますか？\"", game.Send("tap DeleteItem(Clone)"));
				Assert.Contains(Modal + "DeleteItem(Clone)", game.Send("tap cancel"));
				Assert.Equal(chapterAssets, Assets(folder).Length);
				game.Send("tap DeleteItem(Clone)");
				screen = game.Send("tap ok");
				Assert.Empty(Assets(folder));
				Assert.DoesNotContain("DeleteItem", screen);

				Assert.Contains("ModalMessage(Clone)/message: \"このエピソードを最初からやり直しますか？\"", game.Send("tap ResetItem(Clone)"));
				screen = game.Send("tap ok");
				Assert.Contains(Modal + "ResetItem(Clone)", screen);
				Assert.DoesNotContain("ModalLoading", screen);
				Assert.Equal(1, Save(folder, 101).CommandId);

				Assert.Contains(Modal + "DownloadAllItem(Clone): [x]", game.Send("tap DownloadAllItem(Clone)"));
				Assert.DoesNotContain("ModalProductSetting", game.Send("tap BtnClose"));
				Assert.Contains("Canvas/TapArea", game.Send("tap StartButton"));
				Assert.True(Assets(folder).Length > chapterAssets);
			}
		}
		finally { server.Stop(); }
	}

	// An episode not played yet starts from its beginning (no reset row); once played it resumes, and
	// ModalEpisodeSetting resets it, deletes the downloaded data and keeps download-all-first. A start the server
	// does not answer leaves the page usable.
	[Fact]
	public void EpisodePageStartsOrResumesTheEpisodeAndItsSettingsResetDeleteAndDownloadAllFirst()
	{
		var server = StartTests.StartServer();
		try
		{
			var folder = Played(server);
			const string Modal = "Canvas/Modals/ModalEpisodeSetting(Clone)/Content/";
			using (var game = Home(server, folder))
			{
				var screen = game.Send("tap DramaHorizontalGroupItem(Clone)");
				Assert.Contains(Detail + "Title: \"Daily: Morning Roast\"", screen);
				Assert.Contains(Detail + "Description: \"One chapter a day.\"", screen);
				Assert.Contains(Detail + "Progress: \"1 / 3 章\"", screen);
				Assert.Contains(Detail + "StartButton/Text: \"はじめから\"", screen);
				screen = game.Send("tap BtnSetting");
				Assert.DoesNotContain("ResetItem", screen);
				Assert.Contains(Modal + "DownloadAllItem(Clone): [x]", game.Send("tap DownloadAllItem(Clone)"));
				game.Send("tap BtnClose");
				Assert.Contains("ModalAd(Clone)", game.Send("tap StartButton"));
				Assert.Contains(" Morning, Ann! Want to taste the new roast?\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				game.Send("tap");
				Assert.Contains(Main + "Content/DramaGroup(Clone)", game.Send("tap BtnHome"));
				Assert.True(Save(folder, 103).CommandId > 1);

				screen = game.Send("tap DramaHorizontalGroupItem(Clone)");
				Assert.Contains(Detail + "StartButton/Text: \"つづきから\"", screen);
				screen = game.Send("tap BtnSetting");
				Assert.Contains(Modal + "ResetItem(Clone)/Title: \"エピソードをリセット\"", screen);
				Assert.Contains(Modal + "DownloadAllItem(Clone): [x]", screen);
				game.Send("tap ResetItem(Clone)");
				game.Send("tap ok");
				Assert.Equal(1, Save(folder, 103).CommandId);
				game.Send("tap DeleteItem(Clone)");
				Assert.DoesNotContain("DeleteItem", game.Send("tap ok"));
				Assert.Empty(Assets(folder));
				game.Send("tap BtnClose");

				server.Stop();
				screen = game.Send("tap StartButton");
				Assert.Contains(Detail + "StartButton: [button]", screen);
				Assert.DoesNotContain("ModalLoading", screen);
				Assert.DoesNotContain("TapArea", screen);
			}
		}
		finally { server.Stop(); }
	}
}
