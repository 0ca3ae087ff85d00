using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using QuavoTo;
using QuavoTo.Example;
using UnityEngine;
using Xunit;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
using MsgPack;

// J9 in-game menu, J13 settings, J14 debug tools, J17 news, J18 survey and review, J19 scrolled text and
// recommendations: through the player; the calls no screen makes on the game started in this process.
public class MenuTests
{
	const string Menu = "Canvas/Modals/ModalGameCommonMenu(Clone)/", Setting = "Canvas/Modals/ModalSetting(Clone)/Content/";
	const string Debug = "ModalDebug(Clone)/Content/SettingItem(Clone)";

	// A first start in English whose tutorial starts the prologue, the name "Ann" given.
	static GameProcess Played(Server server, IDictionary<string, string> env = null)
	{
		var game = new GameProcess(server.Port, null, env);
		Assert.Contains("TutorialThumbnailItem(Clone)", game.Send("tap BtnSelect"));
		Assert.Contains("NameInputUI(Clone)", game.Send("tap TutorialThumbnailItem(Clone)"));
		game.Send("type m_inputField Ann");
		Assert.Contains(" Rain taps on the window", game.Send("tap m_okButton"));
		return game;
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
		return Regex.Matches(screen, Regex.Escape(path) + ": \"(.*)\"").Select(m => m.Groups[1].Value).ToArray();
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

	// The game in this process as the example starts it: a first start (English) up to the tutorial; with
	// `play`, its prologue started and the name given. Device lines (URLs, clipboard) go to the returned writer.
	static StringWriter InProcess(Server server, bool play, bool debug = false)
	{
		var dir = GameProcess.NewFolder();
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(dir, "persistent"));
		Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(dir, "cache"));
		Environment.SetEnvironmentVariable("QUAVOTO_SERVER_URL", "http://localhost:" + server.Port + "/");
		Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", debug ? "1" : null);
		Host.Reset();
		var output = new StringWriter();
		Host.Output = output;
		Scenes.Register();
		Scenes.LoadBoot();
		Host.RunUntilIdle();
		Player.Pick("m_dropdown", 0);
		Player.Tap("BtnSelect");
		if (play)
		{
			Player.Tap("TutorialThumbnailItem(Clone)");
			Player.Type("m_inputField", "Ann");
			Player.Tap("m_okButton");
		}
		return output;
	}

	static void EndInProcess()
	{
		Host.Reset();
		Host.Output = null;
		foreach (var name in new[] { "UNITY_PERSISTENT_DATA_PATH", "UNITY_TEMPORARY_CACHE_PATH", "QUAVOTO_SERVER_URL", "UNITY_DEBUG_BUILD" })
			Environment.SetEnvironmentVariable(name, null);
	}

	// J9: the menu's rows; the shop on its ruby tab; user settings: the ID, a name change (an empty one refused) that
	// the shown line follows, the language list, back; game settings saved on close; backlog; links; auto play; and
	// the episode reset (confirmed) back at its first line. Closing the menu shows the "menu" ad.
	[Fact]
	public void InGameMenuShopsRenamesSetsShowsTheBacklogLinksAutoPlaysAndResets()
	{
		var server = StartTests.StartServer();
		try
		{
			using (var game = Played(server))
			{
				game.Send("tap");
				Assert.Contains("And you are Ann,", game.Send("tap"));
				var screen = game.Send("tap BtnMenu");
				Assert.Equal(new[] { "Reset episode", "Shop", "User settings", "Game settings", "Auto play", "Backlog", "More stories" },
					Texts(screen, Menu + "Options/OptBtnIco(Clone)/TextPro"));
				Assert.Equal(3, Regex.Matches(screen, "LowerOpts/OptIco\\(Clone\\): \\[button\\]").Count);

				Assert.Contains("ModalShop(Clone)/NavTab/rubiesToggle: [x]", game.Send("tap OptBtnIco(Clone)#2"));
				Assert.Contains(Menu + "Options", game.Send("tap ModalShop(Clone)/BtnClose"));

				screen = game.Send("tap OptBtnIco(Clone)#3");
				var id = Regex.Match(screen, "TextPro: \"ID : (U\\d+)\"").Groups[1].Value;
				Assert.Equal(new[] { "ID : " + id, "Name", "Language", "Back" }, Texts(screen, Menu + "Options/OptBtn(Clone)/TextPro"));
				Assert.Contains("m_inputField: [input \"Ann\"]", game.Send("tap OptBtn(Clone)#2"));
				game.Send("type m_inputField ");
				Assert.Contains("ModalMessage(Clone)/message: \"Please enter a name.\"", game.Send("tap m_okButton"));
				game.Send("tap ModalMessage(Clone)/ok");
				game.Send("tap OptBtn(Clone)#2");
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

				Assert.Contains("ModalAd(Clone)", game.Send("tap OptBtnIco(Clone)#5"));
				Assert.DoesNotContain("Modals/", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				Assert.Contains("context: \"The cocoa is on the house tonight.\"", game.Send("wait 1"));

				Assert.Contains("GameUI(Clone)/BtnMenu", game.Send("tap TogOnAutoMode"));
				game.Send("tap BtnMenu");
				game.Send("tap OptBtnIco(Clone)#1");
				Assert.Contains("message: \"Start this episode over from the beginning?\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				Assert.Contains("ModalAd(Clone)", game.Send("tap ModalMessage(Clone)/ok"));
				Assert.Contains("context: \" Rain taps on the window of a small café.\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				Assert.DoesNotContain("Exception", game.Errors);
			}
		}
		finally { server.Stop(); }
	}
}
