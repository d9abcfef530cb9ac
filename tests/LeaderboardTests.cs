/*
 * Tests for the leaderboard screen. A played score is listed for its period and mode, together
 * with the player's own row. Ranks beyond the top five get a gap row before the own row. The
 * offline view shows only the leaderboard sprite. Scores for other players are published straight
 * to the game server, and the rows are checked in the text dump from Program.Show.
 */
using UnityEngine;
using Xunit;

public class LeaderboardTests
{
	[Fact]
	public void APlayedScoreIsListedForItsPeriodAndModeWithTheOwnRow()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		Swipes.LoseAGame(2);
		int score = UserManager.LastScore;
		Assert.True(score > 0);

		Play.Tap("Scores");
		Play.InScene("LeaderboardScreen");
		string show = Program.Show();
		// In the single-player tab the player is rank 1 as "You", and the score column is headed
		// "High score".
		Assert.Contains("text \"1.\" (NumberText)", show);
		Assert.Contains("text \"You\" (NameText)", show);
		Assert.Contains("text \"" + score + "\" (ScoreText)", show);
		Assert.Contains("text \"High score\" (ScoreText)", show);

		TapMode(true);
		Play.InScene("LeaderboardScreen");
		show = Program.Show();
		Assert.Contains("text \"Wins\" (ScoreText)", show);
		// No multiplayer score has been published, so the multiplayer tab lists no rows.
		Assert.DoesNotContain("(NameText)", show);
	}

	[Fact]
	public void RowsBelowTheTopFiveGetAGapBeforeTheOwnRowAndOfflineNone()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		// Six other players with scores 11 to 16 are published for multiplayer mode.
		for (int i = 1; i <= 6; i++)
			GameServer.Handle(ConstantManager.LEADERBOARD_PUBLISH_PATH + "?id=other" + i + "&name=Other" + i + "&score=" + (10 + i) + "&mode=multi");
		PlayerPrefs.SetString("ONLINE_NAME", "Tester");
		PlayerPrefs.SetInt("WINS", 2);
		UserManager.GameState = MainLogic.GameState.MultiPlayer;
		// The own entry is 2 wins as "Tester". It ranks below all six, at 7.
		MultiplayerManager.GetInstance().PublishScore();
		Play.Frames(2);

		Play.Tap("Scores");
		Play.InScene("LeaderboardScreen");
		TapMode(true);
		Play.InScene("LeaderboardScreen");
		string show = Program.Show();
		// Other6 (16) to Other2 (12) fill ranks 1 to 5. Other1 at rank 6 is hidden behind an
		// unnumbered "..." row, and then Tester appears at rank 7.
		foreach (string rank in new[] { "1.", "5.", "7." }) Assert.Contains("text \"" + rank + "\" (NumberText)", show);
		Assert.DoesNotContain("\"6.\"", show);
		Assert.DoesNotContain("\"-1.\"", show);
		Assert.Contains("text \"Other6\" (NameText)", show);
		Assert.Contains("text \"...\" (NameText)", show);
		Assert.Contains("text \"Tester\" (NameText)", show);
		Assert.Contains("text \"2\" (ScoreText)", show);

		Host.SetOnline(false);
		Play.Tap("All time");
		Play.InScene("LeaderboardScreen");
		show = Program.Show();
		Assert.Contains("sprite Leaderboard", show);
		Assert.DoesNotContain("(NameText)", show);
	}

	// Taps the single (false) or multiplayer (true) tab: image buttons under the period tabs.
	static void TapMode(bool multi)
	{
		// The mode tabs are LeaderboardScreen buttons with empty text. The multiplayer tab is the
		// one in the right half of the screen.
		Host.GuiCall tab = Host.Drawn.Find(c => c.Kind == "Button" && c.Owner is LeaderboardScreen && c.Text == "" && (c.Rect.x >= Screen.width / 2) == multi);
		Host.Tap(tab.Rect.x + tab.Rect.width / 2, tab.Rect.y + tab.Rect.height / 2);
	}
}
