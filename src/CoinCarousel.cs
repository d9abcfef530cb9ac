/*
 * Fills the coin store carousel from the purchase offers, filtering out some offer types. During a
 * new game it sets the back target to "InfiniteLevel", clears the score-reset flag in single
 * player, and hides the tool overlay.
 */
using UnityEngine;

public class CoinCarousel : BaseCarousel {

    public override void Awake() {
        m_strLabel = "TXT_MENU_COINSTORE".L();
        // The back name is only changed during a new game; otherwise it keeps its current value.
        if (UserManager.NewGame)
            m_strBackName = "InfiniteLevel";
        base.Awake();
    }

    // Fill the carousel
    public void Start() {
        // Connectivity is checked once, before the loop, and only the invite filter uses it.
        bool connected = Util.HasConnection();
        foreach (PurchaseManager.PurchaseOffer offer in PurchaseManager.GetInstance().GetOffers()) {
            // IAP offers are never listed. Endless offers are hidden in a new game without
            // challenge data. Invites need FB_CONNECT above 0 and a connection, and the connect
            // offer disappears once FB_CONNECT is above 0.
            if (offer.PurchaseType == PurchaseManager.PurchaseType.IAP_PURCHASE)
                continue;
            if (offer.PurchaseType == PurchaseManager.PurchaseType.ENDLESS
                && UserManager.NewGame && MainLogic.ChallengeData == null)
                continue;
            if (offer.PurchaseType == PurchaseManager.PurchaseType.FACEBOOK_INVITE &&
                (AchievementManager.GetInstance().Get("FB_CONNECT") == 0 || !connected))
                continue;
            if (offer.PurchaseType == PurchaseManager.PurchaseType.FACEBOOK_CONNECT &&
                AchievementManager.GetInstance().Get("FB_CONNECT") > 0)
                continue;

            AddItem(offer.Label, offer);
        }
        if (UserManager.NewGame && UserManager.GameState == MainLogic.GameState.SinglePlayer) {
            MainLogic.ResetScore = false;
        }
        OverlayManager.GetInstance().SetVisible(true, "PurchaseOverlay");
        if (UserManager.NewGame) {
            OverlayManager.GetInstance().SetVisible(false, "ToolOverlay");
        }
    }
}
