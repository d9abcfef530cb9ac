// Test helpers: start the game as example/ does, in a fresh data folder, and drive it through the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	static Dictionary<FieldInfo, object> s_statics;

	// A new game in a fresh data folder; prefs are written before Intro starts (e.g. PLAYED_TUTORIAL).
	public static string NewGame(params (string key, int value)[] prefs)
	{
		string dir = Directory.CreateTempSubdirectory("game-test-").FullName;
		Start(dir, prefs);
		return dir;
	}

	// Quits (objects are destroyed as on a real quit) and starts again on the same data folder.
	public static void Restart(string dir)
	{
		Program.Close();
		Start(dir);
	}

	static void Start(string dir, params (string key, int value)[] prefs)
	{
		if (s_statics == null)
		{
			Scenes.Register();
			s_statics = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(MainLogic).Assembly.GetTypes())
			{
				if (type.IsGenericTypeDefinition) continue;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!field.IsLiteral && !field.IsInitOnly) s_statics[field] = Copy(field.GetValue(null));
				}
			}
		}
		else
		{
			// Game statics go back to their values at the first start, as in a new process.
			foreach (KeyValuePair<FieldInfo, object> pair in s_statics) pair.Key.SetValue(null, Copy(pair.Value));
		}
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Host.Reset();
		foreach ((string key, int value) in prefs) PlayerPrefs.SetInt(key, value);
		Host.Start("Intro");
		Frames(60);
	}

	static object Copy(object value)
	{
		Array array = value as Array;
		return array == null ? value : array.Clone();
	}

	public static void Frames(int n)
	{
		Host.Frame(n);
	}

	// Steps frames until the condition holds; fails the test after max frames.
	public static void Until(Func<bool> condition, int max = 600)
	{
		for (int i = 0; i < max && !condition(); i++) Host.Frame();
		Assert.True(condition(), "condition not reached; " + Host.Scene + "\n" + Program.Show());
	}

	public static Host.GuiCall Find(string kind, string text)
	{
		return Host.Drawn.Find(c => c.Kind == kind && c.Text != null && c.Text.Contains(text));
	}

	// Taps the centre of the button drawn last frame whose text contains text.
	public static void Tap(string text)
	{
		Host.GuiCall call = Find("Button", text);
		Assert.True(call != null, "no button " + text + "\n" + Program.Show());
		Host.Tap(call.Rect.x + call.Rect.width / 2, call.Rect.y + call.Rect.height / 2);
	}

	// Waits for a scene, then lets it settle (menus animate in).
	public static void InScene(string scene)
	{
		Until(() => Host.Scene == scene);
		Frames(90);
	}
}
