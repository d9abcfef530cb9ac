using UnityEngine;

/// <summary>
/// Persistent singleton for Facebook: initialisation, connecting (paid once with the connect
/// offer's coins) and friend invites (paid with the invite offer's coins).
/// </summary>
public class FacebookManager : MonoBehaviour {

	private static FacebookManager s_instance;

	private bool m_bInitialized = false;

	public static FacebookManager GetInstance() {
		return s_instance;
	}

	private void Awake() {
		if (s_instance == null) {
			s_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// An IntroMenu start-up action: done is called once, when FB is ready.
	/// </summary>
	public void Init(Util.GenericCallback done) {
		if (m_bInitialized) {
			done();
			return;
		}

		FB.Init(delegate() {
			m_bInitialized = true;
			done();
		});
	}

	public void CallFBLogin() {
		FB.Login("email,publish_actions", delegate(bool success) {
			if (!success) return;

			// The connect reward is paid only on the first connection.
			bool firstConnect = AchievementManager.GetInstance().Get("FB_CONNECT") <= 0;
			AchievementManager.GetInstance().Track("FB_CONNECT", 1, AchievementManager.TargetType.Overwrite);
			if (firstConnect) {
				PayOffer(PurchaseManager.PurchaseType.FACEBOOK_CONNECT);
			}

			UserManager.PublishUser(this, PlayerPrefs.GetString("ONLINE_NAME", "SwipeyPlayer"), FB.UserId);
		});
	}

	public void InviteFriends() {
		FB.AppRequest("Come and play Swipey Circle with me!", delegate(bool success) {
			if (!success) return;

			AchievementManager.GetInstance().Track("FB_INVITE", 1, AchievementManager.TargetType.Increment);
			PayOffer(PurchaseManager.PurchaseType.FACEBOOK_INVITE);
		});
	}

	// PurchaseManager.CompletePurchaseOffer ignores the Facebook offers, so their coins are paid here.
	private void PayOffer(PurchaseManager.PurchaseType type) {
		foreach (PurchaseManager.PurchaseOffer offer in PurchaseManager.GetInstance().GetOffers()) {
			if (offer.PurchaseType == type) {
				UserManager.AddCoins(offer.CoinReward);
				UserManager.PublishCoins(this);
				return;
			}
		}
	}
}
