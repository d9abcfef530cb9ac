/*
 * Runs an automated soak test that replays navigation commands read from the "soak_menu" text
 * resource. Start parses the script and begins running when ConstantManager.Soak is set. Each
 * Update then dismisses a popup, counts down a frame wait or polls for a target screen while
 * firing simulated swipes, and otherwise executes one line, wrapping to the first line after the
 * last. Commands drive ScreenManager and the current screen, and OnGUI shows match count and
 * runtime.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

public class SoakManager : MonoBehaviour
{
	private static SoakManager instance;
	private bool m_bRunning = false;
	private bool m_bLoaded = false;

	private int m_nWaitCounter;
	private int m_nWaitMinDelay;
	private string m_strWaitScene;

	private ScreenManager.SwipeDirection m_swipeDirection = ScreenManager.SwipeDirection.None;
	private int m_nSwipeCounter;
	private int m_nSwipeInterval;

	private List<string> m_arrScript;
	private int m_nLineIndex;

	private Rect m_textArea;
	private DateTime m_dateStart;

	public static SoakManager GetInstance()
	{
		return instance;
	}
	
	//Monobehavior
	private void Awake()
	{
		if ( instance != null ) 
		{
			// Only the duplicate component is removed, not its GameObject.
			DestroyImmediate (this);
			return;
		} 

		instance = this;
		DontDestroyOnLoad (this);
		m_dateStart = DateTime.Now;
	}
	
	// Use this for initialization
	public void Start()
	{
		ParseScript ();

		m_bLoaded = true;
		// A 20-pixel strip 40 pixels above the bottom in GUI coordinates.
		m_textArea = new Rect (0, Screen.height - 40, Screen.width, 20);
		if (ConstantManager.Soak) Run ();
	}

	public void Run()
	{
		m_bRunning = true;
		m_nLineIndex = 0;
	}

	public bool IsRunning()
	{
		return m_bRunning;
	}

	public void Stop()
	{
		m_bRunning = false;
	}

	public void ParseScript()
	{
		m_arrScript = new List<string> ();
		
		TextAsset scriptFile = (TextAsset)Resources.Load ("soak_menu", typeof(TextAsset));
		// Splitting on both characters turns CRLF endings into empty entries, which are skipped.
		string[] scriptLines = scriptFile.text.Split( new char[]{'\n', '\r'} );

		foreach (string line in scriptLines) 
		{
			if(line == null || line.Length == 0)
			{
				continue;
			}
			// One pass halves runs of spaces, so four become two.
			string command = line.Trim ().Replace ("  ", " ");
			if( command.Length == 0 || command == string.Empty )
			{
				continue;
			}

			m_arrScript.Add(command);
		}
	}
	
	// Update is called once per frame
	public void Update()
	{
		if (!m_bRunning || !m_bLoaded) 
		{
			return;
		}

		// The popup's default action uses up the frame.
		if (PopupManager.IsShowing()) 
		{
			PopupManager.ExecuteDefault();
			return;
		}
		

		// Swipes keep firing during both kinds of wait.
		if (m_nWaitCounter > 0) 
		{
			SimulateSwipes();
			m_nWaitCounter--;
			return;
		}

		if (m_strWaitScene != null)
		{
			SimulateSwipes();
			string curScreen = ScreenManager.GetInstance ().GetScreenName ();
			if (curScreen == m_strWaitScene) 
			{
				m_strWaitScene = null;
			}
			return;
		}

		// Clearing the direction here stops swipes once the wait started by a swipe command ends.
		m_swipeDirection = ScreenManager.SwipeDirection.None;
		if (m_nLineIndex < m_arrScript.Count) 
		{
			string command = m_arrScript [m_nLineIndex];
			Execute (command);
			m_nLineIndex++;
		} 
		else 
		{
			m_nLineIndex = 0;
		}
	}

	public void OnGUI()
	{
		if (!m_bRunning) 
		{
			return;
		}
		
		GUI.color = Color.black;
		GUI.Label (m_textArea, "SOAKING - [Matches : " + MainLogic.PlayCount + "] [Runtime : " + (DateTime.Now - m_dateStart) + "]");

	}
	
	private void SimulateSwipes()
	{
		if (m_swipeDirection != ScreenManager.SwipeDirection.None) 
		{
			// The counter resets to the interval after each swipe, so interval 10 swipes once
			// every 11 frames; Both picks Left or Right at random.
			if(m_nSwipeCounter > 0)
			{
				m_nSwipeCounter--;
			}
			else
			{
				m_nSwipeCounter = m_nSwipeInterval;
				ScreenManager.GetInstance().SimulateSwipe(m_swipeDirection == ScreenManager.SwipeDirection.Both ? (UnityEngine.Random.Range(0, 2) == 0 ? ScreenManager.SwipeDirection.Left : ScreenManager.SwipeDirection.Right) : m_swipeDirection);
			}
		}
	}


	//Script Handling
	private void Execute(string command)
	{
		Debug.LogWarning ("SoakManager - " + command);

		// Comment and label lines still use up a frame, because Update advances the index anyway.
		if (command == null || command.Length == 0 || command [0] == '#' || command.StartsWith(":") || command.StartsWith("//")) 
		{
			return;
		}

		// "swipe(left,120,10)" splits into swipe, left, 120, 10 and a trailing empty entry.
		string[] attr = command.Split( new char[]{' ', '|', '(', ',', ')'} );
		Execute (attr);
	}
	
	private void Execute(string[] attr)
	{
		switch (attr [0]) 
		{
		// %ANDROID% lines run with the prefix removed; iOS and web player lines and unknown
		// commands do nothing.
		case "%IOS%":
			{
				break;
			}
		case "%ANDROID%":
			{
				Execute(attr.Skip(1).ToArray());
				break;
			}
		case "%WEBPLAYER%":
			{
				break;
			}
		case "wait":
			{
				WaitFor(attr[1]);
				break;
			}
		case "wait_delay":
			{
				m_nWaitMinDelay = int.Parse(attr[1]);
				break;
			}
		case "press":
			{
				BaseScreen screen = ScreenManager.GetInstance().GetScreen();
				if(screen != null)
				{
					screen.HandlePress(attr.Length > 1 ? int.Parse(attr[1]) : 0);
				}
				break;
			}
		case "back":
			{
				ScreenManager.GetInstance().GoBack();
				break;
			}
		case "swipe":
			{
				Swipe(attr);
				break;
			}
		case "go":
			{
				ScreenManager.GetInstance().Go(attr[1]);
				break;
			}
		}
	}

	private void Swipe(string[] swipeParam)
	{
		string direction = swipeParam[1];
		if (direction == "both")
		{
			m_swipeDirection = ScreenManager.SwipeDirection.Both;
		}
		else if (direction == "left")
		{
			m_swipeDirection = ScreenManager.SwipeDirection.Left;
		}
		else if (direction == "right")
		{
			m_swipeDirection = ScreenManager.SwipeDirection.Right;
		}

		// The third token is the wait, frames or a screen name, and the fourth the frames between
		// swipes; an unknown direction stays None and sends no swipes.
		WaitFor (swipeParam [2]);
		m_nSwipeInterval = int.Parse (swipeParam [3]);
	}
	
	private void WaitFor(string what)
	{
		int amountWait;
		if (int.TryParse (what, out amountWait)) 
		{
			m_nWaitCounter = amountWait;
		} 
		else 
		{
			m_strWaitScene = what;
			// A screen wait first runs at least the wait_delay frames, because Update checks the
			// counter before the screen name.
			m_nWaitCounter = m_nWaitMinDelay;
		}
	}
}
