/*
 * Keeps one persistent instance that tracks the active screen, a stack of visited scene names,
 * back navigation, touch swipes and the themed background sprite. Screens call RegisterScreen when
 * they start; it pushes their name, marks the background for reload and animates them in. GoBack
 * pops the stack, animates the current screen out and then loads the chosen scene through
 * LoadLevel. OnLevelWasLoaded re-enables input, requests the expected scene again if another one
 * arrived, and trims the stack to the loaded scene. Update polls Escape and touches each frame and
 * fades a new background in over 20 frames, and the static input-disabled flag gates Go, GoBack
 * and Update.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class ScreenManager : MonoBehaviour {
	private static ScreenManager instance;
	private static bool s_bBackgroundLoaded = false;
	private static bool s_bInputDisabled = false;
	private static float s_fBottomMargin = ConstantManager.SCREEN_BOTTOM_MARGIN;
	/// <summary>
	/// Fraction of screen height above which touches are not used for swipes; at 1.0 no on-screen
	/// touch is above it.
	/// </summary>
	public static float UpperMargin = 1.0f;	

	public enum SwipeDirection
	{
		Up,
		Down,
		Right,
		Left,
		Both,
		None
	}
	
	public GUISkin 		GuiSkin;
	public GameObject 	Background;
	public Material 	BWMaterial;
	public GameObject	SpinnerTemplate;
	
	private BaseScreen m_currentScreen;
	private List<string> m_arrScreenList;
	private int m_nFadeTimer; //fade : 20 

	private bool m_bAnimatingOut;
	private bool m_bSwiping;
	private bool m_bEventSent;
	private Vector2 m_vecLastPosition;
	/// <summary>
	/// Name last passed to LoadLevel, which OnLevelWasLoaded checks the arrived scene against.
	/// </summary>
	private string m_strLevelToLoad = string.Empty;
	
	private float m_fCurrentHeight;
	private float m_fCurrentWidth;
	
	//***Accessors***
	public static ScreenManager GetInstance()
	{
		return instance;
	}
	
	//***Monobehavioirs***
	void Awake()
	{
		// A second copy, created when a scene holding one is loaded again, destroys its own object
		// before touching the stack, so the first instance's stack survives.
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
		m_arrScreenList = new List<string>();
		
		Application.targetFrameRate = 60;
	}
	
	//***Other public functions***
	public void RegisterScreen( BaseScreen screen )
	{		
		m_currentScreen = screen;
		
		// This method never pushes a name already on the stack, and skippable screens never enter
		// it, so going back passes over them.
		if ( m_arrScreenList.Contains(m_currentScreen.GetName()) == false && m_currentScreen.IsSkippable() == false )
		{
			m_arrScreenList.Add( m_currentScreen.GetName() );
		}
		
		// Clearing the flag makes the next Update call LoadBackground for the new screen.
		s_bBackgroundLoaded = false;
		
		m_currentScreen.AnimateIn(null);
	}
	public void UnregisterScreen( BaseScreen screen )
	{		
		m_currentScreen = null;
	}
	
	public GUISkin GetDefaultSkin()
	{
		return GuiSkin;
	}
	public GameObject GetSpinnerTemplate()
	{
		return SpinnerTemplate;
	}
	public Material GetBlackWhiteMaterial()
	{
		return BWMaterial;
	}
	
	public void Go( string scene )
	{
		if ( s_bInputDisabled == true ) 
		{
			return;
		}

		LoadLevel (scene);
	}
	
	public void GoBack()
	{
		DebugManager.Print( "ScreenManager::GoBack() " + s_bInputDisabled );
		
		if ( s_bInputDisabled == true ) 
		{
			return;
		}

		//Cancel if animating out already
		if ( m_bAnimatingOut == true )
		{
			return;
		}
		
		PrintScreenStack();
		
		string lastName = string.Empty;
		// An open popup is closed and consumes the back action.
		if( PopupManager.IsShowing() )
		{
			PopupManager.Hide();

			return;
		}
		//Get what to go back to (last screen at bottom of stack)
		try
		{
			// Pops until a name differs from the current screen, discarding the entry
			// RegisterScreen pushed for it. Example: [MainScreen, Shop, Levels] with current
			// Levels pops Levels and Shop, giving Shop and leaving [MainScreen]. An empty stack
			// throws on index -1, and with no screen the loop condition throws after one pop; the
			// catch keeps whatever name was popped last.
			do
			{
				int index = m_arrScreenList.Count - 1;
				lastName = m_arrScreenList[index];
				m_arrScreenList.RemoveAt(index);
			}
			while( lastName == m_currentScreen.GetName() );	//Don't allow screen to be added to stack multiple times
		}
		catch
		{
		}
		
		if( m_currentScreen != null )
		{
			// Only the current screen's own name was left, so the target becomes QuitScreen.
			if( lastName == m_currentScreen.GetName() )
			{
				lastName = "QuitScreen";	
			}

			// A screen's back name overrides the stack: entries above its last occurrence are
			// dropped, then that entry too, since loading it pushes it again. If the name is
			// absent the stack empties.
			if( m_currentScreen.GetBackName() != string.Empty )
			{
				//Remove super back once to cancel add for current screen
				//Remove super back second time to pop to old scene
				if( m_arrScreenList.Count > 0 )
				{
					while( m_arrScreenList.Count > 0
						&& m_arrScreenList[m_arrScreenList.Count - 1] != m_currentScreen.GetBackName() )
					{
						m_arrScreenList.RemoveAt(m_arrScreenList.Count - 1);
					}

					if( m_arrScreenList.Count > 0 )
					{
						m_arrScreenList.RemoveAt(m_arrScreenList.Count - 1);
					}
				}

				lastName = m_currentScreen.GetBackName();
			}
			
			DebugManager.Print( "ScreenManager::GoBack() " + lastName);
			
			// Blocks further GoBack calls until AnimateOutFinished clears the flag.
			m_bAnimatingOut = true;
			m_currentScreen.AnimateOut( new BaseScreen.ButtonCallback( () => AnimateOutFinished( lastName ) ) );
		}
		else
		{
			DebugManager.Print( "ScreenManager::GoBack() " + lastName);
			// Without a screen the scene loads at once, with an empty name if nothing was popped.
			LoadLevel(lastName);	
		}
	}
	
	void AnimateOutFinished( string lastName )
	{
		m_bAnimatingOut = false;
		LoadLevel(lastName);
	}
	
	void LoadLevel( string levelName )
	{
		DebugManager.Print( "ScreenManager::LoadLevel() " + levelName);
		m_strLevelToLoad = levelName;
		Application.LoadLevel(levelName);
	}
	
	public void OnLevelWasLoaded(int level)
	{
		DebugManager.Print( "ScreenManager::OnLevelWasLoaded() " + Application.loadedLevelName );
		PrintScreenStack();
		
		SetInputEnabled(true);
		
		// Input is re-enabled first; a mismatch asserts and requests the expected scene again.
		if( Application.loadedLevelName != m_strLevelToLoad && m_strLevelToLoad != string.Empty )
		{
			DebugManager.Assert( false, "Tried to load " + m_strLevelToLoad + ", loaded " + Application.loadedLevelName + " instead" );
			LoadLevel(m_strLevelToLoad);
		}
		else if( m_strLevelToLoad == "MainScreen" )
		{
			m_arrScreenList.Clear();
			m_arrScreenList.Add( "MainScreen" );
		}
		else if( m_arrScreenList.Count > 1 && m_arrScreenList.Contains(m_strLevelToLoad) )
		{
			while( m_arrScreenList.Count > 1 && m_arrScreenList[m_arrScreenList.Count - 1] != m_strLevelToLoad )
			{
				m_arrScreenList.RemoveAt(m_arrScreenList.Count - 1);
			}
		}
		
		// Background is parented to the old screen, so after the scene change it compares null and
		// must be rebuilt.
		if( s_bBackgroundLoaded == false || Background == null )
		{
			LoadBackground();
		}
	}
	
	void PrintScreenStack()
	{
		string stack = "[";
		foreach( string item in m_arrScreenList )
		{
			stack += " " + item; 
		}
		stack += " ]";
		
		DebugManager.Print( "ScreenManager::ScreenStack() " + stack );
	}
	
	public BaseScreen GetScreen()
	{
		return m_currentScreen;
	}
	
	public string GetScreenLabel()
	{
		return m_currentScreen == null ? string.Empty : m_currentScreen.GetLabel();
	}
	
	public string GetScreenName()
	{
		return m_currentScreen == null ? string.Empty : m_currentScreen.GetName();
	}
	
	public void Update()
	{	
		// LoadBackground is retried every frame until it succeeds, since it returns early while no
		// screen, theme or sprite is ready.
		if (s_bBackgroundLoaded == false) 
		{
			LoadBackground();
		}
		if (m_nFadeTimer > 0) 
		{
			FadeBackground();
		}
		
		if ( s_bInputDisabled == true ) 
		{
			return;
		}
		
		// While OverlayManager has an instance, Escape goes to the purchase overlay's back button
		// and GoBack is not reached here.
		if (Input.GetKeyDown (KeyCode.Escape)) 
		{
			if( PopupManager.IsShowing() )
			{
				PopupManager.ExecuteDefault();
			}
			else if( OverlayManager.GetInstance() != null )
			{
				OverlayManager.GetInstance().GetOverlay("PurchaseOverlay").GetComponent<PurchaseOverlay>().BackButton();
			}
			else
			{
				GoBack ();
			}
		}
		
		if( m_currentScreen == null )
		{
			//Screen has been swapped, rerun with new screen 
			return;
		}
		else if(Input.touchCount == 0)
		{
			//No touches, return
			return;	
		}
		
		bool bIsTouched = false;
		foreach( Touch t in Input.touches )//Get all touches for swipe
		{
			if( t.phase != TouchPhase.Ended )
			{
				// Squared movement this frame must exceed the sensitivity scaled to screen width;
				// sensitivity 10 on a 960-pixel-wide screen needs over 20, about 4.5 pixels.
				if( Mathf.Abs( t.deltaPosition.sqrMagnitude ) > ( m_currentScreen.GetSwipeSensitivity() * Screen.width / 480.0f ) )
				{
					bIsTouched = true;
					// Skipped touches still set bIsTouched, so a held finger there does not reset
					// the swipe state.
					if( t.position.y > Screen.height * UpperMargin || 
						( t.position.y < (Screen.height * s_fBottomMargin) 
						&& OverlayManager.GetInstance().IsVisible( "ToolOverlay" ) && m_currentScreen.InGame() ) )
					{
						continue;	//Don't allow swipes on profile bar and toolbars
					}
					
					// The first fast frame only records the start; a later fast frame sends one
					// swipe along the larger axis, and m_bEventSent blocks more until no touch
					// moves fast. Example: (100,200) to (160,210) gives Right.
					if( m_bSwiping == false )
					{
						m_bSwiping = true;
						m_vecLastPosition = t.position;
					}
					else if( m_bEventSent == false )
					{
						Vector2 vecSwipe = t.position - m_vecLastPosition;
						if( Mathf.Abs( vecSwipe.x ) > Mathf.Abs( vecSwipe.y ) )
						{
							m_currentScreen.HandleSwipe( vecSwipe.x > 0 ? SwipeDirection.Right : SwipeDirection.Left );
						}
						else
						{
							m_currentScreen.HandleSwipe( vecSwipe.y > 0 ? SwipeDirection.Up : SwipeDirection.Down );
						}
						m_bEventSent = true;
					}
				}
			}
			if( t.phase == TouchPhase.Ended )
			{
				// A short motionless release on InfiniteLevel counts as a tap, sent as a swipe
				// whose side depends on MainLogic.Flipped.
				if( t.deltaTime > 0.06f && t.deltaTime < 0.2f )
				{
					if( t.deltaPosition.sqrMagnitude == 0
					&& m_currentScreen.GetName() == "InfiniteLevel" && PopupManager.IsShowing() == false )
					{
						m_currentScreen.HandleSwipe(MainLogic.Flipped ? SwipeDirection.Left : SwipeDirection.Right);	
					}
				}
			}
		}
		
		if( bIsTouched == false )
		{
			m_bSwiping = false;
			m_bEventSent = false;
		}
	}
	
	public void SimulateSwipe( SwipeDirection direction )
	{
		if( m_currentScreen != null )
		{
			m_currentScreen.HandleSwipe( direction );
		}
	}
	
	/****Background Functions****/
	public void LoadBackground()
	{
		ThemeManager theme = ThemeManager.GetInstance();
		if ( m_currentScreen == null ) 
		{
			return;
		}
		else if( theme == null || theme.IsInitiated() == false )
		{
			return;
		}
		
		bool inGame = m_currentScreen != null && m_currentScreen.InGame();
		// In-game screens use the gameplay sprite, others the menu one.
		Sprite bgImage = inGame ? theme.GamePlayBackground : theme.Background;
		if ( bgImage == null )
		{
			return;
		}
		
		if( m_currentScreen.Background != null )
		{
			// Removes the screen's previous background in the same frame so only one exists.
			DestroyImmediate( m_currentScreen.Background );
		}
		Background = m_currentScreen.Background = new GameObject();
		SpriteRenderer bgRenderer = Background.AddComponent<SpriteRenderer>();
		bgRenderer.sprite = bgImage;
		Background.transform.position = new Vector3(0, 0, 30);
		Background.transform.localScale = new Vector3(1, 1, 1);
		Background.transform.parent = m_currentScreen.transform;
		Background.name = "Background";
			
		s_bBackgroundLoaded = true;
		// Starts the fade that Update runs through FadeBackground.
		m_nFadeTimer = 20;
	}

	void FadeBackground()
	{
		m_nFadeTimer--;
		if( Background != null )
		{
			SpriteRenderer bgRenderer = Background.GetComponent<SpriteRenderer>();
			if ( bgRenderer != null ) 
			{
				// Alpha rises as 1 - timer/20, so timer 15 gives 0.25, reaching opaque white at 0.
				bgRenderer.color = m_nFadeTimer <= 0 ? Color.white : new Color( 1.0f, 1.0f, 1.0f, 1.0f - ( m_nFadeTimer / 20.0f) );
			}
		}
	}
	
	public void SetInputEnabled( bool enabled )
	{
		// Static, so the flag outlives scene changes and is shared by every caller.
		s_bInputDisabled = !enabled;
	}
}
