using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GameServer;
using MsgPack;
using QuavoTo;
using QuavoTo.Example;
using UnityEngine;
using Xunit;

// J9 in-game menu, J13 settings, J14 debug tools, J17 news, J18 survey and review, J19 scrolled text and
// recommendations: through the player; the calls no screen makes on the game started in this process.
public class MenuTests
{
	const string Menu = "Canvas/Modals/ModalGameCommonMenu(Clone)/", Setting = "Canvas/Modals/ModalSetting(Clone)/Content/";
	const string DebugRow = "ModalDebug(Clone)/Content/SettingItem(Clone)", Ruby = "HeaderRubyItem(Clone)/NumText", Ticket = "HeaderTicketItem(Clone)/NumText";

	// A first start in English whose tutorial starts the prologue, the name "Ann" given.
	static GameProcess Played(Server server, IDictionary<string, string> env = null)
	{
		var game = new GameProcess(server.Port, null, env);
		Assert.Contains("TutorialThumbnailItem(Clone)", game.Send("tap BtnSelect"));
		return PlayTests.Named(game);
	}

	// The next start of a played game: MainScene.
	static GameProcess Home(Server server, IDictionary<string, string> env = null)
	{
		string folder;
		using (var game = Played(server, env)) folder = game.Folder;
		var home = new GameProcess(server.Port, folder, env);
		Assert.Contains("MainPage(Clone)/BtnSetting", home.Screen);
		return home;
	}

	static string[] Texts(string screen, string path)
	{
		return Regex.Matches(screen, Regex.Escape(path).Replace("\\*", "\\w+") + ": \"(.*)\"").Select(m => m.Groups[1].Value).ToArray();
	}

	// What the server kept of the user's requests with that code (surveys, analytics): their parameters.
	static List<MessagePackObject> Kept(Server server, string code)
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		var api = typeof(Server).GetField("api", Any).GetValue(server);
		var users = (IDictionary)api.GetType().GetField("users", Any).GetValue(api);
		return users.Values.Cast<object>().SelectMany(u => (List<MessagePackObject>)u.GetType().GetField("Kept").GetValue(u))
			.Select(k => k.AsDictionary()).Where(k => k["code"] == code).Select(k => k["params"].AsList()[0]).ToList();
	}

	// The game in this process as the example starts it: a first start (English, or the language list's row
	// `language`) up to the tutorial; with `play`, its prologue started and the name given. Device lines (URLs,
	// clipboard) go to the returned writer.
	internal static StringWriter InProcess(Server server, bool play, bool debug = false, int language = 0)
	{
		SaveTests.UseFolder(GameProcess.NewFolder());
		Environment.SetEnvironmentVariable("QUAVOTO_SERVER_URL", "http://localhost:" + server.Port + "/");
		Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", debug ? "1" : null);
		var output = new StringWriter();
		Host.Output = output;
		Scenes.Register();
		Scenes.LoadBoot();
		Host.RunUntilIdle();
		Player.Pick("m_dropdown", language);
		Player.Tap("BtnSelect");
		if (play)
		{
			Player.Tap("TutorialThumbnailItem(Clone)");
			Player.Type("m_inputField", "Ann");
			Player.Tap("m_okButton");
		}
		return output;
	}

	internal static void EndInProcess()
	{
		Host.Reset();
		Host.Output = null;
		foreach (var name in new[] { "UNITY_PERSISTENT_DATA_PATH", "UNITY_TEMPORARY_CACHE_PATH", "QUAVOTO_SERVER_URL", "UNITY_DEBUG_BUILD" })
			Environment.SetEnvironmentVariable(name, null);
	}

	// J9: the menu's rows; the shop on its ruby tab; user settings: the ID, a name change (an empty one: PlayTests) that
	// the shown line follows, the language list, back; game settings saved on close; backlog; links; auto play; and
	// the episode reset (confirmed) back at its first line. Closing the menu shows the "menu" ad.
	[Fact]
	public void InGameMenuShopsRenamesSetsShowsTheBacklogLinksAutoPlaysAndResets()
	{
		var server = StartTests.StartServer();
		try
		{
			string folder;
			using (var game = Played(server))
			{
				game.Send("tap");
				Assert.Contains("And you are Ann,", game.Send("tap"));
				var screen = game.Send("tap BtnMenu");
				Assert.Equal(new[] { "Reset episode", "Shop", "User settings", "Game settings", "Auto play", "Backlog", "More stories" },
					Texts(screen, Menu + "Options/OptBtnIco(Clone)/TextPro"));
				Assert.DoesNotContain("Debug Options", screen);
				Assert.Equal(3, Regex.Matches(screen, "LowerOpts/OptIco\\(Clone\\): \\[button\\]").Count);

				Assert.Contains("ModalShop(Clone)/NavTab/rubiesToggle: [x]", game.Send("tap OptBtnIco(Clone)#2"));
				Assert.Contains(Menu + "Options", game.Send("tap ModalShop(Clone)/BtnClose"));

				screen = game.Send("tap OptBtnIco(Clone)#3");
				var id = Regex.Match(screen, "TextPro: \"ID : (U\\d+)\"").Groups[1].Value;
				Assert.Equal(new[] { "ID : " + id, "Name", "Language", "Back" }, Texts(screen, Menu + "Options/OptBtn(Clone)/TextPro"));
				Assert.Contains("m_inputField: [input \"Ann\"]", game.Send("tap OptBtn(Clone)#2"));
				game.Send("type m_inputField Bea");
				Assert.Contains("And you are Bea,", game.Send("tap m_okButton"));
				Assert.Contains("ModalList(Clone)/m_message: \"Choose your language\"", game.Send("tap OptBtn(Clone)#3"));
				game.Send("tap ModalList(Clone)/BtnHide");
				Assert.Contains("TextPro: \"Backlog\"", game.Send("tap OptBtn(Clone)#4"));

				screen = game.Send("tap OptBtnIco(Clone)#4");
				Assert.Contains("ModalGameSettingUI(Clone)/MainVolume: [slider 1]", screen);
				Assert.Contains("ModalGameSettingUI(Clone)/VoiceVolume: [slider 0.4]", screen);
				game.Send("slide MainVolume 0.5");
				game.Send("slide VoiceVolume 0.2");
				game.Send("slide TextBackgroundAlpha 0.3");
				game.Send("slide AutoModeSpeed 0.8");
				Assert.DoesNotContain("ModalGameSettingUI", game.Send("tap ModalGameSettingUI(Clone)/BtnClose"));
				var local = File.ReadAllText(Path.Combine(game.Folder, "persistent", "usr", "user_local"));
				foreach (var kv in new[] { "\"MainVolume\":0.5", "\"VoiceVolume\":0.5", "\"DialogBoxAlpha\":0.3", "\"AutoDialogSpeed\":0.8", "\"DefaultName\":\"Bea\"" })
					Assert.Contains(kv, local);

				screen = game.Send("tap OptBtnIco(Clone)#6");
				Assert.Equal(new[] { " Rain taps on the window of a small café.", "Mina:  Welcome! You look soaked." },
					Texts(screen, "GameHistoryUI(Clone)/Content/GameHistoryItem(Clone)/Text"));
				game.Send("tap GameHistoryUI(Clone)/BtnClose");
				Assert.StartsWith("OpenURL https://apps.example/list?genre=romance&appname=&userid=" + id + "&lang=1\n", game.Send("tap OptBtnIco(Clone)#7"));
				Assert.StartsWith("OpenURL https://www.facebook.com/example_page/\n", game.Send("tap OptIco(Clone)#1"));
				Assert.StartsWith("OpenURL https://twitter.com/example_account\n", game.Send("tap OptIco(Clone)#2"));
				Assert.StartsWith("OpenURL https://www.instagram.com/example_account/\n", game.Send("tap OptIco(Clone)#3"));

				game.Send("tap OptBtnIco(Clone)#1");
				Assert.Contains("message: \"Start this episode over from the beginning?\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				Assert.Contains("ModalAd(Clone)", game.Send("tap ModalMessage(Clone)/ok"));
				Assert.Contains("context: \" Rain taps on the window of a small café.\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				game.Send("tap BtnMenu");
				Assert.Contains("ModalAd(Clone)", game.Send("tap OptBtnIco(Clone)#5"));
				Assert.DoesNotContain("Modals/", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				screen = game.Send("wait 2");
				Assert.Contains("textbg/context", screen);
				Assert.DoesNotContain("Rain taps", screen);

				Assert.DoesNotContain("Exception", game.Errors);
				folder = game.Folder;
			}
			// A later start plays at the main volume saved; a language change whose save fails leaves it playable.
			using (var game = new GameProcess(server.Port, folder))
			{
				game.Send("tap DramaHorizontalGroupItem(Clone)#1");
				game.Send("tap StartButton");
				game.Send("tap ModalAd(Clone)/Window/BtnClose");
				game.Send("tap BtnMenu");
				Assert.Contains("ModalGameSettingUI(Clone)/MainVolume: [slider 0.5]", game.Send("tap OptBtnIco(Clone)#4"));
				// a language picked while the server is down: the failed save leaves no loading over the game's taps
				game.Send("tap ModalGameSettingUI(Clone)/BtnClose");
				game.Send("tap OptBtnIco(Clone)#3");
				game.Send("tap OptBtn(Clone)#3");
				server.Stop();
				game.Send("pick m_dropdown 1");
				game.Send("tap BtnSelect");
				game.Send("tap ModalGameCommonMenu(Clone)/BtnHide");
				game.Send("tap ModalAd(Clone)/Window/BtnClose");
				game.Send("tap");
				Assert.Contains("context: \" You warm your hands on the cup.\"", game.Send("tap"));
			}
		}
		finally { server.Stop(); }
	}

	// J13: the settings rows (no debug options outside a debug build); the user ID copied; the links and the contact
	// form with the user ID; a language picked in ModalLanguage is sent and the login reloads in that language.
	[Fact]
	public void SettingsCopyTheIdOpenTheLinksAndChangeTheLanguage()
	{
		var server = StartTests.StartServer();
		try
		{
			using (var game = Home(server))
			{
				var screen = game.Send("tap BtnSetting");
				Assert.Equal(new[] { "User settings", "Language: English", "Facebook", "Instagram", "Terms of use", "Privacy policy", "Contact" },
					Texts(screen, Setting + "*(Clone)/Title"));
				var id = Regex.Match(game.Send("tap UserSettingItem(Clone)"), "SettingItem\\(Clone\\)/Title: \"ID : (U\\d+)\"").Groups[1].Value;
				screen = game.Send("tap ModalUserSetting(Clone)/Content/SettingItem(Clone)");
				Assert.StartsWith("Clipboard " + id + "\n", screen);
				Assert.Contains("ModalMessage(Clone)/message: \"Your ID was copied.\"", screen);
				game.Send("tap ModalMessage(Clone)/ok");
				Assert.Contains(Setting + "ContactItem(Clone)", game.Send("tap ModalUserSetting(Clone)/BtnClose"));
				foreach (var link in new[] { "FacebookItem https://www.facebook.com/examplestudio", "InstagramItem https://www.instagram.com/examplestudio",
					"TermsItem https://www.studio.example/ja/terms", "PrivacyPolicyItem https://www.studio.example/en/privacy-poilicy",
					"ContactItem https://support.publisher.example/?user_id=" + id })
					Assert.StartsWith("OpenURL " + link.Split(' ')[1] + "\n", game.Send("tap " + link.Split(' ')[0] + "(Clone)"));

				screen = game.Send("tap LanguageItem(Clone)");
				Assert.Equal(new[] { "English", "日本語" }, Texts(screen, "ModalLanguage(Clone)/Content/SettingItem(Clone)/Title"));
				screen = game.Send("tap ModalLanguage(Clone)/Content/SettingItem(Clone)#2");
				Assert.DoesNotContain("Modal", screen);
				Assert.Contains("DramaGroup(Clone)/Title: \"ピックアップ\"", screen);
			}
		}
		finally { server.Stop(); }
	}

	// J14 outside a game (debug build): ModalDebug from the settings; a grant asks a number that the input checks
	// (OK stays off for "", 0, -3, abc); grants, asset init, cache deletion, the web view; the flags init resets the
	// user, whose login reloads into the tutorial.
	[Fact]
	public void DebugOptionsGrantAfterACheckedNumberInitAssetsDeleteTheCacheAndInitFlags()
	{
		var server = StartTests.StartServer();
		try
		{
			using (var game = Home(server, new Dictionary<string, string> { { "UNITY_DEBUG_BUILD", "1" } }))
			{
				Assert.Contains(Setting + "SettingItem(Clone)/Title: \"Debug Options\"", game.Send("tap BtnSetting"));
				var screen = game.Send("tap ModalSetting(Clone)/Content/SettingItem(Clone)");
				Assert.Equal(new[] { "Delete Cache Files", "Open Web View", "Init Flag", "Init Assets", "Ruby付与", "Ticket付与" }, Texts(screen, DebugRow + "/Title"));
				Assert.Contains("ModalDebug(Clone)/Content/SettingItemToggle(Clone): [ ]", screen);
				Assert.Contains("m_okButton: [button (off)]", game.Send("tap " + DebugRow + "#5"));
				foreach (var wrong in new[] { "0", "-3", "abc" })
					Assert.Contains("m_okButton: [button (off)]", game.Send("type m_inputField " + wrong));
				Assert.Contains("m_okButton: [button]", game.Send("type m_inputField 3"));
				Assert.Equal(new[] { "14" }, Texts(game.Send("tap m_okButton"), Ruby).Distinct());
				game.Send("tap " + DebugRow + "#6");
				game.Send("type m_inputField 2");
				Assert.Equal(new[] { "7" }, Texts(game.Send("tap m_okButton"), Ticket).Distinct());
				screen = game.Send("tap " + DebugRow + "#4");
				Assert.Equal(new[] { "10" }, Texts(screen, Ruby).Distinct());
				Assert.Equal(new[] { "5" }, Texts(screen, Ticket).Distinct());

				Assert.True(Directory.Exists(Path.Combine(game.Folder, "cache", "ms")));
				game.Send("tap " + DebugRow + "#1");
				Assert.False(Directory.Exists(Path.Combine(game.Folder, "cache", "ms")));
				Assert.StartsWith("webview: http://google.co.jp/\n", game.Send("tap " + DebugRow + "#2"));
				Assert.Contains(DebugRow, game.Send("tap ModalNews(Clone)/BtnOk"));

				screen = game.Send("tap " + DebugRow + "#3");
				Assert.Contains("TutorialThumbnailItem(Clone)/Title", screen);
				Assert.DoesNotContain("Modal", screen);
			}
		}
		finally { server.Stop(); }
	}

	static string[] Shown(string path) { return Texts(Player.Screen(), path); }

	// J14 in a game (debug build; the in-game menu's "Debug Options" row; the command list has no opener): debug info,
	// jump to a command, the chapter list, the command list resuming at a row, GameSettingUI's rows (only the name
	// outside a debug build), a grant through the in-game input, and the dev-server switch logging in there.
	[Fact]
	public void InGameDebugToolsJumpChangeChapterResumeGrantAndSwitchServer()
	{
		var server = StartTests.StartServer();
		var dev = StartTests.StartServer();
		try
		{
			Environment.SetEnvironmentVariable("QUAVOTO_DEV_SERVER_URL", "http://localhost:" + dev.Port + "/");
			InProcess(server, true, true);
			const string Ui = "InGameSettingsDebugUI(Clone)/Content/";
			Action open = () => { Player.Tap("BtnMenu"); Player.Tap(Menu + "Options/OptBtn(Clone)"); };
			open();
			Assert.Equal(new[] { "JUMP TO", "AUTO", "CHAPTER CHANGE", "MORE OPTIONS" }, Shown(Ui + "SettingItem(Clone)/Title"));
			Player.Tap(Ui + "SettingItemToggle(Clone)");
			Assert.Equal(new[] { "drama 1 episode 101 chapter 1 command 2/12" }, Shown("InGameDebugUI(Clone)/Info"));
			Player.Tap(Ui + "SettingItem(Clone)#1");
			Assert.Equal(new[] { "JUMP TO (1-12)" }, Shown("JumpCommandInputUI(Clone)/m_message"));
			Player.Type("m_inputField", "6");
			Player.Tap("m_okButton");
			Player.Tap("ModalAd(Clone)/Window/BtnClose");
			Assert.Equal(new[] { " I'm Mina. And you are Ann, right? It says so on your umbrella." }, Shown("textbg/context"));

			open();
			Player.Tap(Ui + "SettingItem(Clone)#3");
			Assert.Equal(new[] { "Arrival", "The Regular" }, Shown("ModalChapterList(Clone)/Content/SettingItem(Clone)/Title"));
			Player.Tap("ModalChapterList(Clone)/Content/SettingItem(Clone)#2");
			Player.Tap("ModalAd(Clone)/Window/BtnClose");
			Assert.Equal(new[] { " You came back, Ann!" }, Shown("textbg/context"));
			// a jump while the choice waits plays again from that command
			Player.Tap();
			Assert.Contains("Order a tea", Player.Screen());
			open();
			Player.Tap(Ui + "SettingItem(Clone)#1");
			Player.Type("m_inputField", "3");
			Player.Tap("m_okButton");
			Player.Tap("ModalAd(Clone)/Window/BtnClose");
			Assert.Equal(new[] { " You came back, Ann!" }, Shown("textbg/context"));
			Assert.DoesNotContain("Order a tea", Player.Screen());

			GameUIManager.ShowModal(ModalName.MODAL_COMMAND_LIST);
			Host.RunUntilIdle();
			var rows = Shown("ModalCommandList(Clone)/Content/SettingItem(Clone)/Title");
			Assert.Equal(10, rows.Length);
			Assert.Equal("<color=#FF1B00>ID : 3 Mina: You came back, [name]!</color>", rows.Single(r => r.StartsWith("<color")));
			Player.Tap("ModalCommandList(Clone)/Content/SettingItem(Clone)#8");
			Player.Tap("ModalAd(Clone)/Window/BtnClose");
			Assert.Equal(new[] { " Tea it is." }, Shown("textbg/context"));

			GameUIManager.ShowModal<GameSettingUI>(ModalName.MODAL_GAME_SETTING);
			Host.RunUntilIdle();
			Assert.Equal(new[] { "Name", "AUTO", "CHAPTER CHANGE", "JUMP TO", "SHOW DEBUG INFO" }, Shown("ModalGameSettingUI(Clone)/Content/*(Clone)/Title"));
			Player.Tap("RenameItem(Clone)");
			Assert.Contains("NameInputUI(Clone)/m_inputField: [input \"Ann\"]", Player.Screen());
			Player.Tap("NameInputUI(Clone)/block");
			Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", null);
			GameUIManager.ShowModal<GameSettingUI>(ModalName.MODAL_GAME_SETTING);
			Host.RunUntilIdle();
			Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
			Assert.Equal(new[] { "Name" }, Shown("ModalGameSettingUI(Clone)/Content/*(Clone)/Title"));

			open();
			Player.Tap(Ui + "SettingItem(Clone)#4");
			int rubies = UserDataManager.Instance.UserStatus.Ruby;
			Player.Tap(DebugRow + "#5");
			Player.Type("m_inputField", "-3");
			Assert.Throws<ArgumentException>(() => Player.Tap("m_okButton"));
			Player.Type("m_inputField", "4");
			Player.Tap("m_okButton");
			Assert.Equal(rubies + 4, UserDataManager.Instance.UserStatus.Ruby);
			Player.Tap("ModalDebug(Clone)/Content/SettingItemToggle(Clone)");
			Assert.Equal("development", PlayerPrefs.GetString("environment"));
			Assert.Contains("Choose your language", Player.Screen());
		}
		finally
		{
			Environment.SetEnvironmentVariable("QUAVOTO_DEV_SERVER_URL", null);
			EndInProcess();
			server.Stop();
			dev.Stop();
		}
	}

	// J17 (ModalNews.Show; its screen opener is a debug row): the web view loads the page and is shown; a notice it
	// opens loads from the game's server; OK closes.
	[Fact]
	public void NewsLoadsThePageInTheWebViewAndOkCloses()
	{
		var server = StartTests.StartServer();
		try
		{
			var output = InProcess(server, false);
			ModalNews.Show();
			Host.RunUntilIdle();
			Assert.EndsWith("webview: http://google.co.jp/\n", output.ToString().Replace("\r", ""));
			Assert.True(UnityEngine.Object.FindObjectOfType<WebViewObject>().visibility);
			// the page's Unity.call("openNotice:7"): the notice comes from the game's server
			typeof(ModalNews).GetMethod("OnCall", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Player.Find("ModalNews(Clone)").GetComponent<ModalNews>(), new object[] { "openNotice:7" });
			Host.RunUntilIdle();
			Assert.EndsWith("webview: http://localhost:" + server.Port + "/files/newscont/7/content.html\n", output.ToString().Replace("\r", ""));
			Assert.True(UnityEngine.Object.FindObjectOfType<WebViewObject>().visibility);
			Player.Tap("ModalNews(Clone)/BtnOk");
			Assert.Null(Player.Find("ModalNews(Clone)"));
			Assert.Contains("TutorialThumbnailItem(Clone)", Player.Screen());
		}
		finally { EndInProcess(); server.Stop(); }
	}

	// J18 in a game: ModalSurvey.Show's ratings (index of the tapped star) go to the server with the chapter, a
	// cancel sends nothing; ModalReview: 1-4 stars thank, 5 open the store page and end the popups; each review is
	// queued and reaches the server. The popup comes 7 days after the last one, until reviewed; 63 days reset that.
	[Fact]
	public void SurveyRatingsAndReviewsReachTheServer()
	{
		var server = StartTests.StartServer();
		try
		{
			var output = InProcess(server, true);
			bool? rated = null;
			ModalSurvey.Show("How was it?", "Rate the chapter", "story,art", ok => rated = ok);
			Host.RunUntilIdle();
			Assert.Equal(new[] { "Story", "Art" }, Shown("ModalSurvey(Clone)/ItemsCont/Item(Clone)/ItemLabel"));
			Player.Tap("Item(Clone)/Rates/story#4");
			Player.Tap("Item(Clone)/Rates/art#2");
			Assert.Equal(6, Regex.Matches(Player.Screen(), "Rates/(story|art): \\[x\\]").Count);
			Player.Tap("ModalSurvey(Clone)/BtnOk");
			Assert.True(rated);
			var survey = Kept(server, "011003").Single().AsDictionary();
			Assert.Equal(3, survey["data"].AsDictionary()["story"].AsInt32());
			Assert.Equal(1, survey["data"].AsDictionary()["art"].AsInt32());
			Assert.Equal(new[] { 1, 101, 1 }, new[] { "drama_id", "episode_id", "chapter_id" }.Select(k => survey[k].AsInt32()));
			ModalSurvey.Show("Again?", "", "story", ok => rated = ok);
			Host.RunUntilIdle();
			Player.Tap("ModalSurvey(Clone)/BtnCancel");
			Assert.False(rated);
			Assert.Single(Kept(server, "011003"));

			var local = UserDataManager.Instance.UserLocal;
			Assert.True(ModalReview.IsOpenPopup());
			GameUIManager.ShowModal(ModalName.MODAL_REVIEW);
			Host.RunUntilIdle();
			Assert.False(ModalReview.IsOpenPopup());
			Player.Tap("Star3");
			Assert.Equal(3, Regex.Matches(Player.Screen(), "Star\\d: \\[image star_on\\]").Count);
			Player.Tap("BtnSubmit");
			Assert.Equal(new[] { "Thank you for your review!" }, Shown("ModalMessage(Clone)/message"));
			Player.Tap("ModalMessage(Clone)/ok");
			Assert.Null(Player.Find("ModalReview(Clone)"));
			GameUIManager.ShowModal(ModalName.MODAL_REVIEW);
			Host.RunUntilIdle();
			Player.Tap("Star5");
			Player.Tap("BtnSubmit");
			Assert.EndsWith("OpenURL https://play.google.com/store/apps/details?id=\n", output.ToString().Replace("\r", ""));
			Assert.Null(Player.Find("ModalReview(Clone)"));
			Assert.True(local.IsReviewed);
			Assert.Equal(new[] { 3, 5 }, Kept(server, "011002").SelectMany(p => p.AsList()).Select(d => d.AsDictionary())
				.Where(d => d["type"] == "review").Select(d => d["star"].AsInt32()));

			local.LastPopupReviewAt = TimeUtil.SecondsSinceEpoch - 8 * 86400;
			Assert.False(ModalReview.IsOpenPopup());
			local.LastPopupReviewAt = TimeUtil.SecondsSinceEpoch - 64 * 86400;
			Assert.True(ModalReview.IsOpenPopup());
			Assert.False(local.IsReviewed);
		}
		finally { EndInProcess(); server.Stop(); }
	}

	// J19 (ModalScrolledText.Show and ModalDramaRecommend.Show have no opener): a long text wrapped into lines in a
	// virtual list (a few row copies, renumbered as the bar moves), closed by its button or a screen turn; the
	// recommendation rows: a text, images downloaded into buttons that open their links.
	[Fact]
	public void ScrolledTextListsLinesAndRecommendationsOpenTheirLinks()
	{
		var server = StartTests.StartServer();
		try
		{
			var output = InProcess(server, false);
			const string Line = "ModalScrolledText(Clone)/ScrollView/Viewport/Content/Prototype Item(Clone)/Title";
			ModalScrolledText.Show(string.Join(" ", Enumerable.Range(1, 200).Select(n => "word" + n)));
			Host.RunUntilIdle();
			var lines = Shown(Line);
			Assert.Equal(11, lines.Length);
			Assert.Equal("word1 word2 word3 word4 word5 word6 word7 word8", lines[0]);
			Assert.All(lines, l => Assert.True(l.Length <= 50));
			Player.Slide("ModalScrolledText(Clone)/ScrollView/Scrollbar", 1);
			Player.Slide("ModalScrolledText(Clone)/ScrollView/Scrollbar", 0);
			Assert.EndsWith("word199 word200", Shown(Line).Last());
			Player.Tap("ModalScrolledText(Clone)/BtnClose");
			Assert.Null(Player.Find("ModalScrolledText(Clone)"));
			// a run longer than a line, with no space in it, is cut into full lines: nothing is lost
			ModalScrolledText.Show("short " + new string('x', 60));
			Host.RunUntilIdle();
			Assert.Equal(new[] { "short", new string('x', 50), new string('x', 10) }, Shown(Line));
			Player.Tap("ModalScrolledText(Clone)/BtnClose");
			ModalScrolledText.Show("short");
			Host.RunUntilIdle();
			Assert.Equal(new[] { "short" }, Shown(Line));
			Environment.SetEnvironmentVariable("UNITY_SCREEN", "1920x1080");
			try { Host.RunUntilIdle(); Host.Frame(); }
			finally { Environment.SetEnvironmentVariable("UNITY_SCREEN", null); }
			Host.RunUntilIdle();
			Assert.Null(Player.Find("ModalScrolledText(Clone)"));

			var files = "http://localhost:" + server.Port + "/files/icon/";
			Func<string, ModalDramaRecommend.Item> item = n => new ModalDramaRecommend.Item { texturePath = files + n + ".png", url = "https://" + n + ".example/" };
			ModalDramaRecommend.Show().Load(new List<ModalDramaRecommend.Row> {
				new ModalDramaRecommend.Row { rowType = ModalDramaRecommend.RowType.TEXT, items = { new ModalDramaRecommend.Item { text = "More like this" } } },
				new ModalDramaRecommend.Row { rowType = ModalDramaRecommend.RowType.SINGLE, items = { item("a") } },
				new ModalDramaRecommend.Row { rowType = ModalDramaRecommend.RowType.MULTI, items = { item("b"), item("c") } },
			});
			Host.RunUntilIdle();
			var screen = Player.Screen();
			Assert.Contains("RowsCont/RowText(Clone)/Item(Clone)/Text: \"More like this\"", screen);
			Assert.Equal(3, Regex.Matches(screen, "Row(Single|Multi)\\(Clone\\)/Item\\(Clone\\): \\[image \\w*\\] \\[button\\]").Count);
			Player.Tap("RowMulti(Clone)/Item(Clone)#2");
			Player.Tap("RowSingle(Clone)/Item(Clone)");
			Assert.EndsWith("OpenURL https://c.example/\nOpenURL https://a.example/\n", output.ToString().Replace("\r", ""));
			Player.Tap("ModalDramaRecommend(Clone)/block");
			Assert.Null(Player.Find("ModalDramaRecommend(Clone)"));
		}
		finally { EndInProcess(); server.Stop(); }
	}
}
