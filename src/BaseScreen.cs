using UnityEngine;

/// <summary>
/// Base class for all the game screens, which are station-bound views that can only be present one at a time
/// </summary>
public class BaseScreen : MonoBehaviour {

    public delegate void ButtonCallback();

    public GameObject Background;               // Reference to the game object so we can set background

    protected bool m_bInGame = false;           // Flags this screen as part of the actual game, rather than a widget screen like shop

    protected bool m_bSkipNavigation = false;   // Determines whether to skip this screen in back navigation sequences

    protected string m_strName = string.Empty;  // Contains the name of the screen, used by the system to properly order screens
    protected string m_strLabel = string.Empty; // Contains a displayable label for the current screen, e.g Town of Zinj
    protected string m_strBackName = string.Empty;

    /// <summary>
    /// m_strName defaults to the runtime type name, so a subclass that sets its own name must do so
    /// before calling base.Awake().
    /// </summary>
    public virtual void Awake() {
        if (m_strName == string.Empty)
            m_strName = GetType().Name;

        // Registration happens only when a ScreenManager exists; without one the screen still runs
        // but is never ordered or navigated.
        ScreenManager screenManager = ScreenManager.GetInstance();
        if (screenManager != null) {
            screenManager.RegisterScreen(this);
        }
        // Every screen resets the camera background to the first theme colour on wake, overriding
        // whatever the previous screen set.
        Camera.main.backgroundColor = ConstantManager.BK_COLORS[0];
        // Tracking uses m_strName, so the screen view is reported under the name set before this
        // call.
        if (TrackingManager.GetInstance() != null) {
            TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Screen, m_strName);
        }
    }

    /// <summary>
    /// The default has no animation, so the callback fires at once; overrides must still invoke it
    /// or navigation stalls.
    /// </summary>
    public virtual void AnimateIn(ButtonCallback cbAnimateIn) {
        if (cbAnimateIn != null)
            cbAnimateIn();
    }

    public virtual void AnimateOut(ButtonCallback cbAnimateOut) {
        if (cbAnimateOut != null)
            cbAnimateOut();
    }

    public virtual void HandleSwipe(ScreenManager.SwipeDirection dir) {

    }


    public virtual void HandlePress(int index) {

    }

    public bool InGame() {
        return m_bInGame;
    }

    public string GetLabel() {
        return m_strLabel;
    }

    public string GetName() {
        return m_strName;
    }

    public void SetBackName(string backName) {
        this.m_strBackName = backName;
    }

    public string GetBackName() {
        return m_strBackName;
    }

    /// <summary>
    /// Like registration, unregistration happens only when a ScreenManager exists.
    /// </summary>
    public virtual void OnDestroy() {
        ScreenManager screenManager = ScreenManager.GetInstance();
        if (screenManager != null) {
            screenManager.UnregisterScreen(this);
        }
    }

    public bool IsSkippable() {
        return m_bSkipNavigation;
    }

    /// <summary>
    /// Defaults to the smallest threshold, so any swipe movement counts unless a subclass raises
    /// it.
    /// </summary>
    public virtual float GetSwipeSensitivity() {
        return ConstantManager.EPS;
    }
}
