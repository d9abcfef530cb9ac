// Plain stand-in for the Unity engine API: Application, Screen, Time, SystemInfo, Handheld, Debug and their enums.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public sealed class Application
	{
		public static int targetFrameRate = -1;
		/// <summary>
		/// In this stub this always reports Android, whatever machine runs it, whereas Unity
		/// reports the actual platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability
		{
			get { return Host.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}
		public static string persistentDataPath { get { return Host.DataDir; } }
		public static string loadedLevelName { get { return Host.Scene; } }
		// Takes effect at the end of the current frame; an unregistered name throws.
		public static void LoadLevel(string name) { Host.RequestLoad(name); }
		public static void Quit() { Host.DoQuit(); }
		/// <summary>
		/// In this stub the URL is only printed, whereas Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Host.Print("OpenURL " + url); }
	}

	public sealed class Screen
	{
		public static int width { get { return 480; } }
		public static int height { get { return 800; } }
	}

	// Fixed frames of 1/60 s.
	public sealed class Time
	{
		internal static float s_time, s_realtime;
		public static float timeScale = 1f;
		public static float deltaTime { get { return timeScale / 60f; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float time { get { return s_time; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
	}

	public sealed class SystemInfo
	{
		public static string deviceName { get { return "StandIn Device"; } }
		public static string deviceModel { get { return "StandIn Model"; } }
		public static string operatingSystem { get { return "Android OS (stand-in)"; } }
	}

	public sealed class Handheld
	{
		public static void Vibrate() { Host.Print("Vibrate"); }
	}

	public sealed class Debug
	{
		public static void Log(object message) { Host.Print(Text(message)); }
		public static void LogWarning(object message) { Host.Print("Warning: " + Text(message)); }
		public static void LogError(object message) { Host.Print("Error: " + Text(message)); }
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
