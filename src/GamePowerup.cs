/*
 * Runs one powerup from pickup or purchase until it ends: Init starts it, Update advances it every
 * frame and DrawButton draws and handles its IMGUI buy button. Call AssignGameObject before Init,
 * because Init and Update move the icon object and the text mesh stored there. Init sets a main
 * timer to the full duration, which Update counts down in 60-fps frames. Update calls Activate
 * once the timer falls below the activation duration and calls Stop once it falls below zero. The
 * shrink index chooses how the icon leaves: a negative index slides it back to its entry point,
 * and zero or more shrinks it into a slot near the active position.
 */
using UnityEngine;

public class GamePowerup{
	private PowerupManager.PowerupType m_powerupType;
	private string m_sName;
	private Color m_color;
	
	private TextMesh m_powerupText;

	private Sprite m_texImage;
	private Sprite m_texImageSmall;
	/// <summary>
	/// The F variants mirror the x coordinate for the flipped layout that MainLogic.GetFlipped
	/// reports.
	/// </summary>
	private static Vector3 POWERUP_TEXT_POSITION = new Vector3(1.55f, 2.3f, 50);
	private static Vector3 POWERUP_ICON_POSITION = new Vector3(2, 0.95f, 50);
	private static Vector3 POWERUP_ICON_ACTIVE_POSITION = new Vector3(0.9f, 0.2f, 50);
	private static Vector3 POWERUP_TEXT_F_POSITION = new Vector3(-1.55f, 2.3f, 50);
	private static Vector3 POWERUP_ICON_F_POSITION = new Vector3(-2, 0.95f, 50);
	private static Vector3 POWERUP_ICON_F_ACTIVE_POSITION = new Vector3(-0.9f, 0.2f, 50);
	/// <summary>
	/// The icon starts at scale 0.7 and shrinks toward 0.3. Once it reaches 0.31 or less it swaps
	/// to the small sprite and snaps back to 0.7, so the small sprite is drawn at full scale.
	/// </summary>
	private static float POWERUP_ICON_SCALE = 0.7f;
	private static float POWERUP_ICON_CHANGE_SCALE = 0.31f;
	private static float POWERUP_ICON_ACTIVE_SCALE = 0.3f;

	private GameObject m_object;
	/// <summary>
	/// Frame counts for the slide animations. In fast mode the text counters drop by 3 per frame,
	/// so the text stops moving after about 17 frames instead of 50.
	/// </summary>
	private static int ANIMATION_DELAY = 50;
	private static Vector3 INTRO_POSITION = new Vector3(4, 0.95f, 50);
	private static Vector3 INTRO_F_POSITION = new Vector3(-4, 0.95f, 50);
	private static Vector3 INTRO_TEXT_POSITION = new Vector3(5, 2.3f, 50);
	private static Vector3 INTRO_TEXT_F_POSITION = new Vector3(-5, 2.3f, 50);
	private static Vector3 TEXT_FINAL_POSITION = new Vector3(1.55f, 4, 50);
	private static Vector3 TEXT_FINAL_F_POSITION = new Vector3(-1.55f, 4, 50);
	private int m_nIntroAnimationDelay;
	private int m_nOutroAnimationDelay;
	private int m_nIntroTextAnimationDelay;
	private int m_nOutroTextAnimationDelay;

	/// <summary>
	/// A value of -1 means the button is idle. Update counts it down to -1 after a use, and
	/// DrawButton enables the button only below 0.
	/// </summary>
	private int m_nButtonDisabledTimer = -1;
	private int m_nButtonCanBuyTimer;
	private int m_nButtonDisabledDuration;
	private int m_nButtonPrice;
	private static int BUY_TIMER = 150;
	/// <summary>
	/// Measured in 60-fps frames, and -1 until Init runs.
	/// </summary>
	private float m_fMainTimer = -1;
	private int m_nFullDuration = 400;
	private int m_nActivationDuration = 200;

	private int m_nScoreLimit;

	private bool m_bInitiated;
	private bool m_bActivated;
	private bool m_bStopped;
	private bool m_bFast;
	private bool m_bSmallIcon;
	private bool m_bBuyable;

	SpriteRenderer m_toolButtonIcon;

	Sprite m_toolBack, m_texButtonImage;
	MainLogic m_mainLogic;
	GUIStyle m_toolStyle;

	/// <summary>
	/// A negative value means the icon returns to its entry point when activated. Values 0, 1, 3
	/// and 4 add a slot offset to the active position; 2 and any other value use the base active
	/// position.
	/// </summary>
	private int m_nShrink = -1;

	/// <summary>
	/// Spliced into achievement keys such as "PW_&lt;code&gt;_COLLECTED", so it also names the
	/// powerup in the PW_ALL check.
	/// </summary>
	private string m_strTrackingCode = string.Empty;

	public GamePowerup(PowerupManager reference, PowerupManager.PowerupType powerup, Sprite image, string name, int shrinkIndex, int scoreLimit, int fullDuration, int activationDuration){
		m_nShrink = shrinkIndex;
		m_powerupType = powerup;
		m_sName = name.L();
		m_texImage = image;
		m_nScoreLimit = scoreLimit;
		m_nFullDuration = fullDuration;
		m_nActivationDuration = activationDuration;
	}
	/// <summary>
	/// Stores the price, the disabled-button duration and a fixed color. Init and Update use this
	/// color for icon and text in place of MainLogic's current color.
	/// </summary>
	public void SetBuyable(Texture2D button, BaseScreen.ButtonCallback callback, Color color, int price, int buttonDuration, string tracking){
		m_bBuyable = true;
		m_strTrackingCode = tracking;
		m_color = color;
		m_nButtonPrice = price;
		m_nButtonDisabledDuration = buttonDuration;
		m_strTrackingCode = tracking;
	}
	/// <summary>
	/// Copies m_texButtonImage into the renderer at call time, so SetButtonIcon must run first or
	/// the button keeps whatever sprite was set earlier.
	/// </summary>
	public void AssignButton(SpriteRenderer icon, Sprite background){
		m_toolBack = background;
		m_toolButtonIcon = icon;
		m_toolButtonIcon.sprite = m_texButtonImage;
	}
	public void SetButtonIcon(Sprite icon){
		m_texButtonImage = icon;
	}
	public void SetSmallIcon(Sprite icon){
		m_texImageSmall = icon;
	}
	public void AssignGameObject(GameObject obj, TextMesh text){
		m_object = obj;
		m_powerupText = text;
	}
	public bool IsVisible(){
		return m_bInitiated;
	}
	public bool IsPressable(){
		return m_nButtonDisabledTimer <= 0;
	}
	public bool IsBuyable(){
		return m_bBuyable;
	}
	/// <summary>
	/// Level2 and the two lose-life types are never offered, and RandomColor is not offered while
	/// it is running. In challenge mode the score is ignored; otherwise the score must be strictly
	/// above the limit, so limit 100 with score 100 gives false.
	/// </summary>
	public bool IsAvailable(int score){
		if(m_powerupType == PowerupManager.PowerupType.Level2 || m_powerupType == PowerupManager.PowerupType.LoseLife || m_powerupType == PowerupManager.PowerupType.MultiplayerLoseLife)
			return false;
		if(m_powerupType == PowerupManager.PowerupType.RandomColor && m_bInitiated)
			return false;
		if(MainLogic.ChallengeData != null)
			return true;
		return m_nScoreLimit < score;
	}
	public Sprite GetSprite(){
		return m_texImage;
	}
	public string GetTargetString(){
		return m_strTrackingCode;
	}
	public int GetThreshold(){
		return m_nScoreLimit;
	}
	/// <summary>
	/// Restarts the powerup from its entry positions each time it is called. It finds MainLogic by
	/// the "MainGame" object name, and a non-buyable powerup takes MainLogic's current color.
	/// </summary>
	public void Init(){
		m_mainLogic = GameObject.Find("MainGame").GetComponent<MainLogic>();
		m_object.SetActive(false);
		m_powerupText.text = m_sName;
		m_powerupText.transform.position = m_mainLogic.GetFlipped()? INTRO_TEXT_F_POSITION : INTRO_TEXT_POSITION;
		m_object.transform.position = m_mainLogic.GetFlipped()? INTRO_F_POSITION : INTRO_POSITION;
		m_object.transform.localScale = Vector3.one*POWERUP_ICON_SCALE;
		m_object.GetComponent<SpriteRenderer>().sprite = m_texImage;
		m_bSmallIcon = false;

		if(!IsBuyable()){
			m_object.GetComponent<SpriteRenderer>().color = m_color = m_mainLogic.GetColor();
		}

		// AnimateIn must come before the timer and flags are set; it shows the object and arms the
		// entry slide counters.
		AnimateIn();
		m_fMainTimer = m_nFullDuration;
		m_bInitiated = true;
		m_bActivated = false;
		m_bStopped = false;
		m_bFast = false;

		if(m_mainLogic != null)
			m_mainLogic.InitPowerup(m_powerupType);

		AchievementManager.GetInstance().Track("PW_COLLECTED", 1, AchievementManager.TargetType.Increment);
		AchievementManager.GetInstance().Track("PW_COLLECTED_GAME", 1, AchievementManager.TargetType.Increment);
		AchievementManager.GetInstance().Track("PW_" + m_strTrackingCode + "_COLLECTED", 1, AchievementManager.TargetType.Increment);
		AchievementManager.GetInstance().Track("PW_" + m_strTrackingCode + "_COLLECTED_GAME", 1, AchievementManager.TargetType.Increment);
	}
	/// <summary>
	/// With a negative shrink index the icon and text start sliding out here; shrinking icons
	/// instead keep moving to their slot while active.
	/// </summary>
	public void Activate(){

		if(m_nShrink < 0)
			AnimateOut();
		if(m_mainLogic != null)
			m_mainLogic.ActivatePowerup(m_powerupType);
	}
	/// <summary>
	/// Hides the icon and text immediately and clears m_bInitiated, so later Update calls only move
	/// the text and tick the button timer.
	/// </summary>
	public void Stop(){
		if(m_nShrink >= 0)
			AnimateOut();

		m_bInitiated = false;
		m_bFast = false;
		m_object.SetActive(false);
		m_powerupText.GetComponent<MeshRenderer>().enabled = false;
		if(m_mainLogic != null)
			m_mainLogic.StopPowerup(m_powerupType);
	}
	/// <summary>
	/// Update then uses larger move steps, hides the text and, when the activation duration is 0,
	/// hides the icon too.
	/// </summary>
	public void SetFast(){
		m_bFast = true;
		if(m_nShrink < 0)
			AnimateOut();
	}
	private void AnimateIn(){
		m_object.SetActive(true);
		m_powerupText.color = m_color;
		m_powerupText.GetComponent<MeshRenderer>().enabled = true;
		m_nIntroAnimationDelay = ANIMATION_DELAY;
		m_nIntroTextAnimationDelay = ANIMATION_DELAY;
		if(m_nShrink < 0)
			m_nOutroAnimationDelay = ANIMATION_DELAY;
	}
	private void AnimateOut(){
		m_nOutroTextAnimationDelay = ANIMATION_DELAY;
		if(m_nShrink < 0)
			m_nOutroAnimationDelay = ANIMATION_DELAY;
	}
	public void Update(){
		
		m_powerupText.text = m_sName;

		Vector3 posText = m_powerupText.transform.position;
		bool flipped = false;
		if(m_mainLogic != null){
			flipped = m_mainLogic.GetFlipped();
		}
		if(m_nIntroTextAnimationDelay > 0){
			// While the text intro runs, the icon's return counter is held at full, so the return
			// slide only starts after the text arrives.
			posText = Vector3.MoveTowards(m_powerupText.transform.position, flipped? POWERUP_TEXT_F_POSITION : POWERUP_TEXT_POSITION, m_bFast? 0.8f : 0.5f);
			m_nIntroTextAnimationDelay -= m_bFast? 3 : 1;
			m_nOutroAnimationDelay = ANIMATION_DELAY;
		}else if(m_nOutroTextAnimationDelay > 0){
			posText = Vector3.MoveTowards(m_powerupText.transform.position, flipped? TEXT_FINAL_F_POSITION : TEXT_FINAL_POSITION, m_bFast? 0.8f : 0.5f);
			m_nOutroTextAnimationDelay -= m_bFast? 3 : 1;
		}

		m_powerupText.transform.position = posText;

		if(m_nButtonDisabledTimer >= 0)
			m_nButtonDisabledTimer--;

		if(!m_bInitiated)
			return;

		// smoothDeltaTime is scaled by timeScale, so dividing by it counts real frames. At 60 fps
		// that is 1/60 × 60 = 1 per frame, and Clamp01 caps a slow frame at 1.
		m_fMainTimer -= Mathf.Clamp01(Time.smoothDeltaTime * (60 / Time.timeScale));

		CustomLogic();

		// For example, with a full duration of 400 and an activation duration of 200, Activate
		// fires after about 200 frames.
		if(m_fMainTimer < m_nActivationDuration && !m_bActivated){
			m_bActivated = true;
			Activate();
		}

		Color c = IsBuyable()? m_color : m_mainLogic.GetColor();
		// Alpha is the remaining fraction: a timer of 100 with activation 200 gives 0.5. Before
		// activation the value is above 1, which leaves the icon opaque.
		if(m_nActivationDuration > 0 && m_fMainTimer > 0){//If it is dissapearing
			c = new Color(c.r, c.g, c.b, m_fMainTimer / m_nActivationDuration);
		}
		if(m_fMainTimer < 0 && !m_bStopped){
			m_bStopped = true;
			Stop();
		}

		Vector3 pos = m_object.transform.position;
		Vector3 scale = m_object.transform.localScale;

		// Below 2 frames the icon is fully transparent, which hides it before Stop fires.
		m_object.GetComponent<SpriteRenderer>().color = m_fMainTimer < 2? Color.clear : c;
		// Fast mode uses this path even before activation, so the icon jumps straight toward its
		// slot.
		if(((m_bActivated && !m_bStopped) || m_bFast) && m_nShrink >= 0){
			Vector3 destiny = flipped? POWERUP_ICON_F_ACTIVE_POSITION : POWERUP_ICON_ACTIVE_POSITION;
			switch(m_nShrink){
				case 0:
					destiny += new Vector3((flipped? 1 : -1) * 0.29f, 1.1f, 0);
					break;
				case 1:
					destiny += new Vector3((flipped? 1 : -1) * 0.25f, 0.52f, 0);
					break;
				case 3:
					destiny += new Vector3((flipped? -1 : 1) * 0.4f, -0.42f, 0);
					break;
				case 4:
					destiny += new Vector3((flipped? -1 : 1) * 0.91f, -0.69f, 0);
					break;
			}
			pos = Vector3.MoveTowards(m_object.transform.position, destiny, m_bFast? 0.8f : 0.1f);
			scale = Vector3.MoveTowards(m_object.transform.localScale, Vector3.one*POWERUP_ICON_ACTIVE_SCALE, m_bFast? 0.6f : 0.1f);
			if(scale.x <= POWERUP_ICON_CHANGE_SCALE && !m_bSmallIcon){
				m_object.GetComponent<SpriteRenderer>().sprite = m_texImageSmall;
				m_bSmallIcon = true;
			}
			if(m_bSmallIcon){
				scale = Vector3.one*POWERUP_ICON_SCALE;
			}
		}else if(m_bInitiated){
			// Non-shrinking icons slide in at 0.3 units per frame, then slide back to the entry
			// point while the return counter lasts.
			if(m_nIntroAnimationDelay > 0){
				pos = Vector3.MoveTowards(m_object.transform.position, flipped? POWERUP_ICON_F_POSITION : POWERUP_ICON_POSITION, 0.3f);
				m_nIntroAnimationDelay--;
			}else if(m_nOutroAnimationDelay > 0 && m_nShrink < 0){
				pos = Vector3.MoveTowards(m_object.transform.position, flipped? INTRO_F_POSITION : INTRO_POSITION, 0.3f);
				m_nOutroAnimationDelay--;
			}
		}

		m_object.transform.position = pos;
		m_object.transform.localScale = scale;

		if(m_bFast){
			m_powerupText.GetComponent<MeshRenderer>().enabled = false;
			if(m_nActivationDuration == 0){
				m_object.SetActive(false);
			}
		}
	}
	/// <summary>
	/// payForPurchase false starts the powerup free. Otherwise it starts only if UserManager.CanBuy
	/// accepts the price; if not, the button border flashes for BUY_TIMER calls.
	/// </summary>
	public void Callback(bool payForPurchase){
		PurchaseOverlay purchaseOverlay = GameObject.Find("PurchaseOverlay").GetComponent<PurchaseOverlay>();
		if(purchaseOverlay == null)
			return;
		if(UserManager.CanBuy(m_nButtonPrice) || !payForPurchase){
			// Locks the button for the configured duration; DrawButton slides it down in
			// proportion to the time left.
			m_nButtonDisabledTimer = m_nButtonDisabledDuration;
			GameObject.Find("Tutorial").GetComponent<TutorialScript>().Powerup(m_powerupType);
			Init();
			if(payForPurchase){
				UserManager.Buy(m_nButtonPrice);
				AchievementManager.GetInstance().Track("PW_" + m_strTrackingCode + "_BOUGHT", 1, AchievementManager.TargetType.Increment);
				AchievementManager.GetInstance().Track("PW_BOUGHT", 1, AchievementManager.TargetType.Increment);
				AchievementManager.GetInstance().Track("PW_BOUGHT_GAME", 1, AchievementManager.TargetType.Increment);
				// Resets the per-game collected count with Overwrite after a purchase, alongside
				// the bought counters.
				AchievementManager.GetInstance().Track("PW_COLLECTED_GAME", 0, AchievementManager.TargetType.Overwrite);
				// buyableCount counts the buyable powerups and collectedCount counts those collected in this game. PW_ALL
				// is recorded only when every buyable one has been collected. With no buyable
				// powerups both are 0, so it is recorded as well.
				int collectedCount = 0, buyableCount = 0;
				foreach(GamePowerup g in PowerupManager.GetInstance().GetPowerups()){
					if(g != null && g.IsBuyable()){
						buyableCount++;
						if(AchievementManager.GetInstance().Get("PW_" + g.GetTargetString() + "_COLLECTED_GAME") >= 1)
							collectedCount++;
					}
				}
				if(buyableCount == collectedCount)
					AchievementManager.GetInstance().Track("PW_ALL", 1, AchievementManager.TargetType.Overwrite);
				TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Gameplay, new string[]{"Powerup", m_powerupType.ToString()});
			}
		}else{
			m_nButtonCanBuyTimer = BUY_TIMER;
			purchaseOverlay.NotEnough();
		}
	}
	private void CustomLogic(){
	}
	public void DrawButton(Rect rect, bool payForPurchase, float alpha){
		if(m_toolStyle == null){
			GUI.skin = ScreenManager.GetInstance().GetDefaultSkin();
			m_toolStyle = GUI.skin.GetStyle("ToolButton");
		}
		if(!m_bBuyable)
			return;
		// Example: with 50 of 100 frames left and a 40-pixel-tall button, the rect drops by 0.5 ×
		// 40 × 0.8 = 16 pixels.
		GUI.enabled = m_nButtonDisabledTimer < 0;
		if(m_nButtonDisabledTimer >= 0)
			rect = new Rect(rect.x, rect.y + (float)m_nButtonDisabledTimer/(float)m_nButtonDisabledDuration * rect.height * 0.8f, rect.width, rect.height);
		GUI.color = new Color(1, 1, 1, alpha);
		if(m_nButtonDisabledTimer > 0)
			GUI.color = new Color(0.5f, 0.5f, 0.5f, alpha);
		if (GUI.Button(rect, m_toolButtonIcon.sprite.texture, m_toolStyle)){
			Callback(payForPurchase);     
		}
		if(m_nButtonCanBuyTimer > 0){
			// Flash alpha follows sin(t × 0.2) as the counter runs down from 150, and goes
			// negative in some phases.
			GUI.color = new Color(1, 0.2f, 0.1f, Mathf.Sin(m_nButtonCanBuyTimer * 0.2f));
			GUI.Label(new Rect(rect.x - 3, rect.y - 3, rect.width + 6, rect.height + 6), m_toolBack.texture, m_toolStyle);
			m_nButtonCanBuyTimer--;
		}
	}
	/// <summary>
	/// Sets the timer to 0 rather than -1, so IsPressable is true at once but DrawButton enables
	/// the button only after the next Update. It also moves the text below the screen.
	/// </summary>
	public void Reset(){
		m_nButtonDisabledTimer = 0;
		m_powerupText.transform.position = new Vector3(0, -10, 50);
	}
}
