using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scales font sizes from the 800-pixel-high reference screen to the current one.
/// </summary>
public static class TextManager {
	private const float REFERENCE_HEIGHT = 800.0f;
	
	// GUITexts already scaled, so persistent ones are not scaled again on the next screen.
	private static List<GUIText> s_arrResized = new List<GUIText>();
	
	public static int ResizeText(int size)
	{
		return (int)(size * Screen.height / REFERENCE_HEIGHT);
	}
	
	/// <summary>
	/// Scales the font size of every GUIText in the scene, once per GUIText.
	/// </summary>
	public static void ResizeTexts()
	{
		s_arrResized.RemoveAll(text => text == null);
		
		foreach (GUIText text in Object.FindObjectsOfType(typeof(GUIText)))
		{
			if (s_arrResized.Contains(text))
			{
				continue;
			}
			
			text.fontSize = ResizeText(text.fontSize);
			s_arrResized.Add(text);
		}
	}
}
