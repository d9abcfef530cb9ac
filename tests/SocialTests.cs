using System.Linq;
using UnityEngine;
using Xunit;

public class SocialTests
{
	[Fact]
	public void ACoinsPushShowsItsPopupOnTheMainMenuAndAcceptCreditsTheCoins()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1), ("COINS", 100));
		Play.InScene("MainScreen");
		Program.Run("push {\"message\":\"A gift for you\",\"type\":\"Coins\",\"value\":\"500\",\"title\":\"Present\"}");
		Play.Frames(2);
		Assert.NotNull(Play.Find("Label", "Present"));
		Assert.NotNull(Play.Find("Label", "A gift for you"));
		Assert.NotNull(Play.Find("Label", "500"));
		Assert.Equal(100, UserManager.GetCoins());
		Play.Tap("Accept");
		Play.Frames(2);
		Assert.Equal(600, UserManager.GetCoins());
		Assert.False(PopupManager.IsShowing());

		// An Info push with only a right image shows it alone, not beside an earlier push's left image.
		Program.Run("push {\"type\":\"Info\",\"title\":\"Two\",\"imgleft\":\"LIK\",\"imgright\":\"RAT\"}");
		Play.Frames(2);
		Assert.NotNull(Play.Find("Texture", "LIK"));
		Play.Tap("Go there");
		Program.Run("push {\"type\":\"Info\",\"title\":\"One\",\"imgright\":\"SHAR\"}");
		Play.Frames(2);
		Assert.NotNull(Play.Find("Texture", "SHAR"));
		Assert.Null(Play.Find("Texture", "LIK"));
	}

	// A push that comes on another screen waits for the main menu; an Info push leads to its
	// destination and pays nothing.
	[Fact]
	public void APushWaitsForTheMainMenuAndAnInfoPushLeadsToItsDestination()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1), ("COINS", 100));
		Play.InScene("MainScreen");
		Play.Tap("Extras");
		Play.InScene("PurchaseScreen");
		Program.Run("push {\"message\":\"New themes\",\"type\":\"Info\",\"title\":\"News\",\"destination\":\"ThemeCarousel\"}");
		Play.Frames(30);
		Assert.False(PopupManager.IsShowing());
		Host.Key(KeyCode.Escape);
		Play.InScene("MainScreen");
		Assert.NotNull(Play.Find("Label", "New themes"));
		Play.Tap("Go there");
		Play.InScene("ThemeCarousel");
		Assert.Equal(100, UserManager.GetCoins());
	}

	static string[] StoreTitles()
	{
		Play.Tap("Get coins");
		Play.InScene("CoinCarousel");
		return Swipes.Cards<CoinCarouselItem>().Select(c => c.Title.text).ToArray();
	}

	[Fact]
	public void ConnectingToFacebookPaysOnceAndSwapsTheStoresOffers()
	{
		string dir = Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		Play.Tap("Extras");
		Play.InScene("PurchaseScreen");
		string[] titles = StoreTitles();
		Assert.Contains("Facebook coins", titles);
		Assert.DoesNotContain("Invite friends", titles);
		Swipes.TapCard(0);
		Play.Frames(2);
		Assert.Equal(1, AchievementManager.GetInstance().Get("FB_CONNECT"));
		// The connect offer's 3000 coins and the Connected achievement's 100.
		Assert.Equal(3000 + 100, UserManager.GetCoins());
		Host.Key(KeyCode.Escape);
		Play.InScene("PurchaseScreen");
		titles = StoreTitles();
		Assert.DoesNotContain("Facebook coins", titles);
		Assert.Contains("Invite friends", titles);

		// After a restart the toolbar offers the connection again; it pays nothing more.
		Play.Restart(dir);
		Play.InScene("MainScreen");
		Host.GuiCall facebook = Host.Drawn.Find(c => c.Kind == "Button" && c.Rect.x > 350 && c.Rect.y > 700);
		Host.Tap(facebook.Rect.x + facebook.Rect.width / 2, facebook.Rect.y + facebook.Rect.height / 2);
		Play.Frames(2);
		Assert.True(FB.IsLoggedIn);
		Assert.Equal(3100, UserManager.GetCoins());
	}

	// Visits the end screen again (through the achievements and back) until its promotion asks for
	// something: the promotion's button, or null when none came in max visits.
	static string NextPromo(int max)
	{
		for (int i = 0; i < max; i++)
		{
			Play.Frames(90);
			Play.Tap("Achievements");
			Play.Until(() => Host.Scene == "AchievementCarousel", 1000);
			Host.Key(KeyCode.Escape);
			Play.Until(() => Host.Scene == "EndGameScreen");
			Play.Frames(2);
			if (PopupManager.IsShowing()) return Host.Drawn.Last(c => c.Kind == "Button" && c.Owner is PopupManager).Text;
		}
		return null;
	}

	// Connected, invited, signed in and with a theme bought, the end screen can only promote rating
	// and sharing; once both are done it promotes nothing.
	[Fact]
	public void RatingAndSharingAreTrackedSoTheEndScreenStopsOfferingThem()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1), ("ACH_FB_CONNECT", 1), ("ACH_FB_INVITE", 1), ("ACH_G+_CONNECT", 1), ("ACH_THEME_BOUGHT", 1));
		Play.InScene("MainScreen");
		Swipes.LoseAGame(1, true);
		while (AchievementManager.GetInstance().Get("RATE") == 0 || AchievementManager.GetInstance().Get("SHARE") == 0)
		{
			string promo = PopupManager.IsShowing() ? Host.Drawn.Last(c => c.Kind == "Button" && c.Owner is PopupManager).Text : NextPromo(200);
			Assert.Contains(promo, new[] { "Rate", "Share" });
			int coins = UserManager.GetCoins();
			Play.Tap(promo);
			Play.Frames(2);
			Assert.Equal(coins + 100, UserManager.GetCoins());
		}
		Assert.Contains(Host.Log, l => l.StartsWith("OpenURL "));
		Assert.Contains(Host.Log, l => l.StartsWith("FB feed: "));
		Assert.Null(NextPromo(40));
	}
}
