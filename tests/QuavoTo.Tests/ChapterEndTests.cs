using System.Text.RegularExpressions;
using GameServer;
using Xunit;

// J10 chapter end: the end of a chapter's script opens the modal GameManager.EndChapter picks, driven through the player.
public class ChapterEndTests
{
	const string Modals = "Canvas/Modals/", Line = "Canvas/Components/GameTextUI(Clone)/textbg/context: ";
	const string End = Modals + "ModalChapterEnd(Clone)/", Start = Modals + "ModalChapterStart(Clone)/", GameEnd = Modals + "ModalGameEnd(Clone)/";
	const string Confirm = Modals + "ModalMessage(Clone)/message: \"この章をやり直しますか？\"";

	// A first start of the single-drama build whose tutorial starts the prologue, the name given.
	static GameProcess Named(Server server)
	{
		var folder = GameProcess.NewFolder();
		var game = new GameProcess(server.Port, folder, IndividualTests.SingleDramaBuild(folder));
		game.Send("pick m_dropdown 1");
		game.Send("tap BtnSelect");
		return PlayTests.Named(game);
	}

	// Taps the screen (the story goes on) until it shows `what`.
	static string TapUntil(GameProcess game, string what)
	{
		for (int i = 0; i < 20; i++)
		{
			var screen = game.Send("tap");
			if (screen.Contains(what)) return screen;
		}
		throw new Xunit.Sdk.XunitException("no " + what + " after 20 taps");
	}

	// Prologue chapter 1 (the next open): ModalChapterEnd restarts it for free, then opens chapter 2 for a ticket.
	// The prologue's end: its message, then ModalEpisodeSelect with the one normal episode. Episode 1 (its save moved
	// to chapter 3 on the server) ends its last released chapter: ModalChapterStart opens chapter 4 for a ticket; the
	// episode's end asks a review (due on a first end), then ModalGameEnd, whose chapter restart spends a ticket and
	// whose next end skips the review; its drama link opens; restarting all (a single-drama build: the drama is the
	// app's) starts the prologue over; home saves and goes back to the build's menu.
	[Fact]
	public void ChapterEndsLeadToTheNextChapterTheEpisodeSelectAndTheGameEnd()
	{
		var server = StartTests.StartServer();
		try
		{
			using (var game = Named(server))
			{
				game.Send("tap BtnFastForward");
				var screen = game.Send("tap BtnOk"); // the chapter bonus
				Assert.Contains(End + "BtnRestartChapter: [button]", screen);
				Assert.DoesNotContain("BtnRestartWithTicket", screen);
				Assert.Contains(End + "ShopHeader(Clone)/HeaderTicketItem(Clone)/NumText: \"5\"", screen);
				Assert.Contains(Confirm, game.Send("tap BtnRestartChapter"));
				game.Send("tap ok");
				Assert.Contains(Line + "\" Rain taps on the window of a small café.\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				Assert.Contains(End + "BtnContinue: [button]", game.Send("tap BtnFastForward"));
				game.Send("tap BtnContinue");
				Assert.Contains(Line + "\" You came back, Ann!\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				game.Send("tap");
				game.Send("tap Choice1");
				Assert.Contains("ModalMessage(Clone)/message: \"プロローグはここまで。エピソードを選んで続けよう。\"", game.Send("tap BtnFastForward"));
				screen = game.Send("tap ok");
				Assert.Single(Regex.Matches(screen, "ModalEpisodeSelect\\(Clone\\)/Content/EpisodeSelectThumbnail\\(Clone\\): \\[button\\]"));

				HomeTests.Ask(server, game.Folder, "050016", 1, 102, 3, 1);
				game.Send("tap EpisodeSelectThumbnail(Clone)");
				Assert.Contains(Line + "\" Can you keep a secret, Ann?\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				game.Send("tap BtnFastForward");
				screen = game.Send("tap BtnOk");
				Assert.Contains(Start + "Title: \"Episode 1: Night Shift\"", screen);
				Assert.Contains(Start + "BtnContinue/Text: \"第4章をはじめる\"", screen);
				Assert.Contains(Start + "RestartText: \"第3章をやり直す\"", screen);
				Assert.Contains(Start + "BtnRestartWithTicket: [button]", screen);
				Assert.DoesNotContain("BtnRestartChapter", screen);
				game.Send("tap BtnContinue");
				Assert.Contains(Line + "\" Closing time. Thank you for tonight.\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));

				game.Send("tap BtnFastForward");
				screen = game.Send("tap BtnOk");
				Assert.Contains(Modals + "ModalReview(Clone)/Stars/Star5: [image star] [button]", screen);
				Assert.DoesNotContain("ModalGameEnd", screen);
				Assert.Contains(Modals + "ModalReview(Clone)/Stars/Star4: [image star_on] [button]", game.Send("tap Star4"));
				screen = game.Send("tap BtnSubmit");
				Assert.Contains("レビューありがとうございます！", screen);
				screen = game.Send("tap ok");
				Assert.Contains(GameEnd + "BtnRestartChapter: [button]", screen);
				Assert.Contains(GameEnd + "BtnRestartAll: [button]", screen);
				Assert.Contains(Confirm, game.Send("tap ModalGameEnd(Clone)/BtnRestartChapter"));
				game.Send("tap ok");
				Assert.Contains(Line + "\" Closing time. Thank you for tonight.\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				screen = TapUntil(game, GameEnd);
				Assert.Contains(GameEnd + "BtnDramaLink: [button]", screen);
				Assert.DoesNotContain("ModalReview", screen);
				Assert.Contains("OpenURL ", game.Send("tap ModalGameEnd(Clone)/BtnDramaLink"));
				Assert.Contains(Modals + "ModalMessage(Clone)/message: \"このエピソードを最初からやり直しますか？\"", game.Send("tap BtnRestartAll"));
				game.Send("tap ok");
				Assert.Contains(Line + "\" Rain taps on the window of a small café.\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				Assert.Contains("video: play intro", game.Send("tap BtnHome"));
				Assert.Contains("IndividualScreen/ShopHeader(Clone)/HeaderTicketItem(Clone)/NumText: \"2\"", game.Send("key Space"));
				Assert.DoesNotContain("Exception", game.Errors);
				Assert.DoesNotContain(".prefab:", game.Errors);
			}
		}
		finally { server.Stop(); }
	}

	// The daily episode: chapter 2 comes out a day after chapter 1 ends, readable before for 3 rubies and a ticket
	// (ModalAheadRead, with its countdown); short of rubies, ModalNotEnoughRuby; a refused read-ahead (the server has
	// fewer rubies than the game knows) leaves the modal open and a second try opens it. Chapter 3 cannot be bought
	// (ModalComingSoon); restarting chapter 2 needs a ticket: with none, ModalNotEnoughTicket.
	[Fact]
	public void UnreleasedChaptersAreReadAheadForRubiesOrComingSoon()
	{
		const string Ahead = Modals + "ModalAheadRead(Clone)/", Soon = Modals + "ModalComingSoon(Clone)/";
		var server = StartTests.StartServer();
		try
		{
			var folder = HomeTests.Played(server);
			HomeTests.Ask(server, folder, "080002", 1, 2); // two 5-ruby products: 1 ruby left
			using (var game = new GameProcess(server.Port, folder))
			{
				game.Send("tap DramaHorizontalGroupItem(Clone)");
				game.Send("tap StartButton");
				Assert.Contains(Line + "\" Morning, Ann! Want to taste the new roast?\"", game.Send("tap ModalAd(Clone)/Window/BtnClose"));
				game.Send("tap");
				var screen = game.Send("tap BtnOk");
				Assert.Contains(Ahead + "Title: \"Daily: Morning Roast\"", screen);
				Assert.Contains(Ahead + "Schedule: \"毎日更新\"", screen);
				Assert.Contains(Ahead + "Ruby: \"3\"", screen);
				Assert.Contains(Ahead + "ReadAheadTitle: \"第2章を先読み\"", screen);
				Assert.Contains(Ahead + "BtnRestart/Text: \"第1章をやり直す\"", screen);
				Assert.Matches("ModalAheadRead\\(Clone\\)/CoolDownTime: \"(01:00:00:00|23:59:[0-5]\\d)\"", screen);
				screen = game.Send("tap BtnReadAhead");
				Assert.Contains(Modals + "ModalNotEnoughRuby(Clone)/TxtTitle: \"先読みするルビーが足りません。\"", screen);
				Assert.DoesNotContain("Day two", screen);
				Assert.Contains(Ahead + "BtnReadAhead", game.Send("tap ModalNotEnoughRuby(Clone)/block"));

				HomeTests.Ask(server, folder, "012003", 4, 5); // 7 rubies: the restart's reply tells the game
				Assert.Contains(Confirm, game.Send("tap BtnRestart"));
				game.Send("tap ok");
				game.Send("tap ModalAd(Clone)/Window/BtnClose");
				Assert.Contains(Ahead + "BtnReadAhead", game.Send("tap"));
				HomeTests.Ask(server, folder, "080002", 1, 1); // 2 rubies on the server, 7 in the game
				screen = game.Send("tap BtnReadAhead");
				Assert.Contains(Ahead + "BtnReadAhead", screen);
				Assert.DoesNotContain("ModalNotEnoughRuby", screen);
				Assert.DoesNotContain("Day two", screen);
				HomeTests.Ask(server, folder, "012003", 4, 5);
				Assert.Contains(Line + "\" Day two of the roast. Better, right?\"", game.Send("tap BtnReadAhead") + game.Send("tap ModalAd(Clone)/Window/BtnClose"));

				HomeTests.Ask(server, folder, "080002", 2, 4); // no ticket left: the chapter's end tells the game
				game.Send("tap");
				screen = game.Send("tap BtnOk");
				Assert.Contains(Soon + "Title: \"Daily: Morning Roast\"", screen);
				Assert.Contains(Soon + "Schedule: \"毎日更新\"", screen);
				Assert.Contains(Soon + "BtnRestart/Text: \"第2章をやり直す\"", screen);
				Assert.Matches("ModalComingSoon\\(Clone\\)/CoolDownTime: \"(01:00:00:00|23:59:[0-5]\\d)\"", screen);
				Assert.DoesNotContain("ModalAheadRead", screen);
				Assert.Contains(Modals + "ModalNotEnoughTicket(Clone)", game.Send("tap BtnRestart"));
				Assert.DoesNotContain("Exception", game.Errors);
			}
		}
		finally { server.Stop(); }
	}
}
