/*
 * Builds the settings menu, which has sound, colorblind and tutorial buttons and, below them, two
 * labelled lines showing the stored user id and the total play time. Start adds the buttons,
 * computes the home rectangles from screen fractions, reads the id and play time, and sets up the
 * two GUI styles. Each Update eases four drawing rectangles sideways from those home rectangles,
 * and OnGUI draws the labels into them. AnimateOut restarts the same easing with the outgoing
 * values. The two toggle callbacks flip their setting and then relabel the buttons through
 * HighlightButton.
 */
using UnityEngine;

public class SettingsScreen : BaseMenu {
	private GUIStyle 							m_dataStyle;
	private GUIStyle 							m_labelStyle;
	/// <summary>
	/// Home rectangles set once in Start; the m_label/m_data rects below are the eased copies
	/// actually drawn.
	/// </summary>
	private Rect 								m_userLabelRect; 
	private Rect 								m_userRect; 
	private Rect 								m_timeLabelRect;
	private Rect 								m_timeRect;
	private string 								m_strPlayTime;
	private string 								m_strUserId;
	private string 								m_strId;
	private string 								m_strTime;
	private float 								m_fTime;
	private Rect 								m_labelIdRect;
	private Rect 								m_dataIdRect;
	private Rect 								m_labelTimeRect;
	private Rect 								m_dataTimeRect;
	private bool 								m_bAnimateOut;
	/// <summary>
	/// Length of the slide in seconds, compared against the accumulated m_fTime.
	/// </summary>
	private int 								m_nAnimationDuration 	= 2;

	/*******************************************************/
	/* INIT
	 */
	/*******************************************************/

	public void Awake() {
		m_fTime				= 0;
		m_strLabel 			= "TXT_MENU_SETTINGS".L();

		base.Awake();
	}

	override public void Start() {
		int nButton = 0;
		AddButton(nButton++, BaseButton.ButtonMode.NormalButton, "TXT_MAIN_SOUND", "buttons/button_sound", SetMute, false);
		AddButton(nButton++, BaseButton.ButtonMode.NormalButton, "TXT_MAIN_COLORBLIND", "buttons/button_blind", SetColorblind, false);
		// Button order matters: HighlightButton addresses sound as index 0 and colorblind as index
		// 1.
		AddButton(nButton++, BaseButton.ButtonMode.NormalButton, "TXT_MAIN_TUTORIAL", "buttons/button_tutorial", GoToTutorial);
		// Positions are fractions of the screen, so on an 800x480 screen the user label sits at
		// x=120, y=336 and the time label at y=384.
		m_userLabelRect 		= new Rect(Screen.width * 0.15f, Screen.height * 0.7f, Screen.width * 0.3f, Screen.height * 0.1f);
		m_userRect 				= new Rect(Screen.width * 0.15f, Screen.height * 0.74f, Screen.width * 0.3f, Screen.height * 0.1f);
		m_timeLabelRect 		= new Rect(Screen.width * 0.15f, Screen.height * 0.8f, Screen.width * 0.35f, Screen.height * 0.1f);
		m_timeRect 				= new Rect(Screen.width * 0.15f, Screen.height * 0.84f, Screen.width * 0.3f, Screen.height * 0.1f);

		m_strPlayTime 			= Util.ToTimeInterval(DebugManager.TotalTimeInSeconds); 
		// Falls back to "N/A" when no id has been stored yet.
		m_strUserId 			= PlayerPrefs.GetString("UNIQUE_ID", "N/A"); 

		OverlayManager.GetInstance().SetVisible(true);

		// Called after the buttons exist so their initial text and inactive state reflect the
		// current mute and colorblind settings.
		HighlightButton();

		var skin				= ScreenManager.GetInstance().GetDefaultSkin();
		m_dataStyle 			= skin.FindStyle("SettingsData");
		m_labelStyle 			= skin.FindStyle("SettingsLabel");

		// Base sizes 28 and 20 are scaled by TextManager.ResizeText before use.
		m_dataStyle.fontSize	= TextManager.ResizeText(28);
		m_labelStyle.fontSize	= TextManager.ResizeText(20);

		m_strId 				= "TXT_SETTINGS_ID".L();
		m_strTime 				= "TXT_SETTINGS_TIME".L();

		base.Start();
	}

	private void SetMute() {
		// Toggles by reading the current mute state and setting its opposite.
		SoundManager.GetInstance().SetMute(!SoundManager.GetInstance().IsMuted());
		HighlightButton();
	}

	private void SetColorblind() {
		UserManager.SwitchColorblind();
		HighlightButton();
	}

	private void HighlightButton() {
		// A muted sound button and a colorblind button with the mode off are both shown as
		// inactive, and the label key follows that flag.
		m_arrButtons[0].Inactive 			= SoundManager.GetInstance().IsMuted();
		m_arrButtons[0].Content.text 		= " " + (m_arrButtons[0].Inactive ? "TXT_MAIN_SOUNDOFF" : "TXT_MAIN_SOUNDON").L();

		m_arrButtons[1].Inactive 			= !UserManager.ColorblindMode;
		m_arrButtons[1].Content.text 		= " " + (m_arrButtons[1].Inactive ? "TXT_MAIN_COLORBLINDOFF" : "TXT_MAIN_COLORBLINDON").L();
	}

	private void GoToTutorial() {
		UserManager.GameState = MainLogic.GameState.Tutorial;
		ScreenManager.GetInstance().Go("TutorialScreen");
	}

	/*******************************************************/
	/* LOGIC
	 */
	/*******************************************************/

	override public void Update() {
		// While m_fTime is under m_nAnimationDuration (2 s) the rects are recomputed; afterwards
		// they keep their last eased values.
		m_fTime 			+= Time.deltaTime;

		if(m_fTime < m_nAnimationDuration) {
			// Each eased x takes the elapsed time, two values chosen by m_bAnimateOut, and the
			// duration; y, width and height stay at the home values. With an 800-wide screen and
			// x=120, the animate-in call passes -800 and 920.
			m_labelIdRect 	= new Rect(Util.ElasticEaseOut(m_fTime, m_bAnimateOut ? m_userLabelRect.x : -Screen.width, m_bAnimateOut ? Screen.width : 
				m_userLabelRect.x + Screen.width, m_nAnimationDuration), m_userLabelRect.y, m_userLabelRect.width, m_userLabelRect.height);
			m_dataIdRect 	= new Rect(Util.ElasticEaseOut(m_fTime, m_bAnimateOut ? m_userRect.x : -Screen.width, m_bAnimateOut ? Screen.width : 
				m_userRect.x + Screen.width, m_nAnimationDuration), m_userRect.y, m_userRect.width, m_userRect.height);

			m_labelTimeRect 	= new Rect(
				Util.ElasticEaseOut(m_fTime, m_bAnimateOut ? 
					m_timeLabelRect.x : 
					m_timeLabelRect.x + Screen.width, m_bAnimateOut ? 
				    m_timeLabelRect.x + Screen.width : -Screen.width, m_nAnimationDuration), m_timeLabelRect.y, m_timeLabelRect.width, m_timeLabelRect.height);
			m_dataTimeRect 		= new Rect(
				Util.ElasticEaseOut(m_fTime, m_bAnimateOut ? 
					m_timeRect.x : 
					m_timeRect.x + Screen.width, m_bAnimateOut ? 
				    m_timeRect.x + Screen.width : -Screen.width, m_nAnimationDuration), m_timeRect.y, m_timeRect.width, m_timeRect.height);
		}

		base.Update();
	}

	override public void AnimateOut(ButtonCallback cbAnimateOut) {
		m_bAnimateOut 		= true; 
		// Resetting the clock makes Update replay the easing, now with the outgoing values.
		m_fTime 			= 0;
		base.AnimateOut(cbAnimateOut);
	}

	/*******************************************************/
	/* RENDER
	 */
	/*******************************************************/

	override public void OnGUI() {
		base.OnGUI();

		// Tints every label with the theme's second alternative color, after the base menu has
		// drawn.
		GUI.color 			= ThemeManager.GetInstance().AlternativeColors[1];

		GUI.Label(m_labelIdRect, m_strId, m_labelStyle);
		GUI.Label(m_dataIdRect, m_strUserId, m_dataStyle);
		GUI.Label(m_labelTimeRect, m_strTime, m_labelStyle);
		GUI.Label(m_dataTimeRect, m_strPlayTime, m_dataStyle);
	}
}
