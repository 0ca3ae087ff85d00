/*
 * Runs the game from first start through sign-in to the tutorial against an in-process GameServer.
 * StartServer sets the shared master key and starts a server on the given port, 0 by default,
 * whose Port is read afterwards. FirstStart picks a language and returns the running game at the
 * tutorial, and other test classes reuse it. Every test stops its server in finally.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

// J1 start and sign in, J2 tutorial: the game started as the README says, driven through its player.
public class StartTests
{
	internal static Server StartServer(int port = 0)
	{
		// Set before the server starts; its value is the key GameProcess also knows.
		Environment.SetEnvironmentVariable("QUAVOTO_MASTER_KEY", GameProcess.MasterKey);
		var server = new Server();
		server.Start(port);
		return server;
	}

	// First start: the language list; the pick (日本語, id 8) reaches the tutorial with its i18n cached.
	internal static GameProcess FirstStart(Server server)
	{
		// No folder is given, so the game gets a fresh one, which Folder later reveals.
		var game = new GameProcess(server.Port);
		Assert.Contains("ModalList(Clone)/m_dropdown: [dropdown 0 \"English\" of \"English\" \"日本語\"]", game.Screen);
		Assert.Contains("[dropdown 1 \"日本語\"", game.Send("pick m_dropdown 1"));
		Assert.Contains("TutorialThumbnailItem(Clone)/Title: \"Start here: Moonlit Café\"", game.Send("tap BtnSelect"));
		return game;
	}

	[Fact]
	public void FirstStartAsksTheLanguageALaterStartUsesTheCache()
	{
		var server = StartServer();
		try
		{
			string folder;
			// The game is disposed here, but its folder is kept for the second start.
			using (var game = FirstStart(server)) folder = game.Folder;
			var i18n = Path.Combine(folder, "cache", "ms", "lang", "8");
			Assert.True(File.Exists(i18n));
			// The cache file's write time is taken so that an unchanged time afterwards shows it
			// was reused, not downloaded again.
			var written = File.GetLastWriteTimeUtc(i18n);
			using (var again = new GameProcess(server.Port, folder))
			{
				Assert.DoesNotContain("ModalList", again.Screen);
				Assert.Contains("TutorialThumbnailItem(Clone)/Title", again.Screen);
			}
			Assert.Equal(written, File.GetLastWriteTimeUtc(i18n));
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void FailedLoginIsRetriedUntilTheServerIsBack()
	{
		var server = StartServer();
		int port = server.Port;
		// Stopping at once leaves a known port with nothing answering on it.
		server.Stop();
		using (var game = new GameProcess(port))
		{
			// More than one failed sign-in line shows the client keeps retrying.
			Assert.True(game.Screen.Split('\n').Count(l => l == "sign-in: play games: not signed in") > 1);
			Assert.Contains("[image splash]", game.Screen);
			Assert.DoesNotContain("ModalList", game.Screen);
			// A server on the same port lets the next retry get through to the language list.
			server.Start(port);
			try { Assert.Contains("Choose your language", game.Send("wait 1")); }
			finally { server.Stop(); }
		}
	}

	[Fact]
	public void TutorialTapStartsThePrologue()
	{
		var server = StartServer();
		try
		{
			using (var game = FirstStart(server))
			{
				var screen = game.Send("tap TutorialThumbnailItem(Clone)");
				Assert.Contains("Canvas/TapArea: [button]", screen);
				Assert.Contains("NameInputUI(Clone)/m_inputField", screen);
				game.Send("type m_inputField Ann");
				Assert.Contains("GameTextUI(Clone)/textbg/context: \" Rain taps on the window of a small café.\"", game.Send("tap m_okButton"));
			}
		}
		finally { server.Stop(); }
	}
}
