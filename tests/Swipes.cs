// Test helpers for play and carousels: swipe falling circles onto the main circle, and centre and tap
// carousel cards, as a player does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public static class Swipes
{
	// Swipes down (always accepted) a falling circle of the main colour, or of another colour; false
	// when none came within max frames or a popup opened.
	public static bool Circle(bool matching, int max = 600)
	{
		for (int i = 0; i < max; i++)
		{
			MainLogic logic = Object.FindObjectOfType<MainLogic>();
			if (logic == null || PopupManager.IsShowing()) return false;
			CircleLogic main = logic.MainCircle.GetComponent<CircleLogic>();
			Vector3 at = logic.MainCircle.transform.position;
			List<GameObject> circles = Host.Objects().Where(g => g.activeInHierarchy && g != logic.MainCircle && g.GetComponent<CircleLogic>() != null).ToList();
			// While a colour change grows over the main circle, the main colour may change mid-swipe.
			bool changing = circles.Any(g => Mathf.Abs(g.transform.position.x - at.x) < 0.05f && Mathf.Abs(g.transform.position.y - at.y) < 0.05f);
			GameObject circle = changing ? null : circles.FirstOrDefault(g => Mathf.Abs(g.transform.position.x + Mathf.Sign(at.x) * 1.5f) < 0.05f
				&& g.transform.position.y > -2.5f && g.transform.position.y < 4f && g.GetComponent<CircleLogic>().SameColor(main) == matching);
			if (circle == null)
			{
				Host.Frame();
				continue;
			}
			Vector2 gui = Host.WorldToGui(circle.transform.position);
			Host.Swipe(gui.x, gui.y, 0, 150);
			return true;
		}
		return false;
	}

	// Swipes circles of the main colour until a popup opens (a challenge won); at most about 3000 frames.
	public static void UntilPopup()
	{
		for (int i = 0; i < 50 && !PopupManager.IsShowing(); i++) Circle(true, 60);
	}

	// Just play from the main menu: circles of the main colour, then wrong colours until the game-over
	// popup, then NO to the end screen; a promotional popup there is closed unless keepPromo.
	public static void LoseAGame(int matching = 1, bool keepPromo = false)
	{
		Play.Tap("Just play");
		Play.InScene("InfiniteLevel");
		for (int i = 0; i < matching; i++) Assert.True(Circle(true));
		for (int i = 0; i < 20 && !PopupManager.IsShowing(); i++) Circle(false, 120);
		Play.Until(() => PopupManager.IsShowing());
		Play.Tap("No");
		Play.Until(() => Host.Scene == "EndGameScreen");
		Host.Frame(2);
		if (PopupManager.IsShowing() && !keepPromo) Play.Tap("No");
	}

	// The carousel's cards, in the order they were added.
	public static List<T> Cards<T>() where T : CarouselItem
	{
		return Host.Objects().Select(g => g.GetComponent<T>()).Where(c => c != null).ToList();
	}

	// Swipes the carousel until the card at index is centred, then taps its button.
	public static void TapCard(int index)
	{
		List<CarouselItem> cards = Cards<CarouselItem>();
		for (int i = 0; i < 10 && !cards[index].Selected; i++)
		{
			bool left = cards.FindIndex(c => c.Selected) < index;
			Host.Swipe(240, 650, left ? -150 : 150, 0);
			Host.Frame(12);
		}
		Play.Until(() => cards[index].Selected && Mathf.Abs(cards[index].transform.position.x) < 0.01f && cards[index].transform.localScale.x > 0.99f);
		Vector2 at = Host.WorldToGui(cards[index].Button.transform.position);
		Host.Tap(at.x, at.y);
	}
}
