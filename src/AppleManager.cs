using UnityEngine;

/// <summary>
/// Persistent singleton for Game Center matchmaking. On this Android build it only holds the
/// waiting flag, which OnlineScreen clears when it closes.
/// </summary>
public class AppleManager : MonoBehaviour {

	private static AppleManager s_instance;

	public bool WaitingForMatch = false;

	public static AppleManager GetInstance() {
		return s_instance;
	}

	private void Awake() {
		if (s_instance == null) {
			s_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else {
			Destroy(gameObject);
		}
	}
}
