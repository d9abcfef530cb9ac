/*
 * Draws an animated tutorial pointer with immediate-mode GUI: an arrow that bobs up and down, a
 * ripple that grows and restarts, and a speech bubble holding two localized lines of text. Init
 * must run before the first OnGUI, because it builds every rect and style from the screen width
 * and the Background texture's aspect ratio. Update then advances the bob and ripple offsets,
 * which OnGUI applies to those rects each frame.
 */
using UnityEngine;

public class NotificationArrow : MonoBehaviour
{
	public Texture2D Background;
	public Texture2D Foreground;
	public Texture2D Ripples;
	
	private string m_strMainText;
	private string m_strAdditionalText;
	
	private float m_fUpDown = 0.03f;
	private float m_fGrow;
	
	private float m_fOffset;
	
	private Vector2 m_vecInitialPosition;
	private Rect m_rect;
	private Rect m_rippleRect;
	private Rect m_textRect;
	
	private GUIStyle m_horizontalStyle;
	private GUIStyle m_tapHereStyle;

	public void Init(bool reverse, Vector2 initialPosition)
	{
		Init(reverse, initialPosition, string.Empty);
	}
	
	public void Init(bool reverse, Vector2 initialPosition, string additionalText)
	{
		m_vecInitialPosition = initialPosition;
		
		float backgroundRatio = (float)Background.height / (float)Background.width;
		// When reverse is set, the rect gets a negative height, so it extends upward from the
		// initial position instead of downward.
		m_rect = new Rect(m_vecInitialPosition.x, m_vecInitialPosition.y, Screen.width * 0.2f, (reverse ? -1.0f : 1.0f) * Screen.width * 0.2f * backgroundRatio);
		
		// At a screen width of 1000, the text box is 300×180, starting 250 below the anchor, or
		// 400 above it when reverse is set.
		m_textRect = new Rect(m_vecInitialPosition.x - Screen.width * 0.05f, m_vecInitialPosition.y + (reverse ? -1.6f : 1.0f) * Screen.width * 0.25f, Screen.width * 0.3f, Screen.width * 0.18f);
		
		m_rippleRect = new Rect(m_vecInitialPosition.x + Screen.width * 0.06f, m_vecInitialPosition.y + (reverse ? 0.0f : 0.0f) * Screen.width * 0.1f * backgroundRatio, 1.0f, 1.0f);
		
		// Padding by which the speech-bubble rect extends past the text rect on every side; 14
		// pixels at a width of 1000.
		m_fOffset = (int)(Screen.width * 0.014f);
		
		m_horizontalStyle = ScreenManager.GetInstance().GetDefaultSkin().FindStyle("HorizontalSmall");
		m_tapHereStyle = ScreenManager.GetInstance().GetDefaultSkin().FindStyle("TapHere");
		m_tapHereStyle.fontSize = TextManager.ResizeText(40);
		
		m_strMainText = LocalizationExtension.L("TXT_INTROTUTORIAL_TAP");
		m_strAdditionalText = LocalizationExtension.L("TXT_INTROTUTORIAL_HERE");
	}
	
	public void Update()
	{
		// The bob offset bounces between 0 and 3% of the screen height.
		m_fUpDown = Mathf.PingPong((Time.time * 60f / Time.timeScale), 0.03f * Screen.height);
		// The ripple grows by 0.1% of the screen height per frame and restarts at zero after
		// passing 14%, so each cycle lasts about 140 frames whatever the height.
		m_fGrow += 0.001f * Screen.height;
		if (m_fGrow > 0.14f * Screen.height)
		{
			m_fGrow = 0.0f;
		}
	}
	
	public void OnGUI()
	{
		GUI.skin = ScreenManager.GetInstance().GetDefaultSkin();
		
		// A negative depth puts this GUI in front of OnGUI content drawn with a higher depth.
		GUI.depth = -100;
		
		Rect rect = new Rect(m_rect.xMin, m_rect.yMin + m_fUpDown, m_rect.width, m_rect.height);
		Rect textRect = new Rect(m_textRect.xMin, m_textRect.yMin + m_fUpDown, m_textRect.width, m_textRect.height);
		Rect speechBubbleRect = new Rect(textRect.xMin - m_fOffset, textRect.yMin - m_fOffset, textRect.width + m_fOffset * 2f, textRect.height + m_fOffset * 2f);
		Rect rippleRect = new Rect(m_rippleRect.xMin - m_fGrow, m_rippleRect.yMin - m_fGrow, m_rippleRect.width + m_fGrow * 2.0f, m_rippleRect.height + m_fGrow * 2.0f);

		Rect mainTextRect = new Rect(textRect.xMin, textRect.yMin, textRect.width, textRect.height / 2.0f);
		Rect additionalTextRect = new Rect(textRect.xMin, textRect.yMin + textRect.height * 0.4f, textRect.width, textRect.height / 2.0f);
		
		// Order matters here: the ripple goes first so it sits behind the arrow, then come the
		// background, the bubble, the tinted foreground and finally the text.
		GUI.color = ConstantManager.COLORS[2];
		GUI.DrawTexture(rippleRect, Ripples);

		GUI.color = Color.white;
		GUI.DrawTexture(rect, Background);
		GUI.Label(speechBubbleRect, string.Empty, m_horizontalStyle);
		GUI.color = ThemeManager.GetInstance().AlternativeColors[2];
		GUI.DrawTexture(rect, Foreground);
		GUI.Label(textRect, string.Empty, m_horizontalStyle);
		GUI.color = Color.white;
		
		GUI.Label(mainTextRect, m_strMainText, m_tapHereStyle);
		GUI.Label(additionalTextRect, m_strAdditionalText, m_tapHereStyle);
	}
}
