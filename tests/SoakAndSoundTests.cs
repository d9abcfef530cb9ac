using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoakAndSoundTests
{
	// The shipped soak script (what ConstantManager.Soak starts) walks Extras, Get coins, Change
	// theme, back home, then a game whose first swipe starts it, and back to the menu.
	[Fact]
	public void TheSoakScriptDrivesTheMenusAndAGame()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		SoakManager.GetInstance().Run();
		List<string> scenes = new List<string> { Host.Scene };
		int score = 0;
		Play.Until(() => {
			if (Host.Scene != scenes.Last()) scenes.Add(Host.Scene);
			if (Host.Scene == "InfiniteLevel") score = Mathf.Max(score, Object.FindObjectOfType<MainLogic>().GetScore());
			return scenes.Count == 9;
		}, 3000);
		Assert.Equal(new[] { "MainScreen", "PurchaseScreen", "CoinCarousel", "PurchaseScreen", "ThemeCarousel", "PurchaseScreen",
			"MainScreen", "InfiniteLevel", "MainScreen" }, scenes);
		Assert.Equal(1, score);
		Assert.NotNull(Play.Find("Label", "SOAKING - [Matches : 1]"));
	}

	static bool Playing(SoundManager.SoundType type)
	{
		SoundManager sounds = SoundManager.GetInstance();
		return Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip == sounds.Clips[(int)type]);
	}

	// A circle that lands plays the collision clip, and nothing when the sound is muted.
	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void ALandingPlaysItsClipUnlessMuted(int muted)
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1), ("MUTED", muted));
		Play.InScene("MainScreen");
		Play.Tap("Just play");
		Play.InScene("InfiniteLevel");
		Assert.False(Playing(SoundManager.SoundType.COLLISION));
		GameplayTests.SwipeNext(true);
		Play.Until(() => Object.FindObjectOfType<MainLogic>().GetScore() == 1, 60);
		Assert.Equal(muted == 0, Playing(SoundManager.SoundType.COLLISION));
	}
}
