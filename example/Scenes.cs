// The scenes, built in code: there are no scene files. Each builder makes the scene's objects from the
// scripts' public fields (one child object per GameObject/TextMesh/GUIText/GUITexture/SpriteRenderer
// field, blank art for Sprite/Texture fields), then sets the few fields a scene needs by hand.
using System;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Host.RegisterScene("Intro", Intro);
		Host.RegisterScene("MainScreen", () => Make<MainScreen>());
		Host.RegisterScene("InfiniteLevel", () => Game(MainLogic.GameState.SinglePlayer, false, true));
		Host.RegisterScene("TutorialScreen", () => Game(MainLogic.GameState.SinglePlayer, true, false));
		Host.RegisterScene("Multiplayer", Multiplayer);
		Host.RegisterScene("EndGameScreen", () => Make<EndGameScreen>());
		Host.RegisterScene("ChallengeCarousel", () => Carousel<ChallengeCarousel, ChallengeCarouselItem>(i => i.DifficultyTextures = Textures(4)));
		Host.RegisterScene("CoinCarousel", () => Carousel<CoinCarousel, CoinCarouselItem>(null));
		Host.RegisterScene("ThemeCarousel", () => Carousel<ThemeCarousel, ThemeCarouselItem>(null));
		Host.RegisterScene("AchievementCarousel", () => Carousel<AchievementCarousel, AchievementCarouselItem>(null));
		Host.RegisterScene("LeaderboardScreen", () => Make<LeaderboardScreen>(l => {
			l.RowTemplate = Prefab(Make<RowElement>(r => r.gameObject.AddComponent<GUITexture>().texture = Blank(), "RowTemplate")).gameObject;
			l.SpinningLoad = Make<SpinningLoad>(null, "SpinningLoad").gameObject;
		}));
		Host.RegisterScene("OnlineScreen", () => Make<OnlineScreen>());
		Host.RegisterScene("PurchaseScreen", () => Make<PurchaseScreen>());
		Host.RegisterScene("SettingsScreen", () => Make<SettingsScreen>());
		Host.RegisterScene("QuitScreen", () => Make<QuitScreen>());
		Host.RegisterScene("AllTexts", () => Make<AllTextsMenu>(a => a.CircleTemplate = Prefab(Circle("CircleTemplate", true, null)).gameObject));
		Host.RegisterScene("ChangeNameScreen", () => Make<NameChangeScript>());
	}

	// The persistent objects, in the order their Awake/Start calls need each other, then the screen.
	static void Intro()
	{
		Make<DebugManager>();
		Make<TrackingManager>();
		ScreenManager screens = Make<ScreenManager>(s => s.SpinnerTemplate = Prefab(Make<SpinningLoad>(null, "SpinnerTemplate")).gameObject);
		UnityEngine.Object.DestroyImmediate(screens.Background);   // set by LoadBackground to each screen's own
		Make<PopupManager>();
		Make<OverlayManager>(o => o.m_arrOverlays = new BaseOverlay[] { Prefab(Make<PurchaseOverlay>()), Prefab(Make<ToolOverlay>()) });
		Make<SoundManager>();
		Make<TauntManager>();
		Make<Wyvern>(w => w.LocalPath = "config");
		Make<PurchaseManager>();
		Make<SmartIAPListener>();
		Make<NotificationManager>();
		Make<SoakManager>();
		Make<PlayAdController>();
		Make<ThemeManager>();
		Make<AchievementManager>();
		Make<ChallengeManager>();
		Make<MultiplayerManager>();
		Make<GoogleManager>();
		Make<FacebookManager>();
		Make<AppleManager>();
		Make<PowerupManager>(p => {
			p.PowerupTemplate = Prefab(Part<SpriteRenderer>("PowerupTemplate", null)).gameObject;
			p.PowerupTemplate.SetActive(false);   // GamePowerup shows its copy when the powerup comes
			p.ToolSprite = Prefab(Part<SpriteRenderer>("ToolSprite", null));
			p.ToolSprite.enabled = false;   // only holds the tool button's sprite for the GUI
			p.PowerupText = Prefab(Part<TextMesh>("PowerupText", null));
		});
		Make<IntroMenu>(m => m.Spinner = Make<SpinningLoad>(null, "Spinner"));
	}

	// "MainGame": the play field of InfiniteLevel, TutorialScreen and Multiplayer. The circles and the
	// score are its children, so hiding it (Multiplayer) hides them too; "Tutorial" is its own object,
	// destroyed after MainLogic, so MainLogic.OnDestroy still runs while the tutorial suspends achievements.
	static MainLogic Game(MainLogic.GameState state, bool tutorialRun, bool simpleMode)
	{
		return Make<MainLogic>(m => {
			m.DefaultState = state;
			m.TutorialRun = tutorialRun;
			m.CircleTemplate = Prefab(Circle("CircleTemplate", true, null)).gameObject;
			m.MainCircle = Circle("MainCircle", false, m.transform).gameObject;
			m.OpponentCircle = Circle("OpponentCircle", false, m.transform).gameObject;
			m.Score = Make<ScoreOverlay>(null, "Score", m.transform);
			m.IntroTutorial = Make<TutorialScript>(t => {
				t.SimpleMode = simpleMode;
				t.NotificationArrowTemplate = Prefab(Make<NotificationArrow>(null, "NotificationArrowTemplate")).gameObject;
			}, "Tutorial");
		}, "MainGame");
	}

	static void Multiplayer()
	{
		// Made first, so its Start hides MainGame before MainLogic.Start runs.
		Make<MultiplayerLogic>(l => {
			l.Spinner = Make<SpinningLoad>(null, "Spinner");
			l.MainGame = Game(MainLogic.GameState.MultiPlayer, false, true).gameObject;
			l.MultiplayerUi = Make<MultiplayerUi>().gameObject;
		});
	}

	static void Carousel<C, I>(Action<I> setItem) where C : BaseCarousel where I : CarouselItem
	{
		Make<C>(c => c.ItemTemplate = Prefab(Make<I>(setItem, "ItemTemplate")).gameObject);
	}

	// A circle: CircleLogic with a sprite, and a collider when it can be grabbed. Its looks (arrow,
	// half halo, magnet) start hidden.
	static CircleLogic Circle(string name, bool collider, Transform parent)
	{
		SpriteRenderer sprite = Part<SpriteRenderer>(name, parent);
		sprite.sprite = Sprite.Create(new Texture2D(128, 128), new Rect(0, 0, 128, 128), new Vector2(0.5f, 0.5f));
		if (collider) sprite.gameObject.AddComponent<CircleCollider2D>().radius = 0.64f;   // fits the sprite, as Unity sizes it
		CircleLogic circle = Add<CircleLogic>(sprite.gameObject, null);
		foreach (GameObject look in new GameObject[] { circle.Arrow, circle.HalfHalo, circle.Magnet }) look.SetActive(false);
		return circle;
	}

	// ---- generic helpers ----

	// A new object named after T (or name), under parent if given, with the behaviour T: set runs
	// first, then Fill fills the rest.
	static T Make<T>(Action<T> set = null, string name = null, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name ?? typeof(T).Name);
		go.transform.parent = parent;
		return Add<T>(go, set);
	}

	static T Add<T>(GameObject go, Action<T> set) where T : Component
	{
		T c = go.AddComponent<T>();
		if (set != null) set(c);
		Fill(c);
		return c;
	}

	static T Prefab<T>(T c) where T : Component
	{
		Host.Prefab(c.gameObject);
		return c;
	}

	// Gives every empty public field of the script's own classes a value: a child object with the
	// component the field's type needs, or blank art.
	static void Fill(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.DeclaringType.Assembly == typeof(GameObject).Assembly || f.GetValue(c) != null) continue;
			object value = Value(f.FieldType, f.Name, c.transform);
			if (value != null) f.SetValue(c, value);
		}
	}

	static object Value(Type t, string name, Transform parent)
	{
		if (t == typeof(GameObject))
		{
			GameObject go = Part<SpriteRenderer>(name, parent).gameObject;
			if (name == "Button") go.AddComponent<BoxCollider2D>();   // the carousel items' clicked button
			return go;
		}
		if (t == typeof(TextMesh) || t == typeof(GUIText) || t == typeof(GUITexture) || t == typeof(SpriteRenderer))
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			return Art(go.AddComponent(t));
		}
		if (t == typeof(Sprite)) return BlankSprite();
		if (t == typeof(Texture) || t == typeof(Texture2D)) return Blank();
		if (t == typeof(Texture2D[])) return Textures(15);
		if (t == typeof(GUISkin)) return new GUISkin();
		if (t == typeof(AudioClip[]))
		{
			AudioClip[] clips = new AudioClip[15];   // one per SoundManager.SoundType
			for (int i = 0; i < clips.Length; i++) clips[i] = new AudioClip();
			return clips;
		}
		return null;
	}

	// A new object with the component T (a sprite gets a blank picture), under parent if given.
	static T Part<T>(string name, Transform parent) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return (T)Art(go.AddComponent<T>());
	}

	static Component Art(Component c)
	{
		if (c is SpriteRenderer) ((SpriteRenderer)c).sprite = BlankSprite();
		if (c is GUITexture) ((GUITexture)c).texture = Blank();
		return c;
	}

	static Texture2D Blank()
	{
		return new Texture2D(64, 64);
	}

	static Sprite BlankSprite()
	{
		return Sprite.Create(Blank(), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
	}

	static Texture2D[] Textures(int count)
	{
		Texture2D[] textures = new Texture2D[count];
		for (int i = 0; i < count; i++) textures[i] = Blank();
		return textures;
	}
}
