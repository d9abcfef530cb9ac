using UnityEngine;
using Xunit;

public class MenuTests
{
	// Every main-menu button opens its screen and back (escape) comes home again; in a game escape
	// pauses, and the pause popup's first button leaves. Then back walks a deeper stack down to the
	// quit screen, whose Leave quits.
	[Fact]
	public void EachButtonOpensItsScreenAndBackWalksTheStackToQuit()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		foreach ((string button, string scene, string leave) in new[] {
			("Online", "OnlineScreen", null), ("Extras", "PurchaseScreen", null), ("Scores", "LeaderboardScreen", null),
			("Achievements", "AchievementCarousel", null), ("Just play", "InfiniteLevel", "Main menu"), ("Challenge", "InfiniteLevel", "Challenges") })
		{
			Play.Tap(button);
			Play.InScene(scene);
			if (button == "Challenge") Assert.Equal("first_steps", MainLogic.ChallengeData.Id);
			Host.Key(KeyCode.Escape);
			if (leave != null)
			{
				Assert.True(PopupManager.IsShowing());
				Play.Tap(leave);
				if (button == "Challenge")
				{
					Play.InScene("ChallengeCarousel");
					Host.Key(KeyCode.Escape);
				}
			}
			Play.InScene("MainScreen");
		}

		Play.Tap("Extras");
		Play.InScene("PurchaseScreen");
		Play.Tap("Get coins");
		Play.InScene("CoinCarousel");
		Host.Key(KeyCode.Escape);
		Play.InScene("PurchaseScreen");
		Host.Key(KeyCode.Escape);
		Play.InScene("MainScreen");
		Host.Key(KeyCode.Escape);
		Play.InScene("QuitScreen");
		Assert.False(Host.Quit);
		Play.Tap("Leave");
		Play.Until(() => Host.Quit, 120);
	}
}
