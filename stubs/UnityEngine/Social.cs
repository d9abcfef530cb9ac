// Stands in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms.ILocalUser (the sign-in behind
// Google Play Games): signing in always succeeds as the local player named by GAME_PLAYER_NAME
// (default "LocalPlayer"); reported scores are kept in a list.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string userName { get; }
		string id { get; }
		void Authenticate(Action<bool> callback);
	}

	class LocalUser : ILocalUser
	{
		public bool authenticated { get; set; }
		public string userName { get; set; }
		public string id { get; set; }

		public LocalUser() { userName = ""; id = ""; }

		// Succeeds at once and calls back on the spot.
		public void Authenticate(Action<bool> callback)
		{
			userName = Social.PlayerName();
			id = Social.PlayerId("local_");
			authenticated = true;
			if (callback != null) callback(true);
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static SocialPlatforms.LocalUser s_localUser = new SocialPlatforms.LocalUser();

		static Social() { Host.OnReset += SignOut; }
		public static SocialPlatforms.ILocalUser localUser { get { return s_localUser; } }

		// Every ReportScore call as (board, score), oldest first.
		public static readonly List<KeyValuePair<string, long>> ReportedScores = new List<KeyValuePair<string, long>>();

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			ReportedScores.Add(new KeyValuePair<string, long>(board, score));
			if (callback != null) callback(true);
		}

		// Host.Reset (through Host.OnReset): signed out, no reported scores (as a fresh run).
		public static void SignOut()
		{
			s_localUser = new SocialPlatforms.LocalUser();
			ReportedScores.Clear();
		}

		internal static string PlayerName()
		{
			string name = Environment.GetEnvironmentVariable("GAME_PLAYER_NAME");
			return string.IsNullOrEmpty(name) ? "LocalPlayer" : name;
		}

		// A stable id from the player name: prefix + the name with anything but letters and digits as '_'.
		internal static string PlayerId(string prefix)
		{
			StringBuilder sb = new StringBuilder(prefix);
			foreach (char c in PlayerName()) sb.Append(char.IsLetterOrDigit(c) ? c : '_');
			return sb.ToString();
		}
	}
}
