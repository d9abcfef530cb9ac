/*
 * Builds one GamePowerup per PowerupType at startup and stores it at the array slot equal to that
 * enum value. Each powerup gets a spawned object and a hidden text label, and both persist across
 * scene loads. A single persistent instance is reached through GetInstance. Every frame Update
 * forwards to every powerup unless a popup is open, NewGame resets them and a level load stops
 * them. GetRandomPowerup decides whether and which powerup appears for a score, and InitPowerup
 * activates one, speeding up those already visible and notifying the multiplayer manager in
 * multiplayer games.
 */
using System.Linq;
using UnityEngine;

public class PowerupManager : MonoBehaviour
{
    public GameObject PowerupTemplate;
    public SpriteRenderer ToolSprite;
    public TextMesh PowerupText;

    public Sprite ToolBackground;
    public Sprite ToolBackgroundWeb;

    public Sprite SpeedTexture;
    public Sprite MoreTexture;         // The texture for the more colors powerup
    public Sprite FlipTexture;
    public Sprite SlowTexture;         // The texture for the slow down powerup
    public Sprite SlowTextureSmall;
    public Sprite SlowTextureButton;
    public Sprite SlowTextureButtonWeb;
    public Sprite FastTexture;         // The texture for the fast forward powerup
    public Sprite FastTextureSmall;
    public Sprite FastTextureButton;
    public Sprite FastTextureButtonWeb;
    public Sprite MagnetTexture;       // The texture for the magnet powerup
    public Sprite MagnetTextureSmall;
    public Sprite MagnetTextureButton;
    public Sprite MagnetTextureButtonWeb;
    public Sprite RandomTexture;       // The texture for the random color powerup
    public Sprite MonochromeTexture;   // The texture for the monochrome powerup
    public Sprite MonochromeTextureSmall;

    public Sprite WildcardTexture;     // The texture for the wildcard powerup
    public Sprite WildcardTextureSmall;
    public Sprite WildcardTextureButton;
    public Sprite WildcardTextureButtonWeb;

    public Sprite RewindTexture;       // The texture for the rewind powerup
    public Sprite LifeTexture;         // The texture for the extra life powerup
    public Sprite LifeTextureButton;
    public Sprite LifeTextureButtonWeb;
    public Sprite Level2Texture; // The texture for the level up powerup
    public Sprite LoseLifeTexture; // The texture for the lose life powerup
    public Sprite MultiplayerLoseLifeTexture; // The texture for the multiplayer lose life powerup

    /// <summary>
    /// When true, GetRandomPowerup skips both the frequency roll and the IsAvailable score check,
    /// so any non-excluded powerup can come back on every call.
    /// </summary>
    public static bool ForcePowerups = false;

    private static PowerupManager instance;
    /// <summary>
    /// Indexed by (int)PowerupType. Slots with no powerup, such as None at index 0, stay null,
    /// which is why every loop here checks for null.
    /// </summary>
    private GamePowerup[] m_arrPowerups;
    /// <summary>
    /// Cached count for GetBuyablePowerups; null means it has not been counted yet.
    /// </summary>
    private int? m_nBuyablePowerups = null;


    public static PowerupManager GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// The first instance becomes the persistent singleton. Any later one removes itself and
    /// returns before building anything, so the powerup objects are created only once.
    /// </summary>
    private void Start()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            DestroyImmediate(this);
            return;
        }

        // Sized by MaxPowerups so every enum value from None to MultiplayerLoseLife is a valid
        // index; every type except None gets a powerup below.
        m_arrPowerups = new GamePowerup[(int)PowerupType.MaxPowerups];
       m_arrPowerups[(int)PowerupType.Speed] = new GamePowerup(this, PowerupType.Speed, SpeedTexture, "TXT_GAME_SPEED", -1, 5, 100, 0);
        m_arrPowerups[(int)PowerupType.MoreColors] = new GamePowerup(this, PowerupType.MoreColors, MoreTexture, "TXT_GAME_MORE", -1, 6, 100, 0);
        m_arrPowerups[(int)PowerupType.Flip] = new GamePowerup(this, PowerupType.Flip, FlipTexture, "TXT_GAME_FLIP", -1, 10, 70, 0);
        // These five are held in locals so button icons and buy settings can be attached before
        // they are stored in the array further down.
        GamePowerup slowPowerup = new GamePowerup(this, PowerupType.Slow, SlowTexture, "TXT_GAME_SLOW", 0, 11, 500, 480);
        GamePowerup fastPowerup = new GamePowerup(this, PowerupType.Fast, FastTexture, "TXT_GAME_FAST", 1, 20, 500, 480);
        GamePowerup magnetPowerup = new GamePowerup(this, PowerupType.Magnet, MagnetTexture, "TXT_GAME_MAGNET", 2, 21, 500, 480);
        m_arrPowerups[(int)PowerupType.RandomColor] = new GamePowerup(this, PowerupType.RandomColor, RandomTexture, "TXT_GAME_CHANGE", -1, 30, 70, 0);
        m_arrPowerups[(int)PowerupType.Monochrome] = new GamePowerup(this, PowerupType.Monochrome, MonochromeTexture, "TXT_GAME_BLIND", 3, 51, 800, 700);
        GamePowerup wildcardPowerup = new GamePowerup(this, PowerupType.Wildcard, WildcardTexture, "TXT_GAME_VOID", 4, 40, 300, 200);
        m_arrPowerups[(int)PowerupType.Rewind] = new GamePowerup(this, PowerupType.Rewind, RewindTexture, "TXT_GAME_REWIND", -1, 41, 70, 0);
        GamePowerup lifePowerup = new GamePowerup(this, PowerupType.Life, LifeTexture, "TXT_GAME_LIFE", -1, 50, 70, 0);
        m_arrPowerups[(int)PowerupType.Level2] = new GamePowerup(this, PowerupType.Level2, Level2Texture, "TXT_GAME_LEVEL2", -1, 100, 600, 0);
        m_arrPowerups[(int)PowerupType.LoseLife] = new GamePowerup(this, PowerupType.LoseLife, LoseLifeTexture, "TXT_GAME_LOSELIFE", -1, -1, 200, 0);
        m_arrPowerups[(int)PowerupType.MultiplayerLoseLife] = new GamePowerup(this, PowerupType.MultiplayerLoseLife, MultiplayerLoseLifeTexture, "-5", -1, -1, 200, 0);
        
        slowPowerup.SetButtonIcon(SlowTextureButton);
        fastPowerup.SetButtonIcon(FastTextureButton);
        magnetPowerup.SetButtonIcon(MagnetTextureButton);
        wildcardPowerup.SetButtonIcon(WildcardTextureButton);
        lifePowerup.SetButtonIcon(LifeTextureButton);
        
        // Each buy action finds the MainGame object and its MainLogic when the action runs, not
        // now, so it works only while that object exists in the current scene.
        slowPowerup.SetBuyable(null, delegate() { GameObject.Find("MainGame").GetComponent<MainLogic>().Slowdown(true); }, new Color(1.0f, 0.73f, 0.16f), 100, 300, "SLOWDOWN");
        fastPowerup.SetBuyable(null, delegate() { GameObject.Find("MainGame").GetComponent<MainLogic>().Fastforward(); }, new Color(0.28f, 0.66f, 0.13f), 100, 300, "FASTFORWARD");
        magnetPowerup.SetBuyable(null, delegate() { GameObject.Find("MainGame").GetComponent<MainLogic>().Magnet(); }, new Color(0.27f, 0.67f, 0.94f), 200, 500, "MAGNET");
        wildcardPowerup.SetBuyable(null, delegate() { GameObject.Find("MainGame").GetComponent<MainLogic>().Wildcard(); }, new Color(0.67f, 0.38f, 0.84f), 400, 1200, "VOID");
        lifePowerup.SetBuyable(null, delegate() { GameObject.Find("MainGame").GetComponent<MainLogic>().AddLife(); }, new Color(0.96f, 0.18f, 0.33f), 500, 1600, "LIFE");

        m_arrPowerups[(int)PowerupType.Slow] = slowPowerup;
        m_arrPowerups[(int)PowerupType.Fast] = fastPowerup;
        m_arrPowerups[(int)PowerupType.Magnet] = magnetPowerup;
        m_arrPowerups[(int)PowerupType.Wildcard] = wildcardPowerup;
        m_arrPowerups[(int)PowerupType.Life] = lifePowerup;
        m_arrPowerups[(int)PowerupType.Slow].SetSmallIcon(SlowTextureSmall);
        m_arrPowerups[(int)PowerupType.Fast].SetSmallIcon(FastTextureSmall);
        m_arrPowerups[(int)PowerupType.Magnet].SetSmallIcon(MagnetTextureSmall);
        m_arrPowerups[(int)PowerupType.Wildcard].SetSmallIcon(WildcardTextureSmall);
        m_arrPowerups[(int)PowerupType.Monochrome].SetSmallIcon(MonochromeTextureSmall);

        // Runs after every slot and buy setting is filled, because IsBuyable decides which
        // powerups also get a tool button from ToolSprite.
        foreach (GamePowerup powerup in m_arrPowerups)
        {
            if (powerup == null) continue;

            GameObject tempObj = Instantiate(PowerupTemplate) as GameObject;
            TextMesh tempText = Instantiate(PowerupText) as TextMesh;

            // Labels start off screen with their renderer disabled, so nothing shows until the
            // powerup displays it.
            tempText.transform.position = new Vector3(0, -10, 50);
            tempText.GetComponent<MeshRenderer>().enabled = false;

            powerup.AssignGameObject(tempObj, tempText);

            if (powerup.IsBuyable())
            {
                SpriteRenderer button = Instantiate(ToolSprite) as SpriteRenderer;
                powerup.AssignButton(button, ToolBackground);
                DontDestroyOnLoad(button);
            }

            // Spawned objects survive scene loads like the manager itself, so OnLevelWasLoaded
            // stops the powerups rather than recreating them.
            DontDestroyOnLoad(tempObj);
            DontDestroyOnLoad(tempText);
        }
    }

    public GamePowerup[] GetPowerups()
    {
        return m_arrPowerups;
    }

    public void NewGame()
    {
        foreach (GamePowerup powerup in m_arrPowerups)
        {
            if (powerup != null) powerup.Reset();
        }
    }

    /// <summary>
    /// Counts buyable powerups on first use and caches the result. A cached 0 is treated like null,
    /// so when nothing is buyable the array is scanned again on every call.
    /// </summary>
    public int GetBuyablePowerups()
    {
        if (m_nBuyablePowerups == null || m_nBuyablePowerups == 0)
        {
            m_nBuyablePowerups = 0;
            foreach (GamePowerup powerup in m_arrPowerups)
            {
                if (powerup != null && powerup.IsBuyable()) m_nBuyablePowerups++;
            }
        }

        return m_nBuyablePowerups.Value;
    }

    /// <summary>
    /// Returns the powerup to spawn at this score, or None. Level2 is returned whenever the score
    /// equals its threshold and Level2 is not excluded, bypassing the random roll. Otherwise a
    /// random roll decides whether to spawn at all, then a scan from a random index picks the first
    /// eligible slot.
    /// </summary>
    public PowerupType GetRandomPowerup( int score, PowerupType[] exceptionList )
    {
        if(score   == m_arrPowerups[(int)PowerupType.Level2].GetThreshold())
        {
            if (!exceptionList.Contains(PowerupType.Level2))
            {
                m_arrPowerups[(int)PowerupType.Slow].Init();
                return PowerupType.Level2;
            }
        }
        // Random.Range with ints excludes the upper bound, so the roll is 0 with chance 1 in
        // GAME_POWERUP_FREQUENCY. For example, a frequency of 4 lets 25% of calls continue.
        // ForcePowerups always continues.
        if (Random.Range(0, ConstantManager.GAME_POWERUP_FREQUENCY) != 0 && !ForcePowerups) return PowerupType.None;

        bool finishSearch = false;
        int randIt = Random.Range(0, (int)PowerupType.MaxPowerups);
        // && binds tighter than ||, so a slot is skipped if it is null, or unavailable at this
        // score while ForcePowerups is off, or in the exception list.
        while (m_arrPowerups[randIt] == null
                || !m_arrPowerups[randIt].IsAvailable(score) && !ForcePowerups
                || exceptionList.Contains((PowerupType)randIt) )
        {
            // Example: starting at 13, the scan checks 13 and 14, then wraps to 0 once with
            // finishSearch set and checks 0 to 14. Reaching the end a second time means no slot
            // qualifies, so None is returned. Slot 0 is null, so the loop never picks it.
            randIt++;
            if (randIt == (int)PowerupType.MaxPowerups)
            {
                if (finishSearch) return PowerupType.None;
                randIt = 0;
                finishSearch = true;
            }
        }

        return (PowerupType)randIt;
    }


    /// <summary>
    /// Precondition: type must have a powerup in the array. None is a null slot and MaxPowerups is
    /// out of range. Powerups already on screen are switched to fast before the requested one
    /// starts.
    /// </summary>
    public void InitPowerup(PowerupType type)
    {
        foreach (GamePowerup powerup in m_arrPowerups)
        {
            if (powerup != null && powerup.IsVisible()) { powerup.SetFast(); }
        }

        m_arrPowerups[(int)type].Init();
        if (UserManager.GameState == MainLogic.GameState.MultiPlayer)
        {
            MultiplayerManager.GetInstance().PowerupNotification(type);
        }
    }

    public void Update()
    {
        // While a popup is open no powerup is updated, which holds every powerup in its current
        // state.
        if (PopupManager.IsShowing()) return;
        foreach (GamePowerup powerup in m_arrPowerups)
        {
            if (powerup != null) powerup.Update();
        }
    }

    /// <summary>
    /// Unity calls this after a scene load. Because the powerups persist across scenes, each one is
    /// stopped here.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        foreach (GamePowerup powerup in m_arrPowerups)
        {
            if (powerup != null) powerup.Stop();
        }
    }

    /// <summary>
    /// Values double as indexes into m_arrPowerups. MaxPowerups is the count and must stay the last
    /// and highest value, so new types go before it.
    /// </summary>
    public enum PowerupType
    {
        None = 0,
        Speed = 1,
        MoreColors = 2,
        Flip = 3,
        Slow = 4,
        Fast = 5,
        Magnet = 6,
        RandomColor = 7,
        Monochrome = 8,
        Wildcard = 9,
        Rewind = 10,
        Life = 11,
        Level2 = 12,
        LoseLife = 13,
        MultiplayerLoseLife = 14,

        MaxPowerups = 15
    }
}
