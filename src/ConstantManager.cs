/*
 * Holds the game's settings as members of one class: feature and debug switches, server and store
 * locations, gameplay tuning numbers, tutorial text keys and fallback colors. Values marked const
 * are fixed when the code is built and copied into every place that reads them. Public static
 * fields start at the values shown, but any code can reassign them while the game runs, and every
 * reader then sees the new value. Static fields are initialized in the order they are declared, so
 * an initializer can use a field declared above it. The three color properties at the end return
 * the theme manager's arrays once it reports it is initiated, and REPLACEMENT_COLORS until then.
 */
using UnityEngine;

/// <summary>
/// Every member is const or static and none needs an instance, so values are reached through the
/// type name.
/// </summary>
public class ConstantManager : MonoBehaviour {
	// General Configuration
	public const bool DebugMode = false;
	/// <summary>
	/// These switches are const, so a change takes effect only after rebuilding all code that reads
	/// them.
	/// </summary>
	public const bool SamsungStore = false;
	public const bool ShowInvite = true;
	public const bool ShowStore = true;
	public const bool ShowRate = true;
	public const bool ShowOnline = true;
    public const bool ShowInterstitials = false;
    public const bool Soak = false;
	public const bool StartFresh = false; // DebugMode must be on
	public const bool DebugTexts = false; // This is for hard / final debugging
	public const bool DebugNameChange = false; // Enables enter name if we already have one (for video)
	public const bool DebugStore = false; // Makes the Store free
	public const bool DebugNoPurchases = false; // Star button is not shown, coins temporally disabled
	public const bool DebugNoCoins = false; // Star button is not shown, coins definitely disabled
	public const bool DebugAllCoins = false; // You start with all the coins
	public const bool DebugNoPowerupDisplay = false; // Hides Powerups
	public const bool DebugNoToolDisplay = false; // Hides Tools
	public const bool DebugNoPurchaseDisplay = false; // Hides Purchases
	public const bool DebugNoScoreDisplay = false; // Hides Powerup Scores
	public const bool DebugSkipIntroIfNotReady = false;
	public const bool DebugNoTutorial = false; // Hides Tutorial
	public const bool DebugTutorialSuperFast = false; // Super fast tutorial
	public const bool DebugNotifications = false; // Enables Notifications for debugging
	public const bool DebugPopups = false; // There's always a popup on the game
	public const bool DebugOldIphone = false; // This makes the title not to fade and nuke the buffer
	
	// Connectivity Files
	public const string TAUNT_PATH = "taunts";
	public const string THEME_PATH = "themes";
	public const string LOCALIZATION_PATH = "locale";
	public const string OPPONENTS_PATH = "opponents";
	public const string CHALLENGE_PATH = "challenges";
	public const string SOAK_PATH = "soak_menu";
	
	/// <summary>
	/// Each location is a complete literal string and none is built from DATABASE_PATH or
	/// CONFIG_PATH, so moving to another host means editing every entry.
	/// </summary>
	public const string SERVER_PATH = "http://www.game.example";
	public const string APPLE_APP_PATH = "itms-apps://itunes.apple.com/app/id000000000";
	public const string GOOGLE_APP_PATH = "market://details?id=com.example.swipeycircle";
	public const string SAMSUNG_APP_PATH = "http://apps.samsung.com/venus/topApps/topAppsDetail.as?productId=000000000000";
	public const string ANDROID_APP_PATH = "market://details?id=com.example.swipeycircle";
	public const string WINDOWS_APP_PATH = "http://www.windowsphone.com/en-us/store/app/swipey-circle/00000000-0000-0000-0000-000000000000";
	
	public const string DATABASE_PATH = "https://api.game.example/";
	public const string CONFIG_PATH = "https://api.game.example/config/swipey/";
	public const string FACEBOOK_PATH = "https://api.game.example/config/swipey/facebook/";
	public const string STORAGE_PATH = "https://api.game.example/storage/swipey/";
	
	public const string LEADERBOARD_PUBLISH_PATH = "https://api.game.example/config/swipey/publishscore20.php";
	public const string LEADERBOARD_REQUEST_PATH = "https://api.game.example/config/swipey/getscore20.php";
	public const string USER_PUBLISH_PATH = "https://api.game.example/config/swipey/publishuser.php";
	public const string COINS_PUBLISH_PATH = "https://api.game.example/config/swipey/publishcoins.php";
	public const string COINS_REQUEST_PATH = "https://api.game.example/config/swipey/getcoins.php";
	public const string SHARE_GENERATOR_PATH = "https://api.game.example/config/swipey/generator/swipeycircle.php";
	
	/// <summary>
	/// Holds the same string as FACEBOOK_PATH, but as a separate constant, so editing one leaves
	/// the other unchanged.
	/// </summary>
	public const string FACEBOOK_PAY_PATH = "https://api.game.example/config/swipey/facebook/";
	public const string FACEBOOK_SEND_PATH = "https://api.game.example/config/swipey/facebook/sendcoins.php";
	public const string FACEBOOK_THEMES_PATH = "https://api.game.example/config/swipey/facebook/publishthemes.php";
	public const string FACEBOOK_GETTHEMES_PATH = "https://api.game.example/config/swipey/facebook/getthemes.php";
	
	public const string FACEBOOK_CHALLENGES_PATH = "https://api.game.example/config/swipey/facebook/publishchallenges.php";
	public const string FACEBOOK_GETCHALLENGES_PATH = "https://api.game.example/config/swipey/facebook/getchallenges.php";
	/// <summary>
	/// Holds the same string as STORAGE_PATH and must be edited separately from it.
	/// </summary>
	public const string FACEBOOK_SCREENSHOT_PATH = "https://api.game.example/storage/swipey/";
	public const string FACEBOOK_POST_SCREENSHOT_PATH = "https://api.game.example/storage/swipey/postscreenshot.php";
	
	public const string FACEBOOK_ACHIEVEMENTS_PUBLISH_PATH = "https://api.game.example/config/swipey/publishachievement.php";
	public const string FACEBOOK_ACHIEVEMENTS_REQUEST_PATH = "https://api.game.example/config/swipey/getfbachievements.php";
	public const string ACHIEVEMENTS_REQUEST_PATH = "https://api.game.example/config/swipey/getachievements.php";
	public const string ACHIEVEMENTS_IMAGE_PATH = "https://api.game.example/config/swipey/achievements/";
	
	public const string THEME_REQUEST_PATH = "https://api.game.example/config/swipey/themes.xml";
	public const string THEME_TEXTURE_PATH = "https://api.game.example/config/swipey/themes";
	
	// LEADERBOARDS
	public const string LEADERBOARD_MULTIPLAYER_ID = "YOUR_MULTIPLAYER_LEADERBOARD_ID";
	public const string LEADERBOARD_SINGLEPLAYER_ID = "YOUR_SINGLEPLAYER_LEADERBOARD_ID";
	
	// Visual Mode
	public const bool WhiteMode = true;
	public const bool ShowTrail = true; // Change this on iPhone 4, doesn't work in Win
	
	/* TYPES */
	public enum GUIDepth { MENU = 0, SPRITE = -100, POPUP = -1000, POPUP_TIMER = POPUP - 1 };
	
	// Texts
	public const string INTRO_TEXT_ID = "TXT_INTRO_";
	public const int INTRO_TEXT_NO = 20;
	public const string MP_INTRO_TEXT_ID = "TXT_MP_INTRO_";
	public const int MP_INTRO_TEXT_NO = 4;
    public static bool LocShowTags = false;
	
	// Customization
	public const int GAME_CIRCLES_WITH_ARROWS = 12;
	/// <summary>
	/// Unlike the const GAME_CIRCLES_WITH_ARROWS, these amounts can be overwritten at runtime, and
	/// every reader sees the new value.
	/// </summary>
	public static int COINS_SAVEME = 750;
	public static int TUTORIAL_COIN_REWARD = 1000;
	public static int VIDEO_AD_REWARD = 300;
	public static int ALLTEXTS_PRICE = 10000;
	public static int FB_COIN_GIFT = 500;
	public static int CHALLENGE_COMPLETED_DIVIDER = 5; // Points / XXX
	
	/// COMMON CONSTANTS
	// Main Game
	public const float MAIN_MIN_Y = -6.5f;
	public const float MAIN_MAX_Y = 6.5f;
	public const float MAIN_CENTER_MAX_X = 1.5f;
	public const float MAIN_CENTER_MIN_X = -3.0f;
	public const float MAIN_MP_CENTER_MAX_X = 3.0f;
	public const float MAIN_DISTANCE_EPS = 0.0001f;
	/// <summary>
	/// EPS is 25 and MAIN_DISTANCE_EPS is 0.0001. These magnitudes are far apart, so the two cannot
	/// stand in for each other.
	/// </summary>
	public static float EPS = 25f;
	public const float MAIN_SCORE_OFFSET = 0.25f; // With swipe arrows
	public const float MAIN_SCORE_ALT_OFFSET = 0.3f; // Without swipe arrows
	public const float MAIN_SCORE_100_OFFSET = 0.1f;
	public const float MAIN_CIRCLE_Y_POS = -2.2f;
	public const float MAIN_CIRCLE_Z_POS = 0.1f;
	public const float MAIN_CIRCLE_RADIUS = 2.65f;
	public const float MAIN_SCORE_Y_POS = 0.82f;
	public const float MAIN_CHANGE_Y_POS = 1.3f;
	public const int MAIN_INITIAL_CIRCLES = 1;
	public const int MAIN_INITIAL_SCORE = 1;
	public const float MAIN_SCORE_SIZE = 130.0f;
	
	public static int INTERSTITIAL_PLAYS = 1;
	public static int END_POPUP_FREQUENCY = 1;
    public static int AD_TYPE = 0; // 0->Both, 1->Interstitials, 2->Banners
	
	// Intro
	public static int INTRO_TEXT_DELAY = 90;
	
	// Run mode
	public static int SCORE_MULTIPLIER = 1;
	
	// Game Tweaking
	public static int GAME_POWERUP_FREQUENCY = 2;
	/// <summary>
	/// Computed once during static initialization. GAME_POWERUP_FREQUENCY is declared above and
	/// already holds 2, giving 0.065 * 2 = 0.13. Later changes to GAME_POWERUP_FREQUENCY do not
	/// update this value.
	/// </summary>
	public static float GAME_SPEED_INC = 0.065f*GAME_POWERUP_FREQUENCY;
	public static float GAME_INITIAL_SPEED = 1.0f;
	/// <summary>
	/// If speed starts at GAME_INITIAL_SPEED and rises by GAME_SPEED_INC per step, reaching this
	/// cap takes (2.8 - 1.0) / 0.13 ≈ 13.8, so 14 steps.
	/// </summary>
	public static float GAME_MAX_SPEED = 2.8f;
	/// <summary>
	/// Index 0 and index 1 match the entries labeled B and G in REPLACEMENT_COLORS.
	/// </summary>
	public static int STARTING_COLOR_1 = 0; // Blue
	public static int STARTING_COLOR_2 = 1; // Green
	public static int GAME_STARTING_LIVES = 3;
	public static int GAME_MAX_LIVES = 2;
	public static int INCREASE_SCORE_DELAY = 10;
	
	// Power Ups
	public static int GAME_SLOWDOWN_DELAY = 100; //BLUE
	public static int GAME_BLIND_DELAY = 200; //GREEN
    public static int GAME_MAGNET_DELAY = 500; //ORANGE
	public static int GAME_WILDCARD_DELAY = 100; //PURPLE
	
	public static float GAME_SLOWDOWN_MULT = 0.3f;
	public static float GAME_FASTFORWARD_MULT = 1.8f; // ANTIBLIND
	/// <summary>
	/// For stepping at these rates: crossing from -2.0 to 2.0 at 0.07 takes about 57 steps, and
	/// alpha going from 0.5 to 1.0 at 0.02 takes 25 steps.
	/// </summary>
	public const float FINGER_X_SPEED = 0.07f;
	public const float FINGER_MAX_X = 2.0f;
	public const float FINGER_MIN_X = -2.0f;
	public const float FINGER_ALPHA_INC = 0.02f;
	public const float FINGER_MAX_ALPHA = 1.0f;
	public const float FINGER_MIN_ALPHA = 0.5f;
	public static float MAIN_ANIM_SPEED = 30.0f;
	
	// Multiplayer
	public static int MP_SCORE_DECREASE = 5;
	public static float MP_APPLE_AVATAR_SCALE = 0.3f;
	public static int MP_MAX_PING = 180;
	public static int MP_TARGET = 35;
	public static int MP_WAIT_TIME = 100;
	public static int MP_NAMELENGTH = 16;
	public static float MP_CIRCLE_RANGE = 3.0f;
	
	public static float SCREEN_BOTTOM_MARGIN = 0.14f;
	public const int CIRCLE_WILDCARD_TIMER = 100;
	public static int POPUP_EXPIRATION_DELAY = 150; 
	public static int MAIN_MAX_COLORS = 3;
	/// <summary>
	/// For stepping at these rates: 0.5 to 0.56 at 0.003 is 20 steps, and the arrow range 1.9 to
	/// 2.2 at 0.05 is 6 steps.
	/// </summary>
	public const float CIRCLE_MAX_SCALE = 0.56f;
	public const float CIRCLE_MIN_SCALE = 0.5f;
	public const float CIRCLE_TINY_SCALE = 0.02f;
	public const float CIRCLE_SCALE_INC = 0.003f;
	public const float CIRCLE_ARROW_MAX_SCALE = 2.2f;
	public const float CIRCLE_ARROW_MIN_SCALE = 1.9f;
	public const float CIRCLE_ARROW_SCALE_INC = 0.05f;
	/// <summary>
	/// A static Vector3 that any code can reassign. Reading it gives a copy of the struct, so
	/// changing the copy leaves the stored offset unchanged.
	/// </summary>
	public static Vector3 MAIN_LIFE_OFFSET = new Vector3(0, -0.5f, 1.0f);
	public const float MAIN_LIFE_SCALE_OFFSET = 0.1f;
	
	// Shop
	public static int[] POWERUP_PRICES = new int[] { 40, 30, 20, 10, 10 };
	public static int[] POWERUP_TIMERS = new int[] { 300, 300, 300, 100, 100 };
	
	public const float STORE_SPACING = 0.23f;
	
	// Tutorial
	public static int TUTORIAL_INITIAL_CIRCLES = 1;
	public static int TUTORIAL_SWIPE_DELAY = 1;
	public static int TUTORIAL_FREEZE_TIMER = 140;
	public static bool SHORT_TUTORIAL = true;
    public static int TUTORIAL_SWIPE_INTERVAL = 60;
	
	/// <summary>
	/// Four entries: three text keys followed by string.Empty.
	/// </summary>
	public static string[] TUTORIAL_INTRO = new string[] {
		"TXT_INTROTUTORIAL_1", 
		"TXT_INTROTUTORIAL_2", 
		"TXT_INTROTUTORIAL_3", 
		string.Empty
	};
	
	public static bool TUTORIAL_NAME_SET = false;

	/// <summary>
	/// Fifteen entries, indexed 0 to 14. Most are null, which means no tutorial text for that
	/// index, so callers must check for null before reading. For example, index 4 gives the keys
	/// TXT_POWERUPS_1 and TXT_POWERUPS_2, and index 7 gives null.
	/// </summary>
	public static string[][] TUTORIAL_POWERUPS = new string[][] {
		null, // VOID
		null, null, null, // 1, 2, 3
		new string[] {
			"TXT_POWERUPS_1", 
			"TXT_POWERUPS_2"
		}, // 4
		new string[] {
			"TXT_POWERUPS_3",
			"TXT_POWERUPS_4"
		}, // 5
		new string[] {
			"TXT_POWERUPS_5", 
			"TXT_POWERUPS_6"
		}, // 6 AntiBlind
		null,
		null,
		new string[] {
			"TXT_POWERUPS_7", 
			"TXT_POWERUPS_8"
		}, // x2
		null,
		new string[] {
			"TXT_POWERUPS_9", 
			"TXT_POWERUPS_10"
		},
		null,
		new string[] {
			"TXT_POWERUPS_11", 
			"TXT_POWERUPS_12"
		}, // WildCard
		null
	};

	/// <summary>
	/// Eleven entries, each a non-null array. Entries 3 to 6 hold two keys and the rest hold one.
	/// Entry 0 holds only string.Empty.
	/// </summary>
	public static string[][] TUTORIAL_CORRECT_SWIPES = new string[][] {
		new string[] {string.Empty},
		new string[] {"TXT_CORRECT_SWIPES_1"},
		new string[] {"TXT_CORRECT_SWIPES_2"},
		new string[] {"TXT_CORRECT_SWIPES_3", "TXT_CORRECT_SWIPES_4"},
		new string[] {"TXT_CORRECT_SWIPES_5", "TXT_CORRECT_SWIPES_6"},
		new string[] {"TXT_CORRECT_SWIPES_7", "TXT_CORRECT_SWIPES_8"},
		new string[] {"TXT_CORRECT_SWIPES_9", "TXT_CORRECT_SWIPES_10"},
		new string[] {"TXT_CORRECT_SWIPES_12"},
		new string[] {"TXT_CORRECT_SWIPES_13"},
		new string[] {"TXT_CORRECT_SWIPES_14"},
		new string[] {"TXT_CORRECT_SWIPES_15"}
	};
	
	/// <summary>
	/// Fourteen keys, numbered 1 to 14 in order.
	/// </summary>
	public static string[] TUTORIAL_WRONG_SWIPES = new string[] {
		"TXT_WRONG_SWIPES_1",
		"TXT_WRONG_SWIPES_2",
		"TXT_WRONG_SWIPES_3",
		"TXT_WRONG_SWIPES_4",
		"TXT_WRONG_SWIPES_5",
		"TXT_WRONG_SWIPES_6",
		"TXT_WRONG_SWIPES_7",
		"TXT_WRONG_SWIPES_8",
		"TXT_WRONG_SWIPES_9",
		"TXT_WRONG_SWIPES_10",
		"TXT_WRONG_SWIPES_11",
		"TXT_WRONG_SWIPES_12",
		"TXT_WRONG_SWIPES_13",
		"TXT_WRONG_SWIPES_14"
	};
	
	public static float ALLTEXTS_ROTATION_SPEED = 0.7f;
	public static float WILDCARD_ROTATION_SPEED = 5.0f;
	
	// SWIPE DOWN, SWIPE UP
	// LEFT UP, LEFT DOWN, RIGHT DOWN,
	// MULTITOUCH x3, SLOWDOWN, BLIND, WILDCARD
	public static Color[] REPLACEMENT_COLORS = {
		Util.FromHex("1C7AD4"), // B
		Util.FromHex("15743C"), // G
		Util.FromHex("FB930C"), // OG
		Util.FromHex("D33D58"), // R
		Util.FromHex("B13A22"), // RG
		Util.FromHex("989C2E"), // YG
		Util.FromHex("4E0E31"), // PG
		Util.FromHex("13818E")  // ATG
	};
	
	/// <summary>
	/// Eight entries with the same labels in the same order as REPLACEMENT_COLORS, so index i names
	/// the same slot in both. Like the array above, these are built by Util.FromHex once, during
	/// static initialization.
	/// </summary>
	public static Color[] MC_COLORS = {
		Util.FromHex("000000"), // B
		Util.FromHex("999999"), // G
		Util.FromHex("333333"), // OG
		Util.FromHex("666666"), // R
		Util.FromHex("555555"), // RG
		Util.FromHex("444444"), // YG
		Util.FromHex("888888"), // PG
		Util.FromHex("222222")  // ATG
	};
	
	/// <summary>
	/// Asks ThemeManager.GetInstance() for its instance up to three times per read. If there is no
	/// instance, or it has not finished initiating, the property returns the REPLACEMENT_COLORS
	/// array itself rather than a copy, so writing into the result changes that shared array.
	/// </summary>
	public static Color[] COLORS {
		get { return (ThemeManager.GetInstance() != null && ThemeManager.GetInstance().IsInitiated()) ?
				ThemeManager.GetInstance().Colors : REPLACEMENT_COLORS; }
	}
	
	/// <summary>
	/// Falls back to the same REPLACEMENT_COLORS array as COLORS, so before themes load, text and
	/// circle colors are identical.
	/// </summary>
	public static Color[] TEXT_COLORS {
		get { return (ThemeManager.GetInstance() != null && ThemeManager.GetInstance().IsInitiated()) ?
				ThemeManager.GetInstance().TextColors : REPLACEMENT_COLORS; }
	}
	
	/// <summary>
	/// Also falls back to REPLACEMENT_COLORS, so before themes load, background, text and circle
	/// colors all come from one array.
	/// </summary>
	public static Color[] BK_COLORS {
		get { return (ThemeManager.GetInstance() != null && ThemeManager.GetInstance().IsInitiated()) ?
				ThemeManager.GetInstance().BackgroundColors : REPLACEMENT_COLORS; }
	}
}
