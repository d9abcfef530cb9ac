/*
 * Tests for the theme carousel. A theme is bought for its price, applies its colours to
 * ConstantManager.COLORS, and stays applied after a restart. A theme is charged only when it is
 * affordable and the game is online. An already bought theme applies for free.
 */
using UnityEngine;
using Xunit;

public class ThemeTests
{
	static void OpenThemes()
	{
		Play.InScene("MainScreen");
		Play.Tap("Extras");
		Play.InScene("PurchaseScreen");
		Play.Tap("Change theme");
		Play.InScene("ThemeCarousel");
	}

	[Fact]
	public void BuyingAThemeChargesItAppliesItsColoursAndSurvivesARestart()
	{
		string dir = Play.NewGame(("PLAYED_TUTORIAL", 1), ("COINS", 5000));
		OpenThemes();
		// The default theme's first colour, before anything is bought.
		Assert.Equal(Util.FromHex("1C7AD4"), ConstantManager.COLORS[0]);
		Assert.Equal("1000", Swipes.Cards<ThemeCarouselItem>()[1].Text.text);
		Swipes.TapCard(1);
		Play.Tap("Yes");
		Play.InScene("ThemeCarousel");
		// 1000 charged; the achievements for buying and for changing a theme pay 200 and 50.
		Assert.Equal(5000 - 1000 + 200 + 50, UserManager.GetCoins());
		Assert.Equal("ocean", ThemeManager.GetInstance().Id);
		Assert.Equal(Util.FromHex("05668D"), ConstantManager.COLORS[0]);

		Play.Restart(dir);
		OpenThemes();
		Assert.Equal(Util.FromHex("05668D"), ConstantManager.COLORS[0]);
		// After the restart the bought theme's card reads "APPLIED" and the wallet is unchanged at
		// 4250.
		Assert.Equal("APPLIED", Swipes.Cards<ThemeCarouselItem>()[1].Text.text);
		Assert.Equal(4250, UserManager.GetCoins());
	}

	// A theme is charged only when it is affordable and the game is online; a bought one applies free.
	[Theory]
	[InlineData(500, 0, true, "classic", 500)]
	[InlineData(5000, 0, false, "classic", 5000)]
	[InlineData(5000, 1, true, "neon", 5000 + 50)]
	public void OnlyAnAffordableThemeIsChargedAndABoughtOneAppliesFree(int coins, int bought, bool online, string applied, int coinsAfter)
	{
		// Each row sets coins, whether neon is owned, and whether the game is online; the last two
		// numbers are the expected theme and wallet. Only an owned neon changes the theme, paying
		// 50 for the change.
		Play.NewGame(("PLAYED_TUTORIAL", 1), ("COINS", coins), ("THEME_neon", bought));
		OpenThemes();
		Host.SetOnline(online);
		Swipes.TapCard(2);
		Play.Frames(5);
		// In none of the cases does a "Yes" confirmation show.
		Assert.Null(Play.Find("Button", "Yes"));
		Play.Frames(60);
		Assert.Equal(applied, ThemeManager.GetInstance().Id);
		Assert.Equal(coinsAfter, UserManager.GetCoins());
	}
}
