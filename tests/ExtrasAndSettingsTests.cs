/*
 * Tests for the Extras screen and the settings screen. Funny texts unlock for
 * ConstantManager.ALLTEXTS_PRICE only when it is affordable, stay unlocked after a restart, and
 * swiping moves through the taunts. Mute and colour-blind mode toggle and persist, and the
 * settings screen opens the tutorial. Screens are reached by tapping through the scenes and
 * checked by the text of named GUIText objects.
 */
using UnityEngine;
using Xunit;

public class ExtrasAndSettingsTests
{
	static void OpenExtras()
	{
		Play.InScene("MainScreen");
		Play.Tap("Extras");
		Play.InScene("PurchaseScreen");
	}

	static string Shown(string name)
	{
		return GameObject.Find(name).GetComponent<GUIText>().text;
	}

	[Fact]
	public void FunnyTextsUnlockForTheirPriceAndSwipingChangesTheTauntAndItsCount()
	{
		// Seven coins more than the price, so exactly 7 are left after buying.
		string dir = Play.NewGame(("PLAYED_TUTORIAL", 1), ("COINS", ConstantManager.ALLTEXTS_PRICE + 7));
		OpenExtras();
		Play.Tap("Unlock funny texts");
		Play.Frames(2);
		Play.Tap(ConstantManager.ALLTEXTS_PRICE.ToString());
		Play.InScene("AllTexts");
		Assert.Equal(7, UserManager.GetCoins());

		string taunt = Shown("TauntText"), count = Shown("CountText");
		// The counter reads "n / 5" for the current taunt.
		Assert.Matches("^[1-5] / 5$", count);
		Host.Swipe(240, 400, -150, 0);
		Play.Frames(5);
		Assert.NotEqual(taunt, Shown("TauntText"));
		// A left swipe advances the counter cyclically, so "2 / 5" becomes "3 / 5" and "5 / 5"
		// becomes "1 / 5" (5 % 5 + 1).
		Assert.Equal(int.Parse(count.Split(' ')[0]) % 5 + 1 + " / 5", Shown("CountText"));
		// A right swipe goes back to the same taunt and count.
		Host.Swipe(240, 400, 150, 0);
		Play.Frames(5);
		Assert.Equal(taunt, Shown("TauntText"));
		Assert.Equal(count, Shown("CountText"));

		Play.Restart(dir);
		OpenExtras();
		// After a restart the button is "Funny texts" and opens the list without charging again.
		Play.Tap("Funny texts");
		Play.InScene("AllTexts");
		Assert.Equal(7, UserManager.GetCoins());
	}

	[Fact]
	public void FunnyTextsStayLockedAndUnchargedWithoutEnoughCoins()
	{
		// One coin short of the price.
		Play.NewGame(("PLAYED_TUTORIAL", 1), ("COINS", ConstantManager.ALLTEXTS_PRICE - 1));
		OpenExtras();
		Play.Tap("Unlock funny texts");
		Play.Frames(2);
		Play.Tap(ConstantManager.ALLTEXTS_PRICE.ToString());
		Play.Frames(2);
		Assert.NotNull(Play.Find("Label", "Not enough coins"));
		// Declining the store offer leaves the player on PurchaseScreen, with nothing charged or
		// unlocked.
		Play.Tap("No");
		Play.Frames(30);
		Assert.Equal("PurchaseScreen", Host.Scene);
		Assert.Equal(ConstantManager.ALLTEXTS_PRICE - 1, UserManager.GetCoins());
		Assert.Equal(0, PlayerPrefs.GetInt("FUNNY_TEXTS", 0));
	}

	// The settings button is the toolbar's bottom-left one.
	static void OpenSettings()
	{
		Play.InScene("MainScreen");
		Host.GuiCall settings = Host.Drawn.Find(c => c.Kind == "Button" && c.Rect.x < 20 && c.Rect.y > 700);
		Host.Tap(settings.Rect.x + settings.Rect.width / 2, settings.Rect.y + settings.Rect.height / 2);
		Play.InScene("SettingsScreen");
	}

	[Fact]
	public void MuteAndColourBlindToggleAndPersistAndTheTutorialButtonOpensTheTutorial()
	{
		string dir = Play.NewGame(("PLAYED_TUTORIAL", 1));
		OpenSettings();
		// The buttons show the current state, so tapping "Sound: on" mutes and tapping
		// "Colour-blind mode: off" turns the mode on.
		Play.Tap("Sound: on");
		Play.Tap("Colour-blind mode: off");
		Assert.True(SoundManager.GetInstance().IsMuted());
		Assert.True(UserManager.ColorblindMode);

		Play.Restart(dir);
		OpenSettings();
		Assert.True(SoundManager.GetInstance().IsMuted());
		Assert.True(UserManager.ColorblindMode);
		Play.Tap("Sound: off");
		Play.Frames(2);
		// The labels have flipped to match the restored and changed state.
		Assert.NotNull(Play.Find("Button", "Sound: on"));
		Assert.NotNull(Play.Find("Button", "Colour-blind mode: on"));
		Assert.False(SoundManager.GetInstance().IsMuted());
		Play.Tap("Tutorial");
		Play.InScene("TutorialScreen");
		// In a game, colour-blind mode shows the arrow on the circles of the main colour.
		Play.Until(() => GameplayTests.Falling(true) != null);
		Assert.True(GameplayTests.Falling(true).Arrow.activeInHierarchy);
	}
}
