/*
 * Shows a score table for the period and mode held in the static fields. Start hides the table
 * behind a spinner, lays out the toggle buttons from the screen size, picks a random background
 * colour and asks MultiplayerManager for scores. Update then polls until the data is ready and
 * calls Init once to build the rows. OnGUI draws the period and single/multi toggles every frame.
 * Pressing one writes the static field and reloads this screen through ScreenManager, so the fresh
 * Start fetches again with the new selection.
 */
using UnityEngine;

public class LeaderboardScreen : BaseScreen {

	public enum LeaderboardPeriod {
		Day, Week, AllTime
	}

	public GameObject RowTemplate;
	public GameObject SpinningLoad;
	public GameObject Leaderboard;
	public GUISkin GuiSkin;
	public GUIText ScoreText;
	public GUIText NameText;
	public Texture2D BackTexture;
	public Texture2D ShareTexture;
	public Texture2D SingleTexture, MultiTexture;
	public Texture2D NameTexture;

	/// <summary>
	/// Static so the chosen period and mode survive the screen reload that every toggle press
	/// triggers.
	/// </summary>
	static public LeaderboardPeriod CurrentPeriod;
	static public bool MultiplayerMode;

	private int m_nColorIndex;
	/// <summary>
	/// Upper bound on rows built by Init; fewer are built when the score list is shorter.
	/// </summary>
	private int m_nTotalRows = 8;
	/// <summary>
	/// Set when the data arrives, so Init runs only once and Update returns at once afterwards.
	/// </summary>
	private bool m_bInitialized;

	private Rect m_singleRect;
	private Rect m_multiRect;
	private Rect m_dayRect;
	private Rect m_weekRect;
	private Rect m_allRect;

	static public string FailedMessage = "";
	static public string EncryptedMessage = "";

	static public bool FromMultiplayer;

	public override void Awake(){
		
		m_strLabel = "Score";
		base.Awake ();
	}
	
	// Use this for initialization
	public void Start () {
		Leaderboard.SetActive(false);
		SpinningLoad.SetActive(true);
		SpinningLoad.GetComponent<SpinningLoad>().Init("", 0);

		// The three period tabs are each 32% wide, starting at x 1%, 34% and 67%, which leaves 1%
		// gaps; at 1000 px width they span 10–330, 340–660 and 670–990.
		m_dayRect =
			new Rect(Screen.width * .01f, Screen.height * 0.1f,          Screen.width *.32f, Screen.height * 0.07f);
		m_weekRect =
			new Rect(Screen.width * .34f, Screen.height * 0.1f, Screen.width *.32f, Screen.height * 0.07f);
		m_allRect = 	
			new Rect(Screen.width * .67f, Screen.height * 0.1f, Screen.width *.32f, Screen.height * 0.07f);
		// The mode row sits below the period row, at 17% of the height plus a gap of 1% of the
		// width; single is 48% wide from x 1%, multi is 49% wide from x 50%.
		m_singleRect = 
			new Rect(Screen.width * .01f, Screen.height * 0.17f+(Screen.width * .01f), Screen.width *.48f, Screen.height * 0.07f);
		m_multiRect = 	
			new Rect(Screen.width * .5f, Screen.height * 0.17f+(Screen.width * .01f), Screen.width *.49f, Screen.height * 0.07f);
		
		// Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
		// Length-1.
		m_nColorIndex = Random.Range(0, ThemeManager.GetInstance().Colors.Length);
		
		Camera.main.backgroundColor = ConstantManager.BK_COLORS[m_nColorIndex];
		
		// The period is sent as the enum name through string concatenation, for example "Week".
		MultiplayerManager.GetInstance().TriggerGetScore(MultiplayerMode, ""+CurrentPeriod);
	}
	
	
	// Update is called once per frame
	public void Update () {

		if(m_bInitialized){
			return;
		}

		bool dataReady = false;
		// Any exception from IsDataReady is swallowed and treated as not ready, so polling simply
		// continues next frame.
		try{
			dataReady = MultiplayerManager.GetInstance().IsDataReady();
		}catch{
		}

		if(!m_bInitialized && dataReady){
			m_bInitialized = true;
			Init();
		}
	}

	private void Init(){
		MultiplayerManager.LeaderboardData[] datas = MultiplayerManager.GetInstance().GetScore().ToArray();
		RowElement self = null;
		// Row i is placed at y 0.67 - 0.07*i, so row 0 sits at 0.67 and row 7 at 0.18.
		for(int i = 0; i < Mathf.Min(m_nTotalRows, datas.Length); i++){
			GameObject go = (GameObject) Instantiate(RowTemplate, new Vector3(0.5f, 0.67f-i*0.07f, 0), Quaternion.identity);
			RowElement element = go.GetComponent<RowElement>();
			// A null entry still gets its instantiated row, but the row is never initialised.
			if(datas[i] == null){
				continue;
			}
			if(datas[i].OwnPlayer){
				self = element;
				// The player's own entry is renamed to the stored online name in multiplayer, or
				// to the localised "you" text otherwise.
				datas[i].Name = MultiplayerMode? PlayerPrefs.GetString("ONLINE_NAME"):LocalizationExtension.L("TXT_LD_YOU");
			}
			element.Init(datas[i]);
			
			// A negative index or score marks a placeholder entry; the row is initialised first
			// and then told to Skip.
			if(datas[i].Index < 0 || datas[i].Score < 0){
				element.Skip();
			}
		}
		Leaderboard.SetActive(true);
		SpinningLoad.SetActive(false);

		// Called after the leaderboard is activated, so the newly created row texts are resized
		// too.
		TextManager.ResizeTexts();

		if(self!=null){
			self.Highlight();
		}

		// The headers use theme colour 1, the same colour as the selected toggle.
		NameText.color = ScoreText.color = ThemeManager.GetInstance().Colors[1];
		ScoreText.text = LocalizationExtension.L(MultiplayerMode?"TXT_WINS":"TXT_HIGHSCORE");
	}

	public void OnGUI(){
		GUI.skin = GuiSkin;
		ShowDayWeekButtons();
		ShowSingleMultiButtons();
	}

	/// <summary>
	/// The selected tab is drawn fully opaque on theme colour 1, and the others at half alpha on
	/// colour 2. Clicking any tab, including the one already selected, reloads the screen.
	/// </summary>
	private void ShowDayWeekButtons() {
		Color defaultColor = Color.white;
		
		GUI.color = new Color(defaultColor.r, defaultColor.g,defaultColor.b, CurrentPeriod == LeaderboardPeriod.Day ? 1 : 0.5f);
		GUI.backgroundColor = CurrentPeriod == LeaderboardPeriod.Day? ThemeManager.GetInstance().Colors[1]:ThemeManager.GetInstance().Colors[2];
		if(GUI.Button(m_dayRect, LocalizationExtension.L("TXT_TODAY"), GUI.skin.GetStyle ("LeaderboardStyle"))){
			CurrentPeriod = LeaderboardPeriod.Day;
			ScreenManager.GetInstance().Go("LeaderboardScreen");
		}

		GUI.color = new Color(defaultColor.r, defaultColor.g,defaultColor.b, CurrentPeriod == LeaderboardPeriod.Week ? 1 : 0.5f);
		GUI.backgroundColor = CurrentPeriod == LeaderboardPeriod.Week? ThemeManager.GetInstance().Colors[1]:ThemeManager.GetInstance().Colors[2];
		if(GUI.Button(m_weekRect, LocalizationExtension.L("TXT_WEEK"), GUI.skin.GetStyle ("LeaderboardStyle"))){
			CurrentPeriod = LeaderboardPeriod.Week;
			ScreenManager.GetInstance().Go("LeaderboardScreen");
		}

		GUI.color = new Color(defaultColor.r, defaultColor.g,defaultColor.b, CurrentPeriod == LeaderboardPeriod.AllTime ? 1 : 0.5f);
		GUI.backgroundColor = CurrentPeriod == LeaderboardPeriod.AllTime? ThemeManager.GetInstance().Colors[1]:ThemeManager.GetInstance().Colors[2];
		if(GUI.Button(m_allRect, LocalizationExtension.L("TXT_ALLTIME"), GUI.skin.GetStyle ("LeaderboardStyle"))){
			CurrentPeriod = LeaderboardPeriod.AllTime;
			ScreenManager.GetInstance().Go("LeaderboardScreen");
		}

	}
	/// <summary>
	/// Follows the same highlight and reload scheme as the period tabs, but the buttons show
	/// textures instead of text.
	/// </summary>
	private void ShowSingleMultiButtons() {
		Color defaultColor = Color.white;
		
		GUI.color = new Color(defaultColor.r, defaultColor.g,defaultColor.b, MultiplayerMode ? 0.5f : 1f);
		GUI.backgroundColor = !MultiplayerMode? ThemeManager.GetInstance().Colors[1]:ThemeManager.GetInstance().Colors[2];
		if(GUI.Button(m_singleRect, SingleTexture, GUI.skin.GetStyle ("LeaderboardStyle"))){
			MultiplayerMode = false;
			ScreenManager.GetInstance().Go("LeaderboardScreen");
		}
		
		GUI.color = new Color(defaultColor.r, defaultColor.g,defaultColor.b, MultiplayerMode ? 1 : .5f);
		GUI.backgroundColor = MultiplayerMode? ThemeManager.GetInstance().Colors[1]:ThemeManager.GetInstance().Colors[2];
		if(GUI.Button(m_multiRect, MultiTexture, GUI.skin.GetStyle ("LeaderboardStyle"))){
			MultiplayerMode = true;
			ScreenManager.GetInstance().Go("LeaderboardScreen");
		}
	}
}
