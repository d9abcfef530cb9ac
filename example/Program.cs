// The start: registers the scenes, loads Intro, then plays the host's part from commands read one per
// line on standard input (see Run). Everything the game prints goes to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.Register();
		Host.Start("Intro");

		string line;
		while (!Host.Quit && (line = Console.ReadLine()) != null)
		{
			try
			{
				Run(line);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
		Close();
	}

	// Ends the game as Unity's player does on quit: OnApplicationQuit, then every object is destroyed
	// (OnDestroy runs, e.g. the tutorial counts as played).
	public static void Close()
	{
		if (!Host.Quit) Application.Quit();
		foreach (GameObject go in Host.Objects())
		{
			if (go && go.transform.parent == null) UnityEngine.Object.DestroyImmediate(go);
		}
	}

	// One command: frames N | swipe left|right|up|down [X Y] | tap X Y | key escape | type TEXT |
	// net on|off | push JSON | show | quit. Coordinates are GUI pixels, origin top left.
	public static void Run(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string rest = line.Trim().Substring(words[0].Length).Trim();

		switch (words[0])
		{
		case "frames":
			Host.Frame(int.Parse(words[1]));
			break;
		case "swipe":
			float x = words.Length > 3 ? Number(words[2]) : Screen.width * 0.5f;
			float y = words.Length > 3 ? Number(words[3]) : Screen.height * 0.5f;
			switch (words[1])
			{
			case "left": Host.Swipe(x, y, -150, 0); break;
			case "right": Host.Swipe(x, y, 150, 0); break;
			case "up": Host.Swipe(x, y, 0, -150); break;
			case "down": Host.Swipe(x, y, 0, 150); break;
			default: throw new ArgumentException("swipe left|right|up|down [X Y]");
			}
			break;
		case "tap":
			Host.Tap(Number(words[1]), Number(words[2]));
			break;
		case "key":
			if (words[1] != "escape") throw new ArgumentException("key escape");
			Host.Key(KeyCode.Escape);
			break;
		case "type":
			Host.Type(rest);
			break;
		case "net":
			Host.SetOnline(words[1] == "on");
			break;
		case "push":
			Dictionary<string, object> data = new Dictionary<string, object>();
			foreach (KeyValuePair<string, JsonElement> pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(rest))
			{
				data[pair.Key] = pair.Value.ValueKind == JsonValueKind.String ? pair.Value.GetString() : pair.Value.GetRawText();
			}
			GameThrive.Push((string)(data.ContainsKey("message") ? data["message"] : data.ContainsKey("alert") ? data["alert"] : ""), data);
			break;
		case "show":
			Console.Write(Show());
			break;
		case "quit":
			Close();
			break;
		default:
			throw new ArgumentException("unknown command " + words[0]);
		}
	}

	// The scene, the popup if one is open, the GUI calls of the last frame, the visible texts (a
	// TextMesh only on screen) and the sprites on screen with their colour and GUI position.
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("scene " + Host.Scene);
		if (PopupManager.IsShowing()) sb.AppendLine("popup");

		foreach (Host.GuiCall call in Host.Drawn)
		{
			sb.AppendLine(call.Kind.ToLowerInvariant() + " \"" + OneLine(call.Text) + "\" at " + Whole(call.Rect.x) + " " + Whole(call.Rect.y)
				+ " size " + Whole(call.Rect.width) + " " + Whole(call.Rect.height));
		}

		foreach (GameObject go in Host.Objects())
		{
			if (!go.activeInHierarchy) continue;

			Vector2 at = Host.WorldToGui(go.transform.position);
			bool onScreen = at.x >= 0 && at.x <= Screen.width && at.y >= 0 && at.y <= Screen.height;

			TextMesh mesh = go.GetComponent<TextMesh>();
			MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
			if (mesh != null && meshRenderer != null && meshRenderer.enabled && onScreen && !string.IsNullOrEmpty(mesh.text))
			{
				sb.AppendLine("text \"" + OneLine(mesh.text) + "\" (" + go.name + ")");
			}

			GUIText guiText = go.GetComponent<GUIText>();
			if (guiText != null && guiText.enabled && !string.IsNullOrEmpty(guiText.text))
			{
				sb.AppendLine("text \"" + OneLine(guiText.text) + "\" (" + go.name + ")");
			}

			SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
			if (sprite != null && sprite.enabled && sprite.color.a > 0 && onScreen)
			{
				sb.AppendLine("sprite " + go.name + " colour " + Hex(sprite.color) + " at " + Whole(at.x) + " " + Whole(at.y));
			}
		}
		return sb.ToString();
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static string Whole(float value)
	{
		return Mathf.RoundToInt(value).ToString(CultureInfo.InvariantCulture);
	}

	static string OneLine(string text)
	{
		return text == null ? "" : text.Replace("\r", "").Replace("\n", "|");
	}

	static string Hex(Color c)
	{
		return "#" + Byte(c.r) + Byte(c.g) + Byte(c.b) + Byte(c.a);
	}

	static string Byte(float channel)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255).ToString("X2");
	}
}
