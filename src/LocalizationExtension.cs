using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// String extensions for texts. L() looks a key up in the Resources "locale" table, loaded on first
/// use; unknown keys come back unchanged. NL() marks a text as final with a leading '$', which L()
/// strips instead of looking it up.
/// </summary>
public static class LocalizationExtension {
	private const string NO_LOCALIZATION = "$";
	
	private static Dictionary<string, string> s_arrTexts;
	
	public static string L(this string key)
	{
		if (key.StartsWith(NO_LOCALIZATION))
		{
			return key.Substring(NO_LOCALIZATION.Length);
		}
		
		if (s_arrTexts == null)
		{
			LoadTexts();
		}
		
		string text;
		return s_arrTexts.TryGetValue(key, out text) ? text : key;
	}
	
	public static string NL(this string text)
	{
		return text.StartsWith(NO_LOCALIZATION) ? text : NO_LOCALIZATION + text;
	}
	
	public static string NoReturns(this string text)
	{
		return text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
	}
	
	/// <summary>
	/// One "KEY=text" per line; "\n" in a text is a line break. Empty lines and lines starting with
	/// '#' are skipped.
	/// </summary>
	private static void LoadTexts()
	{
		s_arrTexts = new Dictionary<string, string>();
		
		TextAsset asset = (TextAsset)Resources.Load(ConstantManager.LOCALIZATION_PATH, typeof(TextAsset));
		foreach (string line in asset.text.Split('\n'))
		{
			string entry = line.TrimEnd('\r');
			int separator = entry.IndexOf('=');
			if (entry.StartsWith("#") || separator <= 0)
			{
				continue;
			}
			
			s_arrTexts[entry.Substring(0, separator).Trim()] = entry.Substring(separator + 1).Replace("\\n", "\n");
		}
	}
}
