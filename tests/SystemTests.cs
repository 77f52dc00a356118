// Tests events, camera, sound, effects, speech bubbles and quotes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Most tests build a bare world from the helpers below; the event, effect and speech tests start
/// scenes through TestGame instead.
/// </summary>
public class SystemTests
{
	// An empty world: no object, the type tree, an atlas for entities.
	static void World()
	{
		Engine.Reset();
		Debug.writer = System.IO.TextWriter.Null;
		EntityTypes.initTypeHierarchy();
		new GameObject("WorldAtlas").AddComponent<WorldAtlas>();
	}

	static CameraManager MainCamera()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		// The follow tests expect x and y to track the target while z stays at -10.
		cam.transform.position = new Vector3(0f, 0f, -10f);
		cam.AddComponent<Camera>();
		cam.AddComponent<GreyScale>();
		return cam.AddComponent<CameraManager>();
	}

	// A sound manager with nbChannels channels, made from a prefab as the game's managers are.
	static SoundEffectManager Sounds(int nbChannels)
	{
		// The channel prefab and the count are set on the prefab before Instantiate copies it; the
		// Sound tests use two channels so that a third clip must wait.
		AudioSource channel = Engine.CreatePrefab("AudioChannel").AddComponent<AudioSource>();
		SoundEffectManager prefab = Engine.CreatePrefab("SoundEffectManager").AddComponent<SoundEffectManager>();
		prefab.sourceChannelPrefab = channel;
		prefab.nbChannels = nbChannels;
		return Object.Instantiate(prefab);
	}

	static List<AudioClip> Playing(SoundEffectManager sounds)
	{
		List<AudioClip> clips = new List<AudioClip>();
		// Sources come in child order, so the list shows which channel each clip took.
		foreach (AudioSource source in sounds.GetComponentsInChildren<AudioSource>())
		{
			if (source.isPlaying)
			{
				clips.Add(source.clip);
			}
		}
		return clips;
	}

	// A factory with one pool of SMOKE (or FAKEBALL when the prefab flies), made from a prefab.
	static FXFactory Factory(FXID id, GameObject fx, FXFactory.OVERFLOW_OP op, int sizeMin, int sizeMax)
	{
		FXFactory prefab = Engine.CreatePrefab("FXFactory").AddComponent<FXFactory>();
		prefab.fxPoolInfoList.Add(new FXFactory.PoolInfo { id = id, prefab = fx, sizeMin = sizeMin, sizeMax = sizeMax, overflowOp = op });
		return Object.Instantiate(prefab);
	}

	static GameObject SmokePrefab()
	{
		GameObject fx = Engine.CreatePrefab("Smoke");
		fx.AddComponent<SpriteRenderer>();
		return fx;
	}

	//### features ##############################################

	[Fact]
	public void Events_EventRaisedInAFrameReachesListenersInTheNext()
	{
		TestGame.Start(Const.SCENE_ENDSCREEN);
		List<string> log = new List<string>();
		int frame = 0;
		// frame holds the number of the Step running; the first handler raises a second event from
		// inside its own dispatch.
		EventManager.EventDelegate<BaseEvent> onFirst = e =>
		{
			log.Add("first@" + frame);
			EventManager.Raise(new BaseEvent(GameEventTypes.MENU_MAIN_2P));
		};
		EventManager.EventDelegate<BaseEvent> onSecond = e => log.Add("second@" + frame);
		EventManager.AddListener(GameEventTypes.MENU_MAIN_1P, onFirst);
		EventManager.AddListener(GameEventTypes.MENU_MAIN_2P, onSecond);

		EventManager.Raise(new BaseEvent(GameEventTypes.MENU_MAIN_1P));
		for (frame = 1; frame <= 4; frame++)
		{
			Engine.Step();
		}
		// The event raised before the loop reaches its listener in step 2, and the one raised in
		// that handler in step 3: each hop takes one frame.
		Assert.Equal(new[] { "first@2", "second@3" }, log);
	}

	[Fact]
	public void Camera_FollowsEntityByAtlasNameAtItsSpeedWithinBounds()
	{
		World();
		CameraManager camera = MainCamera();
		Entity hero = new GameObject("Hero").AddComponent<Entity>();
		hero.transform.position = new Vector3(3f, 0f, 0f);
		// At 6 units per second the camera covers 1.5 of the 3 units in 0.25 s, and after 0.5 s
		// more it sits on the target, not beyond it.
		camera.Follow("Hero", Vector2.zero, 6f);
		Engine.Run(0.25f);
		Assert.Equal(1.5f, camera.transform.position.x, 1);
		Engine.Run(0.5f);
		Assert.Equal(new Vector3(3f, 0f, -10f), camera.transform.position);

		// Bounds keep the 17.8 x 10 view inside x <= 20.
		camera.SetCameraBounds(-20f, 20f, -20f, 20f);
		hero.transform.position = new Vector3(30f, 0f, 0f);
		Engine.Run(5f);
		// The half-width is 17.78 / 2 = 80/9 ≈ 8.89, so the centre clamps at 20 − 8.89 ≈ 11.11
		// though the hero is at 30; 5 s at 6 units per second is ample to get there.
		Assert.Equal(20f - 80f / 9f, camera.transform.position.x, 3);
	}

	[Fact]
	public void Sound_ClipsQueueOntoFreeChannels_StopById()
	{
		World();
		SoundEffectManager sounds = Sounds(2);
		AudioClip a = AudioClip.Create("a", 5f), b = AudioClip.Create("b", 5f), c = AudioClip.Create("c", 5f);
		// Only a's id is kept; with two channels a and b play while c waits.
		int idA = sounds.PlaySound(a);
		sounds.PlaySound(b);
		sounds.PlaySound(c);
		Engine.Step();
		Assert.Equal(new[] { a, b }, Playing(sounds));

		// Stopping by that id frees a's channel, c takes it, and so c is listed first.
		sounds.StopSound(idA);
		Engine.Step();
		Assert.Equal(new[] { c, b }, Playing(sounds));
	}

	[Fact]
	public void Effects_PlayFromPoolWithTtlAndFade_ThenReturnAndReuse()
	{
		// The game scene's own factory, reached from the splash by two scene changes.
		TestGame.Start(Const.SCENE_MENUSPLASH);
		// Each round waits 1.6 s, presses Return and waits 0.6 s for the scene change.
		for (int i = 0; i < 2; i++)
		{
			Engine.Run(1.6f);
			TestGame.Press(KeyCode.Return);
			Engine.Run(0.6f);
		}
		Assert.Equal(Const.SCENE_GAMEMAIN, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		FXFactory factory = FXFactory.Instance;
		// With 1 and 0.5 passed, alpha is 0.5 at 0.75 s, halfway through the last 0.5 s, and the
		// object is inactive again by 1.25 s.
		GameObject fx = factory.PlayFX(FXID.FAKEBALL, new Vector2(1f, 2f), 1f, 0.5f);
		Assert.True(fx.activeSelf);
		Assert.Equal(new Vector3(1f, 2f, 0f), fx.transform.position);
		Engine.Run(0.75f);
		Assert.Equal(0.5f, fx.GetComponent<SpriteRenderer>().color.a, 1);
		Engine.Run(0.5f);
		Assert.False(fx.activeSelf);

		// The next play returns the same pooled object, active again at full alpha.
		Assert.Same(fx, factory.PlayFX(FXID.FAKEBALL, Vector2.zero, 1f, 0.5f));
		Assert.True(fx.activeSelf);
		Assert.Equal(1f, fx.GetComponent<SpriteRenderer>().color.a);
	}

	[Fact]
	public void Speech_BubbleOnCanvasAtWorldPosition_LivesItsTtlFrozenByPause()
	{
		TestGame.StartLevel();
		SpeechBubble bubble = SpeechManager.Instance.CreateSpeechBubble("Hello", SpeechManager.BUBBLESIZE.BIG, Vector2.zero);
		Engine.Run(1f);
		// After 1 s the bubble is a child of the manager's canvas, shows its text and sits at
		// (640, 360) for world (0, 0).
		Assert.Same(SpeechManager.Instance.GetComponentInChildren<Canvas>().transform, bubble.transform.parent);
		Assert.Equal("Hello", bubble.GetComponentInChildren<Text>().text);
		Assert.Equal(new Vector2(640f, 360f), bubble.GetComponent<RectTransform>().anchoredPosition);

		// Alive after 5 paused seconds yet gone 2.5 s after the pause ends, so its lifetime lies
		// between 1 s and 3.5 s of unpaused time.
		TestGame.Press(KeyCode.Escape);
		Engine.Run(5f);
		Assert.True(bubble != null);
		TestGame.Press(KeyCode.Escape);
		Engine.Run(2.5f);
		Assert.True(bubble == null);
	}

	//### rules under the features ##############################

	[Fact]
	public void Events_AddTwiceDispatchesOnce_RemovedListenerGetsNothing()
	{
		TestGame.Start(Const.SCENE_ENDSCREEN);
		int kept = 0, removed = 0;
		EventManager.EventDelegate<BaseEvent> onKept = e => kept++;
		EventManager.EventDelegate<BaseEvent> onRemoved = e => removed++;
		EventManager.AddListener(GameEventTypes.MENU_MAIN_1P, onKept);
		// Adding the same delegate twice still gives one call and the removed one gets none; 0.1 s
		// covers the frames dispatch takes.
		EventManager.AddListener(GameEventTypes.MENU_MAIN_1P, onKept);
		EventManager.AddListener(GameEventTypes.MENU_MAIN_1P, onRemoved);
		EventManager.RemoveListener(GameEventTypes.MENU_MAIN_1P, onRemoved);
		EventManager.Raise(new BaseEvent(GameEventTypes.MENU_MAIN_1P));
		Engine.Run(0.1f);
		Assert.Equal(1, kept);
		Assert.Equal(0, removed);
	}

	[Fact]
	public void CameraAutoScale_LetterboxThenPillarboxThenFull()
	{
		World();
		// 1024 × 768 is 4:3; fitting 16:9 takes 1024 / (16/9) = 576 rows, 576 / 768 = 0.75 of the
		// height, centred at y = 0.125.
		Screen.width = 1024;
		Screen.height = 768;
		Camera camera = MainCamera().GetComponent<Camera>();
		camera.gameObject.AddComponent<CameraAutoScale>();
		Engine.Step();
		Assert.Equal(new Rect(0f, 0.125f, 1f, 0.75f), camera.rect);

		// 2560 × 1080 is wider than 16:9: 1080 × 16/9 = 1920 columns, 1920 / 2560 = 0.75 of the
		// width, centred at x = 0.125.
		Screen.width = 2560;
		Screen.height = 1080;
		Engine.Step();
		Assert.Equal(0.75f, camera.rect.width, 3);
		Assert.Equal(0.125f, camera.rect.x, 3);
		Assert.Equal(1f, camera.rect.height);

		// 1280 × 720 is exactly 16:9, so the whole screen is used.
		Screen.width = 1280;
		Screen.height = 720;
		Engine.Step();
		Assert.Equal(new Rect(0f, 0f, 1f, 1f), camera.rect);
	}

	[Fact]
	public void Camera_FollowAlongAxisOnly_ShakeReturnsToBase_GreyFadesInAndOut()
	{
		World();
		CameraManager camera = MainCamera();
		new GameObject("Hero").AddComponent<Entity>().transform.position = new Vector3(4f, 3f, 0f);
		camera.ResetCameraBounds();
		// Following along Vector2.right tracks x only: the hero at (4, 3) puts the camera at (4,
		// 0).
		camera.Follow("Hero", Vector2.zero, Vector2.right);
		Engine.Step();
		Assert.Equal(new Vector3(4f, 0f, -10f), camera.transform.position);
		camera.StopFollow();

		// A 0.5 s shake moves the camera off x = 4 and leaves it back there by 0.6 s.
		camera.Shake(Vector3.right, 0.5f);
		Engine.Run(0.2f);
		Assert.NotEqual(4f, camera.transform.position.x);
		Engine.Run(0.4f);
		Assert.Equal(4f, camera.transform.position.x, 4);

		GreyScale grey = camera.GetComponent<GreyScale>();
		// The grey strength is about 0.5 after 0.5 s and 1 after 1.1 s, then falls back to 0
		// within 1.1 s of NORMAL.
		camera.ChangeColor(CameraManager.CAMERACOLOR.GREY);
		Engine.Run(0.5f);
		Assert.Equal(0.5f, grey._Strength, 1);
		Engine.Run(0.6f);
		Assert.Equal(1f, grey._Strength);
		camera.ChangeColor(CameraManager.CAMERACOLOR.NORMAL);
		Engine.Run(1.1f);
		Assert.Equal(0f, grey._Strength);
	}

	[Fact]
	public void Sound_StopByClipStopsOldestOnly_FinishedClipFreesItsChannel()
	{
		World();
		SoundEffectManager sounds = Sounds(2);
		AudioClip a = AudioClip.Create("a", 5f), shortClip = AudioClip.Create("short", 0.1f);
		sounds.PlaySound(a);
		sounds.PlaySound(a);
		// Two channels: both a's play and the short clip waits; stopping by clip stops only the
		// older a, and the short clip takes that first channel.
		sounds.PlaySound(shortClip);
		Engine.Step();
		sounds.StopSound(a);
		Engine.Step();
		Assert.Equal(new[] { shortClip, a }, Playing(sounds));
		// The 0.1 s clip ends within 0.3 s and frees its channel, leaving only the second a.
		Engine.Run(0.3f);
		Assert.Equal(new[] { a }, Playing(sounds));
	}

	[Fact]
	public void Music_FadesInOnPlay_FadesOutAndStopsOnStop()
	{
		World();
		GameObject go = new GameObject("MusicManager");
		AudioSource source = go.AddComponent<AudioSource>();
		MusicManager music = go.AddComponent<MusicManager>();
		// Volume starts at 0.2 and rises 0.8 per second: 0.6 at 0.5 s and 1 by 1.1 s.
		music.PlayMusic(AudioClip.Create("theme", 60f));
		Assert.Equal(0.2f, source.volume, 3);
		Engine.Run(0.5f);
		Assert.Equal(0.6f, source.volume, 1);
		Engine.Run(0.6f);
		Assert.Equal(1f, source.volume);

		// Stopping fades from 1 to about 0.5 in 0.5 s; by 1.1 s the source has stopped and its
		// clip is cleared.
		music.StopMusic();
		Engine.Run(0.5f);
		Assert.Equal(0.5f, source.volume, 1);
		Engine.Run(0.6f);
		Assert.False(source.isPlaying);
		Assert.Null(source.clip);
	}

	[Fact]
	public void SoundTimer_SwitchesSlowAndFastLoops_StopLetsTheSameLoopRestart()
	{
		World();
		GameObject go = new GameObject("SoundTimerManager");
		AudioSource source = go.AddComponent<AudioSource>();
		SoundTimerManager timer = go.AddComponent<SoundTimerManager>();
		timer.slowSound = AudioClip.Create("slow", 1f);
		timer.fastSound = AudioClip.Create("fast", 1f);
		// After 2 s the slow clip still plays, looping; PlayFast swaps the clip at once, and after
		// Stop the same fast loop starts again.
		timer.PlaySlow();
		Engine.Run(2f);
		Assert.True(source.isPlaying && source.loop);
		timer.PlayFast();
		Assert.Same(timer.fastSound, source.clip);
		timer.Stop();
		timer.PlayFast();
		Assert.True(source.isPlaying);
	}

	[Fact]
	public void Effects_OverflowCancelsReusesOldestOrCreatesAndDestroys()
	{
		World();
		// CANCEL with one slot: the second play gets null while the first is alive.
		FXFactory cancel = Factory(FXID.SMOKE, SmokePrefab(), FXFactory.OVERFLOW_OP.CANCEL, 1, 1);
		Assert.NotNull(cancel.PlayFX(FXID.SMOKE, Vector2.zero, 1f));
		Assert.Null(cancel.PlayFX(FXID.SMOKE, Vector2.zero, 1f));

		// REUSE_OLDEST with at most two: the third play takes the oldest and moves it to (5, 0),
		// the fourth takes the second, so reuse follows play order.
		FXFactory reuse = Factory(FXID.SMOKE, SmokePrefab(), FXFactory.OVERFLOW_OP.REUSE_OLDEST, 0, 2);
		GameObject oldest = reuse.PlayFX(FXID.SMOKE, Vector2.zero, 1f);
		GameObject second = reuse.PlayFX(FXID.SMOKE, Vector2.zero, 1f);
		Assert.Same(oldest, reuse.PlayFX(FXID.SMOKE, new Vector2(5f, 0f), 1f));
		Assert.Equal(5f, oldest.transform.position.x);
		Assert.Same(second, reuse.PlayFX(FXID.SMOKE, Vector2.zero, 1f));

		// CREATE_AND_DESTROY with one slot: the extra play is a new object, destroyed once its 0.5
		// s ends, while the pooled one survives.
		FXFactory create = Factory(FXID.SMOKE, SmokePrefab(), FXFactory.OVERFLOW_OP.CREATE_AND_DESTROY, 1, 1);
		GameObject first = create.PlayFX(FXID.SMOKE, Vector2.zero, 0.5f);
		GameObject extra = create.PlayFX(FXID.SMOKE, Vector2.zero, 0.5f);
		Assert.NotSame(first, extra);
		Engine.Run(1f);
		Assert.True(first != null);
		Assert.True(extra == null);
	}

	[Fact]
	public void FakeBall_FliesAlongItsDirectionThenFadesAndReturns()
	{
		World();
		GameObject prefab = Engine.CreatePrefab("FakeBall");
		prefab.AddComponent<SpriteRenderer>();
		prefab.AddComponent<Rigidbody2D>();
		prefab.AddComponent<FXFakeBall>();
		FXFactory factory = Factory(FXID.FAKEBALL, prefab, FXFactory.OVERFLOW_OP.CANCEL, 1, 1);
		GameObject ball = factory.PlayFX(FXID.FAKEBALL, Vector2.zero);
		// Direction up turns the ball to 90 degrees; at 4 units per second it reaches y = 4 after
		// 1 s still opaque, is at half alpha by 1.75 s and inactive by 2.05 s.
		ball.GetComponent<FXFakeBall>().Init(Vector2.up, 4f);
		Assert.Equal(90f, ball.transform.eulerAngles.z, 3);
		Engine.Run(1f);
		Assert.Equal(4f, ball.transform.position.y, 1);
		Assert.Equal(1f, ball.GetComponent<SpriteRenderer>().color.a);
		Engine.Run(0.75f);
		Assert.Equal(0.5f, ball.GetComponent<SpriteRenderer>().color.a, 1);
		Engine.Run(0.3f);
		Assert.False(ball.activeSelf);
	}

	[Fact]
	public void Speech_DestroyAllRemovesEveryBubble()
	{
		TestGame.StartLevel();
		SpeechBubble small = SpeechManager.Instance.CreateSpeechBubble("a", SpeechManager.BUBBLESIZE.SMALL, Vector2.zero);
		SpeechBubble big = SpeechManager.Instance.CreateSpeechBubble("b", SpeechManager.BUBBLESIZE.BIG, Vector2.one);
		Engine.Step();
		SpeechManager.Instance.DestroyAllSpeechBubbles();
		Engine.Step();
		Assert.True(small == null && big == null);
	}

	[Fact]
	public void Quotes_RandomQuoteFromFile_NeverTheLastOneAgain()
	{
		World();
		Quotes quotes = new GameObject("Quotes").AddComponent<Quotes>();
		// The text mixes CRLF and LF line ends and holds a blank line; the three quotes seen show
		// the blank line skipped and the carriage return stripped.
		quotes.quotesFile = new TextAsset("Ding!\r\nToo hot\n\nWho ordered noodles?\n");
		Engine.Step();
		HashSet<string> seen = new HashSet<string>();
		string last = null;
		for (int i = 0; i < 30; i++)
		{
			string quote = quotes.GetRandomQuote();
			// Thirty draws never give the same quote twice in a row, yet all three appear.
			Assert.NotEqual(last, quote);
			seen.Add(quote);
			last = quote;
		}
		Assert.Equal(new HashSet<string> { "Ding!", "Too hot", "Who ordered noodles?" }, seen);
	}
}
