/*
 * Tests for the end screen. It counts the game's score into the wallet and adds it to TOTAL_SCORE,
 * and it shows a taunt taken from the taunts resource. If the count is cut short by leaving or
 * sharing, the rest is paid at once, and only once.
 */
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class EndGameTests
{
	[Fact]
	public void TheCountedCoinsReachTheWalletAndATauntIsShown()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		Swipes.LoseAGame(3);
		int coins = UserManager.GetCoins(), score = UserManager.LastScore;
		Assert.True(score >= 3);
		Play.Until(() => Program.Show().Contains("text \"Score" + score + "\""));
		Assert.Equal(coins + score, UserManager.GetCoins());
		Assert.Equal(score, PlayerPrefs.GetInt("TOTAL_SCORE", 0));   // the first game's score is the running average

		// The plain taunts are the ones without a type attribute, with "|" marking a line break.
		string[] taunts = XDocument.Parse(((TextAsset)Resources.Load("taunts")).text).Root.Elements()
			.Where(e => e.Attribute("type") == null).Select(e => e.Value.Replace("|", "\n")).ToArray();
		GUIText taunt = Object.FindObjectOfType<EndGameScreen>().TauntText;
		Assert.Contains(taunt.text, taunts);
		Assert.True(taunt.enabled);
	}

	// Leaving the screen, or sharing, before the coins are counted pays them at once, and only once.
	[Theory]
	[InlineData("Try again", "InfiniteLevel", 0)]
	[InlineData("Share", "EndGameScreen", 100)]
	public void UncountedCoinsArePaidOnceWhenTheCountIsCutShort(string button, string scene, int achievement)
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		Swipes.LoseAGame(3);
		int coins = UserManager.GetCoins(), score = UserManager.LastScore;
		// 45 frames into the end screen, before the count has finished.
		Play.Frames(45);
		Play.Tap(button);
		Play.InScene(scene);
		// Share keeps the end screen and pays its 100 achievement. Try again starts a new run and
		// pays no achievement.
		Assert.Equal(coins + score + achievement, UserManager.GetCoins());
		Play.Frames(200);
		Assert.Equal(coins + score + achievement, UserManager.GetCoins());
	}
}
