/*
 * Runs a screen of animated menu buttons plus an icon that drops in. Subclasses register buttons
 * through the AddButton overloads, which all funnel into the five-argument form, wrapping a scene
 * name in a closure that calls Go and prefixing localized text with a space. OnGUI draws the
 * buttons through the MenuStyle layout and routes clicks to HandlePress, which either runs the
 * callback at once or hands it to MenuStyle's out-animation. Update animates the icon in or out
 * after AnimateIn or AnimateOut resets the shared timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.MiniJSON;

public class BaseMenu : BaseScreen
{
	public Texture MenuIcon;
	private float m_fFontSize;

	private Rect m_objIconRectangle;
	private Rect m_objIconAnimRectangle;
	private float m_fIconWidth;
	private float m_fTime;

	protected List<BaseButton> m_arrButtons;
	private MenuStyle m_objAnimStyle;

	private int m_nItems = 0;
	private bool m_bAnimatingIn;
	private bool m_bAnimatingOut;

	/// <summary>
	/// Seconds for the icon's entry; the exit curve uses half of it, while the timer still runs the
	/// full span before the flags clear.
	/// </summary>
	private float m_fAnimationDuration = 1.5f;

	private ButtonCallback m_cbAnimateIn;

	/* Main Styles */
	private GUIStyle m_HorizontalStyle;
	private GUIStyle m_HorizontalSmallStyle;

	/// <summary>
	/// One registered button; Index picks its MenuStyle slot, and a negative Index falls back to
	/// the button's position in the list.
	/// </summary>
	public class BaseButton
	{
		public enum ButtonMode
		{
			BigButton = 0,
			NormalButton = 1,
			SmallButtonLeft = 2,
			SmallButtonRight = 3
		}

		public ButtonMode Mode;
		public int Index;
		public ButtonCallback Callback;
		public GUIContent Content;
		public bool Inactive;
		public bool AnimateOut = true;
	}

	public override void Awake()
	{
		m_arrButtons = new List<BaseButton>();
		
		m_objAnimStyle = new MenuStyle(Screen.width, Screen.height, MenuStyle.AnimationStyle.Horizontal);
		
		m_fFontSize = Screen.height * 0.04f;

		m_nItems = 0;
		m_fTime = 0f;

		m_fIconWidth = Screen.height * 0.3f;

		// A square of 30% of screen height, centered horizontally and 10% down; both rectangles
		// start equal and only the animated one moves.
		m_objIconRectangle = m_objIconAnimRectangle = new Rect((Screen.width - m_fIconWidth) * 0.5f, Screen.height * 0.1f, m_fIconWidth, m_fIconWidth);

		/* Main Styles */
		GUISkin defaultSkin = ScreenManager.GetInstance().GetDefaultSkin();
		m_HorizontalStyle = defaultSkin.GetStyle("Horizontal");
		m_HorizontalSmallStyle = defaultSkin.GetStyle("HorizontalSmall");

		m_HorizontalStyle.alignment = TextAnchor.MiddleLeft;
		m_HorizontalSmallStyle.alignment = TextAnchor.MiddleCenter;
		m_HorizontalSmallStyle.imagePosition = ImagePosition.ImageAbove;

		// Integer math scales pixel values from an 800×480 reference, so 15 at a height of 1600
		// gives 30.
		m_HorizontalStyle.padding.top = 15 * Screen.height / 800;
		m_HorizontalStyle.padding.bottom = 20 * Screen.height / 800;
		m_HorizontalStyle.padding.left = m_HorizontalStyle.padding.right = 20 * Screen.width / 480;
		m_HorizontalSmallStyle.padding.top = 10 * Screen.height / 800;
		m_HorizontalSmallStyle.padding.bottom = 15 * Screen.height / 800;
		m_HorizontalSmallStyle.padding.left = 20 * Screen.width / 480;

		base.Awake();
	}

	public virtual void Start()
	{
		// Buttons must be added before Start runs, since it measures the longest normal or big
		// label (at least 8 characters) and overwrites the padding.left set in Awake.
		int maxLength = 8;
		foreach (BaseButton button in m_arrButtons)
		{
			if (button.Mode == BaseButton.ButtonMode.NormalButton || button.Mode == BaseButton.ButtonMode.BigButton)
			{
				if (button.Content.text.Length > maxLength)
				{
					maxLength = button.Content.text.Length;
				}
			}
		}

		// Screen.width / 480 is integer division, so widths under 480 give zero padding; at width
		// 960 with a 10-character label the padding is 9 × 2 × 9 = 162.
		m_HorizontalStyle.padding.left = 9 * (Screen.width / 480) * (19 - maxLength);
	}

	protected void AddButton(int index, BaseButton.ButtonMode mode, GUIContent content, ButtonCallback callback, bool animateOut)
	{
		BaseButton button = new BaseButton();
		button.Index = index;
		button.Content = content;
		button.Callback = callback;
		button.AnimateOut = animateOut;
		button.Mode = mode;

		m_arrButtons.Add(button);
		m_nItems ++;
	}

	protected void AddButton(int index, string text, string sceneName)
	{
		AddButton(index, new GUIContent(" " + text.L()), () => {
			ScreenManager.GetInstance().Go(sceneName);
		});
	}

	protected void AddButton(int index, Texture image, string sceneName)
	{
		AddButton(index, new GUIContent(image), () => {
			ScreenManager.GetInstance().Go(sceneName);
		});
	}

	protected void AddButton(int index, BaseButton.ButtonMode mode, string text, string image, string sceneName)
	{
		AddButton(index, mode, new GUIContent(" " + text.L(), Resources.Load(image, typeof(Texture)) as Texture), () => {
			ScreenManager.GetInstance().Go(sceneName);
		}, true);
	}

	protected void AddButton(int index, BaseButton.ButtonMode mode, string text, string image, ButtonCallback callback)
	{
		AddButton(index, mode, new GUIContent(" " + text.L(), Resources.Load(image, typeof(Texture)) as Texture), callback, true);
	}

	protected void AddButton(int index, BaseButton.ButtonMode mode, string text, string image, ButtonCallback callback, bool animateOut)
	{
		AddButton(index, mode, new GUIContent(" " + text.L(), Resources.Load(image, typeof(Texture)) as Texture), callback, animateOut);
	}

	protected void AddButton(int index, BaseButton.ButtonMode mode, GUIContent content, string sceneName)
	{
		AddButton(index, mode, content, () => {
			ScreenManager.GetInstance().Go(sceneName);
		}, true);
	}

	protected void AddButton(int index, GUIContent content, ButtonCallback callback, bool animateOut)
	{
		AddButton(index, BaseButton.ButtonMode.NormalButton, content, callback, animateOut);
	}

	protected void AddButton(int index, GUIContent content, ButtonCallback callback)
	{
		AddButton(index, BaseButton.ButtonMode.NormalButton, content, callback, true);
	}

	protected void AddButton(int index, GUIContent content, string sceneName)
	{
		AddButton(index, BaseButton.ButtonMode.NormalButton, content, () => {
			ScreenManager.GetInstance().Go(sceneName);
		}, true);
	}

	// GUI methods

	public virtual void OnGUI()
	{
		GUI.skin = ScreenManager.GetInstance().GetDefaultSkin();

		// counter starts at the last index and drops with i, so it always equals i and picks
		// COLORS[i] for each button.
		int counter = m_arrButtons.Count - 1;

		for (int i = m_arrButtons.Count - 1; i >= 0; i--)
		{
			BaseButton button = m_arrButtons[i];
			int index = button.Index >= 0 ? button.Index : counter;
			
			Rect newRect = m_objAnimStyle.GetRect(index, button.Mode);
			
			GUI.backgroundColor = ConstantManager.COLORS[counter];
			if (button.Inactive)
			{
				// Inactive only halves the background alpha; the button still receives clicks.
				GUI.backgroundColor = new Color(GUI.backgroundColor.r, GUI.backgroundColor.g, GUI.backgroundColor.b, 0.5f);
			}
			
			GUIStyle style;
			if (button.Mode == BaseButton.ButtonMode.SmallButtonLeft || button.Mode == BaseButton.ButtonMode.SmallButtonRight)
			{
				// The cast binds before the division, so an m_fFontSize of 19.2 gives 19 / 2 = 9.
				m_HorizontalSmallStyle.fontSize = (int) m_fFontSize / 2;
				style = m_HorizontalSmallStyle;
			}
			else
			{
				m_HorizontalStyle.fontSize = (int) m_fFontSize;
				style = m_HorizontalStyle;
			}

			if (GUI.Button(newRect, button.Content, style))
			{
				HandlePress(button, index);
			}
			counter--;
		}

		if (MenuStyle.m_AnimationStyle == MenuStyle.AnimationStyle.Vertical)
		{
			// Needs COLORS to hold at least one more entry than there are buttons.
			Camera.current.backgroundColor = ConstantManager.COLORS[m_arrButtons.Count];
		}

		GUI.color = ConstantManager.COLORS[0];
		GUI.Label(m_objIconAnimRectangle, new GUIContent(MenuIcon));
	}

	public virtual void Update()
	{
		if ((m_bAnimatingIn || m_bAnimatingOut) && m_fTime <= m_fAnimationDuration)
		{
			m_fTime += Time.deltaTime;
			// The entry curve starts at -m_fIconWidth with a change of y + m_fIconWidth, summing
			// to the resting y; the exit curve starts at y with a change of -2·m_fIconWidth - y,
			// ending at -2·m_fIconWidth, above the screen.
			m_objIconAnimRectangle = new Rect(m_objIconRectangle.x,
											  m_bAnimatingIn ? 
											  Util.BounceEaseOut(m_fTime, -m_fIconWidth, m_objIconRectangle.y + m_fIconWidth, m_fAnimationDuration) : 
											  Util.EaseInOut(m_fTime, m_objIconRectangle.y, -m_fIconWidth * 2f - m_objIconRectangle.y, m_fAnimationDuration * 0.5f), 
											  m_objIconRectangle.width, 
											  m_objIconRectangle.height);

			if (m_fTime >= m_fAnimationDuration)
			{
				// Only entry has a completion callback here; the exit callback goes to MenuStyle
				// instead.
				if (m_bAnimatingIn && m_cbAnimateIn != null)
				{
					m_cbAnimateIn();
				}
				m_bAnimatingIn = m_bAnimatingOut = false;
			}
		}
	}

	// Handle Events
	
	public void HandlePress(BaseButton button, int index)
	{
		// Presses are dropped while MenuStyle holds a callback or a popup is up, so a second click
		// during an out-animation does nothing.
		if (m_objAnimStyle.m_callback == null && !PopupManager.IsShowing())
		{
			// Tracks the displayed label, including the leading space that the text overloads add.
			TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Button, new string[] { button.Content.text });
			if (button.AnimateOut)
			{
				m_objAnimStyle.AnimateOut(index, button.Callback);
			}
			else
			{
				button.Callback();
			}
		}
	}

	public override void AnimateIn(ButtonCallback cbAnimateIn)
	{
		m_fTime = 0f;
		m_bAnimatingIn = true;
		m_cbAnimateIn = cbAnimateIn;
	}
	
	public override void AnimateOut(ButtonCallback cbAnimateOut)
	{
		m_fTime = 0f;
		m_bAnimatingOut = true;
		m_objAnimStyle.AnimateOut(-1, cbAnimateOut);
	}

	public override void HandlePress(int buttonIndex)
	{
		// buttonIndex is a list position, not BaseButton.Index, and it is passed on as the index
		// for the out-animation.
		HandlePress(m_arrButtons[buttonIndex], buttonIndex);
	}
}
