/*
 * Builds the extras menu. Two buttons open the coin and theme carousels. The third button's label
 * and icon depend on the FUNNY_TEXTS preference, where 1 means unlocked. Its callback opens
 * AllTexts when unlocked; otherwise it shows a popup offering the unlock at ALLTEXTS_PRICE.
 */
using UnityEngine;

public class PurchaseScreen : BaseMenu {

	public override void Awake(){
		m_strLabel = LocalizationExtension.L("TXT_MENU_EXTRAS");
		base.Awake();
	}

	public override void Start(){
		AddButton(0, BaseMenu.BaseButton.ButtonMode.NormalButton,  "TXT_MENU_GETCOINS", "buttons/button_get_coins", "CoinCarousel");
		AddButton(1, BaseMenu.BaseButton.ButtonMode.NormalButton,  "TXT_MENU_CHANGETHEME", "buttons/button_change_theme", "ThemeCarousel");
		bool texts = PlayerPrefs.GetInt("FUNNY_TEXTS", 0)==1;
		AddButton(2, BaseMenu.BaseButton.ButtonMode.NormalButton, texts? "TXT_MENU_ALLTEXTS" : "TXT_MENU_UNLOCKTEXTS", texts? "buttons/button_funny_texts":"buttons/button_unlock_funny", AllTextsScreenCallback, false);
		base.Start ();
	}

	public void AllTextsScreenCallback(){
		if(PlayerPrefs.GetInt("FUNNY_TEXTS", 0)==1){
			ScreenManager.GetInstance().Go("AllTexts");
			return;
		}
		// The first popup button has no callback; the second one runs BuyAllTextsCallback.
		PopupManager.Show("TXT_TITLE_POPUP_FUNNYTEXTS", new string[]{"FUNN","TXT_POPUP_UNLOCK_TEXTS"}, new string[]{"NO", "$c|"+ConstantManager.ALLTEXTS_PRICE}, new PopupManager.PopupCallback[]{null,BuyAllTextsCallback}, 1, PopupManager.PopupType.FUNNY_TEXTS);
		return;
	}

	private void BuyAllTextsCallback(){
		// After paying and setting the flag, calling AllTextsScreenCallback again goes straight to
		// AllTexts, because the flag is now 1.
		if(UserManager.CheckCanBuyWithPopup(ConstantManager.ALLTEXTS_PRICE)){
			UserManager.Buy(ConstantManager.ALLTEXTS_PRICE);
			PlayerPrefs.SetInt("FUNNY_TEXTS", 1);
			AllTextsScreenCallback();
			TrackingManager.GetInstance().Track(TrackingManager.TrackingType.AllTexts, new string[]{"Unlocked"});
		}
	}
}
