/*
 * Tests for the challenge carousel and challenge runs. A locked challenge is bought once for the
 * price on its card and stays unlocked after a restart. Running out of time loses with no reward.
 * Reaching the target pays the reward on the end screen, and a repeat win pays a smaller amount.
 * An unaffordable unlock only offers the store. The CHALLENGE_COMPLETED_ prefs that the tests seed
 * decide which challenges count as done.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
	/// <summary>
	/// A card's button text is its price while locked, "Play" once bought, and "Replay" once
	/// completed.
	/// </summary>
	static string Card(int index)
	{
		return Swipes.Cards<ChallengeCarouselItem>()[index].Text.text;
	}

	[Fact]
	public void ALockedChallengeUnlocksForItsPriceStaysBoughtAndRunningOutOfTimeLoses()
	{
		// With first_steps completed, the second card is the next challenge, locked at 500.
		string dir = Play.NewGame(("PLAYED_TUTORIAL", 1), ("COINS", 5000), ("CHALLENGE_COMPLETED_first_steps", 1));
		Play.InScene("MainScreen");
		Play.Tap("Challenge");
		Play.InScene("ChallengeCarousel");
		Assert.Equal(new[] { "1", "2", "3", "4" }, Swipes.Cards<ChallengeCarouselItem>().Select(c => c.Index.text));
		Assert.Equal("500", Card(1));
		Swipes.TapCard(1);
		// Tapping the price in the confirmation both charges and starts the challenge.
		Play.Tap("500");
		Play.InScene("InfiniteLevel");
		Assert.Equal(4500, UserManager.GetCoins());

		Play.Restart(dir);
		Play.InScene("MainScreen");
		Play.Tap("Challenge");
		Play.InScene("ChallengeCarousel");
		Assert.Equal("Play", Card(1));
		Assert.Equal("1000", Card(2));
		Swipes.TapCard(1);
		Play.InScene("InfiniteLevel");
		// Playing an already bought challenge charges nothing, so the wallet stays at 4500.
		Assert.Equal(4500, UserManager.GetCoins());
		// Waits up to 2760 frames, long enough for the challenge's timer to run out and the
		// failure popup to show.
		Play.Until(() => PopupManager.IsShowing(), 45 * 60 + 60);
		Assert.NotNull(Play.Find("Label", "Challenge failed"));
		Play.Tap("OK");
		Play.InScene("EndGameScreen");
		Play.Frames(200);
		Assert.Contains("text \"Challenge failed\"", Program.Show());
		Assert.Equal(4500, UserManager.GetCoins());
		// A lost challenge is not marked completed.
		Assert.Equal(0, PlayerPrefs.GetInt("CHALLENGE_COMPLETED_against_the_clock", 0));
		if (PopupManager.IsShowing()) Play.Tap("No");   // a promotion
		Play.Frames(1);
		Play.Tap("Share");   // a shared loss still shows as lost
		Play.Frames(60);
		Assert.Contains("text \"Challenge failed\"", Program.Show());
	}

	[Fact]
	public void ReachingTheTargetWinsPaysTheRewardOnTheEndScreenAndMarksItCompleted()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1), ("COINS", 5000));
		Play.InScene("MainScreen");
		Play.Tap("Challenge");
		// With no challenge completed, Challenge starts the first one directly, without opening
		// the carousel.
		Play.InScene("InfiniteLevel");
		Swipes.UntilPopup();
		Assert.NotNull(Play.Find("Label", "Challenge complete!"));
		Assert.NotNull(Play.Find("Label", "200"));
		Assert.Equal(1, PlayerPrefs.GetInt("CHALLENGE_COMPLETED_first_steps", 0));
		// The 200 reward is not paid while the popup shows. It arrives during the end screen,
		// giving 5200.
		Assert.Equal(5000, UserManager.GetCoins());
		Play.Tap("OK");
		Play.InScene("EndGameScreen");
		Play.Until(() => UserManager.GetCoins() == 5200 && Program.Show().Contains("text \"Challenge complete!\""));

		// A repeat win pays the smaller completed reward.
		Play.Tap("Next level");
		Play.InScene("ChallengeCarousel");
		Assert.Equal("Replay", Card(0));
		Swipes.TapCard(0);
		Play.InScene("InfiniteLevel");
		Swipes.UntilPopup();
		Assert.NotNull(Play.Find("Label", "40"));
		Play.Tap("OK");
		Play.InScene("EndGameScreen");
		Play.Until(() => UserManager.GetCoins() == 5240);
		// The extra frames check that the repeat reward of 40 is paid only once.
		Play.Frames(60);
		Assert.Equal(5240, UserManager.GetCoins());
	}

	[Fact]
	public void UnlockingWithoutEnoughCoinsOffersTheStoreAndNeverCharges()
	{
		// Only 300 coins against a price of 500.
		string dir = Play.NewGame(("PLAYED_TUTORIAL", 1), ("COINS", 300), ("CHALLENGE_COMPLETED_first_steps", 1));
		Play.InScene("MainScreen");
		Play.Tap("Challenge");
		Play.InScene("ChallengeCarousel");
		Swipes.TapCard(1);
		Play.Tap("500");
		Play.Frames(2);
		Assert.NotNull(Play.Find("Label", "Not enough coins"));
		Play.Tap("Get coins");
		Play.InScene("CoinCarousel");
		Assert.Equal(300, UserManager.GetCoins());
		Play.Restart(dir);
		Play.InScene("MainScreen");
		Play.Tap("Challenge");
		Play.InScene("ChallengeCarousel");
		// After a restart the challenge is still locked at its price, so nothing was bought.
		Assert.Equal("500", Card(1));
	}
}
