// Stands in for the Facebook Unity SDK (FB, namespace Facebook.MiniJSON): a sign-in stand-in.
// Init calls back at once, Login succeeds as the local player (GAME_PLAYER_NAME), app requests and
// feed posts call back with success and print what they sent.
using System;
using UnityEngine;

public sealed class FB
{
	public static bool IsLoggedIn { get; private set; }
	static string s_userId = "";
	public static string UserId { get { return s_userId; } }

	static FB() { Host.OnReset += Logout; }

	public static void Init(Action onInitComplete)
	{
		onInitComplete();
	}

	public static void Login(string scope, Action<bool> callback)
	{
		s_userId = Social.PlayerId("fb_");
		IsLoggedIn = true;
		Host.Print("FB login " + s_userId + " (" + scope + ")");
		callback(true);
	}

	// Host.Reset (through Host.OnReset): logged out.
	internal static void Logout()
	{
		s_userId = "";
		IsLoggedIn = false;
	}

	public static void AppRequest(string message, Action<bool> callback)
	{
		Host.Print("FB app request: " + message);
		callback(true);
	}

	public static void Feed(string link, string caption, Action<bool> callback)
	{
		Host.Print("FB feed: " + link + " " + caption);
		callback(true);
	}
}

namespace Facebook.MiniJSON
{
	// The scripts only `using` this namespace.
	public static class Json { }
}
