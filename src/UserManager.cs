using UnityEngine;
using System.Collections;

/// <summary>
/// Static holder of the player's state between screens, the coin balance (PlayerPrefs "COINS") and
/// the calls to the game server that carry the player's UNIQUE_ID.
/// </summary>
public static class UserManager {
	public static MainLogic.GameState GameState;
	public static bool NewGame, CoinsToAdd, ColorblindMode, LastWin;
	public static int LastScore, LastReward;
	public static string LastOpponent;
	public static TauntManager.Taunt LastTaunt;

	private const string COINS_KEY = "COINS";

	/*******************************************************/
	/* COINS
	 */
	/*******************************************************/
	public static void AddCoins(int coins) {
		PlayerPrefs.SetInt(COINS_KEY, GetCoins() + coins);

		// Flashes the coin counter in the top bar.
		PurchaseOverlay overlay = GetPurchaseOverlay();
		if (overlay != null) {
			overlay.Highlight();
		}
	}

	public static int GetCoins() {
		return PlayerPrefs.GetInt(COINS_KEY, 0);
	}

	public static bool CanBuy(int price) {
		return GetCoins() >= price;
	}

	/// <summary>
	/// Charges without checking; callers check first.
	/// </summary>
	public static void Buy(int price) {
		PlayerPrefs.SetInt(COINS_KEY, GetCoins() - price);
		// RetrieveCoins keeps the larger of the server's and the local balance, so spending is
		// published too.
		PublishCoins(ScreenManager.GetInstance());
	}

	/// <summary>
	/// True when the price is affordable. Otherwise the top bar shows "not enough coins" and a popup
	/// offers the coin store. It never charges.
	/// </summary>
	public static bool CheckCanBuyWithPopup(int price) {
		return CheckCanBuyWithPopup(price, null, null, false);
	}

	/// <summary>
	/// As above; the popup's NO runs onDecline and its get-coins button runs onGetCoins. With
	/// waitForPayment and a connection, get-coins also marks MainLogic.WaitingForPayment and opens
	/// the coin store (the save-me caller opens it itself only offline).
	/// </summary>
	public static bool CheckCanBuyWithPopup(int price, PopupManager.PopupCallback onDecline, PopupManager.PopupCallback onGetCoins, bool waitForPayment) {
		if (CanBuy(price)) {
			return true;
		}

		PurchaseOverlay overlay = GetPurchaseOverlay();
		if (overlay != null) {
			overlay.NotEnough();
		}

		PopupManager.PopupCallback getCoins = delegate() {
			ScreenManager.GetInstance().Go("CoinCarousel");
		};

		if (onGetCoins != null) {
			getCoins = delegate() {
				onGetCoins();

				if (waitForPayment && Util.HasConnection()) {
					MainLogic.WaitingForPayment = true;
					ScreenManager.GetInstance().Go("CoinCarousel");
				}
			};
		}

		PopupManager.Show("TXT_NOCOINS", new object[] { "COIN", "TXT_POPUP_NOCOINS" },
			new string[] { "NO", "TXT_MENU_GETCOINS" },
			new PopupManager.PopupCallback[] { onDecline, getCoins }, 0, PopupManager.PopupType.IMAGE_AND_TEXT);

		return false;
	}

	private static PurchaseOverlay GetPurchaseOverlay() {
		if (OverlayManager.GetInstance() == null) {
			return null;
		}

		return OverlayManager.GetInstance().GetOverlay("PurchaseOverlay").GetComponent<PurchaseOverlay>();
	}

	/*******************************************************/
	/* SETTINGS AND SOCIAL
	 */
	/*******************************************************/
	public static void SwitchColorblind() {
		ColorblindMode = !ColorblindMode;
		PlayerPrefs.SetInt("COLORBLIND", ColorblindMode ? 1 : 0);
	}

	public static void Share(string text) {
		FB.Feed(ConstantManager.SHARE_GENERATOR_PATH + "?text=" + WWW.EscapeURL(text), text, delegate(bool success) {
			if (success) {
				AchievementManager.GetInstance().Track("SHARE", 1, AchievementManager.TargetType.Increment);
			}
		});
	}

	public static void Rate() {
		Application.OpenURL(ConstantManager.ANDROID_APP_PATH);
		AchievementManager.GetInstance().Track("RATE", 1, AchievementManager.TargetType.Increment);
	}

	public static void LeaderboardScreenCallback() {
		ScreenManager.GetInstance().Go("LeaderboardScreen");
	}

	/*******************************************************/
	/* GAME SERVER
	 */
	/*******************************************************/
	private static string GetId() {
		return WWW.EscapeURL(PlayerPrefs.GetString("UNIQUE_ID", string.Empty));
	}

	public static void PublishUser(MonoBehaviour host, string name, string facebookId) {
		host.StartCoroutine(Send(ConstantManager.USER_PUBLISH_PATH + "?id=" + GetId() + "&name=" + WWW.EscapeURL(name) + "&fb=" + WWW.EscapeURL(facebookId)));
	}

	public static void PublishTheme(string themeId, MonoBehaviour host) {
		host.StartCoroutine(Send(ConstantManager.FACEBOOK_THEMES_PATH + "?id=" + GetId() + "&theme=" + WWW.EscapeURL(themeId)));
	}

	public static void PublishCoins(MonoBehaviour host) {
		host.StartCoroutine(Send(ConstantManager.COINS_PUBLISH_PATH + "?id=" + GetId() + "&coins=" + GetCoins()));
	}

	private static IEnumerator Send(string url) {
		WWW request = new WWW(url);
		yield return request;

		if (!string.IsNullOrEmpty(request.error)) {
			Debug.Log("UserManager: " + url + " failed: " + request.error);
		}
	}

	/// <summary>
	/// Keeps the larger of the server's and the local balance. done runs once on every path.
	/// </summary>
	public static void RetrieveCoins(MonoBehaviour host, Util.GenericCallback done) {
		if (!Util.HasConnection()) {
			done();
			return;
		}

		host.StartCoroutine(RequestCoins(done));
	}

	private static IEnumerator RequestCoins(Util.GenericCallback done) {
		WWW request = new WWW(ConstantManager.COINS_REQUEST_PATH + "?id=" + GetId());
		yield return request;

		int coins;
		if (string.IsNullOrEmpty(request.error) && int.TryParse(request.text.Trim(), out coins) && coins > GetCoins()) {
			PlayerPrefs.SetInt(COINS_KEY, coins);
		}

		done();
	}
}
