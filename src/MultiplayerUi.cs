/*
 * Runs the multiplayer match HUD: a target banner, a five-step countdown, both players' names,
 * scores and avatars, and a pop-up power-up icon. Start registers this object with
 * MultiplayerManager, which then drives it through SetNames, SetScores, SetColor, ShowPowerup and
 * EndGame. Update waits for the theme and the avatars, slides the panels in and ticks the
 * countdown every 61 frames. IsReady turns true once the counter reaches zero. All timings are
 * counted in frames, not seconds.
 */
using UnityEngine;

public class MultiplayerUi : MonoBehaviour {

	public TextMesh Counter;
	public TextMesh Target;
	public GameObject MessageBackground;

	public TextMesh OpponentName;
	public TextMesh OpponentScore;
	public GameObject OpponentAvatar;

	public TextMesh PlayerName;
	public TextMesh PlayerScore;
	public GameObject PlayerAvatar;

	public GameObject PowerupIcon;

	/// <summary>
	/// Frames left in the power-up grow-and-fade animation; 0 means it is idle.
	/// </summary>
	private int m_nPowerupAnimation = 0;

	/// <summary>
	/// The opponent flag starts true outside PlayFriend, so only friend matches load the opponent's
	/// avatar.
	/// </summary>
	private bool m_bOpponentAvatarSet = false;
	private bool m_bAvatarSet = false;

	private bool m_bColorSet = false;

	private bool m_bGameEnded = false;
	/// <summary>
	/// Frames since the last countdown step; can start negative after EndGame.
	/// </summary>
	private int m_nCounter = 0;
	private int m_nWaitCounter = 0;
	/// <summary>
	/// The current countdown digit. When it reaches 0, Update stops animating.
	/// </summary>
	private int m_nCounterText = 5;

	/// <summary>
	/// Frames the target banner stays up; at 0 the banner is hidden and the message background
	/// follows the counter instead.
	/// </summary>
	private int m_nTargetCounter = 300;

	private static Vector3 INITIAL_POS = new Vector3(0,-1,0);
	private static Vector3 GAME_POS = new Vector3(0,1,0);

	private static Vector3 TARGET_POSITION = new Vector3(0, 2.8f, 0);
	private static Vector3 TARGET_OUT_POSITION = new Vector3(0, 7.5f, 0);

	private static int WAIT_FOR_MESSAGE = 200;

	private static float LEFT_X = -2.1f;
	private static float RIGHT_X = 2.1f;

	private static int POWERUP_ANIMATION = 100;

	private void Start () {
		Target.transform.position = TARGET_OUT_POSITION;
		Target.text += ConstantManager.MP_TARGET;
		Counter.text = "";
		this.transform.position = INITIAL_POS;
		Counter.transform.position = new Vector3(0,0,-9.5f);
		// Detached so that moving this object toward GAME_POS does not carry the counter with it.
		Counter.transform.parent = null;

		PlayerScore.text = "0";
		OpponentScore.text = "0";

		if(MultiplayerLogic.Mode != MultiplayerManager.MultiplayerMode.PlayFriend){
			m_bOpponentAvatarSet = true;
		}

		MultiplayerManager.GetInstance().RegisterUserInterface(this);

		// The inspector value is replaced by a new object built here.
		PowerupIcon = new GameObject();
		PowerupIcon.AddComponent<SpriteRenderer>();
		PowerupIcon.transform.position = new Vector3(0,0,-1);
		PowerupIcon.name = "Powerup Icon";

		MessageBackground.GetComponent<SpriteRenderer>().enabled = true;
		MessageBackground.transform.position = m_nTargetCounter > 0 ? (Target.transform.position + new Vector3(0,-0.1f, 1)) : (Counter.transform.position+ new Vector3(0,-0.1f, 1));
	}

	public void ResetAvatars(){
		m_bOpponentAvatarSet = m_bAvatarSet = false;
	}
	
	private void Update(){
		if(m_nPowerupAnimation > 0){
			m_nPowerupAnimation--;
			// At 75 of 100 frames left: remaining is 0.75, scale is 0.5 and alpha is clamp(1.5) =
			// 1. The icon stays opaque until halfway, then fades while it grows to scale 2.
			float powerupRemaining = ((float) m_nPowerupAnimation)/POWERUP_ANIMATION;
			PowerupIcon.transform.localScale = Vector3.one * (2*(1-powerupRemaining));

			SpriteRenderer spriteRenderer = PowerupIcon.GetComponent<SpriteRenderer>();
			Color oldColor = spriteRenderer.color;
			spriteRenderer.color = new Color(oldColor.r, oldColor.g, oldColor.b, Mathf.Clamp01(powerupRemaining+powerupRemaining));
			if(m_nPowerupAnimation <= 0){
				PowerupIcon.SetActive(false);
				PowerupIcon.transform.localScale = Vector3.zero;
			}
		}

		if(!m_bColorSet && ThemeManager.GetInstance().IsInitiated()){
			SetColor(ConstantManager.COLORS[0]);
			m_bColorSet = true;
		}

		if(!m_bOpponentAvatarSet && MultiplayerManager.GetInstance().OpponentAvatar != null){
			OpponentAvatar.GetComponent<SpriteRenderer>().sprite = MultiplayerManager.GetInstance().OpponentAvatar;
			m_bOpponentAvatarSet = true;
			OpponentAvatar.GetComponent<SpriteRenderer>().color = Color.white;
		}

		if(!m_bAvatarSet && MultiplayerManager.GetInstance().UserAvatar != null){
			PlayerAvatar.GetComponent<SpriteRenderer>().sprite = MultiplayerManager.GetInstance().UserAvatar;
			m_bAvatarSet = true;
			PlayerAvatar.GetComponent<SpriteRenderer>().color = Color.white;
		}

		// Once the countdown hits 0, sliding, counter scaling and the target banner all stop here.
		if(m_nCounterText == 0){
			return;
		}

		m_nCounter++;
		
		// After 3 frames, the panels slide 0.1 units per frame toward x = ±2.1, opponent on the
		// left.
		if(m_nCounter > 3){
			OpponentName.transform.position = Vector3.MoveTowards(OpponentName.transform.position, new Vector3(LEFT_X, OpponentName.transform.position.y), 0.1f);
			OpponentScore.transform.position = Vector3.MoveTowards(OpponentScore.transform.position, new Vector3(LEFT_X, OpponentScore.transform.position.y), 0.1f);
			OpponentAvatar.transform.position = Vector3.MoveTowards(OpponentAvatar.transform.position, new Vector3(LEFT_X, OpponentAvatar.transform.position.y), 0.1f);

			PlayerName.transform.position = Vector3.MoveTowards(PlayerName.transform.position, new Vector3(RIGHT_X, PlayerName.transform.position.y), 0.1f);
			PlayerScore.transform.position = Vector3.MoveTowards(PlayerScore.transform.position, new Vector3(RIGHT_X, PlayerScore.transform.position.y), 0.1f);
			PlayerAvatar.transform.position = Vector3.MoveTowards(PlayerAvatar.transform.position, new Vector3(RIGHT_X, PlayerAvatar.transform.position.y), 0.1f);
		}
		// The whole HUD rises to GAME_POS once the countdown is below 2.
		if(m_nCounterText < 2){
			this.transform.position = Vector3.MoveTowards(this.transform.position, GAME_POS, 0.1f);
		}
		// Scale is 0.03*(0.9+0.1*(60-n)): 0.207 at frame 0 and 0.027 at frame 60. After EndGame, n
		// starts at -60, giving 0.387. The 0.04 floor applies only after the game ends.
		Counter.transform.localScale = 0.03f*(Vector3.one*(0.9f+0.1f*(60-m_nCounter)));
		if(m_bGameEnded){
			if(Counter.transform.localScale.x < 0.04f){
				Counter.transform.localScale = new Vector3(0.04f, 0.04f, 0.04f);
			}
		}

		MessageBackground.transform.position = m_nTargetCounter > 0? (Target.transform.position + new Vector3(0,-0.1f, 1)) : (Counter.transform.position+ new Vector3(0,-0.1f, 1));
		// Once the target is gone, the background tracks the counter at 20 times its scale.
		MessageBackground.transform.localScale = m_nTargetCounter > 0? new Vector3(1,1,1) : Counter.transform.localScale*20;

		// Every 61 frames the digit drops, 5 to 4 and so on; at 0 the text is cleared. This is
		// suspended after the game ends.
		if(m_nCounter > 60 && !m_bGameEnded){
			m_nCounter = 0;
			m_nCounterText--;
			if(m_nCounterText == 0){
				Counter.text = "";
			}else{
				Counter.text = ""+m_nCounterText;
			}
		}
		// After EndGame the digit is 1; once 200 frames have counted down, it drops to 0, which
		// makes IsReady return true.
		if(m_bGameEnded){
			m_nWaitCounter--;
			if(m_nWaitCounter <= 0){
				m_nWaitCounter = 0;
				m_nCounterText--;
			}
			
		}

		ShowTarget();
	}

	private void ShowTarget(){
		if(m_nTargetCounter > 0){
			// The banner moves in at 0.15 per frame while the digit is at least 2, and moves out
			// at 0.1 per frame after that.
			Target.transform.position = Vector3.MoveTowards(Target.transform.position,
					m_nCounterText < 2? (TARGET_OUT_POSITION) : (TARGET_POSITION),
					m_nCounterText < 2? 0.1f : 0.15f);	
			m_nTargetCounter--;
			if(m_nTargetCounter == 0){
				MessageBackground.GetComponent<SpriteRenderer>().enabled = false;
				Target.GetComponent<MeshRenderer>().enabled = false;
			}
		}
	}

	public void EndGame(string text){
		m_bGameEnded = true;
		m_nCounterText = 1;
		m_nCounter = -1*60;
		m_nWaitCounter = WAIT_FOR_MESSAGE;
		Counter.color = Color.white;
		Counter.text = LocalizationExtension.L(text);
		// The font shrinks with text length: 8 characters give a divisor of 2.0, so half of
		// ResizeText(140).
		Counter.fontSize = (int) ( TextManager.ResizeText(140) / ((Counter.text.Length*0.2f)+0.4f));
		MessageBackground.GetComponent<SpriteRenderer>().enabled = true;

		MultiplayerManager.GetInstance().PublishScore();
	}

	public bool IsReady(){
		return m_nCounterText == 0;
	}

	public void SetNames(string opponent, string self){
		PlayerName.text = self;
		OpponentName.text = opponent;
		UserManager.LastOpponent = opponent;
	}

	public void SetScores(int opponent, int self){
		PlayerScore.text = ""+self;
		OpponentScore.text = ""+opponent;
	}

	public void SetColor(Color color){
		// Ignored after the game ends, so the end message keeps its white colour.
		if(m_bGameEnded){
			return;
		}
		MessageBackground.GetComponent<SpriteRenderer>().color = color;
		Counter.color = color;
		OpponentName.color = color;
		PlayerName.color = color;
		OpponentScore.color = color;
		PlayerScore.color = color;
		OpponentName.color = color;
		PlayerName.color = color;
		// An avatar is tinted with the theme colour until its sprite has loaded. The opponent's
		// avatar turns white only in PlayFriend.
		PlayerAvatar.GetComponent<SpriteRenderer>().color = m_bAvatarSet? Color.white : color;
		OpponentAvatar.GetComponent<SpriteRenderer>().color = m_bOpponentAvatarSet && MultiplayerLogic.Mode == MultiplayerManager.MultiplayerMode.PlayFriend? Color.white : color;
	}

	public void ShowPowerup(PowerupManager.PowerupType type){
		m_nPowerupAnimation = POWERUP_ANIMATION;
		// The enum's integer value is the index into the power-up list.
		PowerupIcon.GetComponent<SpriteRenderer>().sprite = PowerupManager.GetInstance().GetPowerups()[(int)type].GetSprite();
		PowerupIcon.GetComponent<SpriteRenderer>().color = Color.white;
		PowerupIcon.transform.localScale = Vector3.zero;
		PowerupIcon.SetActive(true);
	}
}
