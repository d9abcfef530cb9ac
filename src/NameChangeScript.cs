/*
 * Lets the player type an online name into a pulsing text field and keep it. The saved name is
 * read from PlayerPrefs, or the localized prompt is shown when there is none. Accept either
 * returns to the previous screen while saving, when ChangeNameOnly is set, or saves and opens the
 * Multiplayer screen. Every path through GoBack clears ChangeNameOnly.
 */
using UnityEngine;

public class NameChangeScript : BaseMenu {
	#region Variables
	public static bool FromMainMenu = false;
	public static bool FromMultiplayer = false;
	public static bool ChangeNameOnly = false;

	public Texture2D AcceptTexture;
	public Texture2D BackTexture;

	private Rect m_nameRect = new Rect();
	private string m_strUserName;

    private Color m_color;

    private float m_fAlpha = 1;
    private float m_fInc = 0.008f;

	#endregion
	
	public override void Awake() {
		m_strName = "ChangeNameScreen";
		base.Awake();
	}
	
	// Use this for initialization
	public override void Start() {
		// The field starts 10% from the left and 40% down the screen, and spans 80% of the width
		// and 10% of the height.
		m_nameRect = new Rect(
            Screen.width * 0.1f, 
            Screen.height * 0.4f,
			Screen.width * 0.8f, 
            Screen.height * 0.1f
		);

		m_strUserName = PlayerPrefs.GetString("ONLINE_NAME", "TXT_CHANGENAME_PROMPT".L());

		AddButton(
            2,
            BaseButton.ButtonMode.SmallButtonLeft, 
            "CANCEL", 
            "buttons/button_cancel", 
            delegate() {
			    GoBack(false);
		    },
            false
	    );

		AddButton(
            2,
            BaseButton.ButtonMode.SmallButtonRight, 
            "ACCEPT", 
            "buttons/button_ok", 
            delegate() {
                if(ChangeNameOnly) {
                    GoBack(true);
                }
                else {
				    SaveName();
				    ScreenManager.GetInstance().Go("Multiplayer");
                }
		    },
            false
	    );

		m_color = ConstantManager.COLORS[0];

		GUISkin skin = ScreenManager.GetInstance().GetDefaultSkin();

		// Scales with screen height. For example, a 1600-pixel-tall screen gives (1600 / 800) * 40
		// = 80.
		skin.textField.fontSize = (int)((Screen.height / 800f) * 40f);
		skin.textField.normal.textColor =
		skin.textField.active.textColor =
        skin.textField.hover.textColor =
		m_color;

		skin.textField.focused.textColor = new Color(m_color.r + 0.2f, m_color.g + 0.2f, m_color.b + 0.2f);
		skin.textField.alignment = TextAnchor.MiddleCenter;

		skin.settings.cursorColor = Color.black;
		skin.settings.selectionColor = ConstantManager.COLORS[2];
    }

	private void SaveName() {
		// The localized prompt text counts as no name, so accepting an untouched field doesn't
		// store the prompt.
		if (
			m_strUserName == null || 
			m_strUserName == string.Empty || 
			m_strUserName == "TXT_CHANGENAME_PROMPT".L()) {

			m_strUserName = "SwipeyPlayer";
		}

		// All spaces and tabs are removed, so "Jo hn" becomes "John". A name made only of blanks
		// turns empty here and falls back to the default.
		m_strUserName = m_strUserName.Replace(" ", string.Empty).Replace("\t", string.Empty);
		if (m_strUserName == string.Empty) m_strUserName = "SwipeyPlayer";
		PlayerPrefs.SetString("ONLINE_NAME", m_strUserName);

		UserManager.PublishUser(this, m_strUserName, FB.UserId);
	}

	// GoBack
	private void GoBack(bool save) {
        // Any exception from showing the interstitial is ignored, so saving and navigation still
        // happen.
        try {
            Util.ShowInterstitial();
        }
        catch {}

		if(save) SaveName();
        ChangeNameOnly = false;
		ScreenManager.GetInstance().GoBack();
	}

	// Draws the pulsing name field.
	public override void OnGUI() {
		base.OnGUI();

        GUI.color = m_color;
        // Alpha moves by 0.008 on each OnGUI call and the step flips sign outside 0.8–1. Starting
        // at 1, the first call reaches 1.008, which makes it start falling.
        m_fAlpha += m_fInc;

        if(m_fAlpha > 1 || m_fAlpha < 0.8f) m_fInc = -m_fInc;

        GUI.color = new Color(1, 1, 1, m_fAlpha);

		m_strUserName = GUI.TextField(m_nameRect, m_strUserName);
		// Cuts the text to ConstantManager.MP_NAMELENGTH characters on every OnGUI call, so typing
		// past the limit has no effect.
		m_strUserName = m_strUserName.Substring(0, Mathf.Min(m_strUserName.Length, ConstantManager.MP_NAMELENGTH));
	}
}
