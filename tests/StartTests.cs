using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstRunOpensTheTutorialAndALaterRunTheMainMenu()
	{
		string dir = Play.NewGame();
		Play.InScene("TutorialScreen");
		Play.Restart(dir);
		Play.InScene("MainScreen");
		Assert.Contains("button", Program.Show());
	}
}
