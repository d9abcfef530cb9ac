using UnityEngine;

/// <summary>
/// Persistent singleton for analytics events. There is no analytics service, so each event is
/// printed as one line with its type and values.
/// </summary>
public class TrackingManager : MonoBehaviour {
	private static TrackingManager instance;
	
	public enum TrackingType
	{
		Screen,
		Button,
		General,
		MissionEnded,
		Endless,
		Gameplay,
		Theme,
		AllTexts,
		Purchase,
		PurchaseComplete,
		Multiplayer
	}
	
	public static TrackingManager GetInstance()
	{
		return instance;
	}
	
	void Awake()
	{
		if ( instance == null )
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);			//delete the newly loaded one
			return;
		}
		
		DontDestroyOnLoad(this);
	}
	
	public void Track( TrackingType type, params string[] values )
	{
		// Printed as "TrackingManager::Track() Type a, b, c".
		object[] line = new object[values.Length + 1];
		line[0] = "TrackingManager::Track() " + type;
		values.CopyTo(line, 1);
		DebugManager.Print(line);
	}
	
	public void SetAppVersion( string version )
	{
		DebugManager.Print( "TrackingManager::SetAppVersion() " + version );
	}
}
