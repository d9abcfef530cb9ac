using System;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	static bool Drawn<T>(string text)
	{
		return Host.Drawn.Exists(c => c.Kind == "Button" && c.Owner is T && (text == null || c.Text == text));
	}

	// Swipes circles of the main colour until the condition holds.
	static void SwipeUntil(Func<bool> condition)
	{
		for (int i = 0; i < 150 && !condition(); i++)
		{
			CircleLogic circle = GameplayTests.Falling(true);
			if (circle != null) GameplayTests.Swipe(circle);
			Play.Frames(10);
		}
		Assert.True(condition(), Program.Show());
	}

	// The steps: swipes, then the coin button pays the tutorial reward, then the slow tool, then
	// swipes to the end popup, which saves PLAYED_TUTORIAL before the tutorial is left.
	[Fact]
	public void SwipesAdvanceTheStepsToTheEndPopupAndSaveIt()
	{
		Play.NewGame();
		Play.InScene("TutorialScreen");
		SwipeUntil(() => Drawn<PurchaseOverlay>("0"));
		GameplayTests.Tap<PurchaseOverlay>(1);   // the coin button
		Play.Frames(1);
		Play.Tap("Accept");
		Assert.Equal(ConstantManager.TUTORIAL_COIN_REWARD, UserManager.GetCoins());
		Play.Until(() => Drawn<ToolOverlay>(null), 300);
		Play.Frames(60);   // it slides in
		GameplayTests.Tap<ToolOverlay>();
		Assert.Equal(0, PlayerPrefs.GetInt("PLAYED_TUTORIAL", 0));
		SwipeUntil(() => Play.Find("Label", "Congratulations") != null);
		Assert.Equal(1, PlayerPrefs.GetInt("PLAYED_TUTORIAL", 0));
		Play.Tap("OK");
		Play.InScene("MainScreen");
	}
}
