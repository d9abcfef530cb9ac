using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
	// What a popup shows: coin markers ("$c|N", NL() of "c|N", "$C|N") as a coin and the amount, in
	// content and buttons; "$" texts as they are; keys localised (unknown ones unchanged); image
	// codes as images; "" nothing. Escape runs the default button.
	[Fact]
	public void APopupShowsCoinMarkersAsCoinsAndLocalisesTheRest()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		bool paid = false;
		PopupManager.Show("TXT_TITLE_QUIT", new object[] { "$c|".NL() + 5, "c|7".NL(), "$C|9", "$TXT_MENU_LEAVE", "TXT_MENU_LEAVE", "NO_SUCH_KEY", "DIE", "" },
			new[] { "OK", "$c|3" }, new PopupManager.PopupCallback[] { null, () => paid = true }, 1, PopupManager.PopupType.IMAGES_AND_TEXT);
		Play.Frames(1);
		Assert.Equal(new[] { "Label Leaving already?", "Texture coin_icon", "Label 5", "Texture coin_icon", "Label 7", "Texture coin_icon", "Label 9",
			"Label TXT_MENU_LEAVE", "Label Leave", "Label NO_SUCH_KEY", "Texture DIE", "Button OK", "Button 3", "Texture coin_icon" },
			Host.Drawn.Where(c => c.Owner is PopupManager).Select(c => c.Kind + " " + c.Text));
		Host.Key(KeyCode.Escape);
		Assert.True(paid);
		Assert.False(PopupManager.IsShowing());
	}

	static MultiplayerMessage Init(int[] presets, int[] range)
	{
		return new MultiplayerMessage("Init", presets, range);
	}

	// Each kind of match message reads back from its bytes as an equal message; null and empty
	// arrays are equal, other arrays by their elements; a length that runs past the bytes throws.
	[Fact]
	public void MatchMessagesSurviveTheirBytesAndCompareByValue()
	{
		MultiplayerMessage[] messages = {
			new MultiplayerMessage("IncreaseScore", 3, PowerupManager.PowerupType.Flip),
			new MultiplayerMessage("Decide", 42, "spieler-ü"),
			Init(new[] { 0, 1, 2 }, new[] { 1, 2 }),
			Init(new int[0], null),
			new MultiplayerMessage("End", 7)
		};
		foreach (MultiplayerMessage message in messages)
		{
			Assert.Equal(message, new MultiplayerMessage(message.ToByteArray()));
		}
		Assert.Equal(Init(null, new int[0]), Init(new int[0], null));
		Assert.NotEqual(Init(new[] { 0, 1 }, null), Init(new[] { 0, 2 }, null));
		Assert.NotEqual(Init(new[] { 0, 1 }, null), Init(new[] { 0, 1, 2 }, null));
		Assert.NotEqual(Init(new[] { 0 }, null), Init(null, null));
		Assert.NotEqual(new MultiplayerMessage("Decide", 42, "a"), new MultiplayerMessage("Decide", 42, "b"));

		byte[] bytes = Init(new[] { 0, 1, 2 }, null).ToByteArray();
		Assert.Throws<ArgumentException>(() => new MultiplayerMessage(bytes.Take(bytes.Length - 10).ToArray()));
		BitConverter.GetBytes(1000).CopyTo(bytes, 4);   // the name's length
		Assert.Throws<ArgumentException>(() => new MultiplayerMessage(bytes));
	}
}
