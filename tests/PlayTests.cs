// Tests the level in play: start, item waves, microwaves, explosions, lives, level end and game over.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test boots the GameMain scene through TestGame and drives it frame by frame with
/// Engine.Step and Engine.Run, feeding keys and axes through the Input setters; the helpers at the
/// top find objects and wait on conditions.
/// </summary>
public class PlayTests
{
	const Const.PLAYER_TYPE P1 = Const.PLAYER_TYPE.P1;
	const Const.PLAYER_TYPE P2 = Const.PLAYER_TYPE.P2;

	//### helpers ###############################################

	// Every component T of the scene, inactive ones too.
	static List<T> All<T>() where T : Component
	{
		List<T> list = new List<T>();
		// Searching every root with includeInactive true is what finds grabbed items, whose
		// objects are switched off on catch, and closed popups, whose objects are inactive.
		foreach (GameObject root in Engine.SceneObjects())
		{
			list.AddRange(root.GetComponentsInChildren<T>(true));
		}
		return list;
	}

	static Microwave Player(Const.PLAYER_TYPE type)
	{
		// List.Find returns null when no microwave has that player type.
		return All<Microwave>().Find(m => m.controller.playerType == type);
	}

	static Animator Footer()
	{
		// Takes the first footer found; indexing an empty list throws if the scene has none.
		return All<HUDFooter>()[0].GetComponent<Animator>();
	}

	// GameMain run up to the frame the level turns INGAME. With a pad (on Windows) P1 plays the pad
	// and P2 the keyboard; otherwise P1 plays the keyboard.
	static void ToInGame(bool withPad = false)
	{
		TestGame.Start(Const.SCENE_GAMEMAIN);
		// The platform and pad name are set after the scene starts and before its first frame
		// runs.
		if (withPad)
		{
			Application.platform = RuntimePlatform.WindowsPlayer;
			Input.SetJoystickNames("Pad");
		}
		// At most 600 frames are stepped; the assert below then fails the test rather than letting
		// a level stuck before INGAME loop forever.
		for (int i = 0; i < 600 && LevelManager.Instance.state != LevelManager.STATE.INGAME; i++)
		{
			Engine.Step();
		}
		Assert.Equal(LevelManager.STATE.INGAME, LevelManager.Instance.state);
	}

	// An item of the level's prefabs dropped from above onto a point, as a spawner drops it.
	static EdibleItem DropAt(string prefab, Vector2 at)
	{
		// A name missing from itemsPrefabList falls back to the cup noodle prefab; Instantiate
		// makes a fresh copy, so the level's prefabs are left as they are.
		EdibleItem source = SpawnManager.Instance.itemsPrefabList.Find(p => p.name == prefab) ?? SpawnManager.Instance.cupNoodlePrefab;
		EdibleItem item = Object.Instantiate(source);
		item.Drop(at);
		return item;
	}

	static void RunUntilLanded(EdibleItem item)
	{
		// Gives up after 900 frames without failing, so a caller that needs the item down must
		// check that itself.
		for (int i = 0; i < 900 && item.isDropping; i++)
		{
			Engine.Step();
		}
	}

	// The keyboard player steers its microwave with the arrows until it is close to target.
	static void WalkTo(Microwave microwave, Vector2 target)
	{
		for (int i = 0; i < 300; i++)
		{
			// Each frame holds the arrow of every axis whose gap exceeds 0.2 and releases the
			// rest, so an axis already within 0.2 stops while the other keeps moving; the walk
			// ends within 0.5 of the target or after 300 frames.
			Vector2 d = target - (Vector2)microwave.transform.position;
			if (d.magnitude < 0.5f)
			{
				break;
			}
			Input.SetKey(KeyCode.RightArrow, d.x > 0.2f);
			Input.SetKey(KeyCode.LeftArrow, d.x < -0.2f);
			Input.SetKey(KeyCode.UpArrow, d.y > 0.2f);
			Input.SetKey(KeyCode.DownArrow, d.y < -0.2f);
			Engine.Step();
		}
		// All four arrows are released even when the loop breaks early, so no held key leaks into
		// the rest of the test; the 0.3 s run that follows plays on with no arrow down.
		foreach (KeyCode key in new[] { KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.DownArrow })
		{
			Input.SetKey(key, false);
		}
		Engine.Run(0.3f);
	}

	static bool Playing(string clip)
	{
		// Looks through every channel, inactive ones included, for one playing a clip of that
		// name; a channel with no clip is skipped before its name is read.
		foreach (AudioSource channel in SoundEffectManager.Instance.GetComponentsInChildren<AudioSource>(true))
		{
			if (channel.isPlaying && null != channel.clip && channel.clip.name == clip)
			{
				return true;
			}
		}
		return false;
	}

	// The life images of a player's bar that show (active and not blinked out), e.g. "PV1 PV2".
	static string LifeShown(Const.PLAYER_TYPE player)
	{
		List<string> shown = new List<string>();
		// An image counts only when its object is active and its alpha is above zero, so a
		// blinking life shows on some frames and not others; names keep hierarchy order, and an
		// empty bar gives an empty string.
		foreach (Image image in All<HUDLifeBar>().Find(b => b.playerType == player).GetComponentsInChildren<Image>(true))
		{
			if (image.gameObject.activeSelf && image.color.a > 0f)
			{
				shown.Add(image.name);
			}
		}
		return string.Join(" ", shown);
	}

	static bool PopupOpen<T>() where T : APopup
	{
		// Reads the first popup of that type, found even when inactive, so a closed popup reports
		// false rather than being missed.
		return All<T>()[0].gameObject.activeSelf;
	}

	static void AssertRgb(Color expected, Color actual)
	{
		// Alpha is left out, so a faded or blinking sprite still matches on its tint alone.
		Assert.Equal(new Vector3(expected.r, expected.g, expected.b), new Vector3(actual.r, actual.g, actual.b));
	}

	//### features ##############################################

	[Fact]
	public void LevelStart_Counts321GoThenFightsAndStartsWaves_NoMoveOrGrabBefore()
	{
		TestGame.Start(Const.SCENE_GAMEMAIN);
		Engine.Step();
		Microwave p1 = Player(P1);
		// The carrot lands on P1 during the countdown; with the right arrow held and Space
		// toggled, the loop checks every frame that P1 stays at x = -3, grabs nothing, that no
		// wave has dropped and that the footer has had no trigger.
		EdibleItem bait = DropAt("Carrot", p1.transform.position);
		Image text = All<Popup321Go>()[0].imageText;
		List<string> shown = new List<string>();
		Input.SetKey(KeyCode.RightArrow, true);
		for (int frame = 0; LevelManager.Instance.state != LevelManager.STATE.INGAME && frame < 360; frame++)
		{
			// Space alternates each frame, so a fresh press arrives every other frame whichever
			// edge the catch reacts to.
			Input.SetKey(KeyCode.Space, frame % 2 == 0);
			Assert.Equal(-3f, p1.transform.position.x);
			Assert.Null(p1.grabbedItem);
			Assert.Single(All<EdibleItem>());
			Assert.Null(Footer().lastTrigger);
			// A sprite name is recorded only when it changes, so a text held for many frames
			// appears once and the list gives the order of distinct texts.
			if (shown.Count == 0 || shown[shown.Count - 1] != text.sprite.name)
			{
				shown.Add(text.sprite.name);
			}
			Engine.Step();
		}
		Input.SetKey(KeyCode.Space, false);
		// The bait is catchable once the countdown ends, so the empty grab during it cannot be put
		// down to distance.
		Assert.True(bait.isCatchable);
		Assert.Equal(new[] { "Text3", "Text2", "Text1", "TextGo" }, shown);
		// The switch to INGAME falls between 3.9 s and 4.3 s of game time.
		Assert.InRange(Time.time, 3.9f, 4.3f);
		Assert.False(PopupOpen<Popup321Go>());
		Assert.Equal("TriggerFight", Footer().lastTrigger);
		// Three items: the bait plus wave 1's two, already dropped when the state turns INGAME.
		Assert.Equal(3, All<EdibleItem>().Count);
		// The right arrow is still held, so within 0.3 s of INGAME P1 moves from -3 past -2.8.
		Engine.Run(0.3f);
		Input.SetKey(KeyCode.RightArrow, false);
		Assert.True(p1.transform.position.x > -2.8f);
	}

	[Fact]
	public void ItemWaves_DropOnFreeSpawnersEachInterval_ItemsBounceTwiceAndLand()
	{
		ToInGame();
		// Spawner positions as Vector2, to compare with each item's dropDestination.
		List<Vector2> spawners = All<EdibleItemSpawner>().ConvertAll(s => (Vector2)s.transform.position);
		List<EdibleItem> wave1 = All<EdibleItem>();
		Assert.Equal(2, wave1.Count);
		Assert.NotEqual(wave1[0].dropDestination, wave1[1].dropDestination);
		foreach (EdibleItem item in wave1)
		{
			Assert.Equal(EdibleItem.CATEGORY.VEGETABLE, item.category);
			Assert.True(item.isDropping);
			Assert.Contains(item.dropDestination, spawners);
			// Each item starts straight above its spawner, at y = 5.
			Assert.Equal(new Vector2(item.dropDestination.x, 5f), (Vector2)item.transform.position);
		}

		EdibleItem watched = wave1[0];
		int bounces = 0;
		float speedY = 0f;
		for (int i = 0; i < 120; i++)
		{
			Engine.Step();
			// A bounce is a frame where the vertical speed turns from negative to positive; over
			// 120 frames the watched item bounces exactly twice, then rests within 0.05 of its
			// destination's y.
			bounces += (speedY < 0f && watched.Speed.y > 0f) ? 1 : 0;
			speedY = watched.Speed.y;
		}
		Assert.Equal(2, bounces);
		Assert.False(watched.isDropping);
		Assert.InRange(watched.transform.position.y - watched.dropDestination.y, -0.05f, 0.05f);

		// Wave 2, spawnInterval (5 s) after wave 1: a vegetable and a meat.
		Engine.Run(2.9f);
		// The 120 frames above plus 2.9 s stay short of the interval, while 0.2 s more passes it
		// and wave 2 appears.
		Assert.Equal(2, All<EdibleItem>().Count);
		Engine.Run(0.2f);
		// Wave 1's items are all still present, so wave 2 is whatever was not in wave 1.
		List<EdibleItem> wave2 = All<EdibleItem>().FindAll(i => !wave1.Contains(i));
		Assert.Equal(2, wave2.Count);
		Assert.Contains(wave2, i => i.category == EdibleItem.CATEGORY.VEGETABLE);
		Assert.Contains(wave2, i => i.category == EdibleItem.CATEGORY.MEAT);
	}

	[Fact]
	public void MicrowavePlay_StickMoves_CatchGrabsNearest_TimerCountsDownThenExplodes()
	{
		ToInGame();
		Microwave p1 = Player(P1);
		Text timer = All<BubbleTimerText>().Find(t => t.player == BubbleTimerText.PLAYER.P1).GetComponentInChildren<Text>();
		List<EdibleItem> items = All<EdibleItem>();
		// Sorting by squared distance from P1 to each item's destination puts the nearest first;
		// squaring keeps the order without a square root.
		items.Sort((a, b) => (a.dropDestination - (Vector2)p1.transform.position).sqrMagnitude.CompareTo((b.dropDestination - (Vector2)p1.transform.position).sqrMagnitude));
		EdibleItem target = items[0];
		Engine.Run(1.6f);
		WalkTo(p1, target.transform.position);
		Assert.True(target.isCatchable);

		// One press grabs the target and hides its object; the timer shows whole seconds rounded
		// up, so 3 s left reads 03 and 1.8 s left, after 1.2 s, reads 02.
		TestGame.Press(KeyCode.Space);
		Assert.Same(target, p1.grabbedItem);
		Assert.False(target.gameObject.activeSelf);
		Assert.True(timer.enabled);
		Assert.Equal("03", timer.text);
		Engine.Run(1.2f);
		Assert.Equal("02", timer.text);

		// By 3.1 s after the grab the attack trigger has fired and the timer is hidden; 0.35 s
		// later the item is destroyed, which Unity's == null reports, and one explosion exists.
		Engine.Run(1.9f);
		Assert.Equal("TriggerAttack", p1.animator.lastTrigger);
		Assert.False(timer.enabled);
		Engine.Run(0.35f);
		Assert.Null(p1.grabbedItem);
		Assert.True(target == null);
		Assert.Single(All<Explosion>());
	}

	[Fact]
	public void Explosion_HitsTheOtherMicrowaveOnce_EjectsItsItem_SparesTheOwner()
	{
		// With the pad, P1 catches with Joystick1Button0 and P2, on the keyboard, with Space.
		ToInGame(withPad: true);
		Microwave p1 = Player(P1);
		Microwave p2 = Player(P2);
		EdibleItem carrot = DropAt("Carrot", p1.transform.position);
		EdibleItem steak = DropAt("Steak", p2.transform.position);
		// Only the steak is awaited; the carrot, dropped on P1 in the same frame, is caught right
		// after.
		RunUntilLanded(steak);
		TestGame.Press(KeyCode.Joystick1Button0);
		Assert.Same(carrot, p1.grabbedItem);
		// The pad's first axis moves P1 for 1 s before P2 catches; the ring found after P2's hit
		// carries the vegetable tint, so it is P1's carrot that blows.
		Input.SetJoystickAxis(0, 0, 1f);
		Engine.Run(1f);
		Input.SetJoystickAxis(0, 0, 0f);
		TestGame.Press(KeyCode.Space);
		Assert.Same(steak, p2.grabbedItem);

		float left = 0f;
		// The loop stops on the frame P2 loses a life; left holds P2's countdown from the frame
		// before, so left minus one frame is what remained at the hit.
		for (int i = 0; i < 240 && p2.Life == 3; i++)
		{
			left = p2.explosionCountdown;
			Engine.Step();
		}
		Explosion ring = All<Explosion>()[0];
		// P2 loses one life, P1, the owner of the blast, keeps all three, and the steak is
		// ejected, active and ownerless.
		Assert.Equal(2, p2.Life);
		Assert.Equal(3, p1.Life);
		Assert.Null(p2.grabbedItem);
		Assert.True(steak.gameObject.activeSelf);
		Assert.Null(steak.owner);
		// The ejected steak keeps that remainder rounded up to a whole second, e.g. 1.3 s left
		// becomes an explosionTime of 2.
		Assert.Equal(Mathf.Ceil(left - Engine.frameTime), steak.explosionTime);
		Assert.True(p2.IsParalysed());
		Assert.Equal("TriggerFreeze", p2.animator.lastTrigger);
		AssertRgb(ring.colorVegetables, ring.GetComponentInChildren<SpriteRenderer>().color);

		// The ring keeps growing until the item's range, then goes; no second hit.
		float scale = ring.transform.localScale.x;
		Engine.Step();
		// The ring still grows the frame after the hit and is gone within 0.5 s; P2 still has two
		// lives 1 s later, so it was hit once.
		Assert.True(ring.transform.localScale.x > scale);
		Engine.Run(0.5f);
		Assert.True(ring == null);
		Engine.Run(1f);
		Assert.Equal(2, p2.Life);
	}

	[Fact]
	public void LifeAndDeath_HitCostsALifeBlinksAndHidesItsImage_DeathAfterDyingTime()
	{
		ToInGame();
		Microwave p2 = Player(P2);
		SpriteRenderer sprite = p2.GetComponent<SpriteRenderer>();
		// One step after a one-life hit: two lives, invincible and the Hit clip playing.
		p2.Hit(1, ETYPE.EXPLOSION);
		Engine.Step();
		Assert.Equal(2, p2.Life);
		Assert.True(p2.IsInvinsible());
		Assert.True(Playing("Hit"));
		// Over the next 30 frames the sprite alpha takes only the values 0 and 1, and the bar
		// alternates between two and three shown lives as PV3 blinks.
		HashSet<float> alphas = new HashSet<float>();
		HashSet<string> bars = new HashSet<string>();
		for (int i = 0; i < 30; i++)
		{
			Engine.Step();
			alphas.Add(sprite.color.a);
			bars.Add(LifeShown(P2));
		}
		Assert.Equal(new HashSet<float> { 0f, 1f }, alphas);
		Assert.Equal(new HashSet<string> { "PV1 PV2", "PV1 PV2 PV3" }, bars);
		// Two seconds later invincibility is over, the sprite is opaque again and PV3 stays
		// hidden.
		Engine.Run(2f);
		Assert.False(p2.IsInvinsible());
		Assert.Equal(1f, sprite.color.a);
		Assert.Equal("PV1 PV2", LifeShown(P2));

		// A two-life hit takes both remaining lives at once and starts the Dying clip.
		p2.Hit(2, ETYPE.EXPLOSION);
		Engine.Step();
		Assert.Equal(0, p2.Life);
		Assert.True(Playing("Dying"));
		// Two frames short of dyingDuration there is no death trigger yet, and three frames more
		// cross it, so the trigger fires within that window.
		Engine.Run(p2.dyingDuration - 2 * Engine.frameTime);
		Assert.DoesNotContain("TriggerDeath", p2.animator.triggers);
		Engine.Run(3 * Engine.frameTime);
		Assert.Equal("TriggerDeath", p2.animator.lastTrigger);
	}

	[Fact]
	public void LevelEnd_FirstDeathShowsTheWinner_GreysStopsMusic_ThenGameOverPopup()
	{
		ToInGame();
		Microwave p1 = Player(P1);
		GreyScale grey = All<GreyScale>()[0];
		AudioSource music = MusicManager.Instance.GetComponent<AudioSource>();
		Assert.Equal("InGameTheme", music.clip.name);
		Assert.Equal(0f, grey._Strength);

		// A three-life hit kills P2 outright; 0.25 s later the level has ended with P1 shown as
		// winner, and the game-over flag is already set while the popup is still closed.
		Player(P2).Hit(3, ETYPE.EXPLOSION);
		Engine.Run(0.25f);
		Assert.Equal(LevelManager.STATE.LEVELEND, LevelManager.Instance.state);
		Assert.Equal("TriggerVictory", p1.animator.lastTrigger);
		Assert.Contains(Engine.SceneObjects(), go => go.name.StartsWith("Victory"));
		Assert.Equal("TriggerP1Win", Footer().lastTrigger);
		Assert.True(GameManager.Instance.isGameOverActive);
		Assert.False(PopupOpen<PopupGameOver>());

		// About 1.1 s on, the popup is open, the screen fully grey and the music clip cleared.
		Engine.Run(1.1f);
		Assert.True(PopupOpen<PopupGameOver>());
		Assert.Equal(1f, grey._Strength);
		Assert.Null(music.clip);
		// The item count stays the same over 5 more seconds, so no wave drops after the level
		// ends.
		int items = All<EdibleItem>().Count;
		Engine.Run(5f);
		Assert.Equal(items, All<EdibleItem>().Count);
	}

	/// <summary>
	/// Zero down presses confirm the first choice, retry, which reloads GameMain; one down press
	/// selects exit, which goes to the splash.
	/// </summary>
	[Theory]
	[InlineData(0, Const.SCENE_GAMEMAIN)]
	[InlineData(1, Const.SCENE_MENUSPLASH)]
	public void GameOverPopup_RetryReloadsTheLevel_ExitGoesToSplash(int downs, string scene)
	{
		ToInGame();
		Player(P2).Hit(3, ETYPE.EXPLOSION);
		Engine.Run(1.5f);
		Assert.True(PopupOpen<PopupGameOver>());
		// The old LevelManager is kept so that Unity's == null turns true once its scene unloads;
		// the loop below waits for that, up to 120 frames.
		LevelManager level = LevelManager.Instance;
		for (int i = 0; i < downs; i++)
		{
			TestGame.Press(KeyCode.DownArrow);
			Engine.Step();
		}
		TestGame.Press(KeyCode.Return);
		// From the frame the next scene loads, the level's music is back on a retry only.
		AudioSource music = MusicManager.Instance.GetComponent<AudioSource>();
		for (int i = 0; i < 120 && level != null; i++)
		{
			Engine.Step();
		}
		// The clip name is read at that moment: the in-game theme on retry, no clip on exit.
		Assert.Equal(scene == Const.SCENE_GAMEMAIN ? "InGameTheme" : null, null != music.clip ? music.clip.name : null);
		Engine.Run(1.2f);
		Assert.Equal(scene, SceneManager.GetActiveScene().name);
		Assert.True(level == null);
		Assert.False(GameManager.Instance.isGameOverActive);
		// A retry starts over: LEVELSTART, three lives for both players and the countdown popup
		// open.
		if (scene == Const.SCENE_GAMEMAIN)
		{
			Assert.Equal(LevelManager.STATE.LEVELSTART, LevelManager.Instance.state);
			Assert.Equal(3, Player(P1).Life);
			Assert.Equal(3, Player(P2).Life);
			Assert.True(PopupOpen<Popup321Go>());
		}
	}

	//### rules under the features ##############################

	[Fact]
	public void SpawnManager_Waves_RunWave1ToWave10ThenStop_Wave10DropsTheCupNoodleAtTheCentre()
	{
		TestGame.Start(Const.SCENE_GAMEMAIN);
		// The interval is cut to 0.25 s before the first frame so all ten waves fit in the run.
		SpawnManager.Instance.spawnInterval = 0.25f;
		StringWriter log = new StringWriter();
		// Log output is captured so the ApplyWave lines can be read back.
		Debug.writer = log;
		// INGAME at about 4 s, then a wave every 0.25 s: ten waves well within 7 s.
		Engine.Run(7.2f);
		// Wave 10 comes at about 4 + 9 × 0.25 = 6.25 s, so a wave 11 would fall near 6.5 s, inside
		// the 7.2 s run; the exact list thus shows the waves stop.
		List<string> waves = new List<string>();
		foreach (string line in log.ToString().Split('\n'))
		{
			if (line.StartsWith("ApplyWave "))
			{
				// Trim drops trailing whitespace such as a carriage return, and Substring(10)
				// drops the 10-character "ApplyWave " prefix.
				waves.Add(line.Trim().Substring(10));
			}
		}
		Assert.Equal(new[] { "WAVE1", "WAVE2", "WAVE3", "WAVE4", "WAVE5", "WAVE6", "WAVE7", "WAVE8", "WAVE9", "WAVE10" }, waves);
		Assert.Equal(SpawnManager.WAVE_TYPE.UNDEFINED, SpawnManager.Instance.GetNextWave(SpawnManager.WAVE_TYPE.WAVE10));
		EdibleItem noodle = All<EdibleItem>().Find(i => i.category == EdibleItem.CATEGORY.CUP_NOODLE);
		// Wave 10's cup noodle drops at the centre: destination (0, 0) and x = 0.
		Assert.Equal(Vector2.zero, noodle.dropDestination);
		Assert.Equal(0f, noodle.transform.position.x);
	}

	[Fact]
	public void SpawnManager_Wave_TakesOnlyFreeSpawners_SkipsTheDropWhenNoneIsFree()
	{
		ToInGame();
		// Wave 1 took two spawners; one item per wave 3 takes the rest, the last two waves find none.
		int spawners = All<EdibleItemSpawner>().Count;
		for (int i = 0; i < spawners; i++)
		{
			SpawnManager.Instance.ApplyWave(SpawnManager.WAVE_TYPE.WAVE3);
		}
		// Wave 1's two items plus the repeated waves' drops equal the spawner count with no
		// destination twice, so no spawner got two items and the waves that found none dropped
		// nothing.
		List<Vector2> destinations = All<EdibleItem>().ConvertAll(i => i.dropDestination);
		Assert.Equal(spawners, destinations.Count);
		Assert.Equal(spawners, new HashSet<Vector2>(destinations).Count);
	}

	[Fact]
	public void EdibleItem_Drop_CatchableOnlyAfterTheSecondBounce()
	{
		ToInGame();
		Microwave p1 = Player(P1);
		EdibleItem item = DropAt("Carrot", p1.transform.position);
		int bounces = 0;
		int inRangeBefore = 0;
		float speedY = 0f;
		// Catch pressed every other frame while the item falls through the microwave and bounces.
		for (int i = 0; i < 150 && null == p1.grabbedItem; i++)
		{
			Input.SetKey(KeyCode.Space, i % 2 == 0);
			Engine.Step();
			bounces += (speedY < 0f && item.Speed.y > 0f) ? 1 : 0;
			speedY = item.Speed.y;
			// Until the second bounce the item must stay uncatchable and ungrabbed although Space
			// keeps being pressed.
			if (bounces < 2)
			{
				Assert.False(item.isCatchable);
				Assert.Null(p1.grabbedItem);
				// Frames spent within grabRange of P1 are counted; needing more than 10 shows the
				// refusal came from the bounces, not from distance.
				inRangeBefore += ((item.transform.position - p1.transform.position).magnitude < item.grabRange) ? 1 : 0;
			}
		}
		Input.SetKey(KeyCode.Space, false);
		Assert.True(inRangeBefore > 10);
		Assert.Equal(2, bounces);
		// The item is grabbed once the second bounce is done, which also ends the loop.
		Assert.Same(item, p1.grabbedItem);
	}

	/// <summary>
	/// Cases: a free microwave 0.5 away can catch; 1.5 away it cannot; holding an item, even 0.5
	/// away it cannot.
	/// </summary>
	[Theory]
	[InlineData(0.5f, false, true)]
	[InlineData(1.5f, false, false)]
	[InlineData(0.5f, true, false)]
	public void EdibleItem_CatchableOnlyWithinGrabRangeOfAFreeMicrowave(float distance, bool holding, bool catchable)
	{
		ToInGame();
		Microwave p1 = Player(P1);
		Vector2 at = p1.transform.position;
		// The held carrot drops on P1 itself and is taken by the first press in the holding case,
		// with one frame run after that press before catchability is read.
		EdibleItem held = holding ? DropAt("Carrot", at) : null;
		EdibleItem item = DropAt("Carrot", at + new Vector2(distance, 0f));
		RunUntilLanded(item);
		if (holding)
		{
			TestGame.Press(KeyCode.Space);
			Assert.Same(held, p1.grabbedItem);
			Engine.Step();
		}
		Assert.Equal(catchable, item.isCatchable);
		// A second press grabs the item exactly when it was catchable.
		TestGame.Press(KeyCode.Space);
		Assert.Equal(catchable, p1.grabbedItem == item);
	}

	[Fact]
	public void Microwave_CatchingAnExplodeAtOnceItem_ExplodesWithoutTimer()
	{
		ToInGame();
		Microwave p1 = Player(P1);
		// Dropped on P1 and caught as soon as it is catchable, the noodle makes P1 attack at once
		// with a countdown at or below zero; 0.3 s later it is destroyed and the explosion sprite
		// is white.
		EdibleItem noodle = DropAt("CupNoodle", p1.transform.position);
		for (int i = 0; i < 900 && !noodle.isCatchable; i++)
		{
			Engine.Step();
		}
		TestGame.Press(KeyCode.Space);
		Assert.Equal("TriggerAttack", p1.animator.lastTrigger);
		Assert.True(p1.explosionCountdown <= 0f);
		Engine.Run(0.3f);
		Assert.True(noodle == null);
		Assert.Null(p1.grabbedItem);
		AssertRgb(Color.white, All<Explosion>()[0].GetComponentInChildren<SpriteRenderer>().color);
	}

	/// <summary>
	/// P2 sits 2 to the right of P1 and the third microwave 2 or 3 to the left; at 2 it is hit like
	/// P2, at 3 it keeps its lives, and in both cases P1, which exploded, loses none while P2 loses
	/// exactly one.
	/// </summary>
	[Theory]
	[InlineData(2f, true)]
	[InlineData(3f, false)]
	public void Explosion_HitsEveryTargetOfItsFirstHitFrameOnly_NeverItsOwner(float thirdDistance, bool thirdHit)
	{
		ToInGame();
		Microwave p1 = Player(P1);
		Microwave p2 = Player(P2);
		// A third microwave, as far from the blast as P2 or farther.
		Microwave third = Object.Instantiate(p2);
		Vector3 at = p1.transform.position;
		p2.transform.position = at + new Vector3(2f, 0f, 0f);
		third.transform.position = at - new Vector3(thirdDistance, 0f, 0f);
		Engine.Step();
		p1.Explode();
		Engine.Run(1f);
		Assert.Equal(3, p1.Life);
		Assert.Equal(2, p2.Life);
		Assert.Equal(thirdHit ? 2 : 3, third.Life);
	}

	[Fact]
	public void Microwave_EjectedItem_KeepsItsRemainingTimeRoundedUp()
	{
		ToInGame();
		Microwave p1 = Player(P1);
		Microwave p2 = Player(P2);
		EdibleItem carrot = DropAt("Carrot", p2.transform.position);
		// GrabItem starts P2's countdown without a key press; 1.4 s later P1 is put 1.5 to the
		// left and exploded.
		p2.GrabItem(carrot);
		Engine.Run(1.4f);
		p1.transform.position = p2.transform.position - new Vector3(1.5f, 0f, 0f);
		p1.Explode();
		float left = 0f;
		// Stops on the frame P2 drops the carrot; left, the countdown just before, lies between
		// 1.05 and 1.5, so the carrot's explosionTime comes out 2 after rounding up.
		for (int i = 0; i < 60 && null != p2.grabbedItem; i++)
		{
			left = p2.explosionCountdown;
			Engine.Step();
		}
		Assert.Null(p2.grabbedItem);
		Assert.InRange(left, 1.05f, 1.5f);
		Assert.Equal(2f, carrot.explosionTime);
		Assert.True(carrot.gameObject.activeSelf);
		Assert.Null(carrot.owner);
	}

	[Fact]
	public void Alive_HitDuringInvincibility_CostsNothing()
	{
		ToInGame();
		Microwave p2 = Player(P2);
		p2.Hit(1, ETYPE.EXPLOSION);
		// The second hit, 0.3 s after the first, falls within invincibility and costs nothing;
		// after 2.2 s the bar shows two lives and a third hit costs one.
		Engine.Run(0.3f);
		p2.Hit(1, ETYPE.EXPLOSION);
		Assert.Equal(2, p2.Life);
		Engine.Run(2.2f);
		Assert.Equal("PV1 PV2", LifeShown(P2));
		p2.Hit(1, ETYPE.EXPLOSION);
		Assert.Equal(1, p2.Life);
	}

	[Fact]
	public void HUDLifeBar_HitDuringTheLastBlink_StillShowsExactlyTheRemainingLives()
	{
		ToInGame();
		Microwave p2 = Player(P2);
		p2.Hit(1, ETYPE.EXPLOSION);
		// Past the invincibility, PV3 still blinking (shown at this moment).
		Engine.Run(1.15f);
		// This hit lands, leaving one life; once both blinks are over only PV1 shows, neither PV2
		// nor the still-blinking PV3.
		p2.Hit(1, ETYPE.EXPLOSION);
		Engine.Run(2.1f);
		Assert.Equal(1, p2.Life);
		Assert.Equal("PV1", LifeShown(P2));
	}

	/// <summary>
	/// Case one kills P1 only, so P2 wins; case two kills both in the same frame, a draw.
	/// </summary>
	[Theory]
	[InlineData(true, false, "TriggerP2Win")]
	[InlineData(true, true, "TriggerDraw")]
	public void LevelEnd_FooterShowsTheSurvivorOrADraw(bool p1Dies, bool p2Dies, string result)
	{
		ToInGame();
		Microwave p2 = Player(P2);
		if (p1Dies)
		{
			Player(P1).Hit(3, ETYPE.EXPLOSION);
		}
		if (p2Dies)
		{
			p2.Hit(3, ETYPE.EXPLOSION);
		}
		Engine.Run(0.3f);
		// The footer gets exactly one result after TriggerFight, even with two deaths, and P2 gets
		// the victory trigger only when it survives.
		Assert.Equal(new[] { "TriggerFight", result }, Footer().triggers);
		Assert.Equal(!p2Dies, p2.animator.triggers.Contains("TriggerVictory"));
		Assert.True(GameManager.Instance.isGameOverActive);
	}
}
