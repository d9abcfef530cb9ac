// Stands in for the game's web server (api.game.example): answers in-process the http(s) GET requests the
// WWW stand-in receives, keeping what was published in <Host.DataDir>/server.txt, one record a line,
// fields separated by '|' and each value escaped with Uri.EscapeDataString:
//   user|ID|NAME|FBID        coins|ID|N        theme|ID|THEMEID        score|ID|NAME|SCORE|MODE|UTCTICKS
// Endpoints (matched by file name):
//   publishuser.php?id&name&fb, publishcoins.php?id&coins, publishthemes.php?id&theme,
//   publishscore20.php?id&name&score&mode -> "OK";   getcoins.php?id -> the last published coins ("0" if none);
//   getscore20.php?id&mode&period (Day = last 24 h, Week = last 7 days, AllTime) -> lines "rank|name|score|own":
//   best score per id, top 5, then a gap row "-1||-1|0" and the requester's row if it is below them; "" when none.
// Any other endpoint -> null (the request fails).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GameServer
{
	public static string Handle(string url)
	{
		int mark = url.IndexOf('?');
		string path = mark < 0 ? url : url.Substring(0, mark);
		string endpoint = path.Substring(path.LastIndexOf('/') + 1);
		Dictionary<string, string> q = ParseQuery(mark < 0 ? "" : url.Substring(mark + 1));
		switch (endpoint)
		{
			case "publishuser.php":
				Append("user", Arg(q, "id"), Arg(q, "name"), Arg(q, "fb"));
				return "OK";
			case "publishcoins.php":
				Append("coins", Arg(q, "id"), Arg(q, "coins"));
				return "OK";
			case "publishthemes.php":
				Append("theme", Arg(q, "id"), Arg(q, "theme"));
				return "OK";
			case "publishscore20.php":
				Append("score", Arg(q, "id"), Arg(q, "name"), long.Parse(Arg(q, "score")).ToString(), Arg(q, "mode"), DateTime.UtcNow.Ticks.ToString());
				return "OK";
			case "getcoins.php":
				string coins = "0";
				foreach (string[] r in Records("coins"))
					if (r[1] == Arg(q, "id")) coins = r[2];
				return coins;
			case "getscore20.php":
				return Scores(Arg(q, "id"), Arg(q, "mode"), Arg(q, "period"));
		}
		return null;
	}

	static string Scores(string id, string mode, string period)
	{
		DateTime since = DateTime.MinValue;
		if (period == "Day") since = DateTime.UtcNow.AddDays(-1);
		else if (period == "Week") since = DateTime.UtcNow.AddDays(-7);

		// best publish per id (the first one to reach it)
		Dictionary<string, string[]> best = new Dictionary<string, string[]>();
		foreach (string[] r in Records("score"))
		{
			if (r[4] != mode || new DateTime(long.Parse(r[5])) < since) continue;
			if (!best.ContainsKey(r[1]) || long.Parse(r[3]) > long.Parse(best[r[1]][3])) best[r[1]] = r;
		}
		List<string[]> rows = new List<string[]>(best.Values);
		rows.Sort((a, b) => {
			int c = long.Parse(b[3]).CompareTo(long.Parse(a[3]));
			return c != 0 ? c : long.Parse(a[5]).CompareTo(long.Parse(b[5]));
		});

		List<string> lines = new List<string>();
		for (int i = 0; i < rows.Count; i++)
		{
			bool own = rows[i][1] == id;
			string line = (i + 1) + "|" + rows[i][2] + "|" + rows[i][3] + "|" + (own ? "1" : "0");
			if (i < 5) lines.Add(line);
			else if (own) { lines.Add("-1||-1|0"); lines.Add(line); }
		}
		return string.Join("\n", lines);
	}

	static string Arg(Dictionary<string, string> q, string key)
	{
		string v;
		return q.TryGetValue(key, out v) ? v : "";
	}

	static Dictionary<string, string> ParseQuery(string query)
	{
		Dictionary<string, string> q = new Dictionary<string, string>();
		foreach (string pair in query.Split('&'))
		{
			if (pair.Length == 0) continue;
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? "" : pair.Substring(eq + 1);
			q[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value.Replace('+', ' '));
		}
		return q;
	}

	static string FilePath()
	{
		return Path.Combine(Host.DataDir, "server.txt");
	}

	static void Append(params string[] fields)
	{
		for (int i = 0; i < fields.Length; i++) fields[i] = Uri.EscapeDataString(fields[i]);
		Directory.CreateDirectory(Host.DataDir);
		File.AppendAllText(FilePath(), string.Join("|", fields) + "\n");
	}

	// The stored records of one kind, values unescaped.
	static List<string[]> Records(string kind)
	{
		List<string[]> list = new List<string[]>();
		if (!File.Exists(FilePath())) return list;
		foreach (string line in File.ReadAllLines(FilePath()))
		{
			string[] r = line.Split('|');
			if (r[0] != kind) continue;
			for (int i = 0; i < r.Length; i++) r[i] = Uri.UnescapeDataString(r[i]);
			list.Add(r);
		}
		return list;
	}
}
