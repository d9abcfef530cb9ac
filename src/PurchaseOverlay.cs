/*
 * Draws an immediate-mode GUI top bar with an animated screen title, a back or pause button and a
 * coin-count button. Start loads the coin textures and calls ScreenResized, which rebuilds every
 * rect and style from the screen size and records each rect's starting y in an array matched by
 * index. Update passes those two arrays to the inherited UpdateAnimation and, unless a popup is
 * open, counts down the title, no-coins and highlight timers that OnGUI reads to tint, resize and
 * retitle the bar. SetTutorial, SetPauseButton and OnLevelWasLoaded set the flags that decide
 * which buttons appear and whether they go back, open a popup or open a coin screen.
 */
using UnityEngine;
using System;

public class PurchaseOverlay : BaseOverlay {

	private const float TITLE_ANIMATION_DURATION = 60.0f;

	public Texture2D BackIcon;
	public Texture2D TutorialBackIcon;
	public Texture2D PauseIcon;
	public Texture2D SaveIcon;
	public Texture2D TopBar;
	private Texture m_addCoinsTexture;
	private Texture m_moreCoinsTexture;

	public GUISkin GuiSkin;

	private Persistent<Rect> backRect;
	private Persistent<Rect> titleRect;
	private Persistent<Rect> coinRect;
	private Persistent<Rect> coinIconRect;
	private Persistent<Rect> addCoinsRect;
	private Persistent<Rect> topBarRect;
	private Persistent<Rect> moreRect;
	/// <summary>
	/// Holds the rects in the same order as m_arrInitialOffsets, so index i of each array describes
	/// one element.
	/// </summary>
	private Persistent<Rect>[] m_arrRects;
	private float[] m_arrInitialOffsets;

	/// <summary>
	/// Starts true, so until SetTutorial runs the back button shows TutorialBackIcon and the coin
	/// button is hidden unless m_bCoinIcon is set.
	/// </summary>
	private bool m_bTutorialMode = true;
	private float m_fFontSize;
	private float m_fPadding;

	private Color m_backgroundColor;

	private GUIStyle m_topStyle;
	private GUIStyle m_addCoinsStyle;
	private GUIStyle m_titleStyle;

	private String m_strTitle = string.Empty;
	private String m_strNextTitle = string.Empty;

	/// <summary>
	/// Titles longer than this many characters get a proportionally smaller font in OnGUI.
	/// </summary>
	private static int s_nTitleLengthThreshold = 5;

	public override void Start(){
		m_moreCoinsTexture	= Resources.Load( "purchase/add_coins", 	typeof(Texture) ) as Texture;
		m_addCoinsTexture 	=  PurchaseManager.GetInstance().GetCoinTexture(CoinSize.Small);

		m_backgroundColor = ConstantManager.COLORS[0];
		// Rects and styles are built here, before base.Start and before the first OnGUI reads
		// them.
		ScreenResized();
		base.Start();

	}

	public override void ScreenResized(){
		// Font size and padding scale with screen height. For example, a height of 1080 gives a
		// font of 64.8 (64 once cast in the styles) and a padding of 10.8.
		m_fFontSize = Screen.height * 0.06f;
		m_fPadding = Screen.height * 0.01f;
		
		topBarRect  	= new Persistent<Rect>( new Rect(0.0f, 0.0f, Screen.width * 0.73f, Screen.width * 0.16f) );
		
		backRect    	= new Persistent<Rect>( new Rect(m_fPadding, m_fPadding,    						  10.0f * m_fPadding, 8.0f * m_fPadding ) );
		// The right edge of the coin button is Screen.width - 26p + 25p, which is one padding from
		// the screen edge.
		addCoinsRect	= new Persistent<Rect>( new Rect(Screen.width - 26.0f * m_fPadding, m_fPadding, 25.0f * m_fPadding, 8.0f * m_fPadding ) );
		
		coinRect    	= new Persistent<Rect>( new Rect(Screen.width * 0.80f, 2.0f, Screen.width * 0.17f, Screen.height * 0.045f ) );
		coinIconRect	= new Persistent<Rect>( new Rect(coinRect.Value.x - Screen.width * 0.07f, 2.0f, Screen.width * 0.055f, Screen.height * 0.045f ) );
		
		// Sits inside the coin button, starting 55% of the way down it, with the same x and width
		// and a fifth of its height.
		moreRect	= new Persistent<Rect>(	new Rect(addCoinsRect.Value.x, 
													 m_fPadding + addCoinsRect.Value.size.y * 0.55f, 
													 addCoinsRect.Value.width, 
													 addCoinsRect.Value.height * 0.2f) );
		// Fills the gap between the back button's right edge (p + 10p = 11p) and the coin button's
		// left edge.
		titleRect    	= new Persistent<Rect>( new Rect(m_fPadding + backRect.Value.width, m_fPadding, addCoinsRect.Value.x - backRect.Value.xMax, 8.0f * m_fPadding ) );

		m_arrRects = new Persistent<Rect>[]{ backRect, titleRect, coinRect, coinIconRect, addCoinsRect, topBarRect, moreRect };
		m_arrInitialOffsets = new float[]{ backRect.Value.min.y, titleRect.Value.min.y, 
										   coinRect.Value.min.y, coinIconRect.Value.min.y, 
										   addCoinsRect.Value.min.y, topBarRect.Value.min.y,
										   moreRect.Value.min.y };

		// GUIStyle is a class, so these edits change the styles held by GuiSkin itself.
		m_topStyle = GuiSkin.GetStyle("TopBar");
		m_topStyle.fontSize = (int)m_fFontSize;
		
		m_titleStyle = GuiSkin.GetStyle("Title");
		
		m_addCoinsStyle = GuiSkin.GetStyle( "AddCoins" );
		m_addCoinsStyle.fontSize = (int)( m_fFontSize * 0.5f );
		m_addCoinsStyle.padding.top = (int)m_fPadding;
		m_addCoinsStyle.padding.bottom = (int)( m_fPadding * 4.15f );
		m_addCoinsStyle.padding.left = (int)m_fPadding;
		m_addCoinsStyle.padding.right = (int)m_fPadding;
		m_addCoinsStyle.alignment = TextAnchor.UpperCenter;

		// Sets the inherited target to minus a fifth of the screen height, so a height of 1080
		// gives -216.
		m_fAnimationTarget = -0.2f * Screen.height;

	}

	public void Update(){

		UpdateAnimation( m_arrRects, m_arrInitialOffsets );
		// The slide animation keeps running while a popup is open, but the title change and both
		// countdowns pause.
		if( PopupManager.IsShowing() ) return;
		CheckTitle();
		if( m_nNotTimer >= 0 ) --m_nNotTimer;
		if( m_nHighlightTimer >= 0 ) --m_nHighlightTimer;

	}

	private void OnGUI(){

		if( !m_bVisible ) return;

		GUI.skin = GuiSkin;
		
		// For a 10-character title with a base of 64.8, the size is 64.8 * 5 / 10, which is 32.
		if( m_strTitle.Length > s_nTitleLengthThreshold ){ m_titleStyle.fontSize = (int)(m_fFontSize * s_nTitleLengthThreshold / m_strTitle.Length); }
		else						  					 { m_titleStyle.fontSize = (int)m_fFontSize; }

		GUI.color = ConstantManager.COLORS[0];
		GUI.Label( titleRect.Value, m_strTitle, m_titleStyle );
		
		GUI.backgroundColor = m_backgroundColor;
		GUI.color = Color.white;
		// Only the tutorial icon is chosen ahead of the pause icon, and the pause icon ahead of
		// the back icon.
		if( m_bQuitButton || m_bTutorialMode ){
			if ( GUI.Button( backRect.Value, new GUIContent(m_bTutorialMode ? TutorialBackIcon : ( m_bPauseButton ? PauseIcon : BackIcon ) ), m_topStyle )){ BackButton(); }
		}

		// In tutorial mode without the coin icon, only the title and back button are drawn.
		if( m_bTutorialMode && ! m_bCoinIcon ) return;

		bool isSave = false;

		if( !isSave ){
			if( m_nNotTimer > 0 || m_nHighlightTimer > 0 ){
				// PingPong swings between 0 and 1 over time, so the coin button pulses between
				// white and red while either timer runs.
				float intensity = Mathf.PingPong(Time.time, 1);
				GUI.color = new Color(1f, intensity, intensity, 1f);
			}
			
		}

		if( m_nHighlightTimer > 0 ){
			// The timer runs from 50 down to 0. The value 0.5 - |t/50 - 0.5| peaks at 0.5 when the
			// timer is 25, and halving it gives 0.25. So the font grows by up to 25% midway and is
			// back to normal at both ends.
			float percentage = m_nHighlightTimer / 50.0f;
			percentage = (0.5f - Mathf.Abs(percentage - 0.5f)) * 0.5f;
			m_addCoinsStyle.fontSize = (int)( m_fFontSize * 0.5f * (1 + percentage) );
		} else {
			m_addCoinsStyle.fontSize = (int)( m_fFontSize * 0.5f );
		}

		if( GUI.Button( addCoinsRect.Value, new GUIContent( UserManager.GetCoins().ToString(), m_addCoinsTexture ), m_addCoinsStyle ) ){
			CoinCarouselScreen();
		}

		// Reuses the title style at 40% size and half alpha for the label below the coin count.
		// The next OnGUI resets the title size before drawing the title.
		m_titleStyle.fontSize = (int)( m_fFontSize * 0.4f ); 
		GUI.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
		GUI.Label( moreRect.Value, new GUIContent( "TXT_OVERLAY_MORECOINS".L(), m_moreCoinsTexture ), m_titleStyle );
		
	}
	
	public void BackButton(){
		if( PopupManager.IsShowing() ) return;

		// Without the pause button this simply goes back. With it, a pause popup opens and its
		// first button leaves the game.
		if( !m_bPauseButton ) ScreenManager.GetInstance().GoBack();
		else{

			bool challenge = MainLogic.ChallengeData != null;

			if( UserManager.GameState == MainLogic.GameState.MultiPlayer ){

				// In multiplayer only the leave button has a callback, which goes to OnlineScreen.
				PopupManager.PopupCallback leaveCallback = delegate(){
					ScreenManager.GetInstance().Go("OnlineScreen");
				};
				
				PopupManager.Show(	"TXT_TITLE_MULTIPLAYER_PAUSED", new string[]{ "FORFL", "FORFR", "TXT_MULTIPLAYER_WARNING" }, 
									new String[]{ "TXT_MENU_LEAVE", "TXT_MENU_STAY" }, 
									new PopupManager.PopupCallback[]{ leaveCallback }, 1,
									PopupManager.PopupType.IMAGES_AND_TEXT);

			} else {
				PopupManager.PopupCallback challengeCallback = delegate(){
					ScreenManager.GetInstance().Go( "ChallengeCarousel" );
				};
				
				PopupManager.PopupCallback backCallback = ScreenManager.GetInstance().GoBack;

				// Outside multiplayer, the first button returns to the challenge carousel when
				// challenge data exists and otherwise goes back. The second entry is null, so the
				// resume or stay button only closes the popup.
				PopupManager.Show(	m_bTutorialMode ? "TXT_TITLE_TUTORIAL_PAUSED" : "TXT_TITLE_POPUP_PAUSED", 
									new string[]{ "PAUSL", "PAUSR", m_bTutorialMode ? "TXT_POPUP_TUTORIAL_ZZZ" : "TXT_POPUP_ZZZ" }, 
									new String[]{ challenge ? "CHALLENGE_MENU" : "MAIN_MENU", m_bTutorialMode ? "TXT_MENU_STAY" : "TXT_POPUP_RESUME" }, 
									new PopupManager.PopupCallback[]{ challenge ? challengeCallback : backCallback, null }, 1,
									PopupManager.PopupType.IMAGES_AND_TEXT);
			}

		}
	}

	public void CoinCarouselScreen(){

		// The coin screen cannot open during a new multiplayer game or while a popup is open.
		if( UserManager.GameState == MainLogic.GameState.MultiPlayer 
			&& UserManager.NewGame ) return;

		if( PopupManager.IsShowing() ) return;
	
		if( m_bTutorialMode ){

			// The TUTORIAL_COINS preference makes the reward one-time: once it is 1, the popup
			// only confirms and advances the tutorial.
			if( PlayerPrefs.GetInt( "TUTORIAL_COINS" , 0 ) == 1 ){
				PopupManager.Show( "TXT_TITLE_POPUP_COINS", 
								   new string[]{ "COIN" , 
								   				 LocalizationExtension.NL( "$c|" + ConstantManager.TUTORIAL_COIN_REWARD ),
									  			 "TXT_POPUP_COINS_RECEIVED" }, 
									  new string[]{ "OK" }, 
									  new PopupManager.PopupCallback[]{ delegate {
									  	FindObjectOfType<TutorialScript>().Advance();
									  } }, 0,
									  PopupManager.PopupType.IMAGE_AND_PRICE );
			} else {
				PopupManager.Show( "TXT_TITLE_POPUP_COINS", 
								   new string[]{ "COIN" , 
								   				 LocalizationExtension.NL( "$c|" + ConstantManager.TUTORIAL_COIN_REWARD ),
									  			 "TXT_POPUP_HERE" }, 
									  new string[]{ "ACCEPT" }, 
									  new PopupManager.PopupCallback[]{ delegate { 
									  	// The flag is set before the coins are added, and the
									  	// tutorial advances only after the player accepts.
									  	PlayerPrefs.SetInt( "TUTORIAL_COINS", 1 );
									  	UserManager.AddCoins( ConstantManager.TUTORIAL_COIN_REWARD );
										FindObjectOfType<TutorialScript>().Advance();
										} }, 0,
									  PopupManager.PopupType.IMAGE_AND_PRICE );
			}

		} else {

			MainLogic mainLogic = FindObjectOfType< MainLogic >();
			// ScoreOverlay.SetMoreCoinsButtonPressed makes its next StoreScore skip counting a
			// played game.
			if( mainLogic != null ) mainLogic.Score.SetMoreCoinsButtonPressed();
			ScreenManager.GetInstance().Go( "CoinCarousel" );

		}

	}

	/// <summary>
	/// Runs a 60-frame title swap. Above 30 frames x follows BackEaseIn, at exactly 30 the text
	/// switches to m_strNextTitle, and below 30 BackEaseOut brings it in. Only x changes.
	/// </summary>
	public void CheckTitle(){
		
		if( m_nChangeTitleTimer > 0 ){
			
			--m_nChangeTitleTimer;

			if( m_nChangeTitleTimer == 30.0f ){
				m_strTitle = m_strNextTitle;
			}

			bool firstHalf = m_nChangeTitleTimer > 30;
			
			float xPosition = firstHalf ? Util.BackEaseIn( m_nChangeTitleTimer - 30.0f, Screen.width * 0.6f, -Screen.width * 0.2f, 30.0f ) 
								  : Util.BackEaseOut( m_nChangeTitleTimer, Screen.width * 0.2f, Screen.width * 0.2f, 30.0f );
			titleRect.Value = new Rect( xPosition, titleRect.Value.y, titleRect.Value.width, titleRect.Value.height );

		} else {

			// The no-coins text takes precedence over the screen label for as long as m_nNotTimer
			// runs. Changes requested mid-swap wait until the timer reaches 0.
			m_strNextTitle = ( m_nNotTimer > 0 ) ? "TXT_NOCOINS".L() : ScreenManager.GetInstance().GetScreenLabel();
			if( m_strNextTitle != m_strTitle ){
				m_nChangeTitleTimer = 60;
			}

		}

	}

	/// <summary>
	/// These timers count frames: Update decrements the no-coins and highlight timers, and
	/// CheckTitle decrements the title timer.
	/// </summary>
	private int m_nChangeTitleTimer;
	private int m_nNotTimer;
	private int m_nHighlightTimer;

	public void NotEnough(){
		// For 180 frames the title reads the no-coins text and the coin button pulses.
		m_nNotTimer = 180;
	}

	public void Highlight(){
		// Starts the 50-frame pulse and font swell of the coin button.
		m_nHighlightTimer = 50;
	}

	public void ChangeColor( Color color ){
		m_backgroundColor = color;
	}

	private bool m_bPauseButton;
	private bool m_bQuitButton;
	private bool m_bCoinIcon;

	public void SetTutorial( bool show, bool quitButton, bool coinIcon ){
		m_bTutorialMode = show;
		m_bQuitButton = quitButton;
		m_bCoinIcon = coinIcon;
	}

	public void SetPauseButton( bool pause ){
		m_bPauseButton = pause;
	}

	public void OnLevelWasLoaded( int level ){
		// The pause button shows when a MainLogic or MultiplayerLogic exists in the loaded level,
		// and the quit/back button only when no QuitScreen exists.
		m_bPauseButton = FindObjectOfType<MainLogic>() != null || FindObjectOfType<MultiplayerLogic>();
		m_bQuitButton = FindObjectOfType<QuitScreen>() == null;
	}
	
}
