/*
 * Draws the in-game bottom toolbar and swaps its contents by game state: powerup buttons during
 * single player, nothing in multiplayer, and settings and social login buttons in the menu. Start
 * collects the buyable powerups and builds the button rectangles. OnGUI decides the wanted state
 * each frame and, when it differs, animates the buttons out, switches state in the callback, then
 * animates them in. SetTutorial limits how many powerups are drawn.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.MiniJSON;


public class ToolOverlay : BaseOverlay
{
	private MainLogic.GameState m_currentState = MainLogic.GameState.None;
	private MainLogic.GameState m_nextState = MainLogic.GameState.None;

	private List<GamePowerup> m_arrGamePowerups;

	private Persistent<Rect>[] m_arrLeftButtons;
	private Persistent<Rect>[] m_arrRightButtons;
	private Persistent<Rect>[] m_arrAllButtons;
	private float[] m_arrAllOffsets;

	private bool m_bTutorialMode;
	private int m_nButtonsShown = -1;
	private bool m_bSettingsButton = true;

	private bool m_bStylesSet;
	private GUIStyle m_SettingsStyle;
	private GUIStyle m_FacebookStyle;
	private GUIStyle m_GoogleStyle;

	private Dictionary<KeyCode, PowerupManager.PowerupType> m_arrKeyMap = new Dictionary<KeyCode, PowerupManager.PowerupType>{
		{KeyCode.Alpha1, PowerupManager.PowerupType.Slow},
		{KeyCode.Alpha2, PowerupManager.PowerupType.Fast},
		{KeyCode.Alpha3, PowerupManager.PowerupType.Magnet},
		{KeyCode.Alpha4, PowerupManager.PowerupType.Wildcard},
		{KeyCode.Alpha5, PowerupManager.PowerupType.Life}
	};

	public override void Start()
	{
		m_arrGamePowerups = new List<GamePowerup>();
		GamePowerup[] powerups = PowerupManager.GetInstance().GetPowerups();
		foreach (GamePowerup p in powerups)
		{
			if (p != null && p.IsBuyable())
			{
				m_arrGamePowerups.Add(p);
			}
		}

		ScreenResized();
		base.Start();
	}

	public override void ScreenResized()
	{
		float buttonSize = Screen.width * 0.18f;
		// At width 1000 the buttons are 180 wide with a 16.5 margin, giving left x values 16.5,
		// 213, 409.5, 606 and 802.5 and right ones from 787 down to 1, so each row spans the whole
		// width.
		float marginBetween = (Screen.width * 0.5f - 5 * 0.5f * buttonSize) * 0.33f;
		Rect initialButtonLeft = new Rect(marginBetween, Screen.height - buttonSize - marginBetween, buttonSize, buttonSize);

		List<Persistent<Rect>> left = new List<Persistent<Rect>>();
		List<Persistent<Rect>> right = new List<Persistent<Rect>>();

		List<float> allOffsets = new List<float>();
		for (int i = 0; i < 5; i++)
		{
			Rect leftButton = new Rect(initialButtonLeft.x + i * (initialButtonLeft.width + marginBetween), initialButtonLeft.y, initialButtonLeft.width, initialButtonLeft.height);
			Rect rightButton = new Rect(Screen.width - marginBetween - (i + 1) * (initialButtonLeft.width + marginBetween), initialButtonLeft.y, initialButtonLeft.width, initialButtonLeft.height);

			left.Add(new Persistent<Rect>(leftButton));
			right.Add(new Persistent<Rect>(rightButton));

			// Offsets interleave left and right, while m_arrAllButtons lists all left then all
			// right; every button shares one y, so the values still line up.
			allOffsets.Add(leftButton.yMin);
			allOffsets.Add(rightButton.yMin);
		}
		m_arrLeftButtons = left.ToArray();
		m_arrRightButtons = right.ToArray();

		left.AddRange(right);
		m_arrAllButtons = left.ToArray();
		m_arrAllOffsets = allOffsets.ToArray();

		m_fAnimationTarget = 0.2f * Screen.height;
	}
	
	public void Update()
	{
		UpdateAnimation(m_arrAllButtons, m_arrAllOffsets);

		if (!m_bVisible)
		{
			return;
		}
	}

	// Tutorial call
	public void SetTutorial(bool tutorialMode, int buttonsShown)
	{
		m_bTutorialMode = tutorialMode;
		m_nButtonsShown = buttonsShown;
	}

	public void OnGUI()
	{
		if (!m_bVisible)
		{
			return;
		}

		if (!m_bStylesSet)
		{
			GUI.skin = ScreenManager.GetInstance().GetDefaultSkin();
			m_SettingsStyle = GUI.skin.GetStyle("Settings");
			m_FacebookStyle = GUI.skin.GetStyle("Facebook");
			m_GoogleStyle = GUI.skin.GetStyle("GooglePlus");
			m_bStylesSet = true;
		}

		DecideNextState();
		// A change that arrives during a running animation is taken at once in the else branch,
		// without its own out and in cycle.
		if (m_currentState != m_nextState && !m_bAnimatingOut && !m_bAnimatingIn)
		{
			AnimateOut(() =>
			{
				m_currentState = m_nextState;
				AnimateIn();
			});
		}
		else
		{
			m_currentState = m_nextState;
		}

		switch (m_currentState)
		{
			case MainLogic.GameState.None:
			default:
				break;
			case MainLogic.GameState.SinglePlayer:
				{
					int guiCounter = 0;
					foreach (GamePowerup p in m_arrGamePowerups)
					{
						if (p != null && p.IsBuyable())
						{
							// Slots follow the order of the buyable powerups, so more than five
							// would run past the five left rectangles.
							p.DrawButton(m_arrLeftButtons[guiCounter].Value, !m_bTutorialMode, 1f);
							// In tutorial mode drawing stops after slot m_nButtonsShown: with 1,
							// slots 0 and 1 are drawn and then the method returns.
							if (m_bTutorialMode && m_nButtonsShown <= guiCounter)
							{
								return;
							}
							guiCounter++;
						}
					}
				}
				break;
			case MainLogic.GameState.MultiPlayer:
				break;
			case MainLogic.GameState.Menu:
				{
					DrawSettingsButton();
					DrawSocialButtons();
				}
				break;
		}
	}

	private void DrawSocialButtons()
	{
		if (!FB.IsLoggedIn)
		{
			GUI.color = Color.white;

			// The connection check runs only after a click, because && stops once GUI.Button
			// returns false.
			if (GUI.Button(m_arrRightButtons[0].Value, string.Empty, m_FacebookStyle) && Util.CheckConnectionWithPopup())
			{
				FacebookManager.GetInstance().CallFBLogin();
			}
		}

		if (!Social.localUser.authenticated)
		{
			GUI.color = new Color(1f, 1f, 1f, 1f);
			if (GUI.Button(m_arrRightButtons[1].Value, string.Empty, m_GoogleStyle) && Util.CheckConnectionWithPopup())
			{
				GoogleManager.GetInstance().Login();
			}
		}
	}

	private void DrawSettingsButton()
	{
		if (!m_bSettingsButton)
		{
			return;
		}

		GUI.color = Color.white;
		if (GUI.Button(m_arrLeftButtons[0].Value, string.Empty, m_SettingsStyle))
		{
			ScreenManager.GetInstance().Go("SettingsScreen");
		}
	}

	public void OnLevelWasLoaded(int level)
	{
		// Hides the settings button while the settings screen itself is loaded.
		m_bSettingsButton = ScreenManager.GetInstance().GetScreenName() != "SettingsScreen";
	}

	private void DecideNextState()
	{
		if (UserManager.NewGame || m_bTutorialMode)
		{
			// Tutorial mode forces single player; otherwise a new game follows
			// UserManager.GameState, with any state but SinglePlayer mapped to MultiPlayer.
			m_nextState = UserManager.GameState == MainLogic.GameState.SinglePlayer || m_bTutorialMode ? MainLogic.GameState.SinglePlayer : MainLogic.GameState.MultiPlayer;
		}
		else
		{
			m_nextState = MainLogic.GameState.Menu;
		}
	}
}
