using UnityEngine;

/// <summary>
/// Screen that lists a number of challenges available to the user
/// </summary>
public class ChallengeCarousel : BaseCarousel {

    /// <summary>
    /// Static, so the selected challenge carries across screen instances and decides the starting
    /// index when the carousel is filled again.
    /// </summary>
    public static string SelectedId = string.Empty;

    // Prepare background and register item creation
    public void Awake() {
        // The label and back target must be set before base.Awake() so registration and tracking
        // see them.
        m_strLabel = "TXT_MENU_CHALLENGE".L();
        m_strBackName = "MainScreen";
        base.Awake();

        MainLogic.WaitingForPayment = false;
    }

    // Fill the carousel
    public void Start() {
        var challenges = ChallengeManager.GetInstance().GetChallenges().Values;
        // The item order follows the dictionary's value order; m_nIndex takes the selected
        // challenge's Index, not its position in that order.
        foreach (Challenge challenge in challenges) {
            if (SelectedId == challenge.Id) {
                m_nIndex = challenge.Index;
            }
            AddItem(challenge.Title, challenge);
        }
        UserManager.NewGame = false;
        UserManager.GameState = MainLogic.GameState.Menu;
        OverlayManager.GetInstance().SetVisible(true);
    }

}
