using System;
using System.IO;
using System.Linq;
using GameServer;
using QuavoTo;
using UnityEngine;
using Xunit;

// J6 play a chapter, J7 player name, J8 in-game controls: the game as the README starts it, driven through its player.
public class PlayTests
{
	const string Line = "Canvas/Components/GameTextUI(Clone)/textbg/context: ", Speaker = "Canvas/Components/GameTextUI(Clone)/SpeakerBox/speakerName: ";
	const string Choices = "Canvas/Components/QuestionUI(Clone)/Content/", Controls = "Canvas/Components/GameUI(Clone)/";
	const string Message = "Canvas/Modals/ModalMessage(Clone)/message: ";

	// A first start (日本語) whose tutorial starts the prologue; the name given, its first line shows.
	internal static GameProcess Named(Server server, string name = "Ann")
	{
		return Named(StartTests.FirstStart(server), name);
	}

	// A game at its tutorial: the prologue started, the name given, its first line shown.
	internal static GameProcess Named(GameProcess game, string name = "Ann")
	{
		Assert.Contains("NameInputUI(Clone)/m_inputField", game.Send("tap TutorialThumbnailItem(Clone)"));
		game.Send("type m_inputField " + name);
		Assert.Contains(Line + "\" Rain taps on the window of a small café.\"", game.Send("tap m_okButton"));
		return game;
	}

	// The prologue: narration, a speaker, a wait, a character, the player's name; each line is saved, so a later
	// start resumes there (its cached manifest spoilt: the failure message over the loading screen, OK fetches it
	// again). Its end leads to episode 1, whose first chapter uses every script form: a quoted speaker, \n, a text
	// block, a choice whose "Leave early" restarts it and whose premium row (@if key) is bought for its 5 rubies,
	// if/else on the expression the choice set, wait, a choice by touching a scene object, clear.
	[Fact]
	public void ChapterRunsEveryScriptFormAndALaterStartResumesWhereItWasSaved()
	{
		var server = StartTests.StartServer();
		try
		{
			string folder, screen;
			using (var game = Named(server))
			{
				screen = game.Send("tap");
				Assert.Contains(Speaker + "\"Mina      \"", screen);
				Assert.Contains(Line + "\" Welcome! You look soaked.\"", screen);
				Assert.Contains("Stage/chara/Mina/normal: [image mina_normal]", screen);
				Assert.Contains(Line + "\" I'm Mina. And you are Ann, right? It says so on your umbrella.\"", game.Send("tap"));
				folder = game.Folder;
			}
			var manifest = Directory.GetFiles(Path.Combine(folder, "cache", "manifests"), "*", SearchOption.AllDirectories).Single();
			File.WriteAllBytes(manifest, new byte[48]);
			using (var game = new GameProcess(server.Port, folder))
			{
				game.Send("tap DramaGroupItem(Clone)");
				screen = game.Send("tap StartButton");
				Assert.Contains(Message + "\"ダウンロードに失敗しました。再試行しますか？\"", screen);
				Assert.Contains("Canvas/Components/LoadingUI(Clone)/PercentText: \"0%\"", screen);
				Assert.DoesNotContain(Line, screen);
				screen = game.Send("tap ok");
				Assert.DoesNotContain("LoadingUI", screen);
				screen = game.Send("tap ModalAd(Clone)/Window/BtnClose");
				Assert.Contains(Line + "\" I'm Mina. And you are Ann, right? It says so on your umbrella.\"", screen);
				Assert.Contains("Stage/chara/Mina/normal", screen);
				Assert.DoesNotContain("NameInputUI", screen);

				game.Send("tap BtnFastForward");
				Assert.Contains("ModalChapterEnd(Clone)", game.Send("tap BtnOk")); // the chapter bonus
				game.Send("tap BtnContinue");
				Assert.Contains(Line + "\" You came back, Ann!\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				game.Send("tap");
				game.Send("tap Choice2");
				Assert.Contains(Message + "\"プロローグはここまで。エピソードを選んで続けよう。\"", game.Send("tap BtnFastForward"));
				game.Send("tap ok");
				game.Send("tap EpisodeSelectThumbnail(Clone)");
				screen = game.Send("tap ModalAd(Clone)/Window/BtnClose");
				Assert.Contains(Line + "\" Evening, Ann. Ready for the night shift?\"", screen);
				Assert.Contains(Speaker + "\"Mina (tired)\"", game.Send("tap"));
				Assert.Contains(Line + "\" The clock shows ten.\\nThe street is quiet.\\nOnly the rain talks.\"", game.Send("tap"));
				Assert.Contains(Line + "\"First, the tables.\"", game.Send("tap"));
				game.Send("tap");
				Assert.DoesNotContain(Line, game.Send("tap"));
				Assert.Contains(Line + "\"And then, we talk.\"", game.Send("tap"));

				screen = game.Send("tap");
				Assert.Equal(new[] { "Help her clean", "Just watch", "Leave early", "Bring her a gift" },
					Enumerable.Range(1, 4).Select(i => Between(screen, Choices + "Choice" + i + "/Text: \"", "\"")));
				Assert.Contains(Choices + "Choice4/Cost: \"5\"", screen);
				Assert.Contains(Line + "\" Don't go yet. Choose again.\"", game.Send("tap Choice3"));
				Assert.Contains(Choices + "Choice3/Text: \"Leave early\"", game.Send("tap"));
				Assert.Contains(Line + "\" A gift? For me?\"", game.Send("tap Choice4"));
				screen = game.Send("tap");
				Assert.Contains(Line + "\" You're the best, Ann.\"", screen);
				Assert.Contains("Stage/chara/Mina/smile: [image mina_smile]", screen);
				Assert.Contains(Line + "\" Something rattles in the back.\"", game.Send("tap"));
				screen = game.Send("tap");
				Assert.Contains(Line + "\" Something rattles in the back.\"", screen);
				Assert.Contains(Line + "\" A cat looks in and runs away.\"", game.Send("tap window"));
				screen = game.Send("tap");
				Assert.Contains(Line + "\" You step outside. The night is cold.\"", screen);
				Assert.Contains("Stage/bg/street: [image bg_street]", screen);
				game.Send("tap");
				game.Send("tap");
				screen = game.Send("tap BtnOk");
				Assert.Contains("ModalChapterEnd(Clone)/ShopHeader(Clone)/HeaderRubyItem(Clone)/NumText: \"9\"", screen);
			}
		}
		finally { server.Stop(); }
	}

	// First play without a name: the name input cannot be closed and refuses an empty name; the name replaces [name].
	// The menu's user settings rename: an empty name is refused, a new one redraws the line and is kept.
	[Fact]
	public void FirstPlayAsksTheNameAndTheMenuRenames()
	{
		var server = StartTests.StartServer();
		try
		{
			string folder, screen;
			using (var game = StartTests.FirstStart(server))
			{
				const string Input = "Canvas/Modals/NameInputUI(Clone)/";
				screen = game.Send("tap TutorialThumbnailItem(Clone)");
				Assert.Contains(Input + "m_message: \"名前\"", screen);
				Assert.Contains(Input + "m_inputField: [input \"\"]", screen);
				Assert.DoesNotContain(Line, screen);
				Assert.Contains(Input + "m_okButton", game.Send("tap block"));
				Assert.Contains(Message + "\"名前を入力してください。\"", game.Send("tap m_okButton"));
				Assert.Contains(Input + "m_okButton", game.Send("tap ok"));
				game.Send("type m_inputField Ann");
				Assert.Contains(Line + "\" Rain taps on the window of a small café.\"", game.Send("tap m_okButton"));
				game.Send("tap");
				Assert.Contains(Line + "\" I'm Mina. And you are Ann, right? It says so on your umbrella.\"", game.Send("tap"));

				game.Send("tap BtnMenu");
				game.Send("tap OptBtnIco(Clone)#3");
				Assert.Contains("ModalInput(Clone)/m_inputField: [input \"Ann\"]", game.Send("tap OptBtn(Clone)#2"));
				game.Send("type m_inputField");
				screen = game.Send("tap m_okButton");
				Assert.Contains(Message + "\"名前を入力してください。\"", screen);
				Assert.DoesNotContain("ModalInput", game.Send("tap ok"));
				game.Send("tap OptBtn(Clone)#2");
				game.Send("type m_inputField Bea");
				Assert.Contains(Line + "\" I'm Mina. And you are Bea, right? It says so on your umbrella.\"", game.Send("tap m_okButton"));
				folder = game.Folder;
			}
			var io = SaveTests.NewIO(folder);
			var drama = new UserDramaSaveData(FileUtil.CombinePath(FileIOManager.PersistentDataPath, "data", "dm", "1"));
			Assert.True(io.ReadBinary(drama));
			Assert.Equal("Bea", drama.NickName);
		}
		finally { server.Stop(); }
	}

	// The play controls: pause (the next touch resumes, the one after goes on), the backlog of the lines read, auto
	// (its toggle stays while the other buttons hide; a touch stops it, the buttons come back and the story waits),
	// home and back to the same line (the backlog as it was), then fast-forward to the chapter's end.
	[Fact]
	public void ControlsPauseShowTheBacklogAutoPlayGoHomeAndFastForward()
	{
		var server = StartTests.StartServer();
		try
		{
			using (var game = Named(server))
			{
				const string Rain = "\" Rain taps on the window of a small café.\"", Welcome = "\" Welcome! You look soaked.\"";
				var screen = game.Send("tap BtnPause");
				Assert.Contains("GameTextUI(Clone)/Paused", screen);
				screen = game.Send("tap");
				Assert.Contains(Line + Rain, screen);
				Assert.DoesNotContain("Paused", screen);
				Assert.Contains(Line + Welcome, game.Send("tap"));

				const string Log = "Canvas/Modals/GameHistoryUI(Clone)/Content/GameHistoryItem(Clone)/Text: ";
				screen = game.Send("tap BtnStory");
				Assert.Equal(new[] { Log + Rain }, screen.Split('\n').Where(l => l.StartsWith(Log)));
				Assert.DoesNotContain("GameHistoryUI", game.Send("tap BtnClose"));
				game.Send("tap");
				screen = game.Send("tap BtnStory");
				Assert.Equal(new[] { Log + Rain, Log + "\"Mina:  Welcome! You look soaked.\"" }, screen.Split('\n').Where(l => l.StartsWith(Log)));
				Assert.Contains(Line + "\" I'm Mina.", game.Send("tap block"));

				screen = game.Send("tap TogOnAutoMode");
				Assert.Contains(Controls + "TogOnAutoMode: [x]", screen);
				Assert.DoesNotContain(Controls + "Btn", screen);
				Assert.DoesNotContain(Line + "\" I'm Mina.", game.Send("wait 3"));
				screen = game.Send("tap");
				Assert.Contains(Controls + "TogOnAutoMode: [ ]", screen);
				Assert.Contains(Controls + "BtnHome: [button]", screen);
				var line = screen.Split('\n').Single(l => l.StartsWith(Line));
				Assert.Contains(line, game.Send("wait 4"));

				Assert.Contains("Canvas/Windows/MainPage(Clone)", game.Send("tap BtnHome"));
				game.Send("tap BtnOk");
				game.Send("tap DramaGroupItem(Clone)");
				game.Send("tap StartButton");
				Assert.Contains(line, game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				var rows = game.Send("tap BtnStory").Split('\n').Where(l => l.StartsWith(Log)).ToList();
				Assert.True(rows.Count > 2 && rows[0] == Log + Rain && rows.Distinct().Count() == rows.Count, string.Join("\n", rows));
				Assert.DoesNotContain("GameHistoryUI", game.Send("tap")); // its backdrop takes a bare tap

				Assert.Contains(Line + "\" You warm your hands on the cup.\"", game.Send("tap BtnFastForward"));
				Assert.Contains("Canvas/Modals/ModalChapterEnd(Clone)", game.Send("tap BtnOk"));
			}
		}
		finally { server.Stop(); }
	}

	// Episode 1 from its page: a premium row the server refuses to sell (the rubies went on another device meanwhile)
	// says so and leaves the question open; a plain row then sets the expression that else-if tests.
	[Fact]
	public void RefusedPremiumChoiceLeavesTheQuestionOpen()
	{
		var server = StartTests.StartServer();
		try
		{
			string folder;
			using (var game = Named(server)) folder = game.Folder;
			using (var game = new GameProcess(server.Port, folder))
			{
				game.Send("tap DramaHorizontalGroupItem(Clone)#2");
				game.Send("tap StartButton");
				Assert.Contains(Line + "\" Evening, Ann. Ready for the night shift?\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				for (int i = 0; i < 7; i++) game.Send("tap");
				Assert.Contains(Choices + "Choice4/Cost: \"5\"", game.Send("tap"));
				HomeTests.Ask(server, folder, "080002", 1, 2);
				Assert.Contains(Message + "\"購入できませんでした。\"", game.Send("tap Choice4"));
				var screen = game.Send("tap ok");
				Assert.Contains(Choices + "Choice4/Cost: \"5\"", screen);
				Assert.Contains(Line + "\"And then, we talk.\"", screen);
				Assert.Contains(Line + "\" Thank you!\"", game.Send("tap Choice1"));
				Assert.Contains(Line + "\" We make a good team.\"", game.Send("tap"));
			}
		}
		finally { server.Stop(); }
	}

	// The dialogue box as a chapter's play loads it: the text size chosen (big 34, normal 30, kept in PlayerPrefs) and
	// the box alpha of the user's settings on the text and speaker backgrounds (in-process, by the editor preview).
	[Fact]
	public void TextBoxTakesTheChosenTextSizeAndAlpha()
	{
		foreach (var big in new[] { true, false })
		{
			EditorPreviewTests.Boot();
			try
			{
				GameTextUI.useBigFont = big;
				UserDataManager.Instance.UserLocal.DialogBoxAlpha = big ? 0.3f : 1f;
				EditorInteractManager.PreviewScript("(Mina) Hello.\n", null, 1);
				Host.Wait(2);
				Host.RunUntilIdle();
				var text = GameUIManager.Instance.GameText;
				Assert.Contains("GameTextUI(Clone)/textbg/context: \" Hello.\"", Player.Screen());
				Assert.Equal(big ? 34 : 30, text.context.fontSize);
				foreach (var bg in new[] { "textbg", "SpeakerBox/speakerbg" })
					Assert.Equal(big ? 0.3f : 1f, text.transform.Find(bg).GetComponent<UnityEngine.UI.Image>().color.a, 3);
			}
			finally { EditorInteractManager.OnDramaFinish(); }
		}
	}

	static string Between(string s, string from, string to)
	{
		int i = s.IndexOf(from, StringComparison.Ordinal);
		if (i < 0) return null;
		i += from.Length;
		return s.Substring(i, s.IndexOf(to, i, StringComparison.Ordinal) - i);
	}
}
