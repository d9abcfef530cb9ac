/*
 * Asks to confirm quitting: row 0 returns to MainScreen and row 1 calls Application.Quit.
 */
using UnityEngine;

public class QuitScreen : BaseMenu {

	public override void Awake(){
		m_strLabel = LocalizationExtension.L("TXT_TITLE_QUIT");
		base.Awake();
	}

	public override void Start(){
		AddButton(0, BaseMenu.BaseButton.ButtonMode.NormalButton,  "TXT_MENU_STAY", "buttons/button_red_pill", "MainScreen");
		AddButton(1, BaseMenu.BaseButton.ButtonMode.NormalButton,  "TXT_MENU_LEAVE", "buttons/button_blue_pill", Application.Quit);
		base.Start ();
	}
}
