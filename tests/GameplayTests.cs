using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests
{
	// The main circle of the game on screen.
	public static CircleLogic MainCircle()
	{
		return Object.FindObjectOfType<MainLogic>().MainCircle.GetComponent<CircleLogic>();
	}

	static bool Flipped()
	{
		return Object.FindObjectOfType<MainLogic>().GetFlipped();
	}

	// A falling circle in the spawn column (left, or right when flipped), well on screen, of the
	// main colour or not.
	public static CircleLogic Falling(bool mainColour)
	{
		float column = Flipped() ? 1.5f : -1.5f;
		return Host.Objects().Select(g => g.GetComponent<CircleLogic>()).FirstOrDefault(c => c != null && c.gameObject.activeInHierarchy
			&& Mathf.Abs(c.transform.position.x - column) < 0.01f && c.transform.position.y > -4 && c.transform.position.y < 3
			&& c.SameColor(MainCircle()) == mainColour);
	}

	// Grabs the circle and swipes it toward the main circle.
	public static void Swipe(CircleLogic circle)
	{
		Vector2 at = Host.WorldToGui(circle.transform.position);
		Host.Swipe(at.x, at.y, Flipped() ? -150 : 150, 0);
	}

	// Waits for a falling circle of the main colour or another and swipes it.
	public static void SwipeNext(bool mainColour)
	{
		CircleLogic circle = null;
		Play.Until(() => (circle = Falling(mainColour)) != null, 900);
		Swipe(circle);
	}

	static int Score()
	{
		return Object.FindObjectOfType<MainLogic>().GetScore();
	}

	// Plays until a wrong colour with no life opens the game-over popup, its price in coins.
	static void Die()
	{
		SwipeNext(false);
		Play.Until(() => PopupManager.IsShowing(), 900);
		Play.Frames(1);
		Assert.NotNull(Play.Find("Label", "Game over"));
		Assert.NotNull(Play.Find("Label", ConstantManager.COINS_SAVEME.ToString()));
	}

	// The achievements for a first save-me or purchase are paid already, so only the game's own
	// charges change the coins.
	static void StartJustPlay(int coins)
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1), ("COINS", coins), ("ACH_DONE_SAVE_ME_1", 1), ("ACH_DONE_PW_BOUGHT_1", 1), ("ACH_DONE_PW_SLOWDOWN_BOUGHT_1", 1));
		Play.InScene("MainScreen");
		Play.Tap("Just play");
		Play.InScene("InfiniteLevel");
	}

	[Fact]
	public void MainColourScoresWrongColourDiesSaveMePaysAndNoEnds()
	{
		StartJustPlay(1000);
		SwipeNext(true);
		Play.Until(() => Score() == 1, 60);

		Die();
		Play.Tap(ConstantManager.COINS_SAVEME.ToString());
		Play.Frames(2);
		Assert.False(PopupManager.IsShowing());
		Assert.Equal(1000 - ConstantManager.COINS_SAVEME, UserManager.GetCoins());
		SwipeNext(true);
		Play.Until(() => Score() == 2, 60);

		Die();
		Play.Tap("No");
		Play.InScene("EndGameScreen");
		Assert.Equal(2, UserManager.LastScore);
	}

	// Without the coins, save-me charges nothing and offers the store; its No ends the run.
	[Fact]
	public void SaveMeWithoutCoinsOffersTheStoreAndChargesNothing()
	{
		StartJustPlay(ConstantManager.COINS_SAVEME - 1);
		SwipeNext(true);
		Die();
		Play.Tap(ConstantManager.COINS_SAVEME.ToString());
		Play.Frames(1);
		Assert.NotNull(Play.Find("Label", "Not enough coins"));
		Assert.Equal(ConstantManager.COINS_SAVEME - 1, UserManager.GetCoins());
		Play.Tap("No");
		Play.InScene("EndGameScreen");
	}

	// Taps the centre of a button drawn last frame by a T, the n-th of them.
	public static void Tap<T>(int n = 0)
	{
		Host.GuiCall call = Host.Drawn.FindAll(c => c.Kind == "Button" && c.Owner is T)[n];
		Host.Tap(call.Rect.x + call.Rect.width / 2, call.Rect.y + call.Rect.height / 2);
	}

	// The slow tool costs 100 and starts its powerup; the magnet (200) is then too dear, so the top
	// bar flashes "not enough coins". The pause button stops the game; Resume goes on, Main menu leaves.
	[Fact]
	public void ToolsBuyTheirPowerupOrFlashAndPauseResumesOrLeaves()
	{
		StartJustPlay(150);
		SwipeNext(true);
		Play.Frames(60);
		Tap<ToolOverlay>(0);
		Play.Frames(20);
		Assert.Equal(50, UserManager.GetCoins());
		Assert.Contains("Slow down!", Program.Show());
		Tap<ToolOverlay>(2);
		Play.Until(() => Play.Find("Label", "Not enough coins") != null, 90);
		Assert.Equal(50, UserManager.GetCoins());
		Assert.False(PowerupManager.GetInstance().GetPowerups()[(int)PowerupManager.PowerupType.Magnet].IsVisible());

		Tap<PurchaseOverlay>(0);   // the pause button
		CircleLogic circle = Falling(true) ?? Falling(false);
		float y = circle.transform.position.y;
		Play.Frames(30);
		Assert.Equal(y, circle.transform.position.y);
		Play.Tap("Resume");
		Play.Frames(30);
		Assert.NotEqual(y, circle.transform.position.y);
		Host.Key(KeyCode.Escape);
		Play.Frames(1);
		Play.Tap("Main menu");
		Play.InScene("MainScreen");
	}
}
