/*
 * Builds a carousel entry for a Challenge. Init fills the texts, stats and difficulty art, hides
 * the attribute widgets at alpha zero, and styles the entry as either locked (price button, unlock
 * caption) or bought (reward, completion ribbon). While the item is selected, Update drives
 * FlipDescription, which cross-fades the description against the attribute widgets and pauses at
 * each end. Select plays a bought challenge or shows an unlock popup whose price button calls
 * UnlockChallenge. The Challenge stored at the end of Init is what Select and UnlockChallenge act
 * on.
 */
using UnityEngine;

/// <summary>
/// A displayable item in carousel representing a challenge
/// </summary>
public class ChallengeCarouselItem : CarouselItem {

    // Publicly exposed because unity is designed that way
    public TextMesh Title;
    public TextMesh Index;
    public TextMesh Description;
    public TextMesh RibbonText;
    public TextMesh CirclesNumber;
    public TextMesh SecondsNumber;
    public TextMesh DifficultyText;
    public TextMesh RewardText;
    public TextMesh RewardCoinsText;
    public TextMesh UnlockText;

    public GameObject AttributesParent;
    public GameObject OfferIcon;
    public GameObject LockIcon;
    public GameObject LockRibbon1, LockRibbon2;
    public GameObject StopWatch;
    public GameObject Circle;
    public GameObject ButtonCoins;
    public GameObject RewardCoinIcon;
    public GameObject Difficulty;
    public GameObject Ribbon;

    public Texture2D[] DifficultyTextures;

    private Challenge m_challengeData;
    private bool m_bDescriptionSelect = true;
    /// <summary>
    /// Alpha of the description; the attribute widgets always get 1 minus this value.
    /// </summary>
    private float m_fAlpha = 1.00f;
    /// <summary>
    /// Starts at PAUSE_DURATION (100), so a newly selected item keeps its description fully visible
    /// for 100 updates before fading begins.
    /// </summary>
    private int m_nCounter = PAUSE_DURATION;

    private static int PAUSE_DURATION = 100;
    /// <summary>
    /// When true, both alphas are rounded to 0 or 1, turning the cross-fade into a hard switch.
    /// </summary>
    private static bool OLD_DEVICE = false;

    /// <summary>
    /// Row 0 holds difficulty label keys and row 1 their font sizes. Both rows, and
    /// DifficultyTextures, are indexed by challenge.Difficulty, so it must be 0 to 3.
    /// </summary>
    private static object[][] s_arrDifficultySettings = new object[][] {
        new object[] { "EASY", "MEDIUM", "HARD", "EXPERT" },
        new object[] { 20, 15, 21, 16 }
    };

    public override void Init(object data) {
        base.Init(data);

        AnimateShine = true;

        // The 'as' cast gives null for any other type, and the next line would then throw a
        // NullReferenceException.
        Challenge challenge = data as Challenge;

        // A bought challenge shows "REPLAY" once completed and "PLAY" otherwise. An unbought one
        // shows its price, e.g. Price 50 gives "$50".
        Text.text = (challenge.Bought ? (challenge.Completed ? "REPLAY" : "PLAY") : "$" + challenge.Price).L();
        Title.text = challenge.Title.L();
        // Shown 1-based, so Index 0 displays "1".
        Index.text = (challenge.Index + 1).ToString();
        Description.text = challenge.Description.L();
        RibbonText.text = string.Empty;
        CirclesNumber.text = string.Empty + challenge.ScoreTarget;
        SecondsNumber.text = string.Empty + challenge.TimeTarget + "s";
        DifficultyText.text = ((string)s_arrDifficultySettings[0][challenge.Difficulty]).L();
        DifficultyText.fontSize = (int)s_arrDifficultySettings[1][challenge.Difficulty];


        // All attribute widgets start fully transparent; FlipDescription later fades them in as
        // the description fades out.
        RewardCoinIcon.GetComponent<SpriteRenderer>().color =
            Difficulty.GetComponent<SpriteRenderer>().color =
            StopWatch.GetComponent<SpriteRenderer>().color =
            Circle.GetComponent<SpriteRenderer>().color =
            RewardCoinsText.color =
            RewardText.color =
            DifficultyText.color =
            SecondsNumber.color =
            CirclesNumber.color = new Color(1.0f, 1.0f, 1.0f, 0);

        // Completed challenges show CompletedReward instead of the normal reward.
        RewardCoinsText.text = (challenge.Completed ? challenge.CompletedReward : challenge.Reward).ToString();
        RewardText.text = "TXT_REWARD".L();
        UnlockText.text = "TXT_UNLOCKFOR".L();

        if (challenge.Type == ChallengeType.ReachScoreInTime) {
            StopWatch.gameObject.SetActive(true);
        }
        else {
            StopWatch.gameObject.SetActive(false);
            // Without the stopwatch, the difficulty icon takes over its position.
            Difficulty.transform.position = StopWatch.transform.position;
        }

        Ribbon.GetComponent<SpriteRenderer>().enabled = false;

        var texData = DifficultyTextures[challenge.Difficulty];
        // Assign difficulty level
        if (texData != null) {
            // The sprite covers the whole texture with a centred pivot.
            Difficulty.GetComponent<SpriteRenderer>().sprite = Sprite.Create(texData, new Rect(0, 0, texData.width, texData.height), 0.5f * Vector2.one);
        }

        // Locked challenges
        if (!challenge.Bought) {
            // Translate coin button appropriately inside priceEssay
            var icon = ButtonCoins.GetComponent<SpriteRenderer>().sprite;
            // Swaps in the medium coin texture but reuses the rect of the sprite it replaces.
            icon = Sprite.Create(PurchaseManager.GetInstance().GetCoinTexture(CoinSize.Medium), icon.rect, 0.5f * Vector2.one);
            ButtonCoins.GetComponent<SpriteRenderer>().sprite = icon;

            // Calculate some arithmetic over the sprite sizes in order to center the sprite and text as a whole
            var coinsWidth = ButtonCoins.GetComponent<SpriteRenderer>().bounds.size.x * 0.5f;
            var textWidth = Text.renderer.bounds.size.x * 0.5f;

            // Apply the arithmetic to have them line-up nicely
            this.Text.transform.position = this.Text.transform.position - new Vector3(-textWidth - coinsWidth, 0, 0) * .5f;
            this.ButtonCoins.transform.position = this.Text.transform.position + new Vector3(-textWidth - coinsWidth, 0, 0);
            UnlockText.gameObject.SetActive(true);

        }
        // Unlocked challenges
        else {
            LockIcon.SetActive(false);
            // Both completed and open bought entries get AlternativeColors[4]. Only completed ones
            // also recolour the background and show the ribbon with its caption.
            if (challenge.Completed) {
                Background.GetComponent<SpriteRenderer>().color = ThemeManager.GetInstance().Colors[0];
                var buttonRenderer = Button.GetComponent<SpriteRenderer>();
                Ribbon.GetComponent<SpriteRenderer>().color = buttonRenderer.color = ThemeManager.GetInstance().AlternativeColors[4];
                this.Ribbon.GetComponent<SpriteRenderer>().enabled = true;
                RibbonText.text = "TXT_COMPLETED".L();
            } else {
                var buttonRenderer = Button.GetComponent<SpriteRenderer>();
                Ribbon.GetComponent<SpriteRenderer>().color = buttonRenderer.color = ThemeManager.GetInstance().AlternativeColors[4];
            }
            RewardText.gameObject.SetActive(true);
            RewardCoinsText.gameObject.SetActive(true);
            UnlockText.gameObject.SetActive(false);
        }

        // Display Opengraph data, if available
        if (challenge.Bought) {
                // A bought challenge shows its image only if one exists; otherwise the icon keeps
                // its current sprite.
                if (challenge.Image != null)
                    OfferIcon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(challenge.Image, new Rect(0, 0, challenge.Image.width, challenge.Image.height), 0.5f * Vector2.one);
        }
        else {
            var buttonRenderer = Button.GetComponent<SpriteRenderer>();
            // Locked entries tint the lock parts, ribbon and button with AlternativeColors[3].
            LockRibbon2.GetComponent<SpriteRenderer>().color =
            LockRibbon1.GetComponent<SpriteRenderer>().color =
            LockIcon.GetComponent<SpriteRenderer>().color =
            Ribbon.GetComponent<SpriteRenderer>().color =
            buttonRenderer.color = ThemeManager.GetInstance().AlternativeColors[3];
        }

        // Select and UnlockChallenge read this field.
        m_challengeData = m_objData as Challenge;
    }

    public override void Update() {
        base.Update();
        // The fade advances only while selected; on deselection it stops at its current alpha.
        if (Selected) {
            FlipDescription();
        }
    }

    public override void Select() {
        base.Select();
        if (m_challengeData.Bought)
            m_challengeData.Play();
        else {
            // The "NO" button has a null callback and the price button runs UnlockChallenge.
            PopupManager.Show(m_challengeData.Title.L().NoReturns().NL(),
                new object[] { m_challengeData.Image, "TXT_POPUP_UNLOCK_CHALLENGE" },
                new[] { "NO", "$C|" + m_challengeData.Price },
                new PopupManager.PopupCallback[] { null, UnlockChallenge }, 1, PopupManager.PopupType.IMAGE_AND_TEXT);
        }
    }

    private void UnlockChallenge() {
        // If the check fails, nothing is bought and the popup result is ignored.
        if (UserManager.CheckCanBuyWithPopup(m_challengeData.Price)) {
            m_challengeData.Buy(this);
            // After buying, the coin icon on the button is hidden and the challenge starts at
            // once.
            this.ButtonCoins.GetComponent<SpriteRenderer>().enabled = false;
            m_challengeData.Play();
        }
    }

    private void FlipDescription()
    {
        // Burns one pause frame per update before any alpha change.
        if (m_nCounter > 0)
        {
            m_nCounter--;
            return;
        }

        if (m_bDescriptionSelect)
        {
            // Alpha drops 0.05 per update, so going from 1.0 takes about 20 updates. It then snaps
            // to exactly 0, restarts the 100-update pause and reverses direction.
            m_fAlpha -= 0.05f;
            if (m_fAlpha < 0.05f)
            {
                m_fAlpha = 0.0f;
                m_nCounter = PAUSE_DURATION;
                m_bDescriptionSelect = !m_bDescriptionSelect;
            }
        }
        else
        {
            // The fade-in mirrors the fade-out: alpha snaps to 1 once above 0.95, then pauses and
            // reverses again.
            m_fAlpha += 0.05f;
            if (m_fAlpha > 0.95f)
            {
                m_fAlpha = 1.0f;
                m_nCounter = PAUSE_DURATION;
                m_bDescriptionSelect = !m_bDescriptionSelect;
            }
        }

        // With OLD_DEVICE, e.g. 0.4 rounds to 0 for the description and 0.6 rounds to 1 for the
        // attributes.
        Description.color = new Color(1.00f, 1.00f, 1.00f, OLD_DEVICE ? Mathf.RoundToInt(m_fAlpha) : m_fAlpha);
        Color attributesColor = new Color(1.00f, 1.00f, 1.00f, OLD_DEVICE ? Mathf.RoundToInt(1.00f - m_fAlpha) : 1.0f - m_fAlpha);
        // These are the same widgets that Init hid, so the two groups stay exact complements.
        RewardCoinIcon.GetComponent<SpriteRenderer>().color =
           Difficulty.GetComponent<SpriteRenderer>().color =
           StopWatch.GetComponent<SpriteRenderer>().color =
           Circle.GetComponent<SpriteRenderer>().color =
           RewardCoinsText.color =
           RewardText.color =
           DifficultyText.color =
           SecondsNumber.color =
           CirclesNumber.color = attributesColor;


    
    }

}
