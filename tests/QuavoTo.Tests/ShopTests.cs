using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using QuavoTo;
using UnityEngine;
using Xunit;

// J11 shop, J12 tickets and rewards, J16 ads, J20 analytics, driven through the player.
public class ShopTests
{
	const string Shop = "Canvas/Modals/ModalShop(Clone)/", Message = "Canvas/Modals/ModalMessage(Clone)/message: ";

	// The header opens the shop on its ruby tab (the deal first); a store purchase answers unpaid; the offer wall has
	// nothing; the points tab exchanges points: refused by the server (the points went elsewhere), done, then short.
	[Fact]
	public void ShopListsProductsRefusesThePurchaseAndExchangesPoints()
	{
		var server = StartTests.StartServer();
		try
		{
			var folder = HomeTests.Played(server);
			using (var game = new GameProcess(server.Port, folder))
			{
				var screen = game.Send("tap HeaderRubyItem(Clone)/BtnOpenShop");
				Assert.Contains(Shop + "NavTab/rubiesToggle: [x]", screen);
				Assert.Contains(Shop + "DealWrap/ShopDealRubyItem(Clone)/DealTitle: \"Ruby x55\"", screen);
				Assert.Matches("ShopRubyItem\\(Clone\\)/TitleText: \"x10\"\\n.*DescText: \"A small bag of rubies.\"\\n.*PriceText: \"\\$0.99\"\\n" +
					".*ShopRubyItem\\(Clone\\): \\[button\\]\\n.*TitleText: \"x55\"", screen);
				Assert.DoesNotContain("ShopTicketItem", screen);

				screen = game.Send("tap " + Shop + "Content/ShopRubyItem(Clone)");
				Assert.Contains("purchase com.quavoto.sample.ruby55: unpaid", screen);
				Assert.Contains(Message + "\"購入できませんでした。\"", screen);
				Assert.Contains(Shop + "rubiesCounter: \"11\"", game.Send("tap ModalMessage(Clone)/ok"));
				screen = game.Send("tap " + Shop + "BtnTapjoy");
				Assert.Contains("tapjoy: offerwall: no content", screen);
				Assert.DoesNotContain("ModalLoading", screen);

				screen = game.Send("tap ticketsToggle");
				Assert.Contains(Shop + "DealWrap/ShopDealTicketItem(Clone)/DealTitle: \"Ticket x3\"", screen);
				Assert.Equal(2, Regex.Matches(screen, "Content/ShopTicketItem\\(Clone\\): \\[button\\]").Count);
				Assert.Contains("ShopTicketItem(Clone)/TitleText: \"x10\"", screen);

				HomeTests.Ask(server, folder, "060004", 2); // 50 points for a ticket, elsewhere: the server has 70 left
				screen = game.Send("tap coinsToggle");
				Assert.Contains(Shop + "DealWrap/ShopDealPointItem(Clone)/PointsText: \"120\"", screen);
				Assert.Contains(Shop + "Content/ExchangeRubyItem(Clone)/AssetNumText: \"100 pt\"", screen);
				Assert.Contains(Message + "\"交換できませんでした。\"", game.Send("tap ExchangeRubyItem(Clone)"));
				game.Send("tap ModalMessage(Clone)/ok");
				Assert.Contains(Message + "\"交換しました。\"", game.Send("tap ExchangeTicketItem(Clone)"));
				screen = game.Send("tap ModalMessage(Clone)/ok");
				Assert.Contains(Shop + "coinsCounter: \"20\"", screen);
				Assert.Contains(Shop + "ticketsCounter: \"7\"", screen);
				Assert.Contains(Shop + "DealWrap/ShopDealPointItem(Clone)/PointsText: \"20\"", screen);
				Assert.Contains(Message + "\"ポイントが足りません。\"", game.Send("tap ExchangeRubyItem(Clone)"));
				game.Send("tap ModalMessage(Clone)/ok");
				screen = game.Send("tap " + Shop + "BtnClose");
				Assert.DoesNotContain("ModalShop", screen);
				Assert.Contains("MainPage(Clone)/ShopHeader(Clone)/HeaderTicketItem(Clone)/NumText: \"7\"", screen);
			}
		}
		finally { server.Stop(); }
	}

	// The analytics queue in the game's folder (usr/analytics) as the game left it.
	static AnalyticsDataBase[] Queue(string folder)
	{
		var io = SaveTests.NewIO(folder);
		var data = new AnalyticsData();
		Assert.True(io.ReadBinary(FileUtil.CombinePath(FileIOManager.PersistentDataPath, "usr", "analytics"), data.Read));
		return data.Items.ToArray();
	}

	// Login bonus (ModalRubyPrize on the way home); with no ticket the refill counts down (header, a local notification);
	// the daily chapter's first end shows the chapter bonus (ModalRubyPrize), whose OK gives back the modal asking
	// rubies to read ahead: without a ticket ModalNotEnoughTicket (its countdown) leads to the shop's ticket tab; once
	// the ticket is refilled (the client asks when the time is up: a new notification) the short rubies give
	// ModalNotEnoughRuby, which leads to the ruby tab.
	[Fact]
	public void NotEnoughTicketOrRubyLeadToTheShopAndTheTicketRefills()
	{
		Environment.SetEnvironmentVariable("QUAVOTO_MASTER_KEY", GameProcess.MasterKey);
		var server = new Server { RefillSeconds = 20 };
		server.Start(0);
		try
		{
			string folder, screen;
			using (var game = PlayTests.Named(server))
			{
				screen = game.Send("tap BtnHome");
				Assert.Contains("Canvas/Modals/ModalRubyPrize(Clone)/Title: \"ログインボーナス\"", screen);
				Assert.Contains("ModalRubyPrize(Clone)/Message: \"ログインボーナス！プレゼントBOXにルビーをとどけたよ！\"", screen);
				Assert.DoesNotContain("ModalRubyPrize", game.Send("tap BtnOk"));
				folder = game.Folder;
			}
			HomeTests.Ask(server, folder, "080002", 1, 2); // 10 of 11 rubies
			HomeTests.Ask(server, folder, "080002", 2, 5); // every ticket
			var refill = Stopwatch.StartNew();
			using (var game = new GameProcess(server.Port, folder))
			{
				Assert.Matches("SetLocalNotification\\(10001, (1\\d|20)000, チケット回復, チケットが回復しました。カフェに戻ろう！", game.Screen);
				Assert.Contains("HeaderTicketItem(Clone)/NumText: \"0\"", game.Screen);
				Assert.Matches("HeaderTicketItem\\(Clone\\)/CountDown/CountDownText: \"00:00:(1\\d|20)\"", game.Screen);
				game.Send("tap DramaHorizontalGroupItem(Clone)");
				game.Send("tap StartButton");
				game.Send("tap ModalAd(Clone)/Window/BtnClose");
				screen = game.Send("tap");
				Assert.Contains("ModalRubyPrize(Clone)/Message: \"章クリア！プレゼントBOXにルビーをとどけたよ！\"", screen);
				Assert.DoesNotContain("ModalAheadRead", screen);
				Assert.Contains("ModalAheadRead(Clone)/Ruby: \"3\"", game.Send("tap BtnOk"));
				screen = game.Send("tap BtnReadAhead");
				Assert.Matches("ModalNotEnoughTicket\\(Clone\\)/CoolDownObj/CoolDownTime: \"00:00:([01]\\d|20)\"", screen);
				Assert.Contains("ModalNotEnoughTicket(Clone)/ShopHeader(Clone)/HeaderRubyItem(Clone)/NumText: \"2\"", screen); // + chapter bonus
				screen = game.Send("tap BtnGetMore");
				Assert.Contains(Shop + "NavTab/ticketsToggle: [x]", screen);
				Assert.Contains(Shop + "Content/ShopTicketItem(Clone)/TitleText: \"x3\"", screen);
				Assert.Contains("ModalNotEnoughTicket(Clone)/BtnGetMore", game.Send("tap " + Shop + "BtnClose"));
				Assert.DoesNotContain("ModalNotEnoughTicket", game.Send("tap ModalNotEnoughTicket(Clone)/block"));

				Assert.True(refill.Elapsed.TotalSeconds < 20, "the refill came too early to test the shortage");
				while (!(screen = game.Send("wait 1")).Contains("SetLocalNotification(10001, "))
				{
					Assert.True(refill.Elapsed.TotalSeconds < 40, "no refill\n" + screen);
					System.Threading.Thread.Sleep(500);
				}
				screen = game.Send("tap BtnReadAhead");
				Assert.Contains("ModalNotEnoughRuby(Clone)/TxtTitle: \"先読みするルビーが足りません。\"", screen);
				Assert.Contains("ModalNotEnoughRuby(Clone)/ShopHeader(Clone)/HeaderTicketItem(Clone)/NumText: \"1\"", screen);
				screen = game.Send("tap BtnGetMore");
				Assert.Contains(Shop + "NavTab/rubiesToggle: [x]", screen);
				Assert.Contains(Shop + "DealWrap/ShopDealRubyItem(Clone)", screen);
			}
		}
		finally { server.Stop(); }
	}

	// The chapter's "start" house ad: its image, its link opens its URL (one "jump" metric however often); closed, the
	// chapter goes on. Analytics (clicks, metrics, download times) go to the server as they come (the "disp" metric is
	// gone); while it is down they stay in usr/analytics and go with the next ones.
	[Fact]
	public void HouseAdOpensItsLinkAndAnalyticsStayQueuedUntilSent()
	{
		var server = StartTests.StartServer();
		int port = server.Port;
		try
		{
			var folder = HomeTests.Played(server);
			using (var game = new GameProcess(port, folder))
			{
				game.Send("tap DramaHorizontalGroupItem(Clone)");
				var screen = game.Send("tap StartButton");
				Assert.Contains("Canvas/Modals/ModalAd(Clone)/Window/AdImage: [image", screen);
				Assert.DoesNotContain("Morning, Ann", screen);
				server.Stop();
				Assert.StartsWith("OpenURL https://ads.example/quavoto/start\n", game.Send("tap ModalAd(Clone)/Window/BtnLink"));
				Assert.StartsWith("OpenURL https://ads.example/quavoto/start\n", game.Send("tap ModalAd(Clone)/Window/BtnLink"));
				screen = game.Send("tap ModalAd(Clone)/Window/BtnClose");
				Assert.DoesNotContain("ModalAd", screen);
				Assert.Contains(" Morning, Ann! Want to taste the new roast?\"", screen);
			}
			var kept = Queue(folder).Cast<MetricsAnalyticsData>().Select(m => m.key + " " + m.value);
			Assert.Equal(new[] { "ad com.quavoto.sample;jump;start" }, kept);

			server.Start(port); // a new server: the same device signs in anew
			using (var game = new GameProcess(port, folder))
			{
				game.Send("tap BtnSelect");
				Assert.Contains("Canvas/TapArea", game.Send("tap TutorialThumbnailItem(Clone)")); // a click, download times
			}
			Assert.Empty(Queue(folder));
		}
		finally { server.Stop(); }
	}

	// ShowAdData calls back once: at once when no ad of the placement has a weight, when the ad cannot be shown (no
	// screen loaded here), or when ModalAd closes.
	[Fact]
	public void AdCallbackRunsOnceWithNoAdOrNoScreen()
	{
		SaveTests.NewIO();
		var go = new GameObject("managers");
		go.AddComponent<NotificationManager>();
		go.AddComponent<MasterDataManager>();
		var ads = go.AddComponent<UserDataManager>().AdDataList;
		var manager = go.AddComponent<AdManager>();
		ads.Add(new AdData { Image = "ads/a.png", Url = "https://ads.example/a", Weight = 0, AtList = { "start" } });
		ads.Add(new AdData { Image = "ads/b.png", Url = "https://ads.example/b", Weight = 1, AtList = { "menu" } });
		int calls = 0;
		manager.ShowAdData("start", () => calls++);
		manager.ShowAdData("back", () => calls++);
		manager.ShowAdData("menu", () => calls++);
		Host.RunUntilIdle(5);
		Assert.Equal(3, calls);
	}
}
