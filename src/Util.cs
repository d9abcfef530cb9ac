using System;
using UnityEngine;

/// <summary>
/// Shared helpers: Penner easing curves, colours from hex, connection checks, ids and time texts.
/// </summary>
public static class Util {
	public delegate void GenericCallback();
	
	//***Colours***
	/// <summary>
	/// "RRGGBB" without '#', alpha 1.
	/// </summary>
	public static Color FromHex(string hex)
	{
		int value = Convert.ToInt32(hex, 16);
		return new Color(((value >> 16) & 0xFF) / 255.0f, ((value >> 8) & 0xFF) / 255.0f, (value & 0xFF) / 255.0f, 1.0f);
	}
	
	/// <summary>
	/// Grey of the same perceived brightness, keeping alpha.
	/// </summary>
	public static Color ToMonochrome(Color c)
	{
		float grey = 0.299f * c.r + 0.587f * c.g + 0.114f * c.b;
		return new Color(grey, grey, grey, c.a);
	}
	
	//***Easing (Penner): b at t = 0, b + c at t = d; t is clamped to [0, d]***
	public static float ElasticEaseOut(float t, float b, float c, float d)
	{
		t = Mathf.Clamp(t, 0, d);
		if (t == 0)
		{
			return b;
		}
		if ((t /= d) == 1)
		{
			return b + c;
		}
		float p = d * 0.3f;
		float s = p / 4;
		return c * Mathf.Pow(2, -10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) + c + b;
	}
	
	public static float ElasticEaseIn(float t, float b, float c, float d)
	{
		t = Mathf.Clamp(t, 0, d);
		if (t == 0)
		{
			return b;
		}
		if ((t /= d) == 1)
		{
			return b + c;
		}
		float p = d * 0.3f;
		float s = p / 4;
		t -= 1;
		return -(c * Mathf.Pow(2, 10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p)) + b;
	}
	
	public static float BounceEaseOut(float t, float b, float c, float d)
	{
		t = Mathf.Clamp(t, 0, d) / d;
		if (t < 1 / 2.75f)
		{
			return c * (7.5625f * t * t) + b;
		}
		else if (t < 2 / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return c * (7.5625f * t * t + 0.75f) + b;
		}
		else if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return c * (7.5625f * t * t + 0.9375f) + b;
		}
		t -= 2.625f / 2.75f;
		return c * (7.5625f * t * t + 0.984375f) + b;
	}
	
	/// <summary>
	/// Quadratic ease in and out.
	/// </summary>
	public static float EaseInOut(float t, float b, float c, float d)
	{
		t = Mathf.Clamp(t, 0, d) / (d / 2);
		if (t < 1)
		{
			return c / 2 * t * t + b;
		}
		t -= 1;
		return -c / 2 * (t * (t - 2) - 1) + b;
	}
	
	public static float BackEaseOut(float t, float b, float c, float d)
	{
		float s = 1.70158f;
		t = Mathf.Clamp(t, 0, d) / d - 1;
		return c * (t * t * ((s + 1) * t + s) + 1) + b;
	}
	
	public static float BackEaseIn(float t, float b, float c, float d)
	{
		float s = 1.70158f;
		t = Mathf.Clamp(t, 0, d) / d;
		return c * t * t * ((s + 1) * t - s) + b;
	}
	
	//***Connection***
	public static bool HasConnection()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
	
	/// <summary>
	/// False, with a "no connection" popup, when offline.
	/// </summary>
	public static bool CheckConnectionWithPopup()
	{
		if (HasConnection())
		{
			return true;
		}
		
		PopupManager.Show("TXT_TITLE_NOCONNECTION", "TXT_POPUP_NOCONNECTION", "OK", null);
		return false;
	}
	
	//***Other***
	/// <summary>
	/// Element-wise; null counts as an empty array (the wire format sends empty arrays as null).
	/// </summary>
	public static bool CompareIntArray(int[] a, int[] b)
	{
		int lengthA = a == null ? 0 : a.Length;
		int lengthB = b == null ? 0 : b.Length;
		if (lengthA != lengthB)
		{
			return false;
		}
		
		for (int i = 0; i < lengthA; i++)
		{
			if (a[i] != b[i])
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// "1h 02m 05s", "2m 05s" or "5s".
	/// </summary>
	public static string ToTimeInterval(int seconds)
	{
		int hours = seconds / 3600;
		int minutes = (seconds / 60) % 60;
		int secs = seconds % 60;
		
		if (hours > 0)
		{
			return hours + "h " + minutes.ToString("00") + "m " + secs.ToString("00") + "s";
		}
		else if (minutes > 0)
		{
			return minutes + "m " + secs.ToString("00") + "s";
		}
		return secs + "s";
	}
	
	public static void ShowInterstitial()
	{
		PlayAdController.GetInstance().ShowInterstitial();
	}
	
	public static string GenerateUniqueId()
	{
		return Guid.NewGuid().ToString("N");
	}
}
