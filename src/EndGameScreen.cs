/*
 * Shows the end-of-game screen. Awake picks where Back goes and sets the coin icon. Start builds
 * the buttons from the game mode and the challenge result, fills the taunt and score texts through
 * InitComponents and may offer a random popup. Each frame, Update slides the score container and
 * taunt into place. When no popup is showing, it also counts the pending coin reward into the
 * player's total in chunks, then calls CoinsToZero, which swaps the counter for a final label.
 * Share and OnDestroy credit any remainder at once, so coins still arrive when the count is cut
 * short.
 */
using UnityEngine;
using L = LocalizationExtension;

public class EndGameScreen : BaseMenu
{
    public GUIText TauntText;
    public GUIText ScoreText;
    public GUITexture CoinTexture;
    public GUITexture ScoreBackground;
    public GameObject ScoreContainer;

    /// <summary>
    /// Both durations are frame counts, because Update lowers each timer by one per frame.
    /// </summary>
    private static int ANIMATION_DURATION = 200;
    private static int BOUNCE_DURATION = 30;

    /// <summary>
    /// Frames to wait between coin chunks, set in InitComponents from the size of the reward.
    /// </summary>
    private int m_nStep;
    /// <summary>
    /// Coins still to credit. It is positive while counting, 0 for the one frame after the count
    /// ends, and -1 once finished or when there was no reward; Update, Share and OnDestroy all
    /// branch on it.
    /// </summary>
    private int m_nCoinsToAdd;
    /// <summary>
    /// Holds back the first chunk for 100 frames, then is reset to m_nStep after each chunk.
    /// </summary>
    private int m_nCoinTimer;
    private int m_nBounceTimer;
    private int m_nAnimateTimer;
    private float m_fLogoPosition;
    /// <summary>
    /// Resting height of the taunt; the incoming animation starts it one unit higher and eases it
    /// down to this value.
    /// </summary>
    private float m_fTauntPosition = 0.635f;
    private bool m_bAnimatingOut;

    public override void Awake()
    {
        m_strLabel = "Game Over";
        // Back leads to the online screen in multiplayer, to the challenge carousel after a
        // challenge, and to the main screen otherwise.
        m_strBackName = UserManager.GameState == MainLogic.GameState.MultiPlayer ? "OnlineScreen" :
                        MainLogic.ChallengeData != null ? "ChallengeCarousel" : "MainScreen";

        CoinTexture.texture = PurchaseManager.GetInstance().GetCoinTexture(CoinSize.Small);
        base.Awake();
        // The timer is set here so the slide-in starts on the first frame; a false m_bAnimatingOut
        // selects the incoming easing in Update.
        m_nAnimateTimer = ANIMATION_DURATION;
        m_bAnimatingOut = false;
    }

    public override void Start()
    {
        // In a single-player challenge with a reward pending, the big button moves on to the
        // challenge carousel; without one it offers a retry that loads InfiniteLevel. Two buttons
        // on the same row index share it as SmallButtonLeft and SmallButtonRight.
        if (UserManager.GameState == MainLogic.GameState.SinglePlayer && MainLogic.ChallengeData != null)
        {
            if (UserManager.CoinsToAdd)
            {
                AddButton(1, BaseButton.ButtonMode.BigButton, "TXT_MENU_NEXTLEVEL", "buttons/button_just_play", "ChallengeCarousel");
                AddButton(2, BaseButton.ButtonMode.NormalButton, "SHARE", "buttons/button_share", Share);
                AddButton(3, BaseButton.ButtonMode.NormalButton, "TXT_MENU_EXTRAS", "buttons/button_extras", "PurchaseScreen");
            }
            else
            {
                AddButton(1, BaseButton.ButtonMode.BigButton, "TXT_MENU_TRYAGAIN", "buttons/button_try_again", "InfiniteLevel");
                AddButton(2, BaseButton.ButtonMode.SmallButtonLeft, "SHARE", "buttons/button_share", Share);
                AddButton(2, BaseButton.ButtonMode.SmallButtonRight, "TXT_MENU_EXTRAS", "buttons/button_extras", "PurchaseScreen");
                AddButton(3, BaseButton.ButtonMode.BigButton, "TXT_MENU_CHALLENGES", "buttons/button_just_play", "ChallengeCarousel");
            }
        }
        else
        {
            // Outside challenges, only the first button depends on the mode; the other four fill
            // rows 2 and 3 in left/right pairs.
            AddButton(1, BaseButton.ButtonMode.BigButton,
                      UserManager.GameState == MainLogic.GameState.MultiPlayer ? "TXT_MENU_ONLINE" : "TXT_MENU_TRYAGAIN",
                      UserManager.GameState == MainLogic.GameState.MultiPlayer ? "buttons/button_online_challenge" : "buttons/button_try_again",
                      UserManager.GameState == MainLogic.GameState.MultiPlayer ? "OnlineScreen" : "InfiniteLevel");
            AddButton(2, BaseButton.ButtonMode.SmallButtonLeft, "SHARE", "buttons/button_share", Share);
            AddButton(2, BaseButton.ButtonMode.SmallButtonRight, "TXT_MENU_ACHIEVEMENTS", "buttons/button_achievements", AchievementManager.AchievementScreenCallback);
            AddButton(3, BaseButton.ButtonMode.SmallButtonLeft, "TXT_MENU_EXTRAS", "buttons/button_extras", "PurchaseScreen");
            AddButton(3, BaseButton.ButtonMode.SmallButtonRight, "TXT_MENU_SCORES", "buttons/button_score", UserManager.LeaderboardScreenCallback);
        }

        // Texts are resized before InitComponents, which then sets the taunt's font size itself.
        TextManager.ResizeTexts();

        InitComponents();

        bool bIsInfinite = MainLogic.ChallengeData == null;
        bool bChallengeLost = !bIsInfinite && !UserManager.CoinsToAdd;
        bool bIsLateLevel = !bIsInfinite && MainLogic.ChallengeData.Index > 5;

        // A popup is only considered after an infinite run, a challenge with no reward pending, or
        // a challenge past index 5, and never on top of a popup already showing.
        if (!PopupManager.IsShowing())
        {
            if (bIsInfinite || bChallengeLost || bIsLateLevel)
            {
                ShowRandomPopup();
            }
        }
		
        OverlayManager.GetInstance().SetVisible(true);
        base.Start();
    }

    private void ShowRandomPopup()
    {
        // Only about one call in END_POPUP_FREQUENCY gets past this line. For example, with a
        // frequency of 4, the integer Random.Range(0, 4) returns 0 a quarter of the time.
        if (Random.Range(0, ConstantManager.END_POPUP_FREQUENCY) != 0) return;

        bool bHasConnection = Util.HasConnection();
        // Values 0 and 6 go straight to default. Cases 1 to 3 jump to the next case when their
        // condition fails, so a 1 can end at case 4. Cases 4 and 5 fall back to the theme offer in
        // default.
        int nRandom = Random.Range(0, 7);
        string strTxt = "TXT_POPUP_LIKE_GAME";
        string strBtn = string.Empty;
        PopupManager.PopupCallback callback = null;
        bool bTheme = false;

        object[] arrContent = null;
        switch(nRandom)
        {
            case 1:
                // An achievement count of 0 or below is treated as not done yet, so this offer
                // stops once rating has been counted.
                if (AchievementManager.GetInstance().Get("RATE") <= 0 && bHasConnection)
                {
                    strTxt = "TXT_POPUP_LIKE_GAME";
                    arrContent = new string[] { "LIK", "RAT", "TXT_POPUP_RATE" };
                    strBtn = "RATE";
                    callback = UserManager.Rate;
                    break;
                }
            goto case 2;
			
            case 2:
                if (AchievementManager.GetInstance().Get("FB_CONNECT") > 0 
                    && AchievementManager.GetInstance().Get("SHARE") <= 0 
                    && UserManager.GameState != MainLogic.GameState.MultiPlayer
                    && bHasConnection)
                {
                    strTxt = "TXT_POPUP_LIKE_GAME";
                    arrContent = new string[] { "LIK", "SHAR", "TXT_POPUP_SHARE" };
                    strBtn = "SHARE";
                    // The delegate reads TauntText.text when the button is pressed, not when the
                    // popup is built.
                    callback = delegate { UserManager.Share(TauntText.text); };
                    break;
                }
            goto case 3;

            case 3:
                if (AchievementManager.GetInstance().Get("FB_CONNECT") > 0 && AchievementManager.GetInstance().Get("FB_INVITE") <= 0 && bHasConnection)
                {
                    strTxt = "TXT_POPUP_LIKE_GAME";
                    arrContent = new string[] { "LIK", "INV", "TXT_POPUP_INVITE" };
                    strBtn = "INVITE";
                    callback = FacebookManager.GetInstance().InviteFriends;
                    break;
                }
            goto case 4;

            case 4:
                if (AchievementManager.GetInstance().Get("FB_CONNECT") <= 0 && bHasConnection)
                {
                    strTxt = "TXT_POPUP_LIKE_GAME";
                    arrContent = new string[] { "CONL", "CONR", "TXT_POPUP_CONNECT_FACEBOOK" };
                    strBtn = "CONNECT";
                    callback = FacebookManager.GetInstance().CallFBLogin;
                    break;
                }
				goto default;

            case 5:
                if (AchievementManager.GetInstance().Get("G+_CONNECT") <= 0 && bHasConnection)
                {
                    strTxt = "TXT_POPUP_LIKE_GAME";
                    arrContent = new string[] { "CONL", "CONR", "TXT_POPUP_CONNECT_GOOGLE" };
                    strBtn = "CONNECT";
                    callback = GoogleManager.GetInstance().Login;
                    break;
                }
				goto default;

            default:
                // Once THEME_BOUGHT is above 0, default leaves the callback null, so no popup
                // appears.
                if (AchievementManager.GetInstance().Get("THEME_BOUGHT") <= 0)
                {
                    Texture2D texture = null;
                    Theme[] themes = ThemeManager.GetInstance().GetThemes();
                    // The scan skips themes before the random index and takes the first later one
                    // that is not the current theme and has a texture. For example, with 5 themes
                    // and nIndex 3, only themes 3 and 4 qualify. If none does, themes[0] is used,
                    // even if it is the current theme.
                    int nIndex = Random.Range(0, themes.Length);
                    int k = 0;
                    foreach (Theme theme in themes)
                    {
                        if (theme.Id != ThemeManager.GetInstance().Id && k >= nIndex)
                        {
                            texture = theme.ThumbShot.texture;
                            if (texture != null)
                            {
                                break;
                            }
                        }
                        k++;
                    }
                    if (texture == null)
                    {
                        texture = themes[0].ThumbShot.texture;
                    }
                    bTheme = true;
                    strTxt = "TXT_POPUP_THEMEOFFER";
                    arrContent = new object[] { texture, "TXT_POPUP_CHANGE_THEME" };
                    strBtn = "YES";
                    callback = delegate { ScreenManager.GetInstance().Go("ThemeCarousel"); };
                }
                break;
        }

        // A null callback means no case produced an offer. Button 0 is NO and does nothing; button
        // 1 runs the chosen action.
        if (callback != null)
        {
            PopupManager.Show(strTxt, arrContent, new string[] { "NO", strBtn }, new PopupManager.PopupCallback[] { null, callback }, 0, bTheme ? PopupManager.PopupType.BUTTON_IN_TITLE : PopupManager.PopupType.IMAGES_AND_TEXT);
        }
    }

    private void InitComponents()
    {
        Color clr = ConstantManager.COLORS[0];
        TauntManager.Taunt taunt = UserManager.LastTaunt;
        // A taunt is drawn only once per finished game, because NewGame is cleared here;
        // re-entering the screen reuses LastTaunt. In multiplayer the win or lose pool is chosen
        // by comparing LastScore with MP_TARGET.
        if (UserManager.NewGame)
        {
            taunt = UserManager.GameState == MainLogic.GameState.SinglePlayer ? TauntManager.GetInstance().GetTaunt() : TauntManager.GetInstance().GetTaunt(UserManager.LastScore >= ConstantManager.MP_TARGET ? "win" : "lose");
            UserManager.LastTaunt = taunt;
            UserManager.NewGame = false;
        }
        // Sizes are scaled to the screen height against 800 pixels. For example, a taunt of size
        // 30 on a 1200-pixel screen becomes 45.
        float fScale = Screen.height / 800f;

        TauntText.text = taunt.Text.Replace("$1", UserManager.LastOpponent);
        TauntText.fontSize = (int)(taunt.Size * fScale);
        TauntText.color = clr;

        if (UserManager.CoinsToAdd)
        {
            // Challenges pay LastReward; other runs pay the score itself.
            m_nCoinsToAdd = MainLogic.ChallengeData != null ? UserManager.LastReward : UserManager.LastScore;
            // Bigger rewards wait fewer frames per chunk: 100 / reward is clamped to 1..6 and
            // truncated. A reward of 20 gives 5, a reward of 10 gives 10 clamped to 6, and a
            // reward of 150 gives 0.67 clamped to 1. A reward of 0 gives float infinity, which is
            // clamped to 6.
            m_nStep = (int)Mathf.Clamp(100f / m_nCoinsToAdd, 1, 6);
            m_nCoinTimer = 100;

            ScoreText.text = "" + m_nCoinsToAdd;
            SetCoinPosition(ScoreText.text.Length);
        }
        else if (MainLogic.ChallengeData != null)
        {
            // -1 means nothing to count, so Update never reaches CoinsToZero and the win or lose
            // title stays.
            m_nCoinsToAdd = -1;
            ScoreText.text = L.L(UserManager.LastWin ? "TXT_TITLE_CHALLENGE_WIN" : "TXT_TITLE_CHALLENGE_LOSE");
            CoinTexture.enabled = false;
        }
        if (MainLogic.ChallengeData != null)
        {
            // The taunt is replaced by the level number, shown as Index + 1 so index 0 reads as
            // level 1, with the challenge title quoted on a second line.
            if (UserManager.CoinsToAdd || UserManager.LastWin)
            {
                TauntText.fontSize = TextManager.ResizeText(40);
                TauntText.text = L.L("TXT_LEVEL") + (MainLogic.ChallengeData.Index + 1) + "\n\"" + L.L(MainLogic.ChallengeData.Title).NoReturns() + "\"";
            }
        }
		
        ScoreBackground.color = clr;
        // The purchase overlay is tinted with the same first palette colour as the score
        // background.
        OverlayManager.GetInstance().GetOverlay("PurchaseOverlay").GetComponent<PurchaseOverlay>().ChangeColor(clr);
    }

    private void Share()
    {
        if (Util.CheckConnectionWithPopup())
        {
            // Sharing credits the remainder at once and sets -1. After that, neither Update nor
            // OnDestroy adds those coins again, and the counter is replaced by its final label.
            if (m_nCoinsToAdd > 0)
            {
                UserManager.AddCoins(m_nCoinsToAdd);
            }
            m_nCoinsToAdd = -1;
            UserManager.CoinsToAdd = false;
            CoinsToZero();
            UserManager.Share(TauntText.text.NoReturns());
        }
    }

    public override void OnDestroy()
    {
        // Leaving mid-count credits what is left. LastReward is cleared however the screen closes.
        if (m_nCoinsToAdd > 0)
        {
            UserManager.AddCoins(m_nCoinsToAdd);
            m_nCoinsToAdd = 0;
            UserManager.CoinsToAdd = false;
        }
        UserManager.LastReward = 0;
    }

    public override void AnimateOut(ButtonCallback cbAnimateOut)
    {
        // Restarts the 200-frame timer and switches Update to the outgoing easing.
        m_nAnimateTimer = ANIMATION_DURATION;
        m_bAnimatingOut = true;
        base.AnimateOut(cbAnimateOut);
    }

    public override void Update()
    {
        if (m_nAnimateTimer > 0)
        {
            m_nAnimateTimer --;
            // Animating out uses half the duration and moves up by 0.4 (the taunt by 1). Animating
            // in falls by the same amounts into place. m_fLogoPosition is never assigned here, so
            // the score container is animated relative to 0.
            float fPosition = m_bAnimatingOut ? Util.BounceEaseOut(ANIMATION_DURATION - m_nAnimateTimer, m_fLogoPosition, 0.4f, ANIMATION_DURATION * 0.5f) :
                                       Util.BounceEaseOut(ANIMATION_DURATION - m_nAnimateTimer, m_fLogoPosition + 0.4f, -0.4f, ANIMATION_DURATION);
            // Only y changes; x and z keep their layout values.
            ScoreContainer.transform.position = new Vector3(ScoreContainer.transform.position.x, fPosition, ScoreContainer.transform.position.z);
            fPosition = m_bAnimatingOut ? Util.ElasticEaseOut(ANIMATION_DURATION - m_nAnimateTimer, m_fTauntPosition, 1f, ANIMATION_DURATION * 0.5f) :
                                       Util.ElasticEaseOut(ANIMATION_DURATION - m_nAnimateTimer, 1f + m_fTauntPosition, -1f, ANIMATION_DURATION);
            TauntText.transform.position = new Vector3(TauntText.transform.position.x, fPosition, TauntText.transform.position.z);
        }
		
        if (m_nBounceTimer > 0)
        {
            m_nBounceTimer --;
            // The bounce runs 30 frames. With integer division, BOUNCE_DURATION / 2 is 15: the
            // first 15 frames ease up by 0.02 and the last 15 ease back down. For example, at
            // m_nBounceTimer 20 the elapsed input is 15 - 5 = 10, and at 15 the second half starts
            // from 0.
            float fPosition = m_nBounceTimer > BOUNCE_DURATION / 2 ? 
                              Util.ElasticEaseIn(BOUNCE_DURATION / 2 - (m_nBounceTimer - BOUNCE_DURATION / 2), m_fLogoPosition, 0.02f, BOUNCE_DURATION / 2) :
                              Util.ElasticEaseOut(BOUNCE_DURATION / 2 - m_nBounceTimer, m_fLogoPosition + 0.02f, -0.02f, BOUNCE_DURATION / 2);
            ScoreContainer.transform.position = new Vector3(ScoreContainer.transform.position.x, fPosition, ScoreContainer.transform.position.z);
        }
		
        // An open popup pauses the coin count, but the animations above keep running.
        if (PopupManager.IsShowing()) return;
		
        if (m_nCoinTimer > 0)
        {
            m_nCoinTimer --;
            return;
        }
		
        if (m_nCoinsToAdd > 0)
        {
            m_nCoinTimer = m_nStep;
            // The chunk size drops as the remainder falls. For example, 1200 coins go down in 100s
            // until 1000 remain, then 50s down to 500, 10s down to 100, 5s down to 50, then single
            // coins. Each chunk is credited as it is shown.
            int nAdd = m_nCoinsToAdd > 1000 ? 100 : 
                       m_nCoinsToAdd > 500 ? 50 :
                       m_nCoinsToAdd > 100 ? 10 :
                       m_nCoinsToAdd > 50 ? 5 :
                       1;
            m_nCoinsToAdd -= nAdd;
            ScoreText.text = "" + m_nCoinsToAdd;
            UserManager.AddCoins(nAdd);
            SetCoinPosition(ScoreText.text.Length);
        }
        else if(m_nCoinsToAdd == 0)
        {
            // Reached on the frame after the last chunk's wait; CoinsToZero sets -1 so this runs
            // only once.
            CoinsToZero();
        }
    }

    private void CoinsToZero()
    {        
        if (UserManager.GameState == MainLogic.GameState.SinglePlayer)
        {
            ScoreText.text = MainLogic.ChallengeData != null ? L.L(UserManager.LastWin ? "TXT_TITLE_CHALLENGE_WIN" : "TXT_TITLE_CHALLENGE_LOSE") : L.L("SCORE") + UserManager.LastScore;
        }
        else
        {
            // Multiplayer shows the stored WINS count; any other non-single-player state shows
            // nothing.
            ScoreText.text = UserManager.GameState == MainLogic.GameState.MultiPlayer ? "WINS: " + PlayerPrefs.GetInt("WINS", 0) : string.Empty;
        }
        CoinTexture.enabled = false;
        UserManager.CoinsToAdd = false;
        // Only won challenges bounce the score when the count finishes.
        m_nBounceTimer = MainLogic.ChallengeData == null || !UserManager.LastWin ? 0 : BOUNCE_DURATION;
        m_nCoinsToAdd = -1;
    }

    private void SetCoinPosition(int length)
    {
        // Places the coin icon left of the score by a gap that grows with the digit count: 0.07
        // for one digit, 0.09 for two, and 0.111 (0.037 × 3) for three.
        CoinTexture.transform.position = ScoreText.transform.position + new Vector3(length < 2 ? -0.07f : 
                                                                                    length < 3 ? -0.045f * length : 
                                                                                    -0.037f * length, 0f, 0f);
    }
}
