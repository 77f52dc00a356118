// Tests pause, change controls, end screen and input, through the example's scenes.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Plays scenes through simulated input and checks pause, key rebinding, the end screen and input
/// mapping per platform. The checks assert on GameManager, player 1's microwave and the popups.
/// </summary>
public class PauseInputTests
{
	// The component T of the scene, inactive objects included.
	static T Get<T>() where T : Component
	{
		// Returns the first match over the roots in the order the engine gives them, or null when
		// no root holds one.
		foreach (GameObject root in Engine.SceneObjects())
		{
			T found = root.GetComponentInChildren<T>(true);
			if (null != found)
			{
				return found;
			}
		}
		return null;
	}

	static Microwave P1()
	{
		// Looks player 1 up by name in the WorldAtlas. A non-null entry of another type makes the
		// cast throw.
		return (Microwave)WorldAtlas.Instance.GetByName("MicrowaveP1");
	}

	// A key down for one frame, then up for one frame, as a player taps it.
	static void Tap(KeyCode key)
	{
		TestGame.Press(key);
		Engine.Step();
	}

	static void Pause()
	{
		TestGame.Press(KeyCode.Escape);
		// 0.2 s after Escape is what the tests wait before reading pause state and popups.
		Engine.Run(0.2f);
	}

	// Steers the keyboard player's microwave with the arrows until it stands near target.
	static void WalkTo(Microwave m, Vector3 target)
	{
		KeyCode[] arrows = { KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.DownArrow };
		// Stops after 600 frames or within 0.3 units. The 0.1 band per axis drops a key once that
		// axis is close. For example, d = (0.5, -0.05) holds only Right.
		for (int i = 0; i < 600 && (m.transform.position - target).magnitude > 0.3f; i++)
		{
			Vector3 d = target - m.transform.position;
			Input.SetKey(arrows[0], d.x > 0.1f);
			Input.SetKey(arrows[1], d.x < -0.1f);
			Input.SetKey(arrows[2], d.y > 0.1f);
			Input.SetKey(arrows[3], d.y < -0.1f);
			Engine.Step();
		}
		foreach (KeyCode key in arrows)
		{
			Input.SetKey(key, false);
		}
		// All arrows are released, then 0.5 s more runs before the caller acts.
		Engine.Run(0.5f);
	}

	// The nearest edible item to the microwave.
	static EdibleItem NearestItem(Microwave m)
	{
		List<IAtlasItem> items = new List<IAtlasItem>();
		// Fills the list by ref with every EDIBLE_ITEM. Comparing squared distances keeps the
		// closest, and the result is null when the list is empty.
		WorldAtlas.Instance.GetByETYPE(ETYPE.EDIBLE_ITEM, ref items);
		EdibleItem best = null;
		foreach (EdibleItem item in items)
		{
			if (null == best || (item.transform.position - m.transform.position).sqrMagnitude < (best.transform.position - m.transform.position).sqrMagnitude)
			{
				best = item;
			}
		}
		return best;
	}

	// TestGame.Start, with the platform and the pads plugged in before the scene boots.
	static void Boot(RuntimePlatform platform, params string[] pads)
	{
		// Platform and pads go to Start itself, so the first Step already sees them.
		TestGame.Start(Const.SCENE_MENUSPLASH, platform, pads);
		Engine.Step();
	}

	//### features ##############################################

	[Fact]
	public void Pause_EscapeFreezesGreysAndOpensPopup_EscapeResumes()
	{
		// Escape during the 3-2-1-GO leaves the countdown running.
		TestGame.Start(Const.SCENE_GAMEMAIN);
		// At 1.5 s the countdown is still running, so this Escape is ignored. Five seconds more
		// reach INGAME.
		Engine.Run(1.5f);
		Pause();
		Assert.False(GameManager.Instance.isPauseActive);
		Engine.Run(5f);
		Assert.Equal(LevelManager.STATE.INGAME, LevelManager.Instance.state);

		Microwave p1 = P1();
		Pause();
		Assert.True(GameManager.Instance.isPauseActive);
		Assert.True(p1.isPaused);
		// GreyScale strength is 1 while paused and 0 once resumed.
		Assert.Equal(1f, TestGame.Find<GreyScale>()._Strength);
		Assert.True(Get<PopupPause>().gameObject.activeInHierarchy);
		float x = p1.transform.position.x;
		// Holding right for 0.5 s while paused must not move the microwave at all. After resuming,
		// the same hold moves it more than 0.5 units.
		TestGame.Hold(0.5f, KeyCode.RightArrow);
		Assert.Equal(x, p1.transform.position.x);

		TestGame.Press(KeyCode.Escape);
		Engine.Run(0.2f);
		Assert.False(GameManager.Instance.isPauseActive);
		Assert.False(p1.isPaused);
		Assert.Equal(0f, TestGame.Find<GreyScale>()._Strength);
		Assert.False(Get<PopupPause>().gameObject.activeInHierarchy);
		TestGame.Hold(0.5f, KeyCode.RightArrow);
		Assert.True(p1.transform.position.x > x + 0.5f);
	}

	[Fact]
	public void ChangeControls_RebindsKeysInTurnThenBackToPause()
	{
		TestGame.StartLevel();
		Pause();
		// Two downs and Return open the change-controls popup from the pause menu.
		Tap(KeyCode.DownArrow);
		Tap(KeyCode.DownArrow);
		Tap(KeyCode.Return);
		Engine.Run(0.1f);
		Assert.True(Get<PopupChangeControls>().gameObject.activeInHierarchy);

		// One key per GameInput.BUTTON, in its order: CATCH first, MENU_UNPAUSE eighth.
		KeyCode[] keys = { KeyCode.C, KeyCode.T, KeyCode.G, KeyCode.H, KeyCode.Return, KeyCode.Backspace, KeyCode.P, KeyCode.P, KeyCode.N, KeyCode.M };
		foreach (KeyCode key in keys)
		{
			Tap(key);
		}
		// After the last key the popup closes by itself and the pause popup shows again.
		Engine.Run(0.1f);
		Assert.False(Get<PopupChangeControls>().gameObject.activeInHierarchy);
		Assert.True(Get<PopupPause>().gameObject.activeInHierarchy);

		// P, given as the eighth key and so bound to MENU_UNPAUSE, resumes the game.
		TestGame.Press(KeyCode.P);
		Engine.Run(0.2f);
		Assert.False(GameManager.Instance.isPauseActive);

		Microwave p1 = P1();
		WalkTo(p1, NearestItem(p1).transform.position);
		// Near the item, Space no longer catches, but C, given first and so bound to CATCH, does.
		TestGame.Press(KeyCode.Space);
		Assert.Null(p1.grabbedItem);
		TestGame.Press(KeyCode.C);
		Assert.NotNull(p1.grabbedItem);
	}

	[Fact]
	public void EndScreen_AfterFadeAnyKeyReturnsToSplash()
	{
		TestGame.Start(Const.SCENE_ENDSCREEN);
		// Return in the first second is ignored and the scene stays. After 2 s in total, Space
		// returns to the splash.
		TestGame.Press(KeyCode.Return);
		Engine.Run(1f);
		Assert.Equal(Const.SCENE_ENDSCREEN, SceneManager.GetActiveScene().name);
		Engine.Run(1f);
		TestGame.Press(KeyCode.Space);
		Engine.Run(1f);
		Assert.Equal(Const.SCENE_MENUSPLASH, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void Input_PadsInOrderThenKeyboard_AzertyOnFrench()
	{
		CultureInfo saved = CultureInfo.CurrentUICulture;
		try
		{
			CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
			Boot(RuntimePlatform.WindowsPlayer, "Pad A", "Pad B");
			List<PlayerInput> inputs = GameManager.Instance.localPlayerInputs;
			Assert.Equal(3, inputs.Count);
			Assert.False(inputs[0].IsKeyboard());
			Assert.False(inputs[1].IsKeyboard());
			Assert.True(inputs[2].IsKeyboard());

			// The second pad's A (Joystick2Button0) catches for the second player only.
			TestGame.Press((KeyCode)(350 + 20 * 1 + 0));
			Assert.False(inputs[0].GetButtonDown(GameInput.BUTTON.CATCH));
			Assert.True(inputs[1].GetButtonDown(GameInput.BUTTON.CATCH));
			// SetJoystickAxis(0, 0, 1f) must reach only the first pad, as x = 1.
			Input.SetJoystickAxis(0, 0, 1f);
			Engine.Step();
			Assert.Equal(new Vector2(1f, 0f), inputs[0].GetAxis());
			Assert.Equal(Vector2.zero, inputs[1].GetAxis());

			// AZERTY: Z is up, W is nothing.
			TestGame.Hold(0f, KeyCode.Z);
			Assert.Equal(1f, inputs[2].GetAxis().y);
			TestGame.Hold(0f, KeyCode.W);
			Assert.Equal(0f, inputs[2].GetAxis().y);

			// Rebooting under en-US with no pad makes the keyboard input 0, where W moves up.
			CultureInfo.CurrentUICulture = new CultureInfo("en-US");
			Boot(RuntimePlatform.WindowsPlayer);
			Assert.True(GameManager.Instance.localPlayerInputs[0].IsKeyboard());
			TestGame.Hold(0f, KeyCode.W);
			Assert.Equal(1f, GameManager.Instance.localPlayerInputs[0].GetAxis().y);
		}
		finally
		{
			CultureInfo.CurrentUICulture = saved;
		}
	}

	//### rules under the features ##############################

	[Fact]
	public void PausePopup_Exit_LoadsSplash()
	{
		TestGame.StartLevel();
		Pause();
		// Three downs and Return choose Exit. After the load, pause must be off in the splash.
		for (int i = 0; i < 3; i++)
		{
			Tap(KeyCode.DownArrow);
		}
		Tap(KeyCode.Return);
		Engine.Run(1f);
		Assert.Equal(Const.SCENE_MENUSPLASH, SceneManager.GetActiveScene().name);
		Assert.False(GameManager.Instance.isPauseActive);
	}

	[Fact]
	public void EndScreen_ClickAfterFade_ReturnsToSplash()
	{
		TestGame.Start(Const.SCENE_ENDSCREEN);
		// Two seconds let the end screen's fade finish before the click.
		Engine.Run(2f);
		TestGame.Click(640f, 360f);
		Engine.Run(1f);
		Assert.Equal(Const.SCENE_MENUSPLASH, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void Input_MacPadLayout_AndNoPadLayoutOnLinux()
	{
		// On macOS the pad is input 0 and the keyboard input 1. Code 350 + 16 must read as catch
		// for the pad.
		Boot(RuntimePlatform.OSXPlayer, "Pad A");
		List<PlayerInput> inputs = GameManager.Instance.localPlayerInputs;
		TestGame.Press((KeyCode)(350 + 16));
		Assert.True(inputs[0].GetButtonDown(GameInput.BUTTON.CATCH));
		Assert.True(inputs[1].IsKeyboard());

		// Linux has no pad layout: the keyboard goes to the first player, the pad's player gets nothing.
		Boot(RuntimePlatform.LinuxPlayer, "Pad A");
		inputs = GameManager.Instance.localPlayerInputs;
		Assert.True(inputs[0].IsKeyboard());
		// Pressing code 350 must not register catch for input 1.
		TestGame.Press((KeyCode)350);
		Assert.False(inputs[1].GetButtonDown(GameInput.BUTTON.CATCH));
	}

	[Fact]
	public void Input_AssignButton_RebindsOnlyThatPlayersButton()
	{
		Boot(RuntimePlatform.WindowsPlayer, "Pad A");
		// Rebinds catch for input 1, the keyboard behind the pad. L then catches and Space no
		// longer does, while code 350 still catches for the pad at input 0.
		GameInput.AssignButton(GameInput.BUTTON.CATCH, 1, KeyCode.K, KeyCode.L);
		TestGame.Press(KeyCode.L);
		Assert.True(GameManager.Instance.localPlayerInputs[1].GetButtonDown(GameInput.BUTTON.CATCH));
		TestGame.Press(KeyCode.Space);
		Assert.False(GameManager.Instance.localPlayerInputs[1].GetButtonDown(GameInput.BUTTON.CATCH));
		TestGame.Press((KeyCode)350);
		Assert.True(GameManager.Instance.localPlayerInputs[0].GetButtonDown(GameInput.BUTTON.CATCH));
	}
}
