/*
 * Runs one round of a swipe game in Unity: circles spawn in a column, move vertically, and a
 * tapped circle is swiped into the main circle, scoring when its colour matches. Each frame Update
 * spawns, moves, reads taps and animates circles, and HandleSwipe decides between a score, the
 * loss of a queued life or the dying sequence that ends in a game-over popup. Powerups drawn in
 * IncreaseScore come back through InitPowerup, ActivatePowerup and StopPowerup, which set flags
 * such as slow, fast, magnet, wildcard, monochrome and rewind that the movement and animation
 * methods read. Static fields hold speed, score, lives, colour range and first colour across new
 * instances of this screen, and ResetScore decides in Start whether those values are reset or
 * kept, which is how a bought continue resumes. In challenge mode the score counts down from a
 * target, and a timed challenge also counts a timer down, until the round ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;

/// <summary>
/// Screen logic for one round. Most round state is in instance fields, but the statics below
/// outlive the instance so that a reloaded screen can resume.
/// </summary>
public class MainLogic : BaseScreen
{
	/// <summary>
	/// The mode this screen plays. MultiPlayer changes the back screen, circle positions, the
	/// opponent circle, circle splitting and which powerups may be drawn.
	/// </summary>
	public GameState DefaultState = GameState.SinglePlayer;
	/// <summary>
	/// When true, wrong-colour swipes count as correct and backward swipes are never penalised.
	/// </summary>
	private static bool DEBUG_MODE = false;

	/// <summary>
	/// Read in Start. True resets speed, lives, score and first colour, and false keeps the values
	/// left by the previous instance. Start sets it back to true, so only the next load after it is
	/// cleared resumes.
	/// </summary>
	public static bool ResetScore = true;
	/// <summary>
	/// Incremented once per Start and reported to tracking when not in challenge mode.
	/// </summary>
	public static int PlayCount = 0;
	/// <summary>
	/// When set on a resumed load, Start reopens the dying sequence at once. It also keeps
	/// WrongSwipe from handing the failure to the tutorial.
	/// </summary>
	public static bool ShowSaveMe = false;
	/// <summary>
	/// Mirrors !m_bSwipeRight for other code. It also sets the spin direction of circles in flight.
	/// </summary>
	public static bool Flipped = false;
	/// <summary>
	/// A non-null value turns on challenge mode in InitChallenge, unless this is a tutorial run.
	/// </summary>
	public static Challenge ChallengeData = null;

    /// <summary>
    /// Chooses the payment variant of the game-over popup. Both popup handlers clear it.
    /// </summary>
    public static bool WaitingForPayment = false;
	public bool IsStarted() { return m_bStarted; }

	/// <summary>
	/// Spawn point of the column. Flip negates x, and the main circle sits at -x. The y is
	/// multiplied by s_fSpawnDirection, so spawns happen at the top or the bottom.
	/// </summary>
	private static Vector3 s_vecOriginalPosition = new Vector3(-1.5f, 6.5f, 0);
    /// <summary>
    /// Base movement per 60 Hz frame. MoveCircles scales it by s_fSpeed, the frame time, the slow
    /// and fast multipliers and a 0.1 death multiplier.
    /// </summary>
    private Vector3 m_vecSpeed = new Vector3(0, -0.1f, 0);
	/// <summary>
	/// Colour indices into ConstantManager.COLORS from which GetRandomColor and GetNextColor draw.
	/// </summary>
	private static List<int> s_arrColorRange = new List<int> {ConstantManager.STARTING_COLOR_1, ConstantManager.STARTING_COLOR_2};

	private static float s_fSpeed = ConstantManager.GAME_INITIAL_SPEED;
	/// <summary>
	/// With +1 circles spawn at the top and move down. Rewind makes it -1, so they spawn at the
	/// bottom and move up.
	/// </summary>
	private static float s_fSpawnDirection = 1;
	private static int s_nScore = 0;
	/// <summary>
	/// Seconds left in a ReachScoreInTime challenge. UpdateChallenge decrements it.
	/// </summary>
	private static float s_fTimer = 0;
	/// <summary>
	/// Carries the life count between instances. AnimateOut stores it, and Start rebuilds that many
	/// lives.
	/// </summary>
	private static int s_nLivesLeft = 0; 
	/// <summary>
	/// Colour of the main circle, updated by every SetRandomColor. GetNextColor gives it to a
	/// circle that spawns alone in the column, so that circle always matches.
	/// </summary>
	private static int s_nFirstColor = 0;
	/// <summary>
	/// Length of a background flash in frames. FlashBackgroundColor counts it down once per frame.
	/// </summary>
	private static int s_nColorFlashDuration = 51;

	public GameObject CircleTemplate;
	public GameObject MainCircle;
	public GameObject OpponentCircle;

	public ScoreOverlay Score;
	public TutorialScript IntroTutorial;
	public bool TutorialRun;
   	private bool m_bSwipeRight = true;
	/// <summary>
	/// Powerup types that GetRandomPowerup must not return. It starts empty and grows in Start for
	/// multiplayer and in InitChallenge.
	/// </summary>
	private PowerupManager.PowerupType[] m_arrPowerupExceptionList = new PowerupManager.PowerupType[]{};

    /// <summary>
    /// Circles moving in the column that can still be tapped.
    /// </summary>
    private List<GameObject> m_arrCircles;
    /// <summary>
    /// Spare main circles laid out beside the main circle. Index 0 is the next to take over.
    /// </summary>
    private List<GameObject> m_arrLives;
    /// <summary>
    /// Circles flying toward the main circle, or sideways off screen, after a swipe.
    /// </summary>
    private List<GameObject> m_arrAnimatingCircles;
    /// <summary>
    /// Pool of circles that left the screen bounds. SpawnCircles reuses these before it
    /// instantiates new ones.
    /// </summary>
    private List<GameObject> m_arrAvailableCircles;
    /// <summary>
    /// The circle a swipe acts on. It is set by a tap in HandleInput, or pinned by MoveCircles in
    /// tutorial state.
    /// </summary>
    private GameObject m_objCurrentCircle;
    /// <summary>
    /// A circle that grows over the main circle during a colour change. When RandomColor activates,
    /// its colour becomes the main colour and it is destroyed.
    /// </summary>
    private GameObject m_objGrowingCircle;

    private bool m_bInputEnabled = true;
    /// <summary>
    /// In tutorial state, spawning and movement freeze once the column holds this many circles.
    /// </summary>
    private int m_nMainInitialCircles = ConstantManager.MAIN_INITIAL_CIRCLES;
    /// <summary>
    /// The first circle spawned. Tutorial state pins it at the main circle's height.
    /// </summary>
    private GameObject m_objFirstCircle;

    /// <summary>
    /// Shift of the colour window used by MoreColors, clamped to 0..COLORS.Length -
    /// MAIN_MAX_COLORS.
    /// </summary>
    private int m_nRangeOffset;
    /// <summary>
    /// Last colour applied to the main circle. It starts at -1, so GetRandomColor's first draw
    /// accepts any colour.
    /// </summary>
    private int m_nOldColor = -1;
    private Color m_flashColor;

    /// <summary>
    /// True while the next life slides into the main position. Swipes are ignored and scoring is
    /// skipped until it lands.
    /// </summary>
    private bool m_bSwitchingLives = false;
    /// <summary>
    /// Set when a backward swipe ends the round. Circles in flight then head sideways and are never
    /// scored.
    /// </summary>
    private bool m_bReverse = false;
    /// <summary>
    /// Records whether the failure came from a backward swipe, which WrongSwipeFailed reads later.
    /// </summary>
    private bool m_bWrongDirection = false;
    /// <summary>
    /// Toggled by Rewind. It moves the band in which wildcard circles break.
    /// </summary>
    private bool m_bRewind = false;
    private bool m_bSpeedSlow = false;
    private bool m_bSpeedFast = false;
    private bool m_bMagnet = false;
    private bool m_bMonochrome = false;
    private bool m_bWildcard = false;
    /// <summary>
    /// Set only in multiplayer. StartAnimating then sends out a clone instead of the swiped circle.
    /// </summary>
    private bool m_bCircleSplitting = false;
	/// <summary>
	/// Edge detection for Fire1, so a held press selects only once.
	/// </summary>
	private bool m_bFirePressed = false;

	/// <summary>
	/// Last powerup drawn. It is reported when an endless round ends.
	/// </summary>
	private PowerupManager.PowerupType m_lastChange;
    private bool m_bChallengeMode = false;

    /// <summary>
    /// Frames left in the current background flash, or 0 for no flash.
    /// </summary>
    private int m_nBackgroundColorCounter = 0;
    /// <summary>
    /// Set in Start. GetScore reports 0 until then, even though the static score may hold an older
    /// value.
    /// </summary>
    private bool m_bStarted = false;
	/// <summary>
	/// A fixed colour sequence used instead of random draws when set. The index points at the entry
	/// last handed out.
	/// </summary>
	private int[] m_arrPresetColors = null;	private int m_nPresetColorIndex = 0;
	/// <summary>
	/// Tutorial is the enum's first member, so this starts as Tutorial. A fresh Start therefore
	/// enters tutorial state until the first correct swipe.
	/// </summary>
	private GameState m_gameState;
    public GameState GetState() { return m_gameState; }

    /// <summary>
    /// In multiplayer, the colour the next growing circle takes. It is sent to the opponent or
    /// received through SetNextColor.
    /// </summary>
    private int m_nNextColor;
    /// <summary>
    /// Slows movement and flight to 10 percent. Once no circle is in flight, AnimateMovingCircles
    /// shows the game-over popup.
    /// </summary>
    private bool m_bDying = false;

	public override void Awake()
	{
        // This name is the one the retry button loads, which recreates this screen.
        m_strName = "InfiniteLevel";		
        m_strBackName = DefaultState == GameState.MultiPlayer ? "OnlineScreen" : "MainScreen";
		// Cleared on every load, so only ReturnToChallenges can report a win.
		UserManager.LastWin = false;
		base.Awake();
	}

	private void Start()
	{
		m_bStarted = true;

		// A fresh start resets the carried statics. The else branch keeps them to resume after a
		// bought continue.
		if (ResetScore)
        {
            s_fSpeed = ConstantManager.GAME_INITIAL_SPEED;
            s_nLivesLeft = 0;
		    s_nScore = 0;
		    // A tutorial run starts on colour 0 with a two-colour range {0, 1}.
		    s_nFirstColor = TutorialRun ? 0 : ConstantManager.STARTING_COLOR_1;
        
            // Multiplayer leaves the colour range as it is.
            if (DefaultState != GameState.MultiPlayer)
            {
		        s_arrColorRange = TutorialRun ? new List<int> {0, 1} : new List<int> {ConstantManager.STARTING_COLOR_1, ConstantManager.STARTING_COLOR_2};
            }

            // On a fresh instance m_gameState is still Tutorial, so this enters tutorial state.
            SetState(m_gameState);
        }
        else
        {
            // A resume goes straight to the playing state and skips the tutorial.
            SetState(DefaultState);
            if (ShowSaveMe)
            {
                // ShowSaveMe is still true here, so WrongSwipe takes the dying path rather than
                // the tutorial path.
                WrongSwipe(false);
                ShowSaveMe = false;
            }

            m_bInGame = true;
			ScreenManager.GetInstance().LoadBackground();
        }
        
        // Every start begins unflipped, whatever the previous round left.
        m_bSwipeRight = true;
        Flipped = !m_bSwipeRight;

        // Global modifiers are cleared before InitChallenge, which sets them again for a
        // challenge.
        CircleLogic.ColorBlind = false;
        CircleLogic.ReversePsychology = false;
        PowerupManager.ForcePowerups = false;

		// The lists are created only after the resume branch and the first SetRandomColor below,
		// which is why LayoutLives checks for null.
		m_arrCircles = new List<GameObject>();
		m_arrAnimatingCircles = new List<GameObject>();
        m_arrAvailableCircles = new List<GameObject>();

        // Multiplayer with presets starts on the first preset. Otherwise it uses s_nFirstColor,
        // which a resume keeps from the previous round.
        SetRandomColor(DefaultState == GameState.MultiPlayer && m_arrPresetColors != null ? m_arrPresetColors[0] : s_nFirstColor);
        s_fSpawnDirection = 1;
		// The column sits at x 0 in multiplayer, with the main circle at +3 and the opponent at
		// -3. Otherwise the column is at -1.5 and the main circle at +1.5.
		s_vecOriginalPosition.x = DefaultState == GameState.MultiPlayer ? 0 : -1.5f;

        MainCircle.transform.position = new Vector3(DefaultState == GameState.MultiPlayer ? 3 : 1.5f, s_fSpawnDirection * ConstantManager.MAIN_CIRCLE_Y_POS, ConstantManager.MAIN_CIRCLE_Z_POS);
        OpponentCircle.transform.position = new Vector3(-3, s_fSpawnDirection * ConstantManager.MAIN_CIRCLE_Y_POS, ConstantManager.MAIN_CIRCLE_Z_POS);
        OpponentCircle.SetActive(DefaultState == GameState.MultiPlayer);

        foreach (GameObject circle in m_arrCircles)
        {
            circle.transform.position = new Vector3(-1.5f, circle.transform.position.y, 0);
        }

        m_bSwitchingLives = false;
        m_arrLives = new List<GameObject>();
        // Rebuilds the carried lives, which is 0 after a reset.
        for (int i = 0; i < s_nLivesLeft; i++)
        {
            AddLife();
        }

        // InitChallenge runs before InitTexts, so the score shown is the challenge target.
        InitChallenge();
        InitTexts();

        if (TutorialRun)
        {
            Score.enabled = false;
            IntroTutorial.Init(this);
            // A tutorial run freezes the column at a smaller circle count.
            m_nMainInitialCircles = ConstantManager.TUTORIAL_INITIAL_CIRCLES;
        }
        else if (IntroTutorial != null)
        {
            // Outside a tutorial run, the tutorial key is moved to (0, -4) and the intro text is
            // hidden.
            IntroTutorial.Key.transform.position = new Vector3(0, -4);
            IntroTutorial.TextIntro.enabled = false;
        }

		// Multiplayer turns on splitting, hides the score, suspends achievements and bars these
		// powerups from random draws.
		if (DefaultState == GameState.MultiPlayer)
		{
            m_bCircleSplitting = true;
            Score.enabled = false;
			s_nScore = 0;
			AchievementManager.GetInstance().SuspendAchievements(true);
            OverlayManager.GetInstance().SetVisible(true, "PurchaseOverlay");
			m_arrPowerupExceptionList = new PowerupManager.PowerupType[] 
			{
				PowerupManager.PowerupType.Flip, PowerupManager.PowerupType.Life,
				PowerupManager.PowerupType.MoreColors, PowerupManager.PowerupType.Level2,
				PowerupManager.PowerupType.Wildcard, PowerupManager.PowerupType.Magnet
			};
		}
        else if (ResetScore && !m_bChallengeMode && !TutorialRun)
        {
            OverlayManager.GetInstance().SetVisible(false);
        }

        if (DefaultState != GameState.MultiPlayer)
        {
            AchievementManager.GetInstance().NewGame();
        }

        PowerupManager.GetInstance().NewGame();
        
        // Putting ResetScore back to true means a cleared flag resumes only one load.
        UserManager.NewGame = true;
        ResetScore = true;
        PlayCount++;
        // m_bChallengeMode is true only when ChallengeData is non-null, so the Id read is guarded.
        TrackingManager.GetInstance().Track(m_bChallengeMode ? TrackingManager.TrackingType.MissionEnded : TrackingManager.TrackingType.General, new string[] {"Started", m_bChallengeMode ? ChallengeData.Id : PlayCount.ToString()});
    }

    private void InitTexts()
    {
        // The score stays hidden only in tutorial state outside challenge mode.
        ShowScore(m_gameState != GameState.Tutorial || m_bChallengeMode);
        Score.UpdateScore(s_nScore);
    }

    private void InitChallenge()
    {
        // Tutorial runs ignore challenge data completely.
        if (ChallengeData == null || TutorialRun) return;

        AchievementManager.GetInstance().SuspendAchievements(true);
        m_bChallengeMode = true;

        // The background reloads only when the challenge's anchor setting differs from the current
        // one.
        if (m_bInGame != ChallengeData.ShowAnchor)
        {
            m_bInGame = ChallengeData.ShowAnchor;
            ScreenManager.GetInstance().LoadBackground();  
        }

        // Challenges skip tutorial state.
        SetState(GameState.SinglePlayer);
        
        CircleLogic.ReversePsychology = ChallengeData.ReversePsychology;
        PowerupManager.ForcePowerups = ChallengeData.ForcePowerups;
        foreach (PowerupManager.PowerupType force in ChallengeData.ForcedPowerups)
        {
            // A forced Life is granted only on a fresh start, so a resume does not add another
            // life. Other forced powerups start every time.
            if (force != PowerupManager.PowerupType.Life || ResetScore) PowerupManager.GetInstance().InitPowerup(force);
        }
        // Forced and disabled powerups are never drawn at random, and neither are the three types
        // added below.
        m_arrPowerupExceptionList = m_arrPowerupExceptionList.Concat(ChallengeData.ForcedPowerups).Concat(ChallengeData.DisabledPowerups).ToArray();

        m_arrPowerupExceptionList = m_arrPowerupExceptionList.Concat(new[]
            {
                PowerupManager.PowerupType.Level2, 
                PowerupManager.PowerupType.LoseLife, 
                PowerupManager.PowerupType.MultiplayerLoseLife
            }).ToArray();

        // SetPresetColors runs only when the challenge gives a range, and an empty Colors keeps
        // any earlier presets.
        if (ChallengeData.Range.Length > 0) SetPresetColors(ChallengeData.Colors, ChallengeData.Range);
        // A negative challenge speed keeps the default speed.
        if (ChallengeData.Speed >= 0) s_fSpeed = ChallengeData.Speed;

        // Fresh challenges start the score and timer at their targets and count both down. A
        // resume keeps the remaining values.
        if (ResetScore)
        {
            s_nScore = ChallengeData.ScoreTarget;
            s_fTimer = ChallengeData.TimeTarget;
        }
        ShowScore(true);

        OverlayManager.GetInstance().SetVisible(true, "PurchaseOverlay");
        // m_bChallengeMode is true here, so the tool overlay shows exactly when the challenge
        // allows purchases.
        OverlayManager.GetInstance().SetVisible(!m_bChallengeMode || (m_bChallengeMode && ChallengeData.AllowPurchases), "ToolOverlay");
    }

    /// <summary>
    /// Update calls this every frame outside multiplayer, but not while a popup shows, so the timer
    /// pauses under popups.
    /// </summary>
    public void UpdateChallenge()
    {
        if (!m_bChallengeMode) return;

        if (ChallengeData.Type == ChallengeType.ReachScoreInTime)
        {
            // The shown time is truncated to whole seconds before this frame's decrement.
            Score.UpdateTime((int)s_fTimer);
            s_fTimer -= Time.deltaTime;
        }

        bool finished = false;
        switch (ChallengeData.Type)
        {
            case ChallengeType.ReachScoreInTime:
                // A timed challenge ends when time runs out or the score reaches 0. ReachScore
                // ends only on the score, and other types never end here.
                finished = s_fTimer <= 0 || s_nScore <= 0;
                break;
            case ChallengeType.ReachScore:
                finished = s_nScore <= 0;
                break;
            default:
                break;
        }

        if (finished)
        {
            // Update skips this method while the popup shows, so the end is handled once.
            m_bInputEnabled = false;
            // Read before Complete, so a first win pays Reward and a repeat pays CompletedReward.
            bool completed = ChallengeData.Completed;
            if (s_nScore <= 0) ChallengeData.Complete(this);
            // Points earned. For example, a target of 50 with 12 left gives 38.
            UserManager.LastScore = ChallengeData.ScoreTarget - s_nScore;
            
            // Reaching 0 counts as a win even if time ran out in the same frame.
            if (s_nScore <= 0)
            {
				SoundManager.GetInstance().PlaySound(SoundManager.SoundType.ACHIEVEMENT);
                PopupManager.Show("TXT_TITLE_CHALLENGE_WIN", new object[] {ChallengeData.Image, ("c|" + (!completed ? ChallengeData.Reward : ChallengeData.CompletedReward)).NL(), ChallengeData.Title.L().NoReturns().NL()}, new[] {"OK"}, new PopupManager.PopupCallback[] {() => ReturnToChallenges(completed)}, 0, PopupManager.PopupType.ACHIEVEMENT);
            }
            else
            {
				SoundManager.GetInstance().PlaySound(SoundManager.SoundType.FAILED);
                // OK goes to the end screen with no coins. Retry reloads this screen, and
                // ResetScore is true, so the retry starts fresh.
                PopupManager.Show("TXT_TITLE_CHALLENGE_LOSE", new object[] {ChallengeData.Image, "TXT_CHALLENGE_NOTIME", ChallengeData.Description}, new[] {"OK", "TXT_MENU_RETRY"}, new PopupManager.PopupCallback[] {() => {UserManager.CoinsToAdd = false; ScreenManager.GetInstance().Go("EndGameScreen");}, () => {ScreenManager.GetInstance().Go("InfiniteLevel");}}, 0, PopupManager.PopupType.ACHIEVEMENT);	
            }
        }
    }

    private void ReturnToChallenges(bool completed)
    {
        // Repeats a win's reward choice by the same completed flag and marks coins to be added on
        // the end screen.
        UserManager.LastReward = !completed ? ChallengeData.Reward : ChallengeData.CompletedReward;
        UserManager.CoinsToAdd = true;
        UserManager.LastWin = s_nScore <= 0;
        ScreenManager.GetInstance().Go("EndGameScreen");
    }

	public override void AnimateOut(ButtonCallback callback)
	{
		// Saves the live count to the static before leaving, so the next instance can rebuild the
		// lives.
		s_nLivesLeft = m_arrLives.Count;
		callback();
	}

	/// <summary>
	/// Replaces the colour range, keeps earlier presets when presetColors is empty, and restarts
	/// the sequence with the main circle on its first entry.
	/// </summary>
	public void SetPresetColors(int[] presetColors, int[] presetRange)
	{
		if (presetColors.Length > 0) m_arrPresetColors = presetColors;

		s_arrColorRange = new List<int>();
		s_arrColorRange.AddRange(presetRange);

		m_nPresetColorIndex = 0;
		if (m_arrPresetColors != null)
		{
			// Index 0 goes to the main circle, so GetNextColor, which increments first, hands out
			// entries from index 1.
			SetRandomColor(m_arrPresetColors[m_nPresetColorIndex]);	
		}
		else SetRandomColor();
	}

    
	public int GetRandomColor()
	{
		// Starts equal to m_nOldColor so the loop runs at least once. It returns only once it draws a
		// colour different from the last one set, so the range must hold at least one other
		// colour.
		int newColor = m_nOldColor;
		while (newColor == m_nOldColor)
		{
			newColor = s_arrColorRange[Random.Range(0, s_arrColorRange.Count)];
		}
		return newColor;
	}

    public void SetRandomColor(int newColor)
    {
        // Monochrome mode converts both the foreground and the background colour.
        Color col = m_bMonochrome ? Util.ToMonochrome(ConstantManager.COLORS[newColor]) : ConstantManager.COLORS[newColor];
        Color bkCol = m_bMonochrome ? Util.ToMonochrome(ConstantManager.BK_COLORS[newColor]) : ConstantManager.BK_COLORS[newColor];
        // Every colour change updates s_nFirstColor, which is the colour that a lone spawned
        // circle will match.
        s_nFirstColor = newColor;
        LayoutLives();
        
        m_nOldColor = newColor;
        Score.UpdateScore(col);
        if (IntroTutorial != null) IntroTutorial.SetColor(newColor);
        // In multiplayer, tutorial state leaves the camera background unchanged.
        if (DefaultState == GameState.SinglePlayer || m_gameState != GameState.Tutorial) Camera.main.backgroundColor = bkCol;
        
        OverlayManager.GetInstance().GetOverlay("PurchaseOverlay").GetComponent<PurchaseOverlay>().ChangeColor(col);

        // The multiplayer UI is recoloured only when a MultiplayerLogic object exists in the
        // scene.
        if (GameObject.Find("MultiplayerLogic") != null) 
        {    
            MultiplayerManager.GetInstance().SetUserInterfaceColor(col);            
        }

        CircleLogic circle = MainCircle.GetComponent<CircleLogic>();
        if (circle != null)
        {
            circle.SetColor(newColor);
        }

		// In multiplayer both players share the main colour, so the opponent circle changes with
		// it.
		if (DefaultState == GameState.MultiPlayer)
		{
	        CircleLogic opponentCircle = OpponentCircle.GetComponent<CircleLogic>();
	        if (opponentCircle != null)
	        {
	            opponentCircle.SetColor(newColor);
	        }
		}
    }

    public void SetRandomColor()
    {
        SetRandomColor(GetRandomColor());
    }

	private void Update()
	{
		// Single player freezes completely under popups. Multiplayer keeps running because the
		// opponent keeps playing.
		if (PopupManager.IsShowing() && DefaultState != GameState.MultiPlayer) return;
        if (DefaultState != GameState.MultiPlayer) UpdateChallenge();

		SpawnCircles();
		MoveCircles();

		// A frozen tutorial still spawns and moves circles but stops input, life and flight
		// animation and flashing.
		if (IntroTutorial != null && IntroTutorial.IsFrozen()) return;
        
		HandleInput();
		AnimateLives();
		AnimateMovingCircles();
        FlashBackgroundColor();
    }

    private void FlashBackgroundColor()
    {
        if (m_nBackgroundColorCounter > 0)
        {
            m_nBackgroundColorCounter--;
            // Each channel is the flash colour plus sin(0.3n) times its distance to 1. For n = 50,
            // sin(15) is about 0.65, so a red of 0.2 becomes 0.2 + 0.65 × 0.8 = 0.72. Negative
            // sines pull the channel below the flash colour.
            Color tint = new Color(m_flashColor.r + Mathf.Sin(0.3f * m_nBackgroundColorCounter) * (1 - m_flashColor.r), m_flashColor.g + Mathf.Sin(0.3f * m_nBackgroundColorCounter) * (1 - m_flashColor.g), m_flashColor.b + Mathf.Sin(0.3f * m_nBackgroundColorCounter) * (1 - m_flashColor.b));
            // The last frame restores white, so the sprite does not keep a tint.
            Background.GetComponent<SpriteRenderer>().color = m_nBackgroundColorCounter == 0 ? Color.white : tint;
        }
    }

    private void AnimateLives()
    {
        if (m_bSwitchingLives)
        {
            // The new main circle moves to the mirror of the column's x and grows toward scale
            // 0.5.
            Vector3 targetPosition = new Vector3(-s_vecOriginalPosition.x, ConstantManager.MAIN_CIRCLE_Y_POS, ConstantManager.MAIN_CIRCLE_Z_POS);
            Vector3 biggerScale = Vector3.one * 0.5f;
            if (Vector3.Distance(MainCircle.transform.position, targetPosition) > ConstantManager.MAIN_DISTANCE_EPS)
            {
                // Moves at 30 percent of the normal animation speed. Lives are relaid each step so
                // they follow the main circle.
                MainCircle.transform.position = Vector3.MoveTowards(MainCircle.transform.position, targetPosition, ConstantManager.MAIN_ANIM_SPEED * Time.deltaTime * 0.3f);
                MainCircle.transform.localScale = Vector3.MoveTowards(MainCircle.transform.localScale, biggerScale, ConstantManager.MAIN_ANIM_SPEED * Time.deltaTime * 0.3f);
                LayoutLives();
            }
            else
            {
                m_bSwitchingLives = false;
                // Snaps into place on arrival. The scale is not snapped, so it may stop short of
                // 0.5.
                MainCircle.transform.position = targetPosition;
            }
        }
    }

    private void LayoutLives()
    {
        // SetRandomColor calls this in Start before the lives list exists.
        if (m_arrLives == null) return;
        int i = 0;
        foreach (GameObject life in m_arrLives)
        {
            life.transform.localScale = MainCircle.transform.localScale;
            // The scale uses i before the increment and the position uses i after it. With three
            // lives the scales are 0.9, 0.8 and 0.7 of the main circle, at one, two and three
            // offsets.
            life.transform.localScale *= 1 - ((i + 1) * 0.1f);
            life.transform.position = MainCircle.transform.position + ConstantManager.MAIN_LIFE_OFFSET * ++i;
            life.SendMessage("SetHalfHalo", true);
            life.SendMessage("SetColor", MainCircle.GetComponent<CircleLogic>().ColorIndex);
        }
    }

    private void AnimateMovingCircles()
    {
        // The game-over popup waits until every circle in flight has landed.
        if (m_arrAnimatingCircles.Count == 0)
        {
            if (m_bDying)
            {
                // Cleared first, so the popup opens only once per death.
                m_bDying = false;
                OverlayManager.GetInstance().SetVisible(true, "PurchaseOverlay");
                if (ChallengeData == null)
                {
                    PopupManager.Show("TXT_TITLE_POPUP_GAME_OVER", new string[] {"DIE", "$c|".NL() + ConstantManager.COINS_SAVEME, "TXT_POPUP_CONTINUE"}, new[] {"NO", "$c|".NL() + ConstantManager.COINS_SAVEME}, new PopupManager.PopupCallback[] {WrongSwipeFailed, WrongSwipeSaved}, 0, WaitingForPayment ? PopupManager.PopupType.PAYMENTCONTINUEPLAYING : PopupManager.PopupType.CONTINUEPLAYING);
                }
                else
                {
                    // In a challenge, declining goes to the end screen with no coins instead of
                    // through WrongSwipeFailed.
                    PopupManager.Show("TXT_TITLE_POPUP_GAME_OVER", new string[] {"DIE", "$c|".NL() + ConstantManager.COINS_SAVEME, "TXT_POPUP_CONTINUE"}, new[] {"NO", "$c|".NL() + ConstantManager.COINS_SAVEME}, new PopupManager.PopupCallback[] {() => {UserManager.CoinsToAdd = false; ScreenManager.GetInstance().Go("EndGameScreen");}, WrongSwipeSaved}, 0, WaitingForPayment ? PopupManager.PopupType.PAYMENTCONTINUEPLAYING : PopupManager.PopupType.CONTINUEPLAYING);
                }
            }
            return;
        }
        
        List<GameObject> toRemove = new List<GameObject>();
        foreach (GameObject circle in m_arrAnimatingCircles)
        {
            if (circle == null) continue;
            CircleLogic circleLogic = circle.GetComponent<CircleLogic>();
            Vector3 smallerScale = new Vector3(0.01f, 0.01f, 1);
            // Circles in reverse mode and marked circles fly sideways to x = -5 when swiping right
            // and +5 otherwise. All others fly to the main circle.
            Vector3 targetPosition = new Vector3(m_bReverse || circleLogic.Marked ? (m_bSwipeRight? -5 : 5) : MainCircle.transform.position.x, MainCircle.transform.position.y);
            float distance = Vector3.Distance(circle.transform.position, targetPosition);
            if (distance > ConstantManager.MAIN_DISTANCE_EPS)
            {
                // Flight slows to 10 percent while dying.
                circle.transform.position = Vector3.MoveTowards(circle.transform.position, targetPosition, Time.deltaTime * ConstantManager.MAIN_ANIM_SPEED * (m_bDying ? 0.1f : 1f));
                // Spins 5 degrees per frame, clockwise unless Flipped.
                circle.transform.Rotate(new Vector3(0,0,5 * (Flipped ? 1 : -1)));
                // With wildcard on, circles also shrink toward a scale of 0.01.
                if (m_bWildcard) circle.transform.localScale = Vector3.MoveTowards(circle.transform.localScale, smallerScale, 0.07f);
            }
            else
            {
                // In reverse mode an arrived circle stays in the list, is never scored and is
                // never destroyed.
                if (m_bReverse) continue;

                SoundManager.GetInstance().PlaySound(SoundManager.SoundType.COLLISION);

	            // Only unmarked circles of the main colour score. A wildcard scores every arrival.
	            bool score = MainCircle.GetComponent<CircleLogic>().SameColor(circleLogic) && !circleLogic.Marked;

                if (score || m_bWildcard)
                {
                    IncreaseScore(circleLogic.Index);
                }                

                // A marked circle grows the opponent circle. No circle grows while a colour change
                // is in progress.
                if (m_objGrowingCircle == null) (circleLogic.Marked ? OpponentCircle : MainCircle).SendMessage("Grow", null);
                toRemove.Add(circle);
            }                
        }
        // Circles destroyed elsewhere show as null and are dropped here.
        m_arrAnimatingCircles.RemoveAll(obj => obj == null);
        foreach (GameObject circle in toRemove)
        {
            m_arrAnimatingCircles.Remove(circle);
            m_arrCircles.Remove(circle);
            // Arrived circles are destroyed, not pooled.
            DestroyObject(circle);
        }
    }

    private void SpawnCircles()
    {
        // Tutorial state stops spawning at the initial count, except in multiplayer.
        if (m_gameState == GameState.Tutorial && m_arrCircles.Count == m_nMainInitialCircles && DefaultState != GameState.MultiPlayer) return;

        Vector3 currentPos = new Vector3(s_vecOriginalPosition.x, s_fSpawnDirection * s_vecOriginalPosition.y, s_vecOriginalPosition.z);
        // The next circle spawns once the last one has moved more than 2.65 units from the spawn
        // point, or when the column is empty.
        if (m_arrCircles.Count == 0 || Vector3.Distance(currentPos, m_arrCircles[m_arrCircles.Count - 1].transform.position) > 2.65f)
        {
			GameObject circle = null;

			if (m_arrAvailableCircles.Count == 0)
			{
	            circle = Instantiate(CircleTemplate, currentPos, Quaternion.identity) as GameObject;
			}
			else
			{
				circle = m_arrAvailableCircles[0];
				circle.SetActive(true);
				circle.transform.position = currentPos;
				m_arrAvailableCircles.Remove(circle);
			}
            
			// Added before GetNextColor runs, so a lone circle sees a count of 1 and gets the main
			// colour.
			m_arrCircles.Add(circle);

            int newColor = GetNextColor();
            CircleLogic circleLogic = circle.GetComponent<CircleLogic>();
            {
                circleLogic.Init();
                // Records this circle's position in the preset sequence, which SwipeCircle matches
                // by number.
                circleLogic.Index = m_nPresetColorIndex;
                circleLogic.SetColor(newColor);
                // The arrow marks circles that match the main colour at spawn time.
                circleLogic.SetArrow(circleLogic.SameColor(MainCircle.GetComponent<CircleLogic>()));
                circleLogic.SetFlipped(!m_bSwipeRight);
            }

            if (m_objFirstCircle == null) m_objFirstCircle = circle;
        }
    }

    private void MoveCircles()
    {
        // Once the tutorial column is full, the first circle is pinned at the main circle's height
        // and made current, so a swipe can act on it.
        if (m_arrCircles.Count == m_nMainInitialCircles && m_gameState == GameState.Tutorial && DefaultState != GameState.MultiPlayer)
        {
            if (m_objFirstCircle != null)
            {
                m_objCurrentCircle = m_objFirstCircle;
                m_objFirstCircle.transform.position = new Vector3(m_objFirstCircle.transform.position.x, ConstantManager.MAIN_CIRCLE_Y_POS, ConstantManager.MAIN_CIRCLE_Z_POS);
            }
            return;
        }

        List<GameObject> circlesToMove = new List<GameObject>();
        List<GameObject> wildcardsToBreak = new List<GameObject>();
        foreach (GameObject circle in m_arrCircles)
        {
            float deathMult = (m_bDying ? 0.1f : 1);
            // Scales movement to 60 Hz frames. At 60 fps this is about 1, so a circle moves 0.1 ×
            // s_fSpeed per frame.
            float timeSpeed = 60 * Time.smoothDeltaTime;
            if (m_bSpeedSlow) timeSpeed *= ConstantManager.GAME_SLOWDOWN_MULT;
            if (m_bSpeedFast) timeSpeed *= ConstantManager.GAME_FASTFORWARD_MULT;

            Vector3 translation = m_vecSpeed * s_fSpeed * timeSpeed * deathMult;            
            translation.y *= s_fSpawnDirection;
            circle.transform.position += translation;

            // The selected circle keeps moving but cannot break or be pooled while it is selected.
            if (m_objCurrentCircle == circle) continue;
            
            // Without rewind, wildcard circles break between y -2 and -0.3. With rewind they break
            // between -3.5 and -2.
            if (!m_bRewind && (circle.transform.position.y > -2 && circle.transform.position.y < -0.3f) || m_bRewind && (circle.transform.position.y > -3.5f && circle.transform.position.y < -2))
            {
                if (m_bWildcard)
                {
                    wildcardsToBreak.Add(circle);
                    // With magnet on, every circle of the same colour breaks as well. A circle
                    // listed twice breaks once.
                    if (m_bMagnet)
                    {
                        foreach (GameObject other in m_arrCircles)
                        {
                            if (other.GetComponent<CircleLogic>().SameColor(circle.GetComponent<CircleLogic>()))
                            {
                                wildcardsToBreak.Add(other);
                            }
                        }
                    }
                }
            }

            // Circles beyond the y bounds leave the column and the flight list and go to the pool
            // once.
            if (circle.transform.position.y < ConstantManager.MAIN_MIN_Y || circle.transform.position.y > ConstantManager.MAIN_MAX_Y)
            {
                circlesToMove.Add(circle);
            }
        }

        foreach (GameObject circle in circlesToMove)
        {
            if (m_arrAnimatingCircles.Contains(circle)) m_arrAnimatingCircles.Remove(circle);
            m_arrCircles.Remove(circle);
            if (!m_arrAvailableCircles.Contains(circle)) m_arrAvailableCircles.Add(circle);
        }
        foreach (GameObject wildcard in wildcardsToBreak.Distinct())
        {
            StartAnimating(wildcard, true);
        }
    }

    private int GetNextColor()
    {
		// Without presets a circle takes a random colour from the range, or the main colour when
		// it is alone in the column.
		if (m_arrPresetColors == null) return m_arrCircles.Count == 1 ? s_nFirstColor : s_arrColorRange[Random.Range(0, s_arrColorRange.Count)];
		else
		{
			// Increments before reading and wraps at the end. With presets [4, 2, 7], the main
			// circle gets 4 and circles then get 2, 7, 4, 2 and so on.
			++m_nPresetColorIndex;
			if (m_nPresetColorIndex == m_arrPresetColors.Length) m_nPresetColorIndex = 0;
			return m_arrPresetColors[m_nPresetColorIndex];
		}
    }
    
    public override void HandleSwipe(ScreenManager.SwipeDirection dir)
    {
		// Swipes are ignored while input is off, in multiplayer tutorial state, during a life
		// switch, and when no circle is selected.
		if (!m_bInputEnabled) return;
        if (m_gameState == GameState.Tutorial && DefaultState == GameState.MultiPlayer) return;
        if (m_bSwitchingLives || m_objCurrentCircle == null) return;
        // A forward swipe is right when unflipped and left when flipped. Down and None also count
        // as forward.
        if (dir == ScreenManager.SwipeDirection.Left && !m_bSwipeRight || dir == ScreenManager.SwipeDirection.Right && m_bSwipeRight || dir == ScreenManager.SwipeDirection.Down || dir == ScreenManager.SwipeDirection.None)
        {
            CircleLogic moving = m_objCurrentCircle.GetComponent<CircleLogic>();
            CircleLogic main = MainCircle.GetComponent<CircleLogic>();
            // In tutorial state a wrong colour is simply ignored, with no penalty.
            if (!moving.SameColor(main) && m_gameState == GameState.Tutorial) return;
            if (m_gameState == GameState.Tutorial)
            {
                // The first correct swipe saves the life count and leaves tutorial state.
                PlayerPrefs.SetInt("LIVES", s_nLivesLeft);
                SetState(DefaultState);
                if (!TutorialRun)
                {
                    m_bInGame = true;
                    ScreenManager.GetInstance().LoadBackground();
                }
            }
				
            StartAnimating(m_objCurrentCircle, true);
            m_objCurrentCircle = null;
            // A mismatch counts unless wildcard or debug mode is on.
            bool wrongColor = !moving.SameColor(main) && !m_bWildcard && !DEBUG_MODE;
            if (wrongColor && m_arrLives.Count == 0)
            {
                WrongSwipe(false);
            }
            else if (wrongColor)
            {
                // The first life replaces the destroyed main circle, and AnimateLives slides it
                // into place.
                m_bSwitchingLives = true;
                DestroyObject(MainCircle);
                MainCircle = m_arrLives[0];
                m_arrLives.Remove(MainCircle);
                CircleLogic mainLogic = MainCircle.GetComponent<CircleLogic>();
                if (m_arrLives.Count == 0)
                {
                    // The last life drops the half halo that shows spare lives.
                    mainLogic.SetHalfHalo(false);
                }
                // The new main circle takes the magnet look, or else the wildcard look, when that
                // powerup's icon is showing.
                if (PowerupManager.GetInstance().GetPowerups()[(int)PowerupManager.PowerupType.Magnet].IsVisible()) // Magnet
                {
                    mainLogic.SetMagnet(true);
                }
                else if (PowerupManager.GetInstance().GetPowerups()[(int)PowerupManager.PowerupType.Wildcard].IsVisible()) // Wildcard
                {
                    mainLogic.SetWildcard(true);
                }
                mainLogic.SetFlipped(!m_bSwipeRight); 
				LoseLife();
            }
			else if (m_bMagnet)
			{
				// With magnet on, a correct swipe also pulls every circle in the column that
				// matches the main colour.
				List<GameObject> magnetCircles = new List<GameObject>();
				foreach (GameObject circle in m_arrCircles)
				{
					CircleLogic logic = circle.GetComponent<CircleLogic>();
					if (logic.SameColor(main))
					{
						magnetCircles.Add(circle);
					}
				}
				foreach (GameObject circle in magnetCircles)
				{
					StartAnimating(circle, true);
				}
			}
        }
        else if ((dir == ScreenManager.SwipeDirection.Left && m_bSwipeRight || dir == ScreenManager.SwipeDirection.Right && !m_bSwipeRight) && s_nScore > 10000 && !DEBUG_MODE)
        {
            if (m_arrLives.Count != 0)
            {
                m_bSwitchingLives = true;
                DestroyObject(MainCircle);
                MainCircle = m_arrLives[0];
                m_arrLives.Remove(MainCircle);

                LoseLife();
            }
            else
            {
                WrongSwipe(true);
            }
        }
    }

    /// <summary>
    /// Returns true when a circle, or its clone, starts flying. A missing CircleLogic is treated as
    /// broken and on the right side.
    /// </summary>
    private bool StartAnimating(GameObject circle, bool localSwipe)
    {
        CircleLogic logic = circle.GetComponent<CircleLogic>();
	    bool marked = logic != null ? logic.Marked : false;
		bool broken = logic != null ? logic.IsBroken() : true;
		bool right = logic != null ? logic.IsRight() : true;

        if (!broken && m_bCircleSplitting)
        {
            // When splitting, the circle stays in the column. The clone takes its mark and is
            // broken exactly when marked, while the original is broken when unmarked and loses its
            // mark.
            GameObject clone = Instantiate(CircleTemplate, circle.transform.position, Quaternion.identity) as GameObject;
            CircleLogic copy = clone.GetComponent<CircleLogic>();
            copy.SetColor(logic.ColorIndex);
            copy.Marked = marked;
            copy.SetBroken(marked);
            logic.SetBroken(!marked);
            logic.Marked = false;
            
            m_arrAnimatingCircles.Add(clone);
        }
        else if (localSwipe && right || (!right && !localSwipe || !m_bCircleSplitting))
        {
            // Marked means the swipe came through SwipeCircle, not from local input.
            logic.Marked = !localSwipe;
            m_arrAnimatingCircles.Add(circle);
            m_arrCircles.Remove(circle);
        }
        else return false;

        return true;
    }

    private void WrongSwipe(bool wrongDirection)
    {
        // WrongSwipeFailed reads this later to send the circle off sideways.
        m_bWrongDirection = wrongDirection;
		
		SoundManager.GetInstance().PlaySound(SoundManager.SoundType.FAILED);
        Handheld.Vibrate();

        // A tutorial run hands the mistake to the tutorial and skips tracking.
        if (TutorialRun && !ShowSaveMe)
        {
            IntroTutorial.WrongSwipe();
            return;
        }
        else
        {
            if (DefaultState == GameState.MultiPlayer)
            {
                // In multiplayer a mistake costs points at once and has no dying phase.
                WrongSwipeFailed();
            }
            else
            {
                // The game-over popup comes later, from AnimateMovingCircles, once all flights
                // have landed.
                m_bInputEnabled = false;
                m_bDying = true;

                if (m_objGrowingCircle != null) m_objGrowingCircle.GetComponent<CircleLogic>().PauseGrowing(true);

                OverlayManager.GetInstance().SetVisible(false);
            }
        }
        // Tracking uses DefaultState, so a multiplayer round is never reported as endless.
        if (DefaultState == GameState.SinglePlayer)
        {
			TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Endless, new string[] {"Ended", m_lastChange.ToString()});
        	TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Gameplay, new string[] {"Score", s_nScore.ToString()});
        }
    }

    private void WrongSwipeSaved()
    {
        m_bInputEnabled = true;
        // The second callback arms a resume (ResetScore false, and ShowSaveMe unless this is a
        // tutorial run) and opens the coin screen when there is no connection. A true result means
        // the continue can be bought now.
        if (UserManager.CheckCanBuyWithPopup(ConstantManager.COINS_SAVEME, WrongSwipeFailed, () => {m_bDying = false; ResetScore = false; ShowSaveMe = !TutorialRun; if (!Util.HasConnection()) ScreenManager.GetInstance().Go("CoinCarousel");}, true))
        {
		    UserManager.Buy(ConstantManager.COINS_SAVEME);

            AchievementManager.GetInstance().Track("SAVE_ME", 1, AchievementManager.TargetType.Increment);
            OverlayManager.GetInstance().SetVisible(true, "PurchaseOverlay");
            OverlayManager.GetInstance().SetVisible(!m_bChallengeMode || (m_bChallengeMode && ChallengeData.AllowPurchases), "ToolOverlay");
            m_bDying = false;
            if (m_objGrowingCircle != null)
            {
                // Removes any half-grown colour change at once, so play resumes cleanly.
                DestroyImmediate(m_objGrowingCircle);
                m_objGrowingCircle = null;
            }
            TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Gameplay, new string[] {"Saved", s_nScore.ToString()});
        }
        WaitingForPayment = false;
    }

    private void WrongSwipeFailed()
    {
        m_bInputEnabled = true;
        // Checks m_gameState, not DefaultState, to choose between ending the round and taking a
        // multiplayer penalty.
        if (m_gameState == GameState.SinglePlayer)
        {
			if (m_bWrongDirection && !TutorialRun)
	        {
	            // After a backward swipe the still-selected circle flies off sideways and is never
	            // scored, because m_bReverse is set.
	            m_arrCircles.Remove(m_objCurrentCircle);
	            m_arrAnimatingCircles.Add(m_objCurrentCircle);
	            m_objCurrentCircle = null;
	            m_bReverse = true;
	        }
            
            UserManager.LastScore = s_nScore;

            if (!TutorialRun)
            {
                // Challenges reach the end screen without coins.
                UserManager.CoinsToAdd = !m_bChallengeMode;
                ScreenManager.GetInstance().Go("EndGameScreen");
            }
        }
        else
        {
            // Multiplayer subtracts a fixed penalty and notifies the opponent unless the opponent
            // is a bot.
            s_nScore -= ConstantManager.MP_SCORE_DECREASE;
			Score.UpdateScore(s_nScore);
            // Show powerup here
        	PowerupManager.GetInstance().InitPowerup(PowerupManager.PowerupType.MultiplayerLoseLife);
            
            if (MultiplayerLogic.Mode != MultiplayerManager.MultiplayerMode.PlayBot)
            {
                MultiplayerManager.GetInstance().Send(new MultiplayerMessage("WrongSwipe", -5, PowerupManager.PowerupType.None));
            }
        }
        WaitingForPayment = false;
    }

	public void SetState(GameState nextState)
	{
		m_gameState = nextState;

		// Without a tutorial object, or during a tutorial run, the state is only stored.
		if (IntroTutorial == null || TutorialRun) return;

		if (nextState == GameState.SinglePlayer)
		{
			// Both playing states report MultiPlayer whenever the screen's DefaultState is
			// multiplayer.
			UserManager.GameState = DefaultState == GameState.MultiPlayer ? GameState.MultiPlayer : GameState.SinglePlayer;
			UserManager.NewGame = true;
			ShowScore(true);
			IntroTutorial.SetEnabled(false);
		}
		else if (nextState == GameState.MultiPlayer)
		{
			UserManager.GameState = DefaultState == GameState.MultiPlayer ? GameState.MultiPlayer : GameState.SinglePlayer;
			UserManager.NewGame = true;
			ShowScore(false);
			IntroTutorial.SetEnabled(false);
		}
        else if (nextState == GameState.Tutorial)
        {
            // Tutorial state shows the score only in challenge mode.
            ShowScore(m_bChallengeMode);
            IntroTutorial.SetEnabled(true);
        }
	}

	public void SetInput(bool enabled)
	{
		m_bInputEnabled = enabled;
	}

	private void HandleInput()
	{
		if (!m_bInputEnabled) return;
		// Acts on the press edge only. The ray uses a zero direction, so it hits the collider
		// under the pointer.
		if (Input.GetButton("Fire1") && !m_bFirePressed)
		{
			m_bFirePressed = true;
		    RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			// The main and opponent circles can never be selected. The selection stays after
			// release until a swipe clears it.
			if (hit.collider != null && hit.collider.gameObject != MainCircle && hit.collider.gameObject != OpponentCircle)
		    {
		        m_objCurrentCircle = hit.collider.gameObject;
		    }            
		}
		if (!Input.GetButton("Fire1") && m_bFirePressed)
		{
			m_bFirePressed = false;
		}
	}

    public void ShowScore(bool score)
    {
        Score.enabled = score;
    }

    private void IncreaseScore(int circleIndex)
    {
        // Arrivals during a life switch do not score.
        if (m_bSwitchingLives) return;
        
		// A typed challenge counts down by SCORE_MULTIPLIER, and every other round counts up.
		s_nScore += ConstantManager.SCORE_MULTIPLIER * ((m_bChallengeMode && ChallengeData.Type != ChallengeType.None) ? -1 : 1);
        Score.UpdateScore(s_nScore);

        // Tutorial runs and wildcards score but never draw a powerup.
        if (TutorialRun)
        {
            if (!m_bWildcard) IntroTutorial.CorrectSwipe(this);
            return;
        }
        if (m_bWildcard)
        {
            return;
        }

        if (MainCircle == null) return;
        CircleLogic main = MainCircle.gameObject.GetComponent<CircleLogic>();
        if (main == null) return;

        // The draw can depend on the new score and never returns an excluded type.
        PowerupManager.PowerupType change = PowerupManager.GetInstance().GetRandomPowerup(s_nScore, m_arrPowerupExceptionList);

        if (DefaultState == GameState.MultiPlayer)
        {
            if (change == PowerupManager.PowerupType.RandomColor)
            {
                m_nNextColor = GetRandomColor();
            }
            // Multiplayer next colours below 1 become 1. A colour missing from the presets becomes
            // the second preset, so this path needs presets with at least two entries.
            if (m_nNextColor <= 0) m_nNextColor = 1;
            
            bool colorFound = false;
            foreach (int color in m_arrPresetColors)
            {
                if (m_nNextColor == color)
                {
                    colorFound = true;
                    break;
                }
            }
            if (!colorFound)
            {
                m_nNextColor = m_arrPresetColors[1];
            }

            if (MultiplayerLogic.Mode != MultiplayerManager.MultiplayerMode.PlayBot) 
			{
	            MultiplayerManager.GetInstance().Send(new MultiplayerMessage("IncreaseScore", m_nNextColor, change));
			}
        }

        if (change == PowerupManager.PowerupType.None) return;

        // A RandomColor drawn while a colour change is in progress is dropped.
        if (change == PowerupManager.PowerupType.RandomColor && m_objGrowingCircle != null)
        {
            return;
        }
        m_lastChange = change;
        PowerupManager.GetInstance().InitPowerup(change);
    }

    public void InitPowerup(PowerupManager.PowerupType change)
    {
        switch (change)
        {
            case PowerupManager.PowerupType.Life:
                {
					// Lives at the maximum fall through to Speed, and Speed at the maximum falls
					// through to MoreColors, so a draw is never wasted.
					if (m_arrLives.Count >= ConstantManager.GAME_MAX_LIVES) goto case PowerupManager.PowerupType.Speed;
					// Below the maximum, Life only plays a sound here. The life itself is added in
					// ActivatePowerup.
					SoundManager.GetInstance().PlaySound(SoundManager.SoundType.LIFE);
                    break;
                }
            case PowerupManager.PowerupType.RandomColor:
                {
                    if (m_objGrowingCircle == null) TriggerColorChange();
                    else
                    {
                        goto case PowerupManager.PowerupType.Speed;
                    }
                    break;
                }
            case PowerupManager.PowerupType.Magnet:
                // Magnet and Wildcard set their flags here, at the first stage of the powerup, not
                // in ActivatePowerup.
                Magnet();
                break;
            case PowerupManager.PowerupType.Speed:
				SoundManager.GetInstance().PlaySound(SoundManager.SoundType.SPEED);
				change = PowerupManager.PowerupType.Speed;
                if (s_fSpeed >= ConstantManager.GAME_MAX_SPEED) goto case PowerupManager.PowerupType.MoreColors;
                else
                {
                    break; 
                }
            case PowerupManager.PowerupType.MoreColors:
				SoundManager.GetInstance().PlaySound(SoundManager.SoundType.MORE);
				change = PowerupManager.PowerupType.MoreColors;
                break;
            case PowerupManager.PowerupType.Wildcard:
				SoundManager.GetInstance().PlaySound(SoundManager.SoundType.WILDCARD);
                Wildcard();
                break;
            case PowerupManager.PowerupType.Level2:
                SoundManager.GetInstance().PlaySound(SoundManager.SoundType.LEVELUP);
                break;
            default:
                break;
        }
    }

    public void ActivatePowerup(PowerupManager.PowerupType change)
    {
        switch (change)
        {
            case PowerupManager.PowerupType.Speed:
				{
                    // The increment scales by score / 30, clamped to 1..5. Score 10 gives 1, score
                    // 90 gives 3, and 150 or more gives 5.
                    s_fSpeed += ConstantManager.GAME_SPEED_INC * Mathf.Clamp(s_nScore / 30.0f, 1, 5);
					s_fSpeed = Mathf.Clamp(s_fSpeed, 0, ConstantManager.GAME_MAX_SPEED);
				}
                break;
            case PowerupManager.PowerupType.RandomColor:
                {
	                SoundManager.GetInstance().PlaySound(SoundManager.SoundType.RANDOM);

                    // While dying, the colour change is skipped, but the arrows below are still
                    // refreshed.
                    if (!m_bDying)
                    {
                        MainCircle.SendMessage("Grow", null);
                        if (DefaultState == GameState.MultiPlayer)
                        {
                            OpponentCircle.SendMessage("Grow", null);
                        }

                        if (m_objGrowingCircle != null)
                        {
                            CircleLogic growing = m_objGrowingCircle.GetComponent<CircleLogic>();
                            if (growing != null)
                            {
                                // The main circle takes the growing circle's colour before that
                                // circle is destroyed.
                                SetRandomColor(growing.ColorIndex);
                            }
                        }
                        LayoutLives();

                        DestroyObject(m_objGrowingCircle);
                        m_objGrowingCircle = null;
                    }

                    CircleLogic main = MainCircle.GetComponent<CircleLogic>(); 
                    // Arrows follow the new main colour.
                    foreach (GameObject circle in m_arrCircles)
                    {
                        CircleLogic logic = circle.GetComponent<CircleLogic>();
                        logic.SetArrow(logic.SameColor(main));
                    }
                    break;
                }
            case PowerupManager.PowerupType.MoreColors:
                {	
					// The colour in progress is kept, so the new range always contains it.
					int currentColor = (m_objGrowingCircle != null ? m_objGrowingCircle : MainCircle).GetComponent<CircleLogic>().ColorIndex;
					m_nRangeOffset += Random.Range(0, 2) == 0 ? 1 : -1;
					m_nRangeOffset = Mathf.Clamp(m_nRangeOffset, 0, ConstantManager.COLORS.Length - ConstantManager.MAIN_MAX_COLORS);

					int count = s_arrColorRange.Count - 1;
					// Picks 1..MAIN_MAX_COLORS-1 extra colours, never the same count as last time.
					// For example, a range of 3 entries forbids 2.
					while (count == s_arrColorRange.Count - 1)
					{
						count = Random.Range(1, ConstantManager.MAIN_MAX_COLORS);
					}

					s_arrColorRange = new List<int>();
                    
					for (int i = 0; i < count; i++)
					{
						int newColor = currentColor;
						while (newColor == currentColor)
						{
							// Draws from a window shifted by the offset, excluding the current
							// colour. Duplicates can occur, which weights repeated colours.
							newColor = Random.Range(System.Math.Min(0 + m_nRangeOffset, ConstantManager.COLORS.Length - 3), System.Math.Min(ConstantManager.MAIN_MAX_COLORS + m_nRangeOffset, ConstantManager.COLORS.Length - 1));
						}
						s_arrColorRange.Add(newColor);
					}
					// The current colour is added last, so circles of the current colour keep
					// appearing.
					s_arrColorRange.Add(currentColor);
                    break;
                }
            case PowerupManager.PowerupType.Flip:
				SoundManager.GetInstance().PlaySound(SoundManager.SoundType.FLIP);
				Flip(false);
                break;
            case PowerupManager.PowerupType.Rewind:
				SoundManager.GetInstance().PlaySound(SoundManager.SoundType.REWIND);
                m_bRewind = !m_bRewind;
                s_fSpawnDirection = -s_fSpawnDirection;
                // After the reversal, the list's last element is the circle nearest the new spawn
                // point, which is the one SpawnCircles measures against.
                m_arrCircles.Reverse();
                break;
            case PowerupManager.PowerupType.Slow:
				SoundManager.GetInstance().PlaySound(SoundManager.SoundType.SLOW);
				Slowdown(false);
                break;
            case PowerupManager.PowerupType.Fast:
				SoundManager.GetInstance().PlaySound(SoundManager.SoundType.SPEED);
				Fastforward();
                break;
            case PowerupManager.PowerupType.Monochrome:
                {
                    m_bMonochrome = true;
                    CircleLogic.ColorBlind = true;
                    // Reapplies the current colour so it is converted to monochrome. The magnet
                    // look is then restored on the main circle.
                    SetRandomColor(MainCircle.GetComponent<CircleLogic>().ColorIndex);
                    MainCircle.GetComponent<CircleLogic>().SetMagnet(m_bMagnet);
                    break;
                }
            case PowerupManager.PowerupType.Life:
                AddLife();
                break;
            case PowerupManager.PowerupType.Level2:
                Slowdown(false);
                break;
            case PowerupManager.PowerupType.LoseLife:
            {
	            
                break;
            }
			case PowerupManager.PowerupType.Magnet:
            {
				SoundManager.GetInstance().PlaySound(SoundManager.SoundType.MAGNET);
				break;
			}
            default:
                break;
        }
    }

    public void StopPowerup(PowerupManager.PowerupType change)
    {
		// A challenge's forced powerups never stop.
		if (m_bChallengeMode && ChallengeData.ForcedPowerups.Contains(change)) return;

        switch (change)
        {
            case PowerupManager.PowerupType.Slow:
            case PowerupManager.PowerupType.Level2:
            // LoseLife starts Slow as well, so all three of these end the slowdown.
            case PowerupManager.PowerupType.LoseLife:
                m_bSpeedSlow = false;
                break;
            case PowerupManager.PowerupType.Fast:
                m_bSpeedFast = false;
                break;
            case PowerupManager.PowerupType.Monochrome:
                m_bMonochrome = false;
                CircleLogic.ColorBlind = false;
                // Reapplies the colour without the monochrome conversion.
                SetRandomColor(MainCircle.GetComponent<CircleLogic>().ColorIndex);
                break;
            case PowerupManager.PowerupType.Wildcard:
                m_bWildcard = false;
                MainCircle.GetComponent<CircleLogic>().SetWildcard(false);
                break;
            case PowerupManager.PowerupType.Magnet:
                m_bMagnet = false;
                MainCircle.GetComponent<CircleLogic>().SetMagnet(false);
                break;
        }
    }

    public void TriggerColorChange()
    {
        // Placed at the main circle with z +0.6 under a wildcard and -0.6 otherwise. It starts at
        // scale 0.2 and grows.
        m_objGrowingCircle = Instantiate(CircleTemplate, MainCircle.transform.position + new Vector3(0, 0, m_bWildcard ? 0.6f : -0.6f), Quaternion.identity) as GameObject;
        m_objGrowingCircle.transform.localScale = Vector3.one * 0.2f;
        m_objGrowingCircle.GetComponent<CircleLogic>().GrowToMax();

        // Against a human opponent, the agreed m_nNextColor keeps both screens in sync. Otherwise
        // a random colour different from the last is drawn.
        m_objGrowingCircle.GetComponent<CircleLogic>().SetColor(DefaultState == GameState.MultiPlayer && MultiplayerLogic.Mode != MultiplayerManager.MultiplayerMode.PlayBot ? m_nNextColor : GetRandomColor());
        // The flash takes the colour the growing circle took.
        m_flashColor = ConstantManager.COLORS[m_objGrowingCircle.GetComponent<CircleLogic>().ColorIndex];
        SetFlashing();
    }

    public void SetFlashing()
    {
        m_nBackgroundColorCounter = s_nColorFlashDuration;
    }

    public void SetNextColor(int nextColor)
    {
        m_nNextColor = nextColor;
    }

    public void AddLife()
    {
        // No life is granted while dying.
        if (m_bDying) return;
        GameObject newLife = Instantiate(CircleTemplate) as GameObject;
        m_arrLives.Add(newLife);
        // The half halo on the main circle shows that spare lives exist.
        MainCircle.GetComponent<CircleLogic>().SetHalfHalo(true);
        LayoutLives();
    }

    /// <summary>
    /// HandleSwipe has already removed the life. This starts the LoseLife and Slow powerups, tracks
    /// achievements and gives feedback.
    /// </summary>
    public void LoseLife()
    {
		SoundManager.GetInstance().PlaySound(SoundManager.SoundType.FAILED);
        PowerupManager.GetInstance().InitPowerup(PowerupManager.PowerupType.LoseLife);
        PowerupManager.GetInstance().InitPowerup(PowerupManager.PowerupType.Slow);
        AchievementManager.GetInstance().Track("LOSE_LIFE", 1, AchievementManager.TargetType.Increment);
        AchievementManager.GetInstance().Track("LOSE_LIFE_GAME", 1, AchievementManager.TargetType.Increment);
        if (TutorialRun)
        {
            IntroTutorial.Powerup(PowerupManager.PowerupType.LoseLife);
        }
        Handheld.Vibrate();
    }

    public void SwitchColorblind()
    {
        CircleLogic main = MainCircle.GetComponent<CircleLogic>();
        foreach (GameObject circle in m_arrCircles)
        {
            CircleLogic info = circle.GetComponent<CircleLogic>();
            // Unlike at spawn, arrows show here only when colourblind mode is on.
            info.SetArrow(info.SameColor(main) && UserManager.ColorblindMode);
        }
    }

    public void Slowdown(bool showIcon)
    {
        // Slow and fast exclude each other, and the later one wins.
        m_bSpeedSlow = true;
        m_bSpeedFast = false;
    }

    public void Flip(bool showIcon)
    {
        m_bSwipeRight = !m_bSwipeRight;
        Flipped = !m_bSwipeRight;
        // Mirrors the layout. The column moves to the other side, the main circle to its mirror,
        // and the opponent circle to the column's side.
        s_vecOriginalPosition.x = -s_vecOriginalPosition.x;
        MainCircle.transform.position = new Vector3(-s_vecOriginalPosition.x, ConstantManager.MAIN_CIRCLE_Y_POS, ConstantManager.MAIN_CIRCLE_Z_POS);
        OpponentCircle.transform.position = new Vector3(s_vecOriginalPosition.x, ConstantManager.MAIN_CIRCLE_Y_POS, ConstantManager.MAIN_CIRCLE_Z_POS);

        if (m_objGrowingCircle != null)
        {            
            m_objGrowingCircle.transform.position = new Vector3(-s_vecOriginalPosition.x, ConstantManager.MAIN_CIRCLE_Y_POS, 0f);
        }

        foreach (GameObject circle in m_arrCircles)
        {
            circle.transform.position = new Vector3(s_vecOriginalPosition.x, circle.transform.position.y, 0);
            circle.GetComponent<CircleLogic>().SetFlipped(!m_bSwipeRight);
        }
        MainCircle.GetComponent<CircleLogic>().SetFlipped(!m_bSwipeRight);
        OpponentCircle.GetComponent<CircleLogic>().SetFlipped(!m_bSwipeRight);
        LayoutLives();

        // Toggles the background's x scale between -1 and 1. Any other value becomes 1.
        if (ScreenManager.GetInstance().Background.transform.localScale.x == 1.0f)
        {
            ScreenManager.GetInstance().Background.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
        }
        else
        {
            ScreenManager.GetInstance().Background.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        Score.Flip();
        IntroTutorial.Flip();
    }

    public void Fastforward()
    {
        m_bSpeedFast = true;
        m_bSpeedSlow = false;
    }

    public void Magnet()
    {
        m_bMagnet = true;
        MainCircle.GetComponent<CircleLogic>().SetMagnet(true);
    }

    public void Wildcard()
    {
        m_bWildcard = true;
        MainCircle.GetComponent<CircleLogic>().SetWildcard(true);
        // A wildcard flashes dark grey for 200 frames longer than a colour change.
        m_flashColor = new Color(0.1f, 0.1f, 0.1f);
        m_nBackgroundColorCounter = s_nColorFlashDuration + 200;
    }

	public Color GetColor()
	{
		int colorIndex;
		// Any failure reading the main colour falls back to colour 0.
		try
		{
			colorIndex = MainCircle.GetComponent<CircleLogic>().ColorIndex;
		}
		catch
		{
			colorIndex = 0;
		}
        // Colourblind mode reads the MC_COLORS table instead.
        return CircleLogic.ColorBlind ? ConstantManager.MC_COLORS[colorIndex] : ConstantManager.COLORS[colorIndex];
	}

    public bool GetFlipped()
    {
        return !m_bSwipeRight;
    }

	public int GetScore()
	{
        // Reports 0 until Start has run.
        if (!m_bStarted) return 0;
		return s_nScore;
	}

	public void SetScore(int score)
	{
		// Sets the static score without updating the display.
		s_nScore = score;
	}

	public void GetCircleData(out int total, out int correct, out bool special)
	{
		// Monochrome or reverse mode counts as special.
		special = m_bMonochrome || m_bReverse;

		if (m_arrCircles == null)
		{
			total = 0;
			correct = 0;
			special = false;
			return;
		}
		total = m_arrCircles.Count;
		correct = 0;

		CircleLogic main = MainCircle.GetComponent<CircleLogic>();
        foreach (GameObject circle in m_arrCircles)
		{
			// Only circles within MP_CIRCLE_RANGE of y = 0 count as correct. Total counts every
			// circle in the column.
			if (Mathf.Abs(circle.transform.position.y) > ConstantManager.MP_CIRCLE_RANGE) continue;
			CircleLogic logic = circle.GetComponent<CircleLogic>();
			correct += (!logic.Marked && logic.SameColor(main) ? 1 : 0);
		}

	}

	public override void OnDestroy()
	{
		// Stores the score and lifts the achievement suspension set by multiplayer and challenges.
		Score.StoreScore();
        AchievementManager.GetInstance().SuspendAchievements(false);
		base.OnDestroy();
	}

	/// <summary>
	/// Swipes on behalf of the other side. The list is copied because StartAnimating removes
	/// circles from it.
	/// </summary>
	public bool SwipeCircle(int number, bool random)
	{
		CircleLogic main = MainCircle.GetComponent<CircleLogic>();
		foreach (GameObject circle in m_arrCircles.ToList())
		{
            if (random)
            {
    			CircleLogic logic = circle.GetComponent<CircleLogic>();
                if (logic == null) continue;

                // A non-negative number picks the first unmarked circle of the main colour, and a
                // negative one the first of another colour. The method returns at the first circle
                // that starts flying.
                if (logic.SameColor(main) && number >= 0 || !logic.SameColor(main) && number < 0)
                {
                    if (!logic.Marked)
                    {
                		// The mark is set before the attempt, so a circle that fails stays marked
                		// and is skipped later.
                		logic.Marked = true;
                    	if (this.StartAnimating(circle, false)) return true;
                    }
        		}
            }
            else
            {
                // Marks and launches every circle whose preset index equals the number. This path
                // always returns false.
                if (circle.GetComponent<CircleLogic>().Index == number)
                {
                    circle.GetComponent<CircleLogic>().Marked = true;
                    this.StartAnimating(circle, false);
                }
            }
		}
        return false;
	}

    public override float GetSwipeSensitivity()
    {
        // Fixed swipe sensitivity for this screen.
        return 5;
    }

    public enum GameState
    {
        /// <summary>
        /// As the first member, Tutorial is the default value of any unset GameState field.
        /// </summary>
        Tutorial,
        SinglePlayer,
        MultiPlayer,
        Menu,
        None
    }
}
