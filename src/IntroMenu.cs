/*
 * Runs the startup sequence: stores a persistent id and starts several asynchronous
 * initializations. Once every one has reported back, it applies the loaded config to
 * ConstantManager, waits for any Google login to finish and opens the main or tutorial screen.
 * OnActionComplete is the shared callback, and reaching zero on m_nActionCounter triggers the
 * hand-off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroMenu : BaseScreen {
    public SpinningLoad Spinner;
    private int m_nActionCounter = 1;
	
	public override void Awake () {
        m_strName = "Intro";
		base.Awake ();
	}
	
	public void Start () {
        // The generated id is only a default; an id already stored wins. Writing it back keeps a
        // newly generated one for later runs.
        string unique_id = PlayerPrefs.GetString("UNIQUE_ID", Util.GenerateUniqueId());
        PlayerPrefs.SetString("UNIQUE_ID", unique_id);
        UserManager.ColorblindMode = PlayerPrefs.GetInt("COLORBLIND", 0) == 1;
        
        UserManager.PublishUser(this, PlayerPrefs.GetString("ONLINE_NAME", "SwipeyPlayer"), string.Empty);
        Spinner.Init("TXT_INTRO_", ConstantManager.INTRO_TEXT_NO);

        AdBuddizBinding.SetAndroidPublisherKey ("YOUR_ADBUDDIZ_PUBLISHER_KEY");
        AdBuddizBinding.CacheAds ();

        if (Util.HasConnection())
        {        
            // The counter starts at 1 and is released only after every action has started, so a
            // callback that fires at once cannot bring the count to zero early. Every action must
            // call OnActionComplete exactly once.
            m_nActionCounter++;
            FacebookManager.GetInstance().Init(new Util.GenericCallback(OnActionComplete));
        }

        m_nActionCounter++;
        Wyvern.GetInstance().ServerRequest = GenerateRequest(Wyvern.GetInstance().ServerPath);
        Wyvern.GetInstance().Init(new Util.GenericCallback(OnActionComplete));

        m_nActionCounter++;
        ThemeManager.GetInstance().Init(new Util.GenericCallback(OnActionComplete));

        m_nActionCounter++;
        UserManager.RetrieveCoins(this, OnActionComplete);
        // With a connection the counter reaches 5 and falls to 0 after four callbacks plus this
        // call. Without one it reaches 4 and needs three callbacks plus this call.
        OnActionComplete();

        if (PlayerPrefs.GetInt("PREMIUM", 0) == 1)
        {
            // The coins are added only when the popup runs the delegate, which also clears the
            // flag so later starts do not show it again.
            PopupManager.Show("TXT_TITLE_PREMIUM", "TXT_PREMIUM_REWARD", "OK", delegate() {
                PlayerPrefs.SetInt("PREMIUM", 0);
                UserManager.AddCoins(120000);})
                ;
        }
    }

    public void Update()
    {    
        if (Spinner.TriggeredUpdate()) {
        }
    }

    public void OnActionComplete()
    {
        m_nActionCounter--;

        if (m_nActionCounter == 0)
        {
            // The config values must already be in Wyvern before they are copied onto
            // ConstantManager's static fields, which is why this waits for the count to reach
            // zero.
            SetMainVariables();
            UserManager.GameState = MainLogic.GameState.Menu;

            StartCoroutine(WaitForLogin());
        }
    }

    private IEnumerator WaitForLogin() {
        // Checks once per frame until the login ends, so the screen change never happens
        // mid-login.
        while (GoogleManager.GetInstance().LoggingIn()) {
            yield return null;
        }

        ScreenManager.GetInstance().Go(PlayerPrefs.GetInt("PLAYED_TUTORIAL", 0) == 1 ? "MainScreen" : "TutorialScreen");
    }

    private void SetMainVariables()
    {
        Wyvern.GetInstance().SetStatics(typeof(ConstantManager));
    }

    private string GenerateRequest(string path)
    {
        // Builds the server URL from the given path, with play stats, screen size and device info
        // as query parameters, e.g. "&size=1280x720". Only the device and platform strings are
        // URL-escaped.
        string sendValues = string.Empty + path;

        sendValues += "?play_count=" + MainLogic.PlayCount;
        sendValues += "&total_score=" + PlayerPrefs.GetInt("TOTAL_SCORE", 0);
        sendValues += "&max_score=" + PlayerPrefs.GetInt("MAX_SCORE", 0);

        sendValues += "&size=" + Screen.width + "x" + Screen.height;

        sendValues += "&device_name=" + WWW.EscapeURL(SystemInfo.deviceName);
        sendValues += "&device_model=" + WWW.EscapeURL(SystemInfo.deviceModel);
        sendValues += "&device_os=" + WWW.EscapeURL(SystemInfo.operatingSystem);
        sendValues += "&platform=" + WWW.EscapeURL(string.Empty + Application.platform);

        return sendValues;
    }
}
