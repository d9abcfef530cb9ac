/*
 * Runs an interactive swipe tutorial on top of MainLogic, stepping a counter on each correct swipe
 * the game reports and reacting with text, icons, a moving finger, highlight arrows and overlays.
 * CorrectSwipe is the central state machine keyed by m_nCorrectSwipes, while DelaySwipe freezes
 * play. Update thaws play when the freeze timer runs out, and it also drives the fades, the intro
 * text sequence and the slowed time scale. Init must supply the MainLogic before any swipe, delay
 * or intro step, since all of them call into it. SimpleMode skips tracking, the intro sequence and
 * the Powerup hook, and makes SetEnabled toggle the visuals and overlays.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialScript : MonoBehaviour
{
	// Tutorial text constants
	const int POWERUP_START = 7;

	/// <summary>
	/// Positions are viewport fractions for GUIText and GUITexture; text sits on the right (0.75)
	/// normally and on the left (0.25) after the flip powerup.
	/// </summary>
	const float FULLSCREEN_X = 0.5f;
	const float RIGHT_X = 0.75f;
	const float LEFT_X = 0.25f;
	const float DOWN_Y = 0.5f;
	const float TOP_Y = 0.7f;
	const float MIDDLE_Y = 0.64f;
	const float INTRO_Y = 0.58f;
	/// <summary>
	/// Font sizes are for an 800-pixel-tall screen and are scaled by Screen.height/800 in
	/// ChangeText, so 24 becomes 48 at 1600 pixels.
	/// </summary>
	const float FULLSCREEN_SIZE = 33.0f;
	const float RIGHT_SIZE = 24.0f;

	// Intro animation constants
	const float INTRO_ANIMATION_DURATION = 60.0f;
	const float INTRO_ALPHA_STEP = 0.04f;

	// Tutorial freeze factor
	const float FREEZE_FACTOR = 0.05f;

	/// <summary>
	/// When true, only the finger and text are shown: no intro sequence, no tracking, no powerup
	/// hook, and no overlay or achievement setup in Awake.
	/// </summary>
	public bool SimpleMode = true;

	/// <summary>
	/// Finger travel per frame in world units; it is applied every Update without deltaTime, so it
	/// keeps its speed while the tutorial is frozen.
	/// </summary>
	Vector3 m_vecSpeed = new Vector3(0.07f, 0.0f);
	bool m_bEnabled = true;
	/// <summary>
	/// When false, correct swipes are ignored until Advance re-enables advancing; it is cleared at
	/// steps 6 and 7 and after each powerup highlight.
	/// </summary>
	bool m_bAdvanceBySwiping = true;
	/// <summary>
	/// When false, ChangeText always picks entry 0 instead of cycling by swipe count; it is cleared
	/// once the powerup highlights begin.
	/// </summary>
	bool m_bChangeTexts = true;
	/// <summary>
	/// Centered large layout, used only until the first correct swipe clears it.
	/// </summary>
	bool m_bFullscreenText = true;
	string m_strIntroText = string.Empty;
	float m_fAlphaInc = 0.02f;

	MainLogic m_logic;
	NotificationArrow m_notificationArrow;
	bool m_bFlipped = false;
	bool m_bFrozen  = false;
	bool m_bShowColorblindButton = false;
	bool m_bFadeBackgroundOut = false;
	bool m_bMoveTextUp = false;
	bool m_bFadeTextOut = false;
	bool m_bFadeTextIn = false;
	/// <summary>
	/// Counts down in Update; reaching zero unfreezes play and prompts another swipe.
	/// </summary>
	float m_fFreezeTimer = 0.0f;
	/// <summary>
	/// Set by DelaySwipe; while it is positive, swipes only thaw the game and reduce it instead of
	/// counting as progress.
	/// </summary>
	float m_fDelayTimer = 0.0f;
	int m_nIntroText = 0;
	/// <summary>
	/// Starting at the full duration means the first intro step needs twice the duration, about 60
	/// more frames at 60 fps.
	/// </summary>
	float m_fAnimationTimer = INTRO_ANIMATION_DURATION;
	float m_fAlpha = INTRO_ALPHA_STEP;
	int m_nCorrectSwipes = 0;
	int m_nWrongSwipes = 0;
	bool m_bWrongSwipe = false;
	/// <summary>
	/// Swipes left before the tutorial ends on its own; starting at int.MaxValue keeps it from
	/// reaching zero until a powerup highlight sets it to 3.
	/// </summary>
	int m_nForcedSwipeCounter = int.MaxValue;
	/// <summary>
	/// Swipe count at which the tutorial ends; the popup's keep-going choice raises it by 20.
	/// </summary>
	int m_nEndGame = 45;
	PowerupManager.PowerupType m_activePowerup = PowerupManager.PowerupType.None;
	/// <summary>
	/// Number of distinct buyable powerup types seen, kept in step with m_arrBuyablePowerups.
	/// </summary>
	int m_nBuyablePowerups = 0;
	List<PowerupManager.PowerupType> m_arrBuyablePowerups;
	Rect m_colorblindRect;

	/// <summary>
	/// Screen-pixel anchors for highlight arrows; they are static and recomputed from the current
	/// screen size in each Awake.
	/// </summary>
	static Vector2 s_vecPurchaseHighlightPosition;
	static Vector2 s_vecSlowHighlightPosition;
	static Vector2[] s_arrPowerupHighlightPosition;

	/// <summary>
	/// Incremented per arrow; the first arrow gets no label, later ones show 1, 2, 3 and so on.
	/// </summary>
	int m_nArrowIndex = -1;

	// Design objects
	public GameObject NotificationArrowTemplate;
	public GUIText TextMain;
	public GUIText TextIntro;
	public GUIText TextSecondary;
	public GUITexture TextureMain;
	public GUITexture TextureBackground;
	public Texture2D[] TutorialIcons;
	public Texture2D[] PowerupIcons;
	public GameObject Finger;
	public GameObject Key;

	/// <summary>
	/// Counts the extra swipes spent at swipe ten before the third powerup highlight, at most 2.
	/// </summary>
	int m_nMagnetPowerupDelay = 0;

	void Awake()
	{		
		m_bEnabled = true;

		Key.SetActive(false);
		// The finger starts in the first palette colour; SetColor later follows the score colour.
		Finger.GetComponent<SpriteRenderer>().color = ConstantManager.COLORS[0];

		// Initial text
		ChangeText();

		// Called without an overlay name, unlike the named calls below; the purchase overlay is
		// shown again only when PLAYED_TUTORIAL is already 1.
		OverlayManager.GetInstance().SetVisible(false);

		// Setup buyable powerups list
		m_arrBuyablePowerups = new List<PowerupManager.PowerupType>();

		// Full mode only: achievements stay suspended until OnDestroy, and returning players see
		// the purchase overlay from the start.
		if(!SimpleMode)
		{
			// Disable achievements
			AchievementManager.GetInstance().SuspendAchievements(true);

			// Init positions
			m_colorblindRect = new Rect(Screen.width * 0.1f, Screen.height*0.1f, Screen.width*0.8f, Screen.width*0.2f);
			float ratio = (float)Screen.width/Screen.height;
			// Sets the x scale to the current y scale and the y scale to y times width/height, so
			// on a 1080x1920 screen y becomes 0.5625 of x.
			TextureMain.transform.localScale = new Vector3(TextureMain.transform.localScale.y, TextureMain.transform.localScale.y*ratio, 1);

			// Set tutorial overlays
			if(PlayerPrefs.GetInt("PLAYED_TUTORIAL", 0) == 1)
			{
				OverlayManager.GetInstance().SetVisible(true, "PurchaseOverlay");
				OverlayManager.GetInstance().GetOverlay("PurchaseOverlay").GetComponent<PurchaseOverlay>().SetTutorial(true, true, true);
			}
		}
		else
		{
			TextureBackground.enabled = false;
		}

		// Set tutorial overlays positions
		s_vecPurchaseHighlightPosition = new Vector2(Screen.width * 0.725f, Screen.height * 0.05f);
		s_vecSlowHighlightPosition = new Vector2(Screen.width * 0.035f, Screen.height * 0.9f);
		// Four powerup button anchors 0.2 screen widths apart at 90% height; CorrectSwipe picks
		// index swipes minus 8 for swipes 8 to 11.
		s_arrPowerupHighlightPosition = new Vector2[4] {new Vector2(Screen.width * 0.215f, Screen.height * 0.9f),
													  new Vector2(Screen.width * 0.415f, Screen.height * 0.9f),
													  new Vector2(Screen.width * 0.615f, Screen.height * 0.9f),
													  new Vector2(Screen.width * 0.815f, Screen.height * 0.9f)};

		if(!SimpleMode)
		{
			// Track start
			TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Gameplay, "Tutorial", "Started");
		}

		// Hide tutorial text
		TextMain.enabled = false;
	}

	void OnDestroy()
	{
		// Update lowers timeScale while frozen, so it must be restored here or the next scene
		// would run at 5% speed.
		Time.timeScale = 1.0f;

		// Enable achievements
		AchievementManager.GetInstance().SuspendAchievements(false);

		if(!SimpleMode)
		{
			// Restores the margin lowered at step 1, in case the tutorial is left during that
			// step.
			ScreenManager.UpperMargin = 1.0f;
			OverlayManager.GetInstance().GetOverlay("ToolOverlay").GetComponent<ToolOverlay>().SetTutorial(false, 10);
		}

		// Also set in EndTutorial, so leaving early still counts as having played.
		PlayerPrefs.SetInt("PLAYED_TUTORIAL", 1);
	}

	// Pass logic script reference
	public void Init(MainLogic logic)
	{
		// Must run before any swipe, DelaySwipe call or intro step, since all of them call into
		// m_logic; in full mode input stays off until the intro finishes.
		m_logic = logic;
		if(!SimpleMode)
		{
			m_logic.SetInput(false);
			m_logic.SetBackName("MainScreen");
		}
	}

	// Notify tutorial of score color change
	public void SetColor(int index)
	{
		// Chained assignment: TextMain and TextIntro both get the palette colour at index.
		TextMain.color = 
		TextIntro.color = ConstantManager.COLORS[index];
		Finger.GetComponent<SpriteRenderer>().color = ConstantManager.COLORS[index];
	}

	// True if finger/text visibility is enabled
	public bool IsEnabled()
	{
		return m_bEnabled;
	}

	// Enable/disable finger and text visibility
	public void SetEnabled(bool enabled)
	{
		// Simple mode toggles finger and text and shows the overlays while the tutorial is hidden;
		// the tool overlay stays hidden during a challenge. In full mode only disabling has an
		// effect, which shows the overlays.
		if(SimpleMode)
		{
			m_bEnabled = enabled;
			SetTutorialVisibility(enabled);
			OverlayManager.GetInstance().SetVisible(!enabled, "PurchaseOverlay");
			OverlayManager.GetInstance().SetVisible(!enabled && MainLogic.ChallengeData==null, "ToolOverlay");
		}
		else if(!enabled)
		{
			OverlayManager.GetInstance().SetVisible(true);
		}
	}

	// Visibility
	public void SetTutorialVisibility(bool tutorialVisible)
	{
		SetTutorialVisibility(tutorialVisible, false);
	}

	public void SetTutorialVisibility(bool tutorialVisible, bool popupVisible)
	{
		Finger.SetActive(tutorialVisible);
		TextMain.enabled = tutorialVisible;
		TextIntro.enabled = tutorialVisible;
	}

	// Returns the frozen state of the
	// tutorial
	public bool IsFrozen()
	{
		return m_bFrozen;
	}

	// When a powerup is visible
	public void Powerup(PowerupManager.PowerupType type)
	{
		// Simple mode ignores powerups entirely, including the buyable list.
		if(SimpleMode)
			return;
		
		// At specific times
		bool special = false;
		// Each powerup type counts as special only at its own swipe count, from 7 for Slow up to
		// 11 for Life.
		switch(type)
		{
		case PowerupManager.PowerupType.Slow:
			special = (m_nCorrectSwipes == 7);
			break;
		case PowerupManager.PowerupType.Fast:
			special = (m_nCorrectSwipes == 8);
			break;
		case PowerupManager.PowerupType.Magnet:
			special = (m_nCorrectSwipes == 9);
			break;
		case PowerupManager.PowerupType.Wildcard:
			special = (m_nCorrectSwipes == 10);
			break;
		case PowerupManager.PowerupType.Life:
			special = (m_nCorrectSwipes == 11);
			break;
		}

		if(special)
		{
			NewHighlightArrow();
			DelaySwipe();
			Advance();
			// ChangeText runs last so that the powerup's own text, indexed by its enum value,
			// replaces any text that Advance set through CorrectSwipe.
			ChangeText(ConstantManager.TUTORIAL_POWERUPS, (int)type, PowerupIcons);
		}

		m_activePowerup = type;
		
		// GetPowerups is indexed by the enum's integer value; each buyable type is recorded once,
		// so the counter counts distinct types.
		if(PowerupManager.GetInstance().GetPowerups()[(int)type].IsBuyable() 
		   && !m_arrBuyablePowerups.Contains(type))
		{
			m_arrBuyablePowerups.Add(type);
			m_nBuyablePowerups++;
		}
	}

	// Advance without correct swipe
	public void Advance()
	{
		// Forces a step even while swipe advancing is off, by enabling it and running the
		// correct-swipe logic without a MainLogic.
		if(!m_bAdvanceBySwiping)
			m_bAdvanceBySwiping = true;
		
		CorrectSwipe(null);
	}

	// Correct swipe notification
	public void CorrectSwipe(MainLogic logic)
	{
		// Ditch intro string
		if(m_bMoveTextUp || m_bFadeTextIn || m_bFadeTextOut)
		{
			// A swipe during the intro animation cancels it and restores the current tutorial text
			// at once.
			m_bMoveTextUp = m_bFadeTextIn = m_bFadeTextOut = false;
			TextIntro.enabled = false;
			Key.GetComponent<SpriteRenderer>().enabled = false;
			ChangeText();
		}
		m_bFullscreenText = false;

		// If timer is active
		if(m_fDelayTimer > 0)
		{
			m_bFrozen = false;
			m_logic.SetInput(true);
			// With m_bFrozen already false the divisor is 1, so at 60 fps each swipe here removes
			// about one unit from the delay.
			m_fDelayTimer -= Time.smoothDeltaTime * INTRO_ANIMATION_DURATION  / (m_bFrozen?FREEZE_FACTOR:1.0f);
			return;
		}

		// Timer is low, advance and proceed
		if(!m_bAdvanceBySwiping)
			return;

		// The cases below read this counter; step 3, step 10 and the ending adjust it further.
		m_nCorrectSwipes++;

		// Change text
		if(m_bChangeTexts || m_bWrongSwipe)
		{
			// After a wrong swipe the hint is replaced, even when texts no longer cycle.
			m_bWrongSwipe = false;
			ChangeText();
			TextIntro.enabled = false;
		}

		// Individual cases
		switch(m_nCorrectSwipes)
		{
		case 1:
			// First correct swipe, hide finger
			Finger.SetActive(false);
			// Lowers UpperMargin to TOP_Y while the colorblind button shows; step 2 resets both.
			ScreenManager.UpperMargin = TOP_Y;
			m_bShowColorblindButton = true;
			break;

		case 2:
			// Second correct swipe, show highscore text, and freeze
			ScreenManager.UpperMargin = 1.0f;
			m_bShowColorblindButton = false;
			m_logic.ShowScore(true);
			DelaySwipe();

			// Show purchase overlay
			if(PlayerPrefs.GetInt("PLAYED_TUTORIAL", 0) == 0)
			{
				// Only first-time players see the purchase overlay here; returning players already
				// got it in Awake.
				OverlayManager.GetInstance().SetVisible(true, "PurchaseOverlay");
				OverlayManager.GetInstance().GetOverlay("PurchaseOverlay").GetComponent<PurchaseOverlay>().SetTutorial(true, true, false);
			}
			break;

		case 3:
			// After powerup hidden text, advance and continue
			m_nCorrectSwipes++;
			// Swipe 3 counts twice: the count jumps to 4, the text skips an entry, and control
			// falls through to the first powerup.
			ChangeText();
			goto case 4;

		case 4:
			// Show first powerup
			PowerupManager.GetInstance().InitPowerup(PowerupManager.PowerupType.Flip);
			// Steps 4 and 5 each spawn a powerup and freeze play until the freeze timer runs out.
			DelaySwipe();
			break;

		case 5:
			// Show second powerup
			PowerupManager.GetInstance().InitPowerup(PowerupManager.PowerupType.RandomColor);
			DelaySwipe();
			break;

		case 6:
			// Freeze the tutorial and display a highlight
			// arrow over the purchase equipment button
			if(PlayerPrefs.GetInt("PLAYED_TUTORIAL", 0) == 0)
			{
				OverlayManager.GetInstance().SetVisible(true, "PurchaseOverlay");
				OverlayManager.GetInstance().GetOverlay("PurchaseOverlay").GetComponent<PurchaseOverlay>().SetTutorial(true, true, true);
			}

			// Freeze tutorial and disable input
			m_bFrozen = true;
			m_logic.SetInput(false);
			// From here the count moves on only through Advance.
			m_bAdvanceBySwiping = false;

			// Create highlight arrow
			NewHighlightArrow(s_vecPurchaseHighlightPosition, false);
			break;

		case 7:
			// Show tool overlay, and display a highlight arrow
			// over the slow tool button
			OverlayManager.GetInstance().SetVisible(true, "ToolOverlay");
			// Index 0 in the tool overlay matches the slow tool highlighted below; the later
			// powerup steps pass 1 to 4.
			OverlayManager.GetInstance().GetOverlay("ToolOverlay").GetComponent<ToolOverlay>().SetTutorial(true, 0);

			// Create highlight arrow
			NewHighlightArrow(s_vecSlowHighlightPosition, true);

			// Disable swiping
			m_bAdvanceBySwiping = false;

			// Wait on a delayed popup archive
			DelaySwipe();
			break;

		default:
			// End tutorial if it's condensed
			if(ConstantManager.SHORT_TUTORIAL && m_nCorrectSwipes == 8)
			{
				// In the short tutorial swipe 8 ends it, though the checks below still run for
				// that swipe.
				EndTutorial();
			}

			// Not a special powerup situation
			if(m_nCorrectSwipes == 10 && m_nMagnetPowerupDelay < 2)
			{
				// Reaching 10 rolls back to 9 twice; the third arrival at 10 goes on to the third
				// powerup highlight (index 2).
				m_nCorrectSwipes--;

				// Two more 
				m_nMagnetPowerupDelay++;
			}
			else if(m_nCorrectSwipes > POWERUP_START && m_nCorrectSwipes-POWERUP_START-1 < s_arrPowerupHighlightPosition.Length)
			{
				// Create highlight arrow
				NewHighlightArrow(s_arrPowerupHighlightPosition[m_nCorrectSwipes-POWERUP_START-1], true);

				// Display overlay
				OverlayManager.GetInstance().GetOverlay("ToolOverlay").GetComponent<ToolOverlay>().SetTutorial(true, m_nCorrectSwipes-POWERUP_START);

				// A forced-swipe count of 3 allows three more plain swipes (3 down to 0), and the
				// fourth ends the tutorial unless another highlight resets the count first.
				m_bChangeTexts = false;
				m_bFrozen = false;
				m_logic.SetInput(true);
				m_bAdvanceBySwiping = false;
				m_nForcedSwipeCounter = 3;
				DelaySwipe();
			}
			else if(m_nCorrectSwipes >= m_nEndGame || m_nForcedSwipeCounter == 0)
			{
				// Ends at m_nEndGame swipes or when the forced swipes run out; the popup can
				// extend both.
				EndTutorial();
			}
			else
			{
				m_nForcedSwipeCounter--;
				m_bFrozen = false;
				m_logic.SetInput(true);
				m_bAdvanceBySwiping = true;
				// A plain step: play resumes and any highlight arrow is removed.
				NewHighlightArrow();
			}
			break;
		}
	}

	// Notify tutorial has ended
	void EndTutorial()
	{
		// Track end
		TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Gameplay, "Tutorial", "Ended", "" + m_nCorrectSwipes);

		// Stored at once so the tutorial counts as played whichever popup button is chosen.
		PlayerPrefs.SetInt("PLAYED_TUTORIAL", 1);

		// Popup
		PopupManager.Show("TXT_TITLE_POPUP_CONGRATS", 
		                  new string[] {"CONG", "DIPL", "TXT_POPUP_YOU_READY"},
		                  new string[] {"TXT_KEEP_GOING", "OK"},
		                  new PopupManager.PopupCallback[] {
							(()=>{m_nForcedSwipeCounter = 20; m_nEndGame+=20;}),
							(()=>{PurchaseOverlay overlay = OverlayManager.GetInstance().GetOverlay("PurchaseOverlay").GetComponent<PurchaseOverlay>();
									// The second button clears the purchase overlay's tutorial
									// state and pause button, then goes to MainScreen; the first
									// keeps going with 20 more swipes and a forced-swipe count of
									// 20.
									overlay.SetTutorial(false, true, true);
									overlay.SetPauseButton(false); 
									ScreenManager.GetInstance().Go("MainScreen");})},
		                  1, PopupManager.PopupType.IMAGES_AND_TEXT);

		// Archive
		AchievementManager.GetInstance().SuspendAchievements(false);
		// Achievements are suspended during the tutorial, so they are resumed briefly to record
		// TUTORIAL and then suspended again.
		AchievementManager.GetInstance().Track("TUTORIAL", 1, AchievementManager.TargetType.Overwrite);
		AchievementManager.GetInstance().SuspendAchievements(true);

		// Hide purchase overlay
		OverlayManager.GetInstance().GetOverlay("PurchaseOverlay").GetComponent<PurchaseOverlay>().SetTutorial(false, true, true);
	}

	// Notify that this should wait
	public void DelaySwipe()
	{
		// Both timers restart together; Update thaws play when the freeze timer runs out, while
		// the delay timer falls only on swipes in CorrectSwipe.
		m_fDelayTimer = ConstantManager.TUTORIAL_SWIPE_DELAY;
		m_fFreezeTimer = ConstantManager.TUTORIAL_FREEZE_TIMER;
		m_bFrozen = true;
		m_logic.SetInput(false);
		TextureBackground.enabled = true;
		// Shows the background at 30% alpha, keeping its colour.
		TextureBackground.color = new Color(TextureBackground.color.r, TextureBackground.color.g, TextureBackground.color.b, 0.3f);
	}

	// Notify that this should change 
	// the tutorial for the wrong swipes
	public void WrongSwipe()
	{
		// Before swipe 8 every wrong swipe shows a hint; after that, only when the main text is
		// empty or a hint is already showing.
		if(m_nCorrectSwipes < 8 || TextMain.text == string.Empty || m_bWrongSwipe)
		{
			// Hints cycle by the wrong-swipe count, so with three hints the fourth wrong swipe
			// shows the first one again.
			TextMain.text = ConstantManager.TUTORIAL_WRONG_SWIPES[m_nWrongSwipes % ConstantManager.TUTORIAL_WRONG_SWIPES.Length].L();
			// Chained assignment makes the secondary text and the icon fully transparent, so only
			// the hint shows.
			TextSecondary.color = 
			TextureMain.color = new Color(0,0,0,0);
			m_bWrongSwipe = true;
			m_nWrongSwipes++;
		}
	}

	// Notify flip powerup
	public void Flip()
	{
		m_bFlipped = true;
		// Lays out the current text again on the left side, the mirror of the default right.
		ChangeText();
	}

	/// <summary>
	/// Shows a single finished string at the side position, with no fade-in, secondary text or
	/// icon; Update uses it for the swipe-again prompt.
	/// </summary>
	void ChangeText(string text)
	{
		float scale = Screen.height / 800.0f;

		TextMain.text = text;
		TextMain.transform.position = new Vector3(m_bFlipped?LEFT_X:RIGHT_X, MIDDLE_Y);
		TextMain.fontSize = (int)((m_bFullscreenText?FULLSCREEN_SIZE:RIGHT_SIZE)*scale);
		TextIntro.fontSize = TextMain.fontSize;
		TextSecondary.text = string.Empty;
		TextureMain.enabled = false;
	}

	void ChangeText()
	{
		// The modulo wraps past the end of the list, so counts beyond its length reuse earlier
		// entries.
		int tutorialIndex = m_bChangeTexts?m_nCorrectSwipes % ConstantManager.TUTORIAL_CORRECT_SWIPES.Length:0;

		// Change text
		ChangeText(ConstantManager.TUTORIAL_CORRECT_SWIPES, tutorialIndex, TutorialIcons);
	}

	/// <summary>
	/// Each entry is a string array: element 0 is the main text and an optional element 1 is the
	/// secondary text, both passed through L().
	/// </summary>
	void ChangeText(string[][] textArray, int tutorialIndex, Texture2D[] textureArray)
	{
		float scale = Screen.height / 800.0f;

		string[] tutorialStrings = textArray[tutorialIndex];

		// Get current text
		string mainText = tutorialStrings[0].L();
		string secondaryText = tutorialStrings.Length>1?tutorialStrings[1].L():string.Empty;
		// Falls back to the first palette colour before Init, as in the call from Awake; alpha
		// starts at 0 so Update can fade the text in.
		Color color = (m_logic==null)?ConstantManager.COLORS[0]:m_logic.GetColor();
		color = new Color(color.r, color.g, color.b, 0);

		// Fade in
		m_bFadeTextIn = true;

		TextMain.text = mainText;
		TextMain.color = color;
		// Full-screen text is centered at (0.5, 0.5); otherwise it sits left or right by flip
		// state, at 0.7 when a secondary line follows and at 0.64 when alone.
		TextMain.transform.position = new Vector3(m_bFullscreenText?FULLSCREEN_X:m_bFlipped?LEFT_X:RIGHT_X, 
		                                          m_bFullscreenText?FULLSCREEN_X:tutorialStrings.Length==1?MIDDLE_Y:TOP_Y, 
										          TextMain.transform.position.z);
		// Integer truncation: on a 1000-pixel screen RIGHT_SIZE gives 24*1.25 = 30 and
		// FULLSCREEN_SIZE gives 33*1.25 = 41.
		TextMain.fontSize = (int)((m_bFullscreenText?FULLSCREEN_SIZE:RIGHT_SIZE)*scale);
		TextIntro.fontSize = TextMain.fontSize;
		TextSecondary.text = secondaryText;
		TextSecondary.color = color;
		TextSecondary.transform.position = new Vector3(m_bFullscreenText?FULLSCREEN_X:m_bFlipped?LEFT_X:RIGHT_X, 
		                                               TextSecondary.transform.position.y, 
		                                   			   TextSecondary.transform.position.z);
		TextSecondary.fontSize = (int)((m_bFullscreenText?FULLSCREEN_SIZE:RIGHT_SIZE)*scale);

		// Icons share the text index, and the icon is hidden when the array has no entry at that
		// index; index 6 draws grey.
		if(textureArray != null && textureArray.Length > tutorialIndex)
		{
			TextureMain.enabled = true;
			TextureMain.texture = textureArray[tutorialIndex];
			TextureMain.color = tutorialIndex==6?Color.gray:color;
			TextureMain.transform.position = new Vector3(m_bFullscreenText?FULLSCREEN_X:m_bFlipped?LEFT_X:RIGHT_X, 
		    		TextureMain.transform.position.y, 
		    		TextureMain.transform.position.z);
		}
		else
		{
			TextureMain.enabled = false;
		}
	}

	public void ChangeIntroText(string text)
	{
		// The old main text moves into TextIntro, which Update raises and fades out, while
		// TextMain takes the new text at zero alpha and stays hidden until the fade-in enables it.
		m_bMoveTextUp = true;
		m_strIntroText = text;
		TextIntro.text = TextMain.text;
		TextIntro.color = TextMain.color;
		TextIntro.transform.position = TextMain.transform.position;
		TextIntro.fontSize = TextMain.fontSize;
		TextMain.color = new Color(TextMain.color.r, TextMain.color.g, TextMain.color.b, 0);
		TextMain.text = m_strIntroText;
		TextMain.enabled = false;
	}
	
	void Update()
	{
		// Adjust time scale
		Time.timeScale = 1.0f * (m_bFrozen?FREEZE_FACTOR:1.0f);
		// Fade step per frame: unfrozen at 60 fps it is 0.04 * (1/60) * 60 = 0.04; when frozen,
		// timeScale 0.05 shrinks smoothDeltaTime by the same factor, and the division cancels it.
		float amount = m_fAlpha * Time.smoothDeltaTime * INTRO_ANIMATION_DURATION  / (m_bFrozen?FREEZE_FACTOR:1.0f);

		// Movements
		Finger.transform.position += m_vecSpeed * 1.0f * (m_bFlipped?-1:1);
		// Wraps the finger back to the far edge after it passes x = 2, or -2 when flipped.
		if((!m_bFlipped && Finger.transform.position.x > 2.0f) || (m_bFlipped && Finger.transform.position.x < -2.0f))
		{
			Finger.transform.position = new Vector3(m_bFlipped?2.0f:-2.0f, Finger.transform.position.y);
		}

		// Intro animations move
		if(m_bMoveTextUp && m_bFullscreenText)
		{
			// Eases the old text elastically from y 0.5 up to 0.58 over 60 timer units; when that
			// is done the new text fades in and the old one fades out.
			TextIntro.transform.position = new Vector3(TextIntro.transform.position.x, 
			                                           Util.ElasticEaseOut(m_fAnimationTimer, DOWN_Y, INTRO_Y - DOWN_Y, INTRO_ANIMATION_DURATION));

			if(m_fAnimationTimer >= INTRO_ANIMATION_DURATION)
			{
				m_bFadeTextIn = true;
				m_bMoveTextUp = false;
				m_bFadeTextOut = true;
			}
		}
		
		bool wait = false;

		// Intro animations fade out
		if(m_bFadeTextOut)
		{
			// Check waiting
			if(!wait)
			{
				TextIntro.color = new Color(TextIntro.color.r, TextIntro.color.g, TextIntro.color.b, TextIntro.color.a - amount);
				m_bFadeTextOut = TextIntro.color.a > 0.0f;
			}
			else
			{
				TextIntro.color = new Color(TextIntro.color.r, TextIntro.color.g, TextIntro.color.b, 0.0f);
				m_bFadeTextOut = false;
			}
		}

		// Intro animations fade out background
		if(m_bFadeBackgroundOut)
		{
			// Check waiting
			if(!wait)
			{
				TextureBackground.color = new Color(TextureBackground.color.r, TextureBackground.color.g, TextureBackground.color.b, TextureBackground.color.a - amount);
				m_bFadeBackgroundOut = TextureBackground.color.a > 0.0f;
			}
			else
			{
				TextureBackground.color = new Color(TextureBackground.color.r, TextureBackground.color.g, TextureBackground.color.b, 0.0f);
				m_bFadeBackgroundOut = false;
			}
		}
		
		if(m_bFadeTextIn)
		{
			TextMain.enabled = true;
			
			// Check waiting
			if(!wait)
			{
				TextSecondary.color = TextMain.color = new Color(TextMain.color.r, TextMain.color.g, TextMain.color.b, TextMain.color.a + amount); 
				// Icon alpha is capped at 0.6, while the text rises to 1.
				TextureMain.color = new Color(TextureMain.color.r, TextureMain.color.g, TextureMain.color.b, Mathf.Clamp(TextureMain.color.a + amount, 0.0f, 0.6f));	
				m_bFadeTextIn = TextMain.color.a < 1.0f;
			}
			else
			{
				TextSecondary.color = TextMain.color = new Color(TextMain.color.r, TextMain.color.g, TextMain.color.b, 1.0f); 
				TextureMain.color = new Color(TextureMain.color.r, TextureMain.color.g, TextureMain.color.b, 0.6f);	
			}
		}

		// Intro animations
		if(!SimpleMode)
		{
			// Steps through TUTORIAL_INTRO every two durations, about 120 frames at 60 fps; the
			// last entry is not shown, and reaching it fades the background out and gives input
			// back.
			if(m_fAnimationTimer >= (INTRO_ANIMATION_DURATION*2.0f) && m_nIntroText < ConstantManager.TUTORIAL_INTRO.Length)
			{
				m_fAnimationTimer = 0.0f;
				string introKey = ConstantManager.TUTORIAL_INTRO[m_nIntroText];
				m_nIntroText++;

				if(m_nIntroText == ConstantManager.TUTORIAL_INTRO.Length)
				{
					// Finish
					m_bFadeBackgroundOut = true;
					m_logic.SetInput(true);
				}
				else
				{
					// Change text
					ChangeIntroText(introKey.L());
				}
			}
			else
			{
				// The clamp limits one slow frame to an advance of at most one unit.
				m_fAnimationTimer += Mathf.Clamp(Time.smoothDeltaTime * INTRO_ANIMATION_DURATION  / (m_bFrozen?FREEZE_FACTOR:1.0f), 0.0f, 1.0f);
			}
		}

		// When powerup is hidden
		if(m_activePowerup != PowerupManager.PowerupType.None && !PowerupManager.GetInstance().GetPowerups()[(int)m_activePowerup].IsVisible())
		{
			// When the shown powerup disappears the regular text returns, except after Slow and
			// Life.
			if(m_activePowerup != PowerupManager.PowerupType.Slow && m_activePowerup != PowerupManager.PowerupType.Life)
			{
				ChangeText();
			}
			m_activePowerup = PowerupManager.PowerupType.None;
		}

		// Check timer on freeze
		if(m_fFreezeTimer > 0)
		{
			m_fFreezeTimer -= Mathf.Clamp(Time.smoothDeltaTime * INTRO_ANIMATION_DURATION  / (m_bFrozen?FREEZE_FACTOR:1.0f), 0.0f, 1.0f);
			// On expiry the extra decrement pushes the timer below zero, so the check above stays
			// false until DelaySwipe restarts it; then play unfreezes and the swipe-again prompt
			// shows.
			if(m_fFreezeTimer <= 0.0f)
			{
				// Clear indicators
				m_fFreezeTimer--;
				m_bFrozen = false;
				m_logic.SetInput(true);
				TextureBackground.enabled = false;

				ChangeText("TXT_SWIPEAGAIN".L());
			}
		}
	}
	
	public void OnGUI()
	{
		if(m_bShowColorblindButton)
		{
			// Get skin
			GUI.skin = ScreenManager.GetInstance().GetDefaultSkin();
			GUIStyle textStyle = GUI.skin.GetStyle("ColorblindStyle");
			// The font scales with width from a 480-pixel base, so a 960-pixel screen gives 36.
			textStyle.fontSize = (int)(18.0f * Screen.width/480.0f);
			GUI.backgroundColor = ConstantManager.COLORS[2];
			// Bobs the button up and down by 0.5% of the screen height.
			Rect tempRect = new Rect(m_colorblindRect.x, m_colorblindRect.y + Screen.height*0.005f*Mathf.Sin(10.0f*Time.time), m_colorblindRect.width, m_colorblindRect.height);

			// Color blind mode
			if(UserManager.ColorblindMode)
			{
				GUI.backgroundColor = ConstantManager.COLORS[3];
			}

			// For tutorial overlay
			if(GUI.Button(tempRect, new GUIContent((UserManager.ColorblindMode)?"TXT_TUTORIAL_COLORBLINDON".L():"TXT_TUTORIAL_COLORBLINDOFF".L(), 
			               									  PowerupIcons[0]), textStyle))
			{
				UserManager.SwitchColorblind();
				// Looks up the MainLogic in the scene so it can recolour and restart its flashing.
				MainLogic logic = FindObjectOfType(typeof(MainLogic)) as MainLogic;
				if(logic != null)
				{
					logic.SwitchColorblind();
					logic.SetFlashing();
				}
			}
		}
	}

	void NewHighlightArrow()
	{
		// Destroys any existing arrow at once; this overload leaves none, which clears the
		// highlight.
		if(m_notificationArrow != null)
		{
			DestroyImmediate(m_notificationArrow.gameObject);
		}

		// New Arrow
		m_notificationArrow = null;
	}

	void NewHighlightArrow(Vector2 position, bool flip)
	{
		NewHighlightArrow();

		// Instantiate at corner
		m_nArrowIndex++;
		m_notificationArrow = (Instantiate(NotificationArrowTemplate, Vector3.one, Quaternion.identity) as GameObject).GetComponent<NotificationArrow>();
		// The arrow spawns at Vector3.one and Init places it at the screen position; index 0
		// yields an empty label.
		m_notificationArrow.Init(flip, position, (m_nArrowIndex>0)?"" + m_nArrowIndex:"");
	}
}
