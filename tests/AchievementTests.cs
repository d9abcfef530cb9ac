/*
 * Tests for achievements: tracking values, paying coin rewards, and the achievement carousel. A
 * lost game completes a tier whose reward reaches the wallet, and the carousel's Completed and
 * Incomplete filters split the cards between them. Each target type changes its value in its own
 * way, and each tier pays only once, even across suspension, a new game and a restart. Every test
 * starts from Play.NewGame with the tutorial marked as played, and reads the wallet through
 * UserManager.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using T = AchievementManager.TargetType;

public class AchievementTests
{
	/// <summary>
	/// Titles are split over two lines on the cards, so the break is turned back into a space
	/// before comparing.
	/// </summary>
	static string[] Titles()
	{
		return Swipes.Cards<AchievementCarouselItem>().Select(c => c.Title.text.Replace("\n", " ")).ToArray();
	}

	[Fact]
	public void AGamePlayedCompletesATierThatPaysAndTheCarouselFiltersShowTheRightCards()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		Swipes.LoseAGame();
		// The 50 is a tier reward already paid. The game's own score coins arrive only once the
		// end screen is left, as the check after the tap shows.
		Assert.Equal(50, UserManager.GetCoins());
		Play.Tap("Achievements");
		Play.InScene("AchievementCarousel");
		Assert.Equal(50 + UserManager.LastScore, UserManager.GetCoins());
		string[] all = Titles();
		Assert.Equal(new[] { "First Swipe", "Regular", "Fast Learner" }, all.Take(3));
		Assert.DoesNotContain("Addicted", all);
		// A completed card reads "COMPLETE " with a trailing space, and the next card shows
		// progress, 1 of 10 after one game.
		Assert.Equal("COMPLETE ", Swipes.Cards<AchievementCarouselItem>()[0].Text.text);
		Assert.Equal("1 / 10", Swipes.Cards<AchievementCarouselItem>()[1].Text.text);

		Play.Tap("Completed");
		Play.InScene("AchievementCarousel");
		Assert.Equal(new[] { "First Swipe" }, Titles());
		Play.Tap("Incomplete");
		Play.InScene("AchievementCarousel");
		// The only completed card is the first one, so the incomplete filter shows every other
		// card, in the same order.
		Assert.Equal(all.Skip(1), Titles());
	}

	// A press on an empty carousel (the completed-only filter with nothing completed, as the soak's
	// press does) does nothing; a card title splits at its middle space, a double space included.
	[Fact]
	public void AnEmptyCarouselIgnoresAPressAndTitlesSplitAtTheMiddleSpace()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		Play.Tap("Achievements");
		Play.InScene("AchievementCarousel");
		// SplitLine is private, so it is reached by reflection on the first card.
		MethodInfo split = typeof(CarouselItem).GetMethod("SplitLine", BindingFlags.NonPublic | BindingFlags.Instance);
		// The double space still gives a single line break, with no empty half.
		Assert.Equal("Swipe\nPro", split.Invoke(Swipes.Cards<CarouselItem>()[0], new object[] { "Swipe  Pro", 10 }));
		Play.Tap("Completed");
		Play.InScene("AchievementCarousel");
		Assert.Empty(Titles());
		// A press on the empty list must not throw, and two frames later the localised "none"
		// label is on screen.
		ScreenManager.GetInstance().GetScreen().HandlePress(0);
		Play.Frames(2);
		Assert.NotNull(Play.Find("Label", "TXT_ACHIEVEMENTS_NONE".L()));
	}

	// Increment adds, Overwrite sets, IfLarger keeps the larger; a tier pays once, even when the value
	// drops and rises again or after a restart; nothing counts while suspended; NewGame clears *_GAME.
	[Fact]
	public void TrackedValuesFollowTheirTargetTypeAndEachTierPaysOnce()
	{
		string dir = Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		AchievementManager a = AchievementManager.GetInstance();
		a.Track("GAMES_PLAYED", 1, T.Increment);
		a.Track("GAMES_PLAYED", 9, T.Increment);
		Assert.Equal(10, a.Get("GAMES_PLAYED"));
		// Ten games of increments cross tiers worth 150 more, on top of the earlier 50.
		Assert.Equal(50 + 150, UserManager.GetCoins());

		a.Track("SCORE_CURRENT", 60, T.Overwrite);
		a.Track("SCORE_CURRENT", 10, T.Overwrite);
		Assert.Equal(10, a.Get("SCORE_CURRENT"));
		a.Track("SCORE_CURRENT", 60, T.Overwrite);
		a.Track("SCORE_HIGH", 120, T.IfLarger);
		a.Track("SCORE_HIGH", 50, T.IfLarger);
		Assert.Equal(120, a.Get("SCORE_HIGH"));
		// The score tiers add 300 together. Letting SCORE_CURRENT fall to 10 and rise to 60 again
		// adds nothing.
		Assert.Equal(200 + 100 + 200, UserManager.GetCoins());

		a.SuspendAchievements(true);
		a.Track("RATE", 1, T.Increment);
		a.SuspendAchievements(false);
		// The increment made while suspended is dropped, not queued.
		Assert.Equal(0, a.Get("RATE"));
		a.Track("LOSE_LIFE_GAME", 2, T.Increment);
		a.Track("LOSE_LIFE", 2, T.Increment);
		// NewGame resets only the keys ending in _GAME.
		a.NewGame();
		Assert.Equal(0, a.Get("LOSE_LIFE_GAME"));
		Assert.Equal(2, a.Get("LOSE_LIFE"));
		Assert.Equal(500, UserManager.GetCoins());

		// Restarting on the same data directory shows that paid tiers are remembered, so reaching
		// 60 again still pays nothing.
		Play.Restart(dir);
		Play.InScene("MainScreen");
		AchievementManager.GetInstance().Track("SCORE_CURRENT", 10, T.Overwrite);
		AchievementManager.GetInstance().Track("SCORE_CURRENT", 60, T.Overwrite);
		Assert.Equal(500, UserManager.GetCoins());
	}
}
