// Stands in for the AdColony and AdBuddiz ad SDKs: no ads here; a video counts as available and
// as watched, and each call prints a line.
public static class AdColony
{
	public static string AppVersion, AppId;
	public static string[] ZoneIds = new string[0];

	public static void Configure(string ver, string appId, params string[] zoneIds)
	{
		AppVersion = ver;
		AppId = appId;
		ZoneIds = zoneIds;
	}

	public static bool IsV4VCAvailable(string zoneId)
	{
		return true;
	}

	public static bool ShowV4VC(bool popupResult, string zoneId)
	{
		UnityEngine.Host.Print("video shown " + zoneId);
		return true;
	}
}

public class AdBuddizBinding
{
	public static void SetAndroidPublisherKey(string k)
	{
		UnityEngine.Host.Print("AdBuddiz publisher key " + k);
	}

	public static void CacheAds()
	{
		UnityEngine.Host.Print("AdBuddiz ads cached");
	}
}
