using UnityEngine;

/// <summary>
/// A simulated opponent whose swipe rate and mistakes depend on accuracy and speed. The code
/// expects their sum to stay around 20 or below.
/// </summary>
public class MultiplayerOpponent {
    #region Control Variables
    private int m_nAccuracy = 0;
    private int m_nSpeed = 0;
    #endregion

    #region State Variables
    private int m_nBirthSeed = 0;
    private int m_nLastDecision = 0;
    #endregion

    private string m_strName;

    // Constructor
    public MultiplayerOpponent() {
    }

	// Initalize attributes.
	public void Init(int accuracy, int speed, string name) {
        m_nAccuracy = accuracy;
        m_nSpeed = speed;
        m_strName = name;

        // Some birth luck
        m_nBirthSeed = Random.Range(-m_nAccuracy - m_nSpeed, m_nSpeed + m_nAccuracy);
    }

    public string GetName() { return m_strName; }

    // Decide something.
    public int Decide(int totalCircles, int correctCircles, bool specialMode, int time) {
        // Holds the circle Color being requested.
        int decision = 0;

        // Dont decide if there's no circles.
        if(correctCircles == 0) return decision;
        
        // Check frame count decision.
        int checkCount = (time) / 60;

        // Mistake the reading of what's happening (low accuracies increase this chance)
        int perceptionBug = ((20 - (m_nAccuracy + m_nSpeed)) / 2) 
            - Random.Range(0, 20 - (m_nAccuracy + m_nSpeed));

        // Assume "birth luck", create a seed according to it.
        int birthLuckSeed = (perceptionBug + m_nBirthSeed) / 3;
        birthLuckSeed = Mathf.Clamp(birthLuckSeed, -3, +3);

        // The gap between swipes shrinks as speed rises; e.g. speed 5 with luck 0 needs more than
        // 6 checks, each check being time/60.
        if(checkCount - m_nLastDecision > (11 - (m_nSpeed) + birthLuckSeed)) {
            // Adding 4 raises the ratio when few circles are correct; e.g. 2 correct of 6 gives
            // 1.0, times accuracy.
            float ratio = (4f + correctCircles) / totalCircles;
            ratio *= m_nAccuracy;

            if(ratio > (2 + birthLuckSeed)) {
                // "Birth luck" chance for a huge mistake. 
                decision = Random.Range(0, 5 * m_nAccuracy) == 1 ? -5 : 1;
            }

            // Updated even when no swipe is made, so the bot waits a full interval before trying
            // again.
            this.m_nLastDecision = checkCount;
        }

        return decision;
    }
}
