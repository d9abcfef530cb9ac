using System;
using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode]
public class DebugManager : MonoBehaviour {
	private static DebugManager instance; // You ONLY need to care when you init the class
	private List<GUIText> m_arrTexts;
	private Dictionary<string,GUIText> m_arrStaticTexts;
	private int m_nIndex = 0;
	private static bool OutputToConsole = true;
	private static bool AssertsOnExceptions = true;
	
	public static int MaxTexts = 10;
	public static int SvnVersion = -2;
	
	private int m_nFontSize;
	private bool m_bSvnMixed;
	
	private Rect m_textArea;
	
	private static Vector3 ORIGINAL_POSITION = new Vector3(0.0f,1.0f,100.0f);
	private static Vector3 TEXT_OFFSET = new Vector3(0.0f,+0.02f,0.0f);
	
	public static int TotalTimeInSeconds = 0;
	private DateTime m_oldTime;
	
	public static DebugManager GetInstance() {
		return instance;
	}
	
	void Awake () {
		Debug.LogError("DebugManager::Awake() - Started and printing on " + (OutputToConsole ? "Console" : "Screen"));
		if (instance != null) {
			// A second copy destroys its own GameObject and stops here, so the total time is kept.
			DestroyImmediate(gameObject);
			return;
		} else {
			instance = this;
			// Only the first instance survives scene loads, so only it tracks total play time.
			DontDestroyOnLoad(this);
		}
		
		m_arrTexts = new List<GUIText>();
		m_arrStaticTexts = new Dictionary<string, GUIText>();
		this.m_nFontSize = 10;
		transform.position = new Vector3(0.0f,0.0f,100.0f);
		
		ReadTotalTime();
	}
	
	public void LogCallback(string title, string message, LogType type) {
		// To check what exceptions happen in webplayer
		if (type == LogType.Exception) {
			Assert (false, title + " " + message);
		}
	}

	public void Start() {
		Debug.Log ("DebugManager::DebugCode() - Started");
		DateTime currentTime = DateTime.Now;
		DebugCode();
		// TotalMilliseconds is the whole duration, so a run of 1.2 s reports 1200 ms.
		Debug.Log ("DebugManager::DebugCode() - Ended in " + (DateTime.Now - currentTime).TotalMilliseconds + " ms");
	}

	private void DebugCode() {
	}
	
	public void OnGUI () {
	}
	
	// Update is called once per frame
	public void Update () {
	}

	/// <summary>
	/// The body is empty, so asserts, including those from LogCallback, currently have no effect.
	/// </summary>
	public static void Assert(bool condition, String message) {
	}
	
	public static void Print(params object[] text) {
		// text[0] throws when Print is called with no arguments. Output joins as "a b, c, d": a
		// space after the first item, then commas; null entries print as "null".
		String messageStr = "" + (text[0] ?? "null");
		if (text.Length > 1) {
			messageStr += " " + (text[1] ?? "null");
			for (int i = 2; i < text.Length; i++) {
				messageStr += ", " + (text[i] ?? "null");
			}
		}
		
		// Messages are dropped silently when no instance exists yet.
		if (instance != null) {
			instance.Write(messageStr);
		}
	}
	
	
	private void Write(String text) {
		if (OutputToConsole) {
			Debug.Log (text);
		} else {		
			// Up to MaxTexts lines are created; after that the oldest line is dropped by shifting
			// every text up one slot.
			if (m_nIndex < MaxTexts) {
				GameObject textObject = new GameObject("Text " + m_nIndex);
				textObject.transform.parent = gameObject.transform;
				GUIText textComponent = textObject.AddComponent<GUIText>();
				textComponent.text = text;
				textComponent.color = Color.red;
				
				m_arrTexts.Add(textComponent);
				
				LayoutTexts();
				m_nIndex++;
			} else {
				for (int i = 0; i < m_arrTexts.Count-1; i++) {
					m_arrTexts[i].text = m_arrTexts[i+1].text;
				}
				
				m_arrTexts[m_arrTexts.Count-1].text = text;
			}
		}
	}
	
	public void StaticPrint(string label, String text) {
		if (OutputToConsole) {
			// Uses the static instance, not this, so console output goes through the surviving
			// singleton.
			instance.Write("STATIC["+label+"]" + text);
		} else {
			if (m_arrStaticTexts.ContainsKey(label)) {
				m_arrStaticTexts[label].text = text;
			} else {
				GameObject textObject = new GameObject("Static " + m_nIndex);
				textObject.transform.parent = gameObject.transform;
				GUIText textComponent = textObject.AddComponent<GUIText>();
				textComponent.text = text;
				textComponent.color = Color.red;
				
				// Static texts stack downward in creation order and are never moved after that.
				textComponent.transform.position = DebugManager.ORIGINAL_POSITION - (DebugManager.TEXT_OFFSET * m_arrStaticTexts.Count);
				m_arrStaticTexts.Add(label, textComponent);
				
				LayoutTexts();
			}
		}
	}
	
	private void LayoutTexts() {
		for (int i = 0; i < m_arrTexts.Count; i++) {
			// Scrolling texts are placed below all static texts, offset by the static count.
			m_arrTexts[i].transform.position = DebugManager.ORIGINAL_POSITION - (DebugManager.TEXT_OFFSET * (i + m_arrStaticTexts.Count));
			m_arrTexts[i].fontSize = m_nFontSize;
		}
		
		foreach (string keyString in m_arrStaticTexts.Keys) {
			m_arrStaticTexts[keyString].fontSize = m_nFontSize;
		}
	
	}
	
	public void ReadTotalTime() {
		m_oldTime = DateTime.Now;
		// Loads time
		TotalTimeInSeconds = PlayerPrefs.GetInt("TOTAL_TIME", 0);
	}
	
	public void WriteTotalTime() {
		// Saves time
		PlayerPrefs.SetInt("TOTAL_TIME", TotalTimeInSeconds);
	}
		
	public void OnApplicationQuit() {
    	// Time is saved only on quit, so a killed process keeps the previously stored total. The
    	// time since the last level load is added first.
    	TotalTimeInSeconds += (int)(DateTime.Now - m_oldTime).TotalSeconds;
    	WriteTotalTime();
    }
	
	public void OnLevelWasLoaded(int level) {
		// TotalSeconds is the whole gap, so a gap of 90 s adds 90 (the fraction is dropped).
		TotalTimeInSeconds += (int)(DateTime.Now - m_oldTime).TotalSeconds;
		m_oldTime = DateTime.Now;
	}
}
