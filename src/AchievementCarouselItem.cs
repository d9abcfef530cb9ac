/*
 * Fills a carousel entry from the achievement passed to Init. It sets the title, description,
 * reward and progress texts, and restyles completed or new entries. Update checks the stored
 * achievement every frame and puts its sprite on the offer icon once loading has finished, and a
 * flag keeps that to one assignment. Select does nothing.
 */
using UnityEngine;

/**
 * Represents an achievement UI element picked from the Achievement carousel
 */
public class AchievementCarouselItem : CarouselItem {

    public TextMesh Title;
    public TextMesh Description;
    public TextMesh RewardText;
    public TextMesh RewardCoinsText;

    public GameObject OfferIcon;

    private AchievementManager.Achievement m_achievement;
    private bool m_bSpriteSet = false;

    int DESCRIPTION_LENGTH_THRESHOLD = 32;
    int TITLE_LENGTH_THRESHOLD = 16;

    public override void Init(object data) {
        base.Init(data);

        AnimateShine = false;

        // The direct cast throws if data is not an Achievement. The stored reference is read by
        // Update every frame afterwards.
        var achievement = (AchievementManager.Achievement)data;
        m_achievement = achievement;
        RewardText.text = "TXT_REWARD".L();
        this.RewardCoinsText.text = achievement.Reward.ToString();
        if (achievement.Completed) {
            var offset = new Vector3(0.00f, 0.00f, 3.00f);
            RewardCoinsText.transform.position += offset;
            RewardText.transform.position += offset;
            Background.GetComponent<SpriteRenderer>().color = ThemeManager.GetInstance().Colors[0];
        } else if (achievement.NewAchievement) {
            // Only a new achievement that is not yet completed gets its sticker moved to z = -6,
            // keeping its x and y.
            Sticker.transform.position = new Vector3(Sticker.transform.position.x, Sticker.transform.position.y, -6.00f);
        }
        Title.color = Color.white;

        // Cap strings to detect line breaks (cheaper than building a font width/height mapper)
        Title.text = this.SplitLine(achievement.Name, TITLE_LENGTH_THRESHOLD);
        Description.text = this.SplitLine(achievement.Description, DESCRIPTION_LENGTH_THRESHOLD);
        // A completed entry shows "COMPLETE ", a target of 1 shows "INCOMPLETE", and any other
        // target shows progress, e.g. Progress 3 and Value 10 give "3 / 10".
        Text.text = achievement.Completed ? "COMPLETE " : achievement.Value == 1 ? "INCOMPLETE" : achievement.Progress + " / " + achievement.Value;
    }

    public override void Update() {
        // Waits until loading is over and a sprite exists; m_bSpriteSet stops the same sprite
        // being reassigned every frame.
        if (!m_achievement.LoadingSprite && !m_bSpriteSet && m_achievement.Sprite != null) {
            OfferIcon.GetComponent<SpriteRenderer>().sprite = m_achievement.Sprite;
            m_bSpriteSet = true;
        }
    }

    public override void Select() {

    }
}
