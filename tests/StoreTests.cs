/*
 * Tests for the coin store. They check the list of offers and that a video pays VIDEO_AD_REWARD at
 * once. A coin pack credits nothing unless SmartIAP.PayNextPurchase has been called first; once
 * paid, it credits its coins once and publishes the new total to the game server. The store opened
 * during a run hides Endless and returns to the run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests
{
	static string[] Titles()
	{
		return Swipes.Cards<CoinCarouselItem>().Select(c => c.Title.text.Trim()).ToArray();
	}

	static void OpenStore()
	{
		Play.InScene("MainScreen");
		Play.Tap("Extras");
		Play.InScene("PurchaseScreen");
		Play.Tap("Get coins");
		Play.InScene("CoinCarousel");
	}

	[Fact]
	public void TheStoreListsItsOffersAVideoPaysAndACoinPackAnswersUnpaid()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1), ("COINS", 100));
		OpenStore();
		Assert.Equal(new[] { "Facebook coins", "Watch a video", "Coin Pack A", "Coin Pack B", "Coin Pack C", "Coin Pack D", "Endless" }, Titles());
		// Card 1 is the video, which pays right away.
		Swipes.TapCard(1);
		Play.Frames(2);
		Assert.Equal(100 + ConstantManager.VIDEO_AD_REWARD, UserManager.GetCoins());
		// Card 3 is Coin Pack B. Without PayNextPurchase the purchase is logged as not paid and
		// adds no coins.
		Swipes.TapCard(3);
		Play.Frames(30);
		Assert.Contains("purchase swipeycircle.coinpackb: not paid", Host.Log);
		Assert.Equal(100 + ConstantManager.VIDEO_AD_REWARD, UserManager.GetCoins());
	}

	[Fact]
	public void APaidCoinPackCreditsItsCoinsOnceAndPublishesThem()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1), ("COINS", 100));
		OpenStore();
		SmartIAP.PayNextPurchase();
		Swipes.TapCard(3);
		Play.Frames(30);
		// Pack B adds 10000 to the 100 seeded coins.
		Assert.Equal(10100, UserManager.GetCoins());
		string id = WWW.EscapeURL(PlayerPrefs.GetString("UNIQUE_ID"));
		// The server keeps the wallet under the escaped UNIQUE_ID.
		Assert.Equal("10100", GameServer.Handle(ConstantManager.COINS_REQUEST_PATH + "?id=" + id).Trim());
	}

	// The store opened from the save-me popup of a run hides Endless, and its Back returns to the run.
	[Fact]
	public void DuringARunTheStoreHidesEndlessAndBackReturnsToTheRun()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		Play.Tap("Just play");
		Play.InScene("InfiniteLevel");
		Assert.True(Swipes.Circle(true));
		for (int i = 0; i < 20 && !PopupManager.IsShowing(); i++) Swipes.Circle(false, 120);
		Play.Until(() => PopupManager.IsShowing());
		Play.Tap(ConstantManager.COINS_SAVEME.ToString());
		Play.Frames(2);
		Play.Tap("Get coins");
		Play.InScene("CoinCarousel");
		Assert.DoesNotContain("Endless", Titles());
		Assert.Contains("Watch a video", Titles());
		// Escape works as Back and returns to the run, not to the menus.
		Host.Key(KeyCode.Escape);
		Play.InScene("InfiniteLevel");
	}
}
