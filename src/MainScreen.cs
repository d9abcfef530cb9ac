/*
 * Builds the main menu and animates its logo. Start registers six buttons on four rows, with rows
 * 2 and 3 split into left and right halves, points Back at QuitScreen, configures the purchase
 * overlay and then runs the base setup. Update moves the logo along a bounce curve until the timer
 * passes 1.5 s. AnimateOut resets that timer and switches to the outgoing curve.
 */
using UnityEngine;

public class MainScreen : BaseMenu {

	public GameObject Logo;

	private static float s_fLogoAnimationDuration = 1.5f;

	private bool m_bAnimatingOut = false;
	private float m_fLogoTimer = 0;

	public override void Start(){
		m_fLogoTimer = 0;
		UserManager.NewGame = false;

		// This is true when the user is not authenticated, and it is passed to
		// the scores and achievements buttons.
		bool loggedOut = !Social.localUser.authenticated;
		// Row 0 runs Challenge and row 1 runs JustPlay; the other buttons open a screen by name or
		// call a manager callback.
		AddButton(0, BaseMenu.BaseButton.ButtonMode.BigButton, "TXT_MENU_CHALLENGE", "buttons/button_just_play", Challenge);
		AddButton(1, BaseMenu.BaseButton.ButtonMode.NormalButton, "TXT_MENU_JUSTPLAY", "buttons/button_challenge", JustPlay);
		AddButton(2, BaseMenu.BaseButton.ButtonMode.SmallButtonLeft, "TXT_MENU_ONLINE", "buttons/button_online_challenge", "OnlineScreen");
		AddButton(2, BaseMenu.BaseButton.ButtonMode.SmallButtonRight, "TXT_MENU_EXTRAS", "buttons/button_extras", "PurchaseScreen");
		// The loggedOut flag is passed as the last argument of only the scores and achievements
		// buttons.
		AddButton(3, BaseMenu.BaseButton.ButtonMode.SmallButtonLeft, "TXT_MENU_SCORES", "buttons/button_score", UserManager.LeaderboardScreenCallback, loggedOut);
		AddButton(3, BaseMenu.BaseButton.ButtonMode.SmallButtonRight, "TXT_MENU_ACHIEVEMENTS", "buttons/button_achievements", AchievementManager.AchievementScreenCallback, loggedOut);

		SetBackName( "QuitScreen");

		OverlayManager.GetInstance().GetOverlay("PurchaseOverlay").GetComponent<PurchaseOverlay>().SetTutorial(false, true, true);
		OverlayManager.GetInstance().GetOverlay("PurchaseOverlay").GetComponent<PurchaseOverlay>().ChangeColor(ConstantManager.COLORS[0]);

		OverlayManager.GetInstance().SetVisible(true);

		base.Start();
	}

	private void JustPlay(){
		// Clearing the challenge data makes InfiniteLevel start without a challenge attached.
		MainLogic.ChallengeData = null;
		ScreenManager.GetInstance().Go("InfiniteLevel");
	}

	private void Challenge(){
		// Only the first challenge is checked. When it is null or already completed, the carousel
		// opens instead.
		Challenge challenge = ChallengeManager.GetInstance().GetChallenges()[0];

		if(challenge == null || challenge.Completed){
			ScreenManager.GetInstance().Go("ChallengeCarousel");
			return;
		}

		challenge.Play();
	}

	public override void OnGUI(){
		base.OnGUI();
	}

	public override void Update(){
		// Once the timer passes the duration, the logo is no longer moved and stays where the last
		// frame left it.
		if(m_fLogoTimer <= s_fLogoAnimationDuration){
			m_fLogoTimer+=Time.deltaTime;
			// The incoming curve starts at 6 with a change of -3.4, so it ends at 2.6. The
			// outgoing curve starts at 2.6 with a change of 4 over half the duration.
			float y = !m_bAnimatingOut? Util.BounceEaseOut(m_fLogoTimer, 6f, -3.4f, s_fLogoAnimationDuration) :
												Util.BounceEaseOut(m_fLogoTimer, 2.6f, 4f, s_fLogoAnimationDuration * 0.5f);
			Logo.transform.position = new Vector3(Logo.transform.position.x, y, Logo.transform.position.z);
		}
	}

	public override void AnimateOut(ButtonCallback cbAnimateOut){
		// Resetting the timer lets Update replay the animation, this time with the outgoing curve.
		m_fLogoTimer = 0;
		m_bAnimatingOut = true;
		base.AnimateOut(cbAnimateOut);
	}
}
