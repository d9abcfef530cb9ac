/*
 * Tests for the name screen and the ad shown when it is left. A typed name loses its spaces and is
 * cut to the name length. A blank name becomes the default name. Cancel shows an interstitial and
 * saves nothing. Each test reaches ChangeNameScreen through the Online menu.
 */
using UnityEngine;
using Xunit;

public class NameAndAdTests
{
	[Fact]
	public void ATypedNameIsSavedWithoutSpacesAndCutToTheNameLength()
	{
		OpenNameScreen();
		Host.Type("Ann Marie Quinn-Robertson");
		Play.Tap("Accept");
		Play.InScene("OnlineScreen");
		// The cut comes before the spaces are removed: the first 16 characters, "Ann Marie
		// Quinn-", lose their two spaces and leave 14.
		string saved = "AnnMarieQuinn-";   // the first MP_NAMELENGTH (16) characters, without spaces
		Assert.Equal(saved, PlayerPrefs.GetString("ONLINE_NAME"));
		Play.Tap("Change name");
		Play.InScene("ChangeNameScreen");
		Assert.NotNull(Play.Find("TextField", saved));
	}

	[Theory]
	[InlineData("")]
	[InlineData(" \t  ")]
	[InlineData(null)]   // the prompt left as it is
	public void ABlankNameIsSavedAsTheDefaultName(string typed)
	{
		OpenNameScreen();
		if (typed != null) Host.Type(typed);
		Play.Tap("Accept");
		Play.InScene("OnlineScreen");
		// Empty input, whitespace only, or the untouched prompt all save "SwipeyPlayer".
		Assert.Equal("SwipeyPlayer", PlayerPrefs.GetString("ONLINE_NAME"));
	}

	[Fact]
	public void LeavingTheNameScreenShowsAnInterstitial()
	{
		OpenNameScreen();
		Assert.DoesNotContain("interstitial shown", Host.Log);
		Play.Tap("Cancel");
		Play.InScene("OnlineScreen");
		// Cancel shows the interstitial and saves no name.
		Assert.Contains("interstitial shown", Host.Log);
		Assert.Equal("", PlayerPrefs.GetString("ONLINE_NAME", ""));
	}

	static void OpenNameScreen()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		Play.Tap("Online");
		Play.InScene("OnlineScreen");
		Play.Tap("Change name");
		Play.InScene("ChangeNameScreen");
	}
}
