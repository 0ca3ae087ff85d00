using System.Collections.Generic;
using System.IO;
using QuavoTo.Example;
using Xunit;

// J15 single-drama build: the same game with a config asset naming the sample drama (and an intro movie and menu
// music), given to the child process as a copy of its Resources folder (UNITY_RESOURCES_PATH); a PC-like screen.
public class IndividualTests
{
	const string Menu = "IndividualScreen/MainMenuUI(Clone)/MainMenu/";
	const string Settings = Menu + "Settings/";
	const string Header = "IndividualScreen/ShopHeader(Clone)/";

	// A Resources copy whose config names the drama, a 10 s intro (movie header only) and a menu tune.
	internal static Dictionary<string, string> SingleDramaBuild(string folder)
	{
		var from = Path.Combine(Path.GetDirectoryName(typeof(Scenes).Assembly.Location), "Resources");
		var to = Path.Combine(folder, "resources");
		foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			var copy = Path.Combine(to, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		File.WriteAllText(Path.Combine(to, "Individual", "config.asset"), "{ \"isPortrait\": false, \"m_ApplicationIdentifier\": \"com.quavoto.sample\", "
			+ "\"m_IntroMovie\": \"Individual/intro\", \"m_BgmMenu\": \"Individual/menu\" }");
		var mp4 = new byte[120];
		System.Text.Encoding.ASCII.GetBytes("moov").CopyTo(mp4, 4);
		System.Text.Encoding.ASCII.GetBytes("mvhd").CopyTo(mp4, 12);
		mp4[30] = 1000 >> 8; mp4[31] = 1000 & 255;       // time scale 1000
		mp4[34] = 10000 >> 8; mp4[35] = 10000 & 255;     // duration 10000: 10 s
		File.WriteAllBytes(Path.Combine(to, "Individual", "intro.mp4"), mp4);
		File.WriteAllBytes(Path.Combine(to, "Individual", "menu.wav"), new byte[0]);
		return new Dictionary<string, string> { { "UNITY_RESOURCES_PATH", to }, { "UNITY_SCREEN", "1920x1080" } };
	}

	static void NoExceptions(GameProcess game)
	{
		Assert.DoesNotContain("Exception", game.Errors);
	}

	static GameProcess FirstStart(GameServer.Server server, string folder, Dictionary<string, string> env)
	{
		var game = new GameProcess(server.Port, folder, env);
		game.Send("pick m_dropdown 1");
		Assert.Contains("TutorialThumbnailItem(Clone)", game.Send("tap BtnSelect"));
		Assert.Contains("NameInputUI(Clone)/m_inputField: [input \"\"]", game.Send("tap TutorialThumbnailItem(Clone)"));
		return game;
	}

	[Fact]
	public void SingleDramaMenuLeadsIntoTheDrama()
	{
		var server = StartTests.StartServer();
		try
		{
			var folder = GameProcess.NewFolder();
			var env = SingleDramaBuild(folder);
			// A new user: the recommended dramas come first (as in every build); starting the prologue makes a save.
			using (var game = FirstStart(server, folder, env)) { }
			// With a save the build opens its own menu: the intro plays over it, then the main menu with the header.
			using (var game = new GameProcess(server.Port, folder, env))
			{
				Assert.Contains("video: play intro", game.Screen);
				Assert.DoesNotContain("ShopHeader", game.Screen);
				var screen = game.Send("wait 10");
				Assert.Contains("video: end intro", screen);
				Assert.Contains(Menu + "BtnContinueGame: [button]", screen);
				Assert.Contains(Menu + "TextSizeSetting/context: \"物語の文字はこのように表示されます。\"", screen);
				Assert.Contains(Header + "HeaderRubyItem(Clone)/NumText: \"11\"", screen);
				Assert.DoesNotContain("Settings/", screen);

				game.Send("tap BtnTextBig");
				Assert.Contains("\"useBigFont\":\"i:1\"", File.ReadAllText(Path.Combine(folder, "persistent", "PlayerPrefs.json")));
				Assert.Contains("ModalShop(Clone)/NavTab/rubiesToggle: [x]", game.Send("tap BtnAddRuby"));
				game.Send("tap ModalShop(Clone)/BtnClose");
				Assert.Contains("ModalShop(Clone)/NavTab/ticketsToggle: [x]", game.Send("tap BtnAddTicket"));
				Assert.DoesNotContain("ModalShop", game.Send("tap ModalShop(Clone)/BtnClose"));

				screen = game.Send("tap OpenSettings");
				Assert.Contains(Settings + "CMBLangList: [dropdown 1 \"日本語\" of \"English\" \"日本語\"]", screen);
				Assert.Contains(Settings + "CMBScreenResolutions: [dropdown 5 \"1920 x 1080\" of \"1024 x 576\" \"1152 x 648\" \"1280 x 720\" \"1366 x 768\" \"1600 x 900\" \"1920 x 1080\"]", screen);
				Assert.Contains(Settings + "TglBgm: [ ]", game.Send("tap TglBgm"));
				game.Send("type InpNickName Aki");
				game.Send("pick CMBScreenResolutions 2");
				Assert.DoesNotContain("Settings/", game.Send("tap BtnSaveSettings"));

				// The user settings ask the name again (an empty one cannot be sent).
				Assert.Contains("ModalInput(Clone)/m_inputField: [input \"Aki\"]", game.Send("tap BtnUserSettings"));
				Assert.Contains("ModalInput(Clone)/m_okButton: [button (off)]", game.Send("type m_inputField"));
				game.Send("type m_inputField Ren");
				Assert.DoesNotContain("ModalInput", game.Send("tap m_okButton"));

				// Continue: the last episode played; the name asked at the start is the one set in the menu.
				Assert.Contains("ModalAd(Clone)/Window/BtnClose", game.Send("tap BtnContinueGame"));
				Assert.Contains("NameInputUI(Clone)/m_inputField: [input \"Ren\"]", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				Assert.Contains("context: \" Rain taps on the window of a small café.\"", game.Send("tap m_okButton"));
				game.Send("tap");
				Assert.Contains("context: \" I'm Mina. And you are Ren, right?", game.Send("tap"));
				Assert.Contains(Menu + "BtnContinueGame: [button]", game.Send("tap BtnHome"));
				NoExceptions(game);
			}
		}
		finally { server.Stop(); }
	}

	// New game asks first: cancel keeps the save, OK resets the episode and plays it from its start (with no save, too).
	// A key skips the intro; the language dialog closes or switches the language; Exit quits.
	[Fact]
	public void NewGameAsksBeforeItResetsAKeySkipsTheIntroLanguageSwitchesExitQuits()
	{
		var server = StartTests.StartServer();
		try
		{
			var folder = GameProcess.NewFolder();
			var env = SingleDramaBuild(folder);
			using (var game = FirstStart(server, folder, env))
			{
				game.Send("type m_inputField Aki");
				game.Send("tap m_okButton");
				game.Send("tap");
				Assert.Contains("context: \" I'm Mina.", game.Send("tap"));
			}
			var save = Path.Combine(folder, "persistent", "data", "ep", "1", "101", "1");
			var saved = File.ReadAllBytes(save);
			using (var game = new GameProcess(server.Port, folder, env))
			{
				var screen = game.Send("key Space");
				Assert.Contains("video: stop intro", screen);
				Assert.Contains(Header + "HeaderTicketItem(Clone)/NumText", screen);
				Assert.Contains("ModalMessage(Clone)/message: \"このエピソードを最初からやり直しますか？\"", game.Send("tap BtnNewGame"));
				Assert.DoesNotContain("ModalMessage", game.Send("tap cancel"));
				Assert.Equal(saved, File.ReadAllBytes(save));
				game.Send("tap BtnNewGame");
				Assert.Contains("ModalAd(Clone)/Window/BtnClose", game.Send("tap ok"));
				Assert.Contains("context: \" Rain taps on the window of a small café.\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				NoExceptions(game);
			}
			// The settings' language dialog: close, then a pick sent and the login reloaded into the menu in that language.
			using (var game = new GameProcess(server.Port, folder, env))
			{
				game.Send("key Space");
				game.Send("tap OpenSettings");
				Assert.Contains("ModalLanguage(Clone)/LangList: [dropdown 1 \"日本語\" of \"English\" \"日本語\"]", game.Send("tap BtnLanguage"));
				Assert.DoesNotContain("ModalLanguage", game.Send("tap ModalLanguage(Clone)/BtnClose"));
				game.Send("tap BtnLanguage");
				game.Send("pick ModalLanguage(Clone)/LangList 0");
				var screen = game.Send("tap ModalLanguage(Clone)/BtnSelect");
				Assert.Contains(Menu + "TextSizeSetting/context: \"This is how the story text looks.\"", screen);
				Assert.DoesNotContain("ModalLanguage", screen);
				Assert.Contains("Quit", game.Send("tap BtnExit"));
				NoExceptions(game);
			}
			// The in-game language change deletes the saves: new game then starts the first episode afresh.
			using (var game = new GameProcess(server.Port, folder, env))
			{
				game.Send("key Space");
				game.Send("tap BtnContinueGame");
				game.Send("tap ModalAd(Clone)/Window/BtnClose");
				game.Send("tap BtnMenu");
				game.Send("tap OptBtnIco(Clone)#3");
				game.Send("tap OptBtn(Clone)#3");
				game.Send("pick ModalList(Clone)/m_dropdown 1");
				Assert.Contains(Menu + "BtnNewGame", game.Send("tap ModalList(Clone)/BtnSelect"));
				Assert.False(File.Exists(save));
				game.Send("tap BtnNewGame");
				Assert.Contains("ModalAd(Clone)/Window/BtnClose", game.Send("tap ok"));
			}
		}
		finally { server.Stop(); }
	}
}
