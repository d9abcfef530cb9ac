/*
 * Builds the online submenu. Awake sets the label and the back target before the base setup runs.
 * Start adds friend, quick match and practice buttons, plus a change-name button only when the
 * Social local user is not signed in. Each mode button records the mode in MultiplayerLogic before
 * moving to the Multiplayer scene. Practice requires a stored name or a sign-in; the other modes
 * require GoogleManager's check to pass.
 */
using UnityEngine;

public class OnlineScreen : BaseMenu {

	/// <summary>
	/// Declared with new, so it hides the base Awake instead of overriding it.
	/// </summary>
	public new void Awake() {
		m_strLabel = LocalizationExtension.L("TXT_MENU_ONLINE");
		m_strBackName = "MainScreen";
		base.Awake();
		TextManager. ResizeTexts();
	}

	public override void Start() {
		int i = 0;
		// i++ places the buttons on consecutive rows starting at 0.
		AddButton(i++, BaseMenu.BaseButton.ButtonMode.NormalButton, "TXT_MENU_PLAYFRIEND", "buttons/button_play_friend", ()=>{
			GoToMultiplayer(MultiplayerManager.MultiplayerMode.PlayFriend);
		}, false);
		AddButton(i++, BaseMenu.BaseButton.ButtonMode.NormalButton, "TXT_MENU_QUICKMATCH", "buttons/button_quick_match", ()=>{
			GoToMultiplayer(MultiplayerManager.MultiplayerMode.QuickMatch);
		}, false);
		AddButton(i++, BaseMenu.BaseButton.ButtonMode.NormalButton, "TXT_MENU_PRACTICE", "buttons/button_practice", ()=>{
			GoToMultiplayer(MultiplayerManager.MultiplayerMode.PlayBot);
		}, false);
		if(!Social.localUser.authenticated){
			AddButton(i++, BaseMenu.BaseButton.ButtonMode.NormalButton, "TXT_MENU_CHANGENAME", "buttons/button_change_name", ChangeName, false);
		}
		OverlayManager.GetInstance().SetVisible(true);
		base.Start ();
	}

	private void GoToMultiplayer(MultiplayerManager.MultiplayerMode mode){
		MultiplayerLogic.Mode = mode;
		MainLogic.ChallengeData = null;
		bool nameSet = PlayerPrefs.GetString("ONLINE_NAME", "")!="";
		// True exactly when a name is already stored.
		NameChangeScript.ChangeNameOnly = nameSet;
		if(mode == MultiplayerManager.MultiplayerMode.PlayBot){
			// Practice skips the GoogleManager check, and with neither a name nor a sign-in it
			// routes through ChangeNameScreen first.
			ScreenManager.GetInstance().Go(nameSet || UnityEngine.Social.localUser.authenticated ? "Multiplayer" : "ChangeNameScreen");
		}
		else if(GoogleManager.GetInstance().CheckWithPopup()){
			ScreenManager.GetInstance().Go("Multiplayer");
		}
	}

	private void ChangeName(){
		NameChangeScript.ChangeNameOnly = true;
		ScreenManager.GetInstance().Go("ChangeNameScreen");
	}

	public override void OnDestroy(){
		// Clears AppleManager's waiting flag whenever this screen is destroyed.
		AppleManager.GetInstance().WaitingForMatch = false;
		base.OnDestroy();
	}
}
