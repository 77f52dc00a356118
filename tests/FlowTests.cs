// Tests the game's flow: boot, splash screen, rules screen and scene change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the game frame by frame through Engine and TestGame, then asserts on the fade overlay's
/// alpha, GameManager state, fade events and the active scene name. Runs of 1.6 s are used so the
/// opening fade has ended before input is tried.
/// </summary>
public class FlowTests
{
	/// <summary>
	/// Reads the alpha of the first Image under the FadeManager instance. The boot test asserts 1
	/// right after start and 0 once the opening fade has run.
	/// </summary>
	static float FadeAlpha()
	{
		return FadeManager.instance.GetComponentInChildren<Image>().color.a;
	}

	static string Scene()
	{
		return SceneManager.GetActiveScene().name;
	}

	/// <summary>
	/// Adds up T components under every root the engine reports. Passing true includes inactive
	/// objects, so a duplicate that was only disabled still counts.
	/// </summary>
	static int Count<T>() where T : Component
	{
		int count = 0;
		foreach (GameObject root in Engine.SceneObjects())
		{
			count += root.GetComponentsInChildren<T>(true).Length;
		}
		return count;
	}

	// Looks the GameManager up in its Awake, as any script of a scene may before the GameManager wakes.
	public class EarlyLookup : MonoBehaviour
	{
		public GameManager found;

		void Awake()
		{
			// Keeps whatever GameManager.Instance returns at this moment. The retry test compares
			// it with the singleton once the scene has started.
			found = GameManager.Instance;
		}
	}

	// SCENE started on Windows with a pad plugged: input 0 is the pad, input 1 the keyboard.
	static PlayerInput StartWithPad(string scene)
	{
		TestGame.Start(scene);
		// Platform and pad name are set after Start but before the first Step. After that Step the
		// pad must be input 0 and also the main input.
		Application.platform = RuntimePlatform.WindowsPlayer;
		Input.SetJoystickNames("Pad");
		Engine.Step();
		Assert.False(GameManager.Instance.localPlayerInputs[0].IsKeyboard());
		Assert.Same(GameManager.Instance.localPlayerInputs[0], GameManager.Instance.mainPlayerInput);
		// Hands back the keyboard input, so callers can check that pressing a key or clicking
		// moves main status to it.
		return GameManager.Instance.GetKeyboardInput();
	}

	// Records the fade events in the order they reach listeners.
	static List<GameEventTypes> RecordFades()
	{
		List<GameEventTypes> seen = new List<GameEventTypes>();
		// One delegate serves all four types, so their relative order lands in a single list. The
		// list is returned live and keeps filling as later frames raise events.
		EventManager.EventDelegate<BaseEvent> record = e => seen.Add(e.TypeEvent);
		foreach (GameEventTypes type in new[] { GameEventTypes.FADEIN_START, GameEventTypes.FADEIN_END, GameEventTypes.FADEOUT_START, GameEventTypes.FADEOUT_END })
		{
			EventManager.AddListener(type, record);
		}
		return seen;
	}

	//### features ##############################################

	[Fact]
	public void Boot_BlackThenFadesOut_VersionRead_InputPerController_SurvivesLoads_ExitQuits()
	{
		TestGame.Start(Const.SCENE_MENUSPLASH);
		// Snapshot of the error count, so the last assertion proves that boot, load and exit
		// logged no error.
		int errors = Debug.errorCount;
		Engine.Step();
		GameManager manager = GameManager.Instance;
		Assert.Equal(1f, FadeAlpha());
		Assert.Equal("1.0.0", manager.GameVersion);
		// With no pad plugged in yet, there is exactly one input and it is the keyboard.
		Assert.Single(manager.localPlayerInputs);
		Assert.True(manager.localPlayerInputs[0].IsKeyboard());

		// A pad plugged in mid-run is picked up within the 1.6 s run, giving two inputs, while the
		// overlay reaches 0.
		Input.SetJoystickNames("Pad");
		Engine.Run(1.6f);
		Assert.Equal(2, manager.localPlayerInputs.Count);
		Assert.Equal(0f, FadeAlpha());

		// With false as the second argument, one Step is enough to change scene. The default call
		// in the scene-change test needs the fade's duration.
		manager.LoadScene(Const.SCENE_ENDSCREEN, false);
		Engine.Step();
		Assert.Equal(Const.SCENE_ENDSCREEN, Scene());
		// Unity's overloaded != fails if the load destroyed the object. Assert.Same then checks
		// that the singleton still points at it.
		Assert.True(manager != null);
		Assert.Same(manager, GameManager.Instance);

		// Exit is not immediate: a quit is requested only after two more frames.
		EventManager.Raise(new BaseEvent(GameEventTypes.EXIT_GAME));
		Assert.False(Engine.quitRequested);
		Engine.Run(2 * Engine.frameTime);
		Assert.True(Engine.quitRequested);
		Assert.Equal(errors, Debug.errorCount);
	}

	[Fact]
	public void Splash_AfterFadeOut_AButtonMakesItsPlayerMainAndOpensRules_VersionShown()
	{
		PlayerInput keyboard = StartWithPad(Const.SCENE_MENUSPLASH);
		Assert.Equal("1.0.0", TestGame.Find<UITextVersion>().GetComponent<Text>().text);
		// Return during the opening fade is ignored and starts no load.
		TestGame.Press(KeyCode.Return);
		Assert.False(GameManager.Instance.IsSceneLoading());

		Engine.Run(1.6f);
		// After the fade, the keyboard press makes the keyboard main in place of the pad and
		// starts a load that ends within 0.6 s.
		TestGame.Press(KeyCode.Return);
		Assert.Same(keyboard, GameManager.Instance.mainPlayerInput);
		Assert.True(GameManager.Instance.IsSceneLoading());
		Engine.Run(0.6f);
		Assert.Equal(Const.SCENE_MENURULES, Scene());
	}

	[Fact]
	public void Rules_AfterFadeOut_ButtonSetsMainStopsMusicStartsGame_FrenchText()
	{
		// The UI culture is restored in finally, so fr-FR cannot leak into other tests.
		CultureInfo culture = CultureInfo.CurrentUICulture;
		try
		{
			CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
			PlayerInput keyboard = StartWithPad(Const.SCENE_MENURULES);
			I18nText rules = TestGame.Find<I18nText>();
			Assert.Equal(rules.textFR, rules.GetComponent<Text>().text);
			AudioSource music = MusicManager.Instance.GetComponent<AudioSource>();
			TestGame.Press(KeyCode.Return);
			Assert.False(GameManager.Instance.IsSceneLoading());

			Engine.Run(1.6f);
			// Before the button, the menu theme plays at full volume. Partway through the load the
			// clip is the same but quieter, so the music fades out with the scene rather than
			// stopping.
			Assert.Equal("MainTheme", music.clip.name);
			Assert.Equal(1f, music.volume);
			TestGame.Press(KeyCode.Return);
			Assert.Same(keyboard, GameManager.Instance.mainPlayerInput);
			Engine.Run(0.3f);
			Assert.Equal("MainTheme", music.clip.name);
			Assert.True(music.volume < 0.8f);
			Engine.Run(0.3f);
			Assert.Equal(Const.SCENE_GAMEMAIN, Scene());
		}
		finally
		{
			CultureInfo.CurrentUICulture = culture;
		}
	}

	[Fact]
	public void SceneChange_FadesToBlackLoadsFadesOut_InEventOrder()
	{
		TestGame.Start(Const.SCENE_MENUSPLASH);
		Engine.Run(1.6f);
		List<GameEventTypes> seen = RecordFades();
		GameManager.Instance.LoadScene(Const.SCENE_ENDSCREEN);
		Assert.True(GameManager.Instance.IsSceneLoading());
		// Alpha may never drop while the old scene is active and must be exactly 1 at the switch.
		// The 5 s Time.time bound ends the loop if the scene never changes.
		float lastAlpha = 0f;
		while (Scene() == Const.SCENE_MENUSPLASH && Time.time < 5f)
		{
			Assert.True(FadeAlpha() >= lastAlpha);
			lastAlpha = FadeAlpha();
			Engine.Step();
		}
		Assert.Equal(1f, lastAlpha);
		// At the switch only the fade-in pair has been raised; the fade-out pair follows in the
		// new scene.
		Assert.Equal(new[] { GameEventTypes.FADEIN_START, GameEventTypes.FADEIN_END }, seen);
		Engine.Run(0.6f);
		Assert.Equal(Const.SCENE_ENDSCREEN, Scene());
		Assert.Equal(0f, FadeAlpha());
		Assert.False(GameManager.Instance.IsSceneLoading());
		Assert.Equal(new[] { GameEventTypes.FADEIN_START, GameEventTypes.FADEIN_END, GameEventTypes.FADEOUT_START, GameEventTypes.FADEOUT_END }, seen);
	}

	//### rules under the features ##############################

	[Fact]
	public void GameManager_DuplicateInEachNextScene_IsDestroyed_TheFirstKeepsItsInputs()
	{
		TestGame.Start(Const.SCENE_MENUSPLASH);
		Engine.Run(1.6f);
		GameManager manager = GameManager.Instance;
		PlayerInput main = manager.mainPlayerInput;
		// Each load brings in that scene's own GameManager. A count of 1 afterwards shows each
		// duplicate was destroyed, while the first instance kept its main input and its single
		// PlayerInput.
		manager.LoadScene(Const.SCENE_MENURULES, false);
		Engine.Step();
		manager.LoadScene(Const.SCENE_GAMEMAIN, false);
		Engine.Run(0.5f);
		Assert.Equal(Const.SCENE_GAMEMAIN, Scene());
		Assert.Same(manager, GameManager.Instance);
		Assert.Same(main, manager.mainPlayerInput);
		Assert.Equal(1, Count<GameManager>());
		Assert.Equal(1, Count<PlayerInput>());
	}

	[Fact]
	public void GameManager_LookedUpBeforeItsAwake_StillLoadsTheLevelMusicOnARetry()
	{
		// The game scene, with a script that wakes before its GameManager.
		Action buildGame = (Action)Delegate.CreateDelegate(typeof(Action), typeof(Scenes).GetMethod("BuildGame", BindingFlags.NonPublic | BindingFlags.Static));
		// BuildGame is a non-public static method of Scenes, reached by reflection. The registered
		// scene adds EarlyLookup before building the game.
		Engine.RegisterScene("EarlyLookupGame", () =>
		{
			new GameObject("EarlyLookup").AddComponent<EarlyLookup>();
			buildGame();
		});
		TestGame.Start("EarlyLookupGame");
		// The early lookup must yield the same instance that ends up as the singleton.
		Assert.Same(GameManager.Instance, TestGame.Find<EarlyLookup>().found);
		Engine.Run(5f);
		AudioSource music = MusicManager.Instance.GetComponent<AudioSource>();
		// After GameOver and 1.5 s the clip is cleared. The retry on Return must load the level
		// theme again within 1 s.
		GameManager.Instance.GameOver();
		Engine.Run(1.5f);
		Assert.Null(music.clip);
		TestGame.Press(KeyCode.Return);
		Engine.Run(1f);
		Assert.Equal("InGameTheme", music.clip.name);
	}

	[Fact]
	public void Splash_ButtonOrClickWhileTheSceneLoads_StartsNoSecondLoad()
	{
		TestGame.Start(Const.SCENE_MENUSPLASH);
		Engine.Run(1.6f);
		// Recording starts after the splash fade, so only this load's fades are counted.
		List<GameEventTypes> seen = RecordFades();
		TestGame.Press(KeyCode.Return);
		Engine.Run(0.2f);
		Assert.True(GameManager.Instance.IsSceneLoading());
		// Space and a click arrive mid-load. A single fade-in and fade-out sequence afterwards
		// shows that neither started a second load.
		TestGame.Press(KeyCode.Space);
		TestGame.Click(640f, 360f);
		Engine.Run(1f);
		Assert.Equal(Const.SCENE_MENURULES, Scene());
		Assert.Equal(new[] { GameEventTypes.FADEIN_START, GameEventTypes.FADEIN_END, GameEventTypes.FADEOUT_START, GameEventTypes.FADEOUT_END }, seen);
	}

	[Fact]
	public void Splash_Click_OnlyAfterFadeOut_MakesTheKeyboardPlayerMain()
	{
		PlayerInput keyboard = StartWithPad(Const.SCENE_MENUSPLASH);
		// A click during the opening fade is ignored. Once the fade is over, a click makes the
		// keyboard main even though the pad was main.
		TestGame.Click(640f, 360f);
		Assert.False(GameManager.Instance.IsSceneLoading());
		Engine.Run(1.6f);
		TestGame.Click(640f, 360f);
		Assert.Same(keyboard, GameManager.Instance.mainPlayerInput);
		Assert.True(GameManager.Instance.IsSceneLoading());
	}

	[Fact]
	public void Rules_TextIsTheDefaultOnANonFrenchSystem()
	{
		CultureInfo culture = CultureInfo.CurrentUICulture;
		try
		{
			// en-US is not French, so the default text is expected.
			CultureInfo.CurrentUICulture = new CultureInfo("en-US");
			TestGame.Start(Const.SCENE_MENURULES);
			Engine.Step();
			I18nText rules = TestGame.Find<I18nText>();
			Assert.Equal(rules.textDefault, rules.GetComponent<Text>().text);
		}
		finally
		{
			CultureInfo.CurrentUICulture = culture;
		}
	}

	[Fact]
	public void Rules_CancelButton_StartsTheGameWithoutPausing()
	{
		TestGame.Start(Const.SCENE_MENURULES);
		int errors = Debug.errorCount;
		Engine.Run(1.6f);
		// Escape after the fade starts the game. At 0.2 s pause must still be off and no error
		// logged, so the key is not also taken as a pause.
		TestGame.Press(KeyCode.Escape);
		Engine.Run(0.2f);
		Assert.False(GameManager.Instance.isPauseActive);
		Assert.Equal(errors, Debug.errorCount);
		Engine.Run(0.4f);
		Assert.Equal(Const.SCENE_GAMEMAIN, Scene());
	}
}
