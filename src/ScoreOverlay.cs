/*
 * Shows the in-game score and remaining time as 3D TextMesh objects, mirrored in x when the board
 * is flipped, and records a finished game's score. UpdateScore sets the target score. Each frame
 * Update runs IncrementScoreElastic and, once it reports no animation in progress, steps the
 * displayed score one point toward the target and sets m_bInitIncrement so the next animation
 * restarts. Flipped, FlipChange and the timer lengths are static and so are shared by every
 * instance. StoreScore writes the averages and best score to PlayerPrefs, tracks achievements,
 * reports to the platform leaderboard and publishes through MultiplayerManager.
 */
using UnityEngine;

public class ScoreOverlay : BaseOverlay {

	public TextMesh ScoreText;
	public TextMesh TimeText;
	public TextMesh TimeLeftText;
	public GameObject StopwatchTexture;

	/// <summary>
	/// A static running average: a new score is added and the sum halved, except on the first
	/// store.
	/// </summary>
	public static int SessionAverage = 0;

	/// <summary>
	/// The score uses 200, while Awake sets the time text to half (100) and the time-left text to a
	/// quarter (50).
	/// </summary>
	private static int StartFontSize = 200;
	private static float TimeVerticalOffset = 2.125f;
	private static float ScoreVerticalOffset = 3.3f;
	/// <summary>
	/// Each flipped position mirrors its unflipped one in x, and every text sits at z 20.
	/// </summary>
	private static Vector3 PositionNotFlipped = new Vector3( 1.55f, ScoreVerticalOffset, 20.0f );
	private static Vector3 PositionFlipped = new Vector3( -1.55f, ScoreVerticalOffset, 20.0f ); 

	private static Vector3 TimePositionNotFlipped = new Vector3( 2.0f, TimeVerticalOffset, 20.0f );
	private static Vector3 TimePositionFlipped = new Vector3( -2.0f, TimeVerticalOffset, 20.0f ); 
	
	private static Vector3 TimeLeftPositionNotFlipped = new Vector3( 1.2f, TimeVerticalOffset, 20.0f );
	private static Vector3 TimeLeftPositionFlipped = new Vector3( -1.2f, TimeVerticalOffset, 20.0f );

	/// <summary>
	/// The off-centre positions at x ±4 are where the sliding variant moves the score before and
	/// after swapping its text.
	/// </summary>
	private static Vector3 PositionRight = new Vector3( 4.0f, ScoreVerticalOffset, 20.0f );
	private static Vector3 PositionLeft = new Vector3( -4.0f, ScoreVerticalOffset, 20.0f );

	private static Vector3 RotationStep = new Vector3( 0.0005f, 0.0f, 0.0f );

	/// <summary>
	/// At the peak of the elastic animation the score is squashed to half width and stretched to
	/// 1.5 times its height.
	/// </summary>
	private static Vector3 m_ScaleDistortH = new Vector3( 0.5f, 1.5f, 1.0f );

	private static float MotionStep = 0.5f;
	/// <summary>
	/// Each increment method reassigns these shared static timings before using them.
	/// </summary>
	private static int Timer = 40;
	private static int HalfTimer = 20;

	/// <summary>
	/// Static, so the flip state outlives the scene. Awake re-reads it from MainLogic when one is
	/// found.
	/// </summary>
	private static bool Flipped = false;
	/// <summary>
	/// Set by Flip and cleared the next time an increment animation initialises.
	/// </summary>
	private static bool FlipChange = false;

	private bool m_bInitIncrement;
	private bool m_bMoreCoinsButtonPressed = false;

	private static Vector3 m_NewPosition, m_NewRotation, m_NewScale;

	private int m_nTime;
	private int m_nTimer, m_nHalfTimer;
	/// <summary>
	/// m_nUpdatedScore is the target, and m_nTrackingScore is the value currently on screen that
	/// Update walks toward it.
	/// </summary>
	private int m_nUpdatedScore, m_nTrackingScore;

	private int m_nFontSize;

	private MainLogic m_mainLogic;

	private Vector3 m_Position;
	
	private MeshRenderer m_scoreRenderer;
	private MeshRenderer m_timeRenderer;
	private MeshRenderer m_timeLeftRenderer;
	private SpriteRenderer m_stopwatchRenderer;
	
	void Awake(){
		
		// cache to avoid calling GetComponent() every frame
		m_scoreRenderer = ScoreText.GetComponent<MeshRenderer>();
		m_timeRenderer = TimeText.GetComponent<MeshRenderer>();
		m_timeLeftRenderer = TimeLeftText.GetComponent<MeshRenderer>();
		m_stopwatchRenderer = StopwatchTexture.GetComponent<SpriteRenderer>();
		
		// Everything stays hidden until UpdateScore or UpdateTime first enables it.
		m_scoreRenderer.enabled = false;
		m_timeRenderer.enabled = false;
		m_timeLeftRenderer.enabled = false;
		m_stopwatchRenderer.enabled = false;

		m_mainLogic = GameObject.Find( "MainGame" ).GetComponent < MainLogic >() ;
		m_nTimer = 0;

		m_nFontSize = StartFontSize;

		if( m_mainLogic != null ){
			Flipped = m_mainLogic.GetFlipped();
		}

		// The chained assignment gives all three texts 200 before the time texts are divided down.
		TimeLeftText.fontSize = ScoreText.fontSize = TimeText.fontSize = StartFontSize;
		TimeText.fontSize /= 2;
		TimeLeftText.fontSize /= 4;
		TimeText.text = ScoreText.text = ""; 
		// The colour comes from MainLogic when present, otherwise from the first constant colour.
		TimeText.color = ScoreText.color = m_stopwatchRenderer.color = ( m_mainLogic == null ) ? ConstantManager.COLORS[0] : m_mainLogic.GetColor();

		ScoreText.transform.position = PositionNotFlipped;
	}

	// Update is called once per frame
	public void Update () {

		// Trace with a target of 5 and a display of 3: each non-animating frame adds one and sets
		// the init flag. While a gap remains, the elastic method just shows the new number, so 4
		// appears at once. When the display reaches 5, the gap is 0 and a full 25-frame wobble
		// plays.
		bool animating = IncrementScoreElastic();
		if( ! animating && m_nUpdatedScore != m_nTrackingScore ){
			m_nTrackingScore += (int) Mathf.Sign( m_nUpdatedScore - m_nTrackingScore );
			m_bInitIncrement = true;
		}

	}

	public void Flip(){
		Flipped = !Flipped;
		FlipChange = true;
		// Only re-positions the time texts if they are already shown.
		if( m_timeRenderer.enabled ) UpdateTime( m_nTime );
	}

	public void UpdateTime( int time ){

		m_nTime = time;
		
		TimeText.transform.position = Flipped ? TimePositionFlipped : TimePositionNotFlipped;
		TimeText.text = time.ToString();

		TimeLeftText.transform.position = Flipped ? TimeLeftPositionFlipped : TimeLeftPositionNotFlipped;
		TimeLeftText.text = "time\nleft";

		// The stopwatch sits 0.04 above the time number's position.
		StopwatchTexture.transform.position = ( Flipped ? TimePositionFlipped : TimePositionNotFlipped ) + new Vector3( 0.0f, 0.04f, 0.0f );
		
		m_timeRenderer.enabled = true;
		m_timeLeftRenderer.enabled = true;
		m_stopwatchRenderer.enabled = true;

	}

	public void UpdateScore( int? score, Color? color ) {

		// When the display is 0, the new score is taken at once instead of counted up to.
		if( score != null ) { m_nUpdatedScore = score.Value; if(m_nTrackingScore == 0) m_nTrackingScore = m_nUpdatedScore; }
		// One colour is applied to the score, both time texts and the stopwatch.
		if( color != null ) { ScoreText.color = TimeLeftText.color = TimeText.color = color.Value; if( m_stopwatchRenderer != null ) m_stopwatchRenderer.color = color.Value; }
		if( m_scoreRenderer != null )
			m_scoreRenderer.enabled = true;
		
	}

	public void UpdateScore( int score ){ UpdateScore( score, null ); } 

	public void UpdateScore( Color color ){ UpdateScore( null, color ); } 

	/// <summary>
	/// Moves the score to its side and shows it instantly, and always reports no animation.
	/// </summary>
	private bool IncrementScoreSimple() {

		if( m_bInitIncrement ){
			m_Position = Flipped ? ScoreOverlay.PositionFlipped : ScoreOverlay.PositionNotFlipped;
			ScoreText.transform.position = m_Position;

			if( m_nTrackingScore > 0 )
				ScoreText.text = "" + m_nTrackingScore;
			else
				ScoreText.text = "";

			m_bInitIncrement = false;

		}

		return false;
	}

	private bool IncrementScorePosition() {

		int scoreDifference = m_nUpdatedScore - m_nTrackingScore;
		// While a gap remains the slide is quick (6 frames, step 1); at rest it is slower (20
		// frames, step 0.5).
		MotionStep = ( scoreDifference == 0 ) ? 0.5f : 1f ;
		Timer = ( scoreDifference == 0 ) ? 20 : 6 ;
		HalfTimer = ( scoreDifference == 0 ) ? 10 : 3 ;

		if( m_nTrackingScore == 999 ){
			m_nFontSize = (int)( ScoreOverlay.StartFontSize / ( m_nTrackingScore.ToString().Length * 0.35f ) );
			ScoreText.fontSize = m_nFontSize;
		}

		if( m_bInitIncrement ){
			m_Position = Flipped ? ScoreOverlay.PositionFlipped : ScoreOverlay.PositionNotFlipped;
			m_nTimer = ScoreOverlay.FlipChange ? ScoreOverlay.HalfTimer : ScoreOverlay.Timer;
			m_nHalfTimer = ScoreOverlay.HalfTimer;
			m_bInitIncrement = false;

			if( ScoreOverlay.FlipChange ) ScoreOverlay.FlipChange = false;

		}

		m_NewPosition = Flipped ? ScoreOverlay.PositionFlipped : ScoreOverlay.PositionNotFlipped;

		// The score slides toward the side, swaps its text at the half-way frame, jumps to the
		// opposite side and slides back. A score of 0 is pinned at PositionLeft.
		if ( m_nTimer > m_nHalfTimer ) {
			m_NewPosition = Vector3.MoveTowards( ScoreText.transform.position, Flipped ? ScoreOverlay.PositionLeft : ScoreOverlay.PositionRight, ScoreOverlay.MotionStep );
			--m_nTimer;
		} else if( m_nTimer == m_nHalfTimer ){
			if( m_nTrackingScore > 0 ) ScoreText.text = "" + m_nTrackingScore;
			else ScoreText.text = "";
			m_NewPosition = Flipped ? ScoreOverlay.PositionRight : ScoreOverlay.PositionLeft;
			--m_nTimer;
		} else if ( m_nTimer > 0 ) {
			m_NewPosition = Vector3.MoveTowards( ScoreText.transform.position, Flipped ? ScoreOverlay.PositionFlipped : ScoreOverlay.PositionNotFlipped, ScoreOverlay.MotionStep );
			--m_nTimer;
		}

		if( m_nTrackingScore == 0 ) ScoreText.transform.position = ScoreOverlay.PositionLeft;
		else ScoreText.transform.position = m_NewPosition;

		return m_nTimer > 0;

	}

	/// <summary>
	/// Keeps the score in place and tilts it around x for the first half, swaps the text at the
	/// midpoint, tilts again and then resets the rotation to identity when the timer ends.
	/// </summary>
	private bool IncrementScoreRotation() {

		int scoreDifference = Mathf.Abs (m_nUpdatedScore - m_nTrackingScore);
		Timer = (scoreDifference == 0) ? 20 : 6;
		HalfTimer = (scoreDifference == 0) ? 10 : 3;


		// The font shrinks with digit count: 1000 gives 200 / (4 * 0.35), which is 142, and 10000
		// gives 114.
		if( m_nTrackingScore > 999 ){
			m_nFontSize = (int)( ScoreOverlay.StartFontSize / ( m_nTrackingScore.ToString().Length * 0.35f ) );
			ScoreText.fontSize = m_nFontSize;
		}
		
		if( m_bInitIncrement ){
			m_Position = Flipped ? ScoreOverlay.PositionFlipped : ScoreOverlay.PositionNotFlipped;
			m_nTimer = ScoreOverlay.FlipChange ? ScoreOverlay.HalfTimer : ScoreOverlay.Timer;
			m_nHalfTimer = ScoreOverlay.HalfTimer;
			m_bInitIncrement = false;
			
			if( ScoreOverlay.FlipChange ) ScoreOverlay.FlipChange = false;
			
		}

		m_NewPosition = Flipped ? PositionFlipped : PositionNotFlipped;

		m_NewRotation = ScoreText.transform.rotation.eulerAngles;

		if ( m_nTimer > m_nHalfTimer ) {
			m_NewPosition = Flipped ? PositionFlipped : PositionNotFlipped;
			m_NewRotation += RotationStep;
			--m_nTimer;
		} else if( m_nTimer == m_nHalfTimer ){
			if( m_nTrackingScore > 0 ) ScoreText.text = "" + m_nTrackingScore;
			else ScoreText.text = "";
			--m_nTimer;
		} else if ( m_nTimer > 0 ) {
			m_NewPosition = Flipped ? PositionFlipped : PositionNotFlipped;
			m_NewRotation += RotationStep;
			--m_nTimer;
		}

		if( m_nTimer <= 0 ) {
			ScoreText.transform.rotation = Quaternion.identity;
			m_NewRotation = new Vector3( 0.0f, 0.0f, 0.0f );
		}

		ScoreText.transform.position = m_NewPosition;
		ScoreText.transform.Rotate( m_NewRotation );
		
		return m_nTimer > 0;

	}

	private bool IncrementScoreElastic() {

		int scoreDifference = Mathf.Abs (m_nUpdatedScore - m_nTrackingScore);
		Timer = 25;
		HalfTimer = 12;

		if( m_nTrackingScore > 999 ){
			m_nFontSize = (int)( ScoreOverlay.StartFontSize / ( m_nTrackingScore.ToString().Length * 0.35f ) );
			ScoreText.fontSize = m_nFontSize;
		}

		if( m_bInitIncrement ){
			m_Position = Flipped ? ScoreOverlay.PositionFlipped : ScoreOverlay.PositionNotFlipped;
			m_nTimer = ScoreOverlay.Timer;
			m_nHalfTimer = ScoreOverlay.HalfTimer;
			m_bInitIncrement = false;

			if( ScoreOverlay.FlipChange ) ScoreOverlay.FlipChange = false;

		}

		// While the display still differs from the target, the number is written straight away and
		// the wobble is cancelled, so counting is not slowed by animation.
		if( scoreDifference > 0 ) {
			m_nTimer = 0;
			if( m_nTrackingScore >= 0 ) ScoreText.text = "" + m_nTrackingScore;
			else ScoreText.text = "";
		}

		m_NewPosition = Flipped ? PositionFlipped : PositionNotFlipped;
		m_NewScale = ScoreText.transform.localScale;

		// Frames 25 to 13 ease the scale in toward the distortion, frame 12 writes the number, and
		// frames 11 to 1 ease it back toward 1. With no timer left the scale is forced to 1.
		if ( m_nTimer > HalfTimer ) {
			m_NewPosition = Flipped ? PositionFlipped : PositionNotFlipped;
			m_NewScale = new Vector3( Util.ElasticEaseIn( Timer - m_nTimer, 1.0f, m_ScaleDistortH.x - 1.0f, HalfTimer ),
									  Util.ElasticEaseIn( Timer - m_nTimer, 1.0f, m_ScaleDistortH.y - 1.0f, HalfTimer ),
									  1.0f );
			--m_nTimer;
		} else if( m_nTimer == m_nHalfTimer ){
			if( m_nTrackingScore > 0 ) ScoreText.text = "" + m_nTrackingScore;
			else ScoreText.text = "";
			--m_nTimer;
		} else if ( m_nTimer > 0 ) {
			m_NewPosition = Flipped ? PositionFlipped : PositionNotFlipped;
			m_NewScale = new Vector3( Util.ElasticEaseOut( HalfTimer - m_nTimer, m_ScaleDistortH.x, 1.0f - m_ScaleDistortH.x, HalfTimer ),
			                          Util.ElasticEaseOut( HalfTimer - m_nTimer, m_ScaleDistortH.y, 1.0f - m_ScaleDistortH.y, HalfTimer ),
			                          1.0f );
			--m_nTimer;
		} else {
			// The scale is forced back to exactly 1 so any leftover easing drops away.
			m_NewScale = new Vector3( 1.0f, 1.0f, 1.0f );
		}

		ScoreText.transform.position = m_NewPosition;
		ScoreText.transform.localScale = m_NewScale;
		
		return m_nTimer > 0;
		
	}

	public void StoreScore(){

		// With an average of 10 and a score of 20 the result is 15. The first store from 0 keeps
		// the score as it is.
		SessionAverage += m_nUpdatedScore;
		if( SessionAverage != m_nUpdatedScore ) SessionAverage /= 2;

		int totalScore = PlayerPrefs.GetInt( "TOTAL_SCORE", 0 );
		totalScore += m_nUpdatedScore;
		// The first total is the new score as is. It is actually a running average like
		// SessionAverage, despite its name.
		if( totalScore != m_nUpdatedScore ){
			totalScore /= 2;
		}
		PlayerPrefs.SetInt( "TOTAL_SCORE", totalScore );

		int maxScore = PlayerPrefs.GetInt( "MAX_SCORE", 0 );
		// MAX_SCORE only rises.
		if( maxScore < m_nUpdatedScore ) PlayerPrefs.SetInt( "MAX_SCORE", m_nUpdatedScore );

		if( MainLogic.ChallengeData == null ){
			
			// Games played are counted only outside challenges. A more-coins press skips the count
			// once and clears the flag.
			if( m_bMoreCoinsButtonPressed ){
				m_bMoreCoinsButtonPressed = false;
			} else {
				AchievementManager.GetInstance().Track( UserManager.GameState == MainLogic.GameState.SinglePlayer ? "GAMES_PLAYED" : "MP_GAMES_PLAYED", 1, AchievementManager.TargetType.Increment );
			}
		}

		if( Social.localUser.authenticated ){
            
            // Multiplayer reports the stored WINS count to its own board, and other modes report
            // the last score.
            Social.ReportScore( UserManager.GameState == MainLogic.GameState.MultiPlayer ? PlayerPrefs.GetInt( "WINS" ) : UserManager.LastScore, 
			                   UserManager.GameState == MainLogic.GameState.MultiPlayer ? 
			                   "LEADERBOARD_ID_MULTIPLAYER_WINS" : "LEADERBOARD_ID_WINS", 
			                   null );

		}

		// A zero score skips all achievement tracking and score publishing, except that a
		// multiplayer game below the target still ends the win streak.
		if( UserManager.LastScore == 0 && UserManager.GameState != MainLogic.GameState.MultiPlayer ){
			return;
		} 

		if( UserManager.GameState == MainLogic.GameState.MultiPlayer ){
            if (UserManager.LastScore >= ConstantManager.MP_TARGET)
            {
                AchievementManager.GetInstance().Track("MP_WINS", 1, AchievementManager.TargetType.Increment);
                AchievementManager.GetInstance().Track("MP_CONSECUTIVE_WINS", 1, AchievementManager.TargetType.Increment);
            }
            else
            {
                AchievementManager.GetInstance().Track("MP_CONSECUTIVE_WINS", 0, AchievementManager.TargetType.Overwrite);
            }
		} else {
            AchievementManager.GetInstance().Track("SCORE_CURRENT", UserManager.LastScore, AchievementManager.TargetType.Overwrite);
            // The comparison runs before SCORE_HIGH is updated, so the consecutive counter rises
            // only when the previous best is beaten.
            if (AchievementManager.GetInstance().Get("SCORE_HIGH") < UserManager.LastScore)
            {
                AchievementManager.GetInstance().Track("SCORE_CONSECUTIVE_HIGH", 1, AchievementManager.TargetType.Increment);
            }
            AchievementManager.GetInstance().Track("SCORE_HIGH", UserManager.LastScore, AchievementManager.TargetType.IfLarger);

            // The no-powerups best is tracked only while PW_BOUGHT_GAME is at most 0.
            if (AchievementManager.GetInstance().Get("PW_BOUGHT_GAME") <= 0)
            {
                AchievementManager.GetInstance().Track("SCORE_HIGH_NOPOWERUPS", UserManager.LastScore, AchievementManager.TargetType.IfLarger);
            }
		}

		// Reached by any multiplayer game and by a non-zero score in other modes.
		MultiplayerManager.GetInstance().PublishScore();

	}

	public void SetMoreCoinsButtonPressed(){ m_bMoreCoinsButtonPressed = true; }

}
