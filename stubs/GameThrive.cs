// Stands in for the GameThrive push-notification SDK: Init keeps the handler (each call replaces it);
// Push (the host's `push` command) hands it a message and its additional data.
using System.Collections.Generic;

public class GameThrive
{
	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

	static NotificationReceived s_handler;

	public static void Init(string appId, string googleProjectNumber, NotificationReceived cb)
	{
		s_handler = cb;
	}

	public static void Push(string message, Dictionary<string, object> data)
	{
		if (s_handler == null) UnityEngine.Host.Print("push (no handler): " + message);
		else s_handler(message, data, true);
	}
}
