using System;
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

// J6 play a chapter, J7 player name, J8 in-game controls: the game as the README starts it, driven through its player.
public class PlayTests
{
	const string Line = "Canvas/Components/GameTextUI(Clone)/textbg/context: ", Speaker = "Canvas/Components/GameTextUI(Clone)/SpeakerBox/speakerName: ";
	const string Choices = "Canvas/Components/QuestionUI(Clone)/Content/", Controls = "Canvas/Components/GameUI(Clone)/";
	const string Message = "Canvas/Modals/ModalMessage(Clone)/message: ";

	// A first start (日本語) whose tutorial starts the prologue; the name given, its first line shows.
	static GameProcess Named(Server server, string name = "Ann")
	{
		var game = StartTests.FirstStart(server);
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

				Assert.Contains("ModalChapterEnd(Clone)", game.Send("tap BtnFastForward"));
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
				Assert.Contains(Line + "\" You're the best, Ann.\"", game.Send("tap"));
				Assert.Contains(Line + "\" Something rattles in the back.\"", game.Send("tap"));
				screen = game.Send("tap");
				Assert.Contains(Line + "\" Something rattles in the back.\"", screen);
				Assert.Contains(Line + "\" A cat looks in and runs away.\"", game.Send("tap window"));
				screen = game.Send("tap");
				Assert.Contains(Line + "\" You step outside. The night is cold.\"", screen);
				Assert.Contains("Stage/bg/street: [image bg_street]", screen);
				game.Send("tap");
				screen = game.Send("tap");
				Assert.Contains("ModalChapterEnd(Clone)/ShopHeader(Clone)/HeaderRubyItem(Clone)/NumText: \"9\"", screen);
			}
		}
		finally { server.Stop(); }
	}

	static string Between(string s, string from, string to)
	{
		int i = s.IndexOf(from, StringComparison.Ordinal);
		if (i < 0) return null;
		i += from.Length;
		return s.Substring(i, s.IndexOf(to, i, StringComparison.Ordinal) - i);
	}
}
