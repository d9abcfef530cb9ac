using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using UnityEngine;
using Xunit;

public class StartTests
{
	// Quitting adds the time played since the last scene load to the total play time.
	[Fact]
	public void FirstRunOpensTheTutorialAndALaterRunTheMainMenu()
	{
		string dir = Play.NewGame();
		Play.InScene("TutorialScreen");
		Thread.Sleep(1100);
		Play.Restart(dir);
		Play.InScene("MainScreen");
		Assert.Contains("button", Program.Show());
		Assert.True(DebugManager.TotalTimeInSeconds >= 1);
	}

	// Every var of the shipped config reaches the ConstantManager field of its name, among them
	// INTRO_TEXT_DELAY, which is 90 in the code and 120 in the config.
	[Fact]
	public void TheConfigVarsReachConstantManager()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Play.InScene("MainScreen");
		XmlDocument config = new XmlDocument();
		config.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "config.xml"));
		XmlNodeList vars = config.SelectNodes("//scenario[@NAME='default']/var");
		Assert.NotEmpty(vars);
		foreach (XmlElement var in vars)
		{
			object value = typeof(ConstantManager).GetField(var.GetAttribute("NAME")).GetValue(null);
			Assert.Equal(var.GetAttribute("VALUE"), Convert.ToString(value, CultureInfo.InvariantCulture), ignoreCase: true);
		}
		Assert.Equal(120, ConstantManager.INTRO_TEXT_DELAY);
	}

	// The roll picks a scenario by weight (a zero weight is never picked, unless all are zero: then
	// the last); the default scenario always applies and the chosen one, placed after it, overrides
	// it; vars under an IOS platform are dropped, ANDROID ones kept; the version tells the scenario.
	// The file starts with an XML declaration.
	[Theory]
	[InlineData(0, 100, "B", "1", "b")]
	[InlineData(100, 0, "A", "a", "1")]
	[InlineData(0, 0, "B", "1", "b")]
	public void TheConfigScenarioIsChosenByWeightAndOverridesTheDefault(int weightA, int weightB, string chosen, string x, string y)
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		Wyvern wyvern = LoadConfig("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<swipeycircle VER=\"2.5\"><scenarios><scenario NAME=\"A\" WEIGHT=\"" + weightA + "\"/><scenario NAME=\"B\" WEIGHT=\"" + weightB + "\"/></scenarios>"
			+ "<scenario NAME=\"default\"><platform NAME=\"ANYTHING\"/><var NAME=\"X\" VALUE=\"1\"/><var NAME=\"Y\" VALUE=\"1\"/>"
			+ "<platform NAME=\"IOS\"/><var NAME=\"Z\" VALUE=\"ios\"/><platform NAME=\"ANDROID\"/><var NAME=\"W\" VALUE=\"android\"/></scenario>"
			+ "<scenario NAME=\"A\"><platform NAME=\"ANYTHING\"/><var NAME=\"X\" VALUE=\"a\"/></scenario>"
			+ "<scenario NAME=\"B\"><platform NAME=\"ANYTHING\"/><var NAME=\"Y\" VALUE=\"b\"/></scenario></swipeycircle>");
		Assert.Equal("2.5 " + chosen, wyvern.GetVersion());
		Assert.Equal(x, wyvern.Get("X"));
		Assert.Equal(y, wyvern.Get("Y"));
		Assert.Null(wyvern.Get("Z"));
		Assert.Equal("android", wyvern.Get("W"));
	}

	static Wyvern LoadConfig(string text)
	{
		string file = Path.Combine(Host.DataDir, "config-test.xml");
		File.WriteAllText(file, text);
		Wyvern wyvern = Wyvern.GetInstance();
		wyvern.UseServerPath = true;
		wyvern.ServerRequest = "file://" + file;
		bool done = false;
		wyvern.Init(() => done = true);
		Play.Until(() => done, 10);
		return wyvern;
	}

	// A config body that does not read still completes Init; dotted decimals read the same under a
	// locale with a decimal comma.
	[Fact]
	public void ABrokenConfigStillCompletesInitAndDecimalsReadInAnyLocale()
	{
		Play.NewGame(("PLAYED_TUTORIAL", 1));
		LoadConfig("<swipeycircle VER=\"1.0\"><scenario");
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Wyvern wyvern = LoadConfig("<swipeycircle VER=\"1.0\"><scenario NAME=\"default\"><platform NAME=\"ANYTHING\"/><var NAME=\"F\" VALUE=\"0.5\"/></scenario></swipeycircle>");
			Assert.Equal(0.5f, wyvern.GetFloat("F"));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
