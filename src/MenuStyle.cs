using UnityEngine;

/// <summary>
/// Style that allows for a menu of BaseButtons to be animated in with generic behaviors like fly-ins, chaotic particle systems, etc
/// </summary>
public class MenuStyle {
   
    /// <summary>
    /// These settings are static, so they are shared by every menu that uses this style.
    /// </summary>
    private static bool AnimateMenus = true;          // Should the menus be animated or not. Good for low power devices
    private static float AnimationSpeed = 120f;       // How fast to animate the menu?
    private static float AnimationOffset = 10f;       // Where do the menu buttons start relative to the viewable area
    private static float AnimationAmplitude = 1.5f;   // How far do buttons fly-in?
    /// <summary>
    /// Scales Time.deltaTime, so at 60 fps elapsed time grows by about 0.167 per frame, about 10
    /// per second.
    /// </summary>
    private static float TimeConstant = 10f;          // Used to make the animation faster

    private static float ButtonOffsetHorizontal = 0.01f;   // Offset between each displayed button relative to its height
    private static float ButtonOffsetVertical = 0.11f;

    /// <summary>
    /// Enumerates different implementation types for this menu style
    /// </summary>
    public enum AnimationStyle {
        Horizontal,
        Vertical
    };

    private Rect m_baseRect;                // Original rectangle representing a button, used to calculate positions on other menu items
    private float m_fElapsedTime;           // Time elapsed since the animation process started
    private bool m_bEnding;                 // Is this animation ending (flying out) or starting (flying in)?

    private int m_nWidth, m_nHeight;        // Cached values of screen size

    public BaseScreen.ButtonCallback m_callback;  // Delegate used to animate this menu out when needed

    /// <summary>
    /// Static, so building a new MenuStyle changes the layout style of every existing instance as
    /// well.
    /// </summary>
    public static AnimationStyle m_AnimationStyle;        // Animation type

    /// <summary>
    /// Horizontal layout: with widthFactor 0.72 a button is 72% of screen width, centred with 14%
    /// margins, starting at 41% of the height and 9% tall.
    /// </summary>
    public MenuStyle(int width, int height, AnimationStyle style) {
        float widthFactor = 0.72f;

        m_nWidth = width;
        m_nHeight = height;
        m_AnimationStyle = style;

        switch (m_AnimationStyle) {
            case AnimationStyle.Horizontal:
                // Construct a horizontal layout
                m_baseRect = new Rect(m_nWidth * (1.0f - widthFactor) * 0.5f, m_nHeight * 0.41f, m_nWidth * widthFactor, m_nHeight * 0.09f);
                break;
            case AnimationStyle.Vertical:
                // Construct a vertical layout
                m_baseRect = new Rect(0.00f, 0, m_nWidth, m_nHeight * 0.12f);
                break;
        }
    }

    // Calculate the new position of the <index>th menu button based on elapsed time
    public Rect GetRect(int index, BaseMenu.BaseButton.ButtonMode mode) {
        // Stays 0 once the animation has finished or when AnimateMenus is off, leaving buttons at
        // rest.
        float value = 0.0f;                                    // Value of the menu constraint
        float upperBound = AnimationAmplitude * m_nWidth;      // Max. constraint value

        // Advance our elapsed time, which is the time since the menu activated
        m_fElapsedTime += Time.deltaTime * TimeConstant;

        // Use our time in a magic formula to calculate a constraint value
        if (m_bEnding && m_fElapsedTime > AnimationSpeed * 0.25f && m_callback != null) {
            m_callback();
            m_callback = null;
        }
        // The extra 25 units let buttons with higher index, which start later, finish their easing
        // before it stops.
        if (AnimateMenus && m_fElapsedTime - 25.0f < AnimationSpeed) {
            // Each index is staggered by 5 units, so button 3 is 15 units ahead of button 0.
            float constr = m_fElapsedTime + 5.00f * index;
            constr = Mathf.Clamp(constr, 0.00f, AnimationSpeed); 
            value = !m_bEnding ? Util.ElasticEaseOut(constr, 0.0f, upperBound, AnimationSpeed) : Util.ElasticEaseOut(constr, 0.0f, upperBound, AnimationSpeed * 0.50f);
            // On the way in the offset shrinks from upperBound to 0; on the way out it grows from
            // 0, so the motion runs the other way.
            value = m_bEnding ? value : upperBound - value;
        }

        float x, y, width, height;

        switch (m_AnimationStyle) {
            case AnimationStyle.Horizontal:
                // A right-side small button moves right by half a row width plus half the gap,
                // sitting next to its left partner.
                x = m_baseRect.position.x + (mode == BaseMenu.BaseButton.ButtonMode.SmallButtonRight ? (m_baseRect.width + ButtonOffsetHorizontal * m_nHeight) * 0.5f : 0.0f);
                y = m_baseRect.position.y + (ButtonOffsetHorizontal * m_nHeight + m_baseRect.height) * index;
                width = m_baseRect.width + (mode == BaseMenu.BaseButton.ButtonMode.SmallButtonLeft || mode == BaseMenu.BaseButton.ButtonMode.SmallButtonRight ? -(m_baseRect.width + ButtonOffsetHorizontal * m_nHeight) * 0.5f : 0.0f);
                height = m_baseRect.height;
                // Right buttons fly from the right and all others from the left.
                x += ((mode == BaseMenu.BaseButton.ButtonMode.SmallButtonRight ? 1 : -1) * value);
                break;
            case AnimationStyle.Vertical:
                x = ((mode == BaseMenu.BaseButton.ButtonMode.SmallButtonRight ? m_baseRect.width * 0.5f : 0.0f)) + m_baseRect.position.x;
                // Single buttons are twice as tall and start one base height higher, so they span
                // two rows.
                y = (mode == BaseMenu.BaseButton.ButtonMode.BigButton ? -m_baseRect.height : 0);
                width = (mode == BaseMenu.BaseButton.ButtonMode.SmallButtonLeft || mode == BaseMenu.BaseButton.ButtonMode.SmallButtonRight ? 0.5f : 1.0f) * m_baseRect.width;
                height = (mode == BaseMenu.BaseButton.ButtonMode.BigButton ? 2 : 1) * m_baseRect.height;
                // Rows are 11% of the height apart and start at 30%; value, in pixels, moves buttons
                // vertically here.
                y += m_baseRect.position.y + m_nHeight * (ButtonOffsetVertical * index + 0.30f) - value;
                break;
            default:
                x = 0.0f;
                y = 0.0f;
                width = 0.0f;
                height = 0.0f;
                break;
        }

        return new Rect(x, y, width, height);
    }

    public void AnimateOut(int pressed, BaseScreen.ButtonCallback animateOutCb) {
        if (!m_bEnding) {
            // Starting at -AnimationOffset adds a short pause before the fly-out, and the callback
            // fires 10 units later than it would otherwise.
            m_fElapsedTime = -AnimationOffset;
            m_bEnding = true;
        }
        // The callback is replaced even if already ending, so only the newest one runs.
        m_callback = animateOutCb;

    }
}
