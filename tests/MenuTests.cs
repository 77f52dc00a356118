// Tests the main menu: its popups, the team choice and the menu buttons.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Drives the main menu through taps, clicks and a set mouse position. Popups and buttons are found
/// through component lookups that include inactive objects.
/// </summary>
public class MenuTests
{
	/// <summary>
	/// Gathers every T under every root, inactive ones included. The helpers below do their own
	/// filtering of this list.
	/// </summary>
	static List<T> All<T>() where T : Component
	{
		List<T> list = new List<T>();
		foreach (GameObject root in Engine.SceneObjects())
		{
			list.AddRange(root.GetComponentsInChildren<T>(true));
		}
		return list;
	}

	// The one open popup.
	static POPUPTYPE Open()
	{
		// Keeps only popups that are active and enabled. Assert.Single fails when none or more
		// than one is open, and every popup check relies on that.
		List<APopup> open = All<APopup>().FindAll(p => p.isActiveAndEnabled);
		Assert.Single(open);
		return open[0].GetPopupType();
	}

	static string Selected()
	{
		// Finds the first active, enabled button whose selected flag is set. The null-conditional
		// yields null when no button is selected.
		return All<ButtonMenu>().Find(b => b.isActiveAndEnabled && b.selected)?.name;
	}

	static T Named<T>(string name) where T : Component
	{
		// Matches by name over every T, inactive ones included, and returns null when there is
		// none.
		return All<T>().Find(c => c.name == name);
	}

	// Whether the team button shows the cursor of that player number.
	static bool Cursor(string button, int player)
	{
		// Reads activeSelf of the child at cursors/cursorN. The cursor therefore counts as shown
		// even while a parent is inactive.
		return Named<ButtonMultipleController>(button).transform.Find("cursors/cursor" + player).gameObject.activeSelf;
	}

	// A key down for one frame, then a frame with it up, as a player taps it.
	static void Tap(KeyCode key)
	{
		TestGame.Press(key);
		Engine.Step();
	}

	static void StartMenu(bool withPad = false)
	{
		TestGame.Start(Const.SCENE_MENUMAIN);
		// When asked for, the pad is plugged in after Start and before the 1.6 s run, which also
		// lets the opening fade end.
		if (withPad)
		{
			Application.platform = RuntimePlatform.WindowsPlayer;
			Input.SetJoystickNames("Pad");
		}
		Engine.Run(1.6f);
		Assert.Equal(POPUPTYPE.MAIN, Open());
	}

	//### features ##############################################

	[Fact]
	public void MainMenu_1PDifficultyThenTeamChoice_RecordsSettingsAndStartsTheGame()
	{
		StartMenu();
		PlayerInput keyboard = GameManager.Instance.GetKeyboardInput();
		// Return on the default 1P button opens the AI popup and records one player.
		Tap(KeyCode.Return);
		Assert.Equal(POPUPTYPE.AI, Open());
		Assert.Equal(1, SettingsManager.Instance.nbPlayer);

		// One step down and Return choose medium AI for red. The keyboard becomes player 1, with
		// its cursor on NoSelection.
		Tap(KeyCode.DownArrow);
		Tap(KeyCode.Return);
		Assert.Equal(POPUPTYPE.TEAM, Open());
		Assert.Equal(SettingsManager.CONTROLTYPE.AI_MEDIUM, SettingsManager.Instance.redTeam);
		Assert.Equal(1, keyboard.playerNumber);
		Assert.True(Cursor("NoSelection", 1));

		// Right moves player 1's cursor to Blue. Confirming records human 1 for blue, keeps red as
		// AI, stores the keyboard as inputP1 and starts the load.
		Tap(KeyCode.RightArrow);
		Assert.True(Cursor("Blue", 1));
		Assert.False(Cursor("NoSelection", 1));
		Tap(KeyCode.Return);
		Assert.Equal(SettingsManager.CONTROLTYPE.HUMAN_1, SettingsManager.Instance.blueTeam);
		Assert.Equal(SettingsManager.CONTROLTYPE.AI_MEDIUM, SettingsManager.Instance.redTeam);
		Assert.Same(keyboard, SettingsManager.Instance.inputP1);
		Assert.True(GameManager.Instance.IsSceneLoading());
		Engine.Run(0.6f);
		Assert.Equal(Const.SCENE_GAMEMAIN, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void MenuButtons_StickMouseOverClickValidateAndCancel_RaiseEventsWithThePlayersInput()
	{
		StartMenu();
		PlayerInput keyboard = GameManager.Instance.GetKeyboardInput();
		List<(GameEventTypes, PlayerInput)> raised = new List<(GameEventTypes, PlayerInput)>();
		// Each event is logged together with the input it carries, so the final list checks both
		// order and which player acted.
		EventManager.EventDelegate<InputEvent> record = e => raised.Add((e.TypeEvent, e.input));
		foreach (GameEventTypes type in new[] { GameEventTypes.MENU_MAIN_RULES, GameEventTypes.MENU_RULES_BACK, GameEventTypes.MENU_MAIN_2P })
		{
			EventManager.AddListener(type, record);
		}
		Assert.Equal("1P", Selected());

		// A disabled button takes neither a click nor validate; with every button disabled the
		// stick leaves the selection where it is.
		ButtonMenu[] buttons = All<PopupMain>()[0].GetComponentsInChildren<ButtonMenu>();
		// Index 0 is 1P, the selected button. With it disabled, neither the click nor Return may
		// leave the main popup.
		buttons[0].enabled = false;
		TestGame.Click(640f, 420f);
		// Moving the mouse to the origin stops hover from changing the selection before the next
		// key.
		Input.SetMousePosition(Vector3.zero);
		Tap(KeyCode.Return);
		Assert.Equal(POPUPTYPE.MAIN, Open());
		foreach (ButtonMenu button in buttons)
		{
			button.enabled = false;
		}
		Tap(KeyCode.DownArrow);
		Assert.Equal("1P", Selected());
		foreach (ButtonMenu button in buttons)
		{
			button.enabled = true;
		}

		// Mouse over Rules selects it, a click triggers it.
		Input.SetMousePosition(new Vector3(640f, 260f, 0f));
		// Two frames give hover time to register before the selection is read.
		Engine.Run(2 * Engine.frameTime);
		Assert.Equal("Rules", Selected());
		TestGame.Click(640f, 260f);
		Input.SetMousePosition(Vector3.zero);
		Engine.Step();
		Assert.Equal(POPUPTYPE.RULES, Open());

		// Cancel raises the popup's back signal.
		Tap(KeyCode.Escape);
		Assert.Equal(POPUPTYPE.MAIN, Open());

		// The stick moves the selection, validate triggers it.
		Assert.Equal("1P", Selected());
		Tap(KeyCode.DownArrow);
		Assert.Equal("2P", Selected());
		Tap(KeyCode.Return);
		Assert.Equal(POPUPTYPE.TEAM, Open());
		// Mouse, cancel key and stick all report the keyboard input.
		Assert.Equal(new[] { (GameEventTypes.MENU_MAIN_RULES, keyboard), (GameEventTypes.MENU_RULES_BACK, keyboard), (GameEventTypes.MENU_MAIN_2P, keyboard) }, raised);
	}

	//### rules under the features ##############################

	[Theory]
	[InlineData(3, KeyCode.Return, Const.SCENE_GAMEMAIN)]
	[InlineData(0, KeyCode.Escape, Const.SCENE_MENUSPLASH)]
	public void MainMenu_PlayStartsTheGame_CancelGoesBackToSplash(int downs, KeyCode key, string scene)
	{
		// Button order is 1P, 2P, Rules, Play. Three downs reach Play, so Return starts the game,
		// while Escape with no move goes back to the splash.
		StartMenu();
		for (int i = 0; i < downs; i++)
		{
			Tap(KeyCode.DownArrow);
		}
		Tap(key);
		Engine.Run(0.6f);
		Assert.Equal(scene, SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Traces with the order 1P, 2P, Rules, Play: Up from 1P wraps to Play, and four downs wrap
	/// back to 1P. With 2P disabled, Down from 1P skips to Rules, and Down then Up lands on 1P
	/// again.
	/// </summary>
	[Theory]
	[InlineData(0, -1, KeyCode.UpArrow, "Play")]
	[InlineData(3, -1, KeyCode.DownArrow, "1P")]
	[InlineData(0, 1, KeyCode.DownArrow, "Rules")]
	[InlineData(1, 1, KeyCode.UpArrow, "1P")]
	public void ButtonsInputHandler_Stick_WrapsAroundAndSkipsDisabledButtons(int downs, int disabled, KeyCode key, string expected)
	{
		StartMenu();
		// A disabled value of -1 leaves every button enabled.
		if (disabled >= 0)
		{
			All<PopupMain>()[0].GetComponentsInChildren<ButtonMenu>()[disabled].enabled = false;
		}
		for (int i = 0; i < downs; i++)
		{
			Tap(KeyCode.DownArrow);
		}
		Tap(key);
		Assert.Equal(expected, Selected());
	}

	[Fact]
	public void PopupTeam_NumbersPlayers_CancelFreesANumber_APluggedPadTakesTheKeyboardsSlot()
	{
		StartMenu(withPad: true);
		List<PlayerInput> inputs = GameManager.Instance.localPlayerInputs;
		PlayerInput pad = inputs[0];
		PlayerInput keyboard = inputs[1];
		Assert.Same(pad, GameManager.Instance.mainPlayerInput);
		// The pad is main, so choosing 2P numbers the pad 1 and the keyboard 2.
		Tap(KeyCode.DownArrow);
		Tap(KeyCode.Return);
		Assert.Equal(POPUPTYPE.TEAM, Open());
		Assert.Equal(2, SettingsManager.Instance.nbPlayer);
		Assert.Equal(1, pad.playerNumber);
		Assert.Equal(2, keyboard.playerNumber);

		// The keyboard player picks red, then cancels that choice, then leaves.
		Tap(KeyCode.LeftArrow);
		Assert.True(Cursor("Red", 2));
		Tap(KeyCode.Return);
		// Confirming red stores the keyboard on the button, records human 2 and sets inputP2.
		Assert.Same(keyboard, Named<ButtonMultipleController>("Red").selectedInput);
		Assert.Equal(SettingsManager.CONTROLTYPE.HUMAN_2, SettingsManager.Instance.redTeam);
		Assert.Same(keyboard, SettingsManager.Instance.inputP2);
		// The first Escape only undoes the team choice and moves the cursor back to NoSelection.
		// The second makes that player leave, keeping 2 as its last number.
		Tap(KeyCode.Escape);
		Assert.Null(Named<ButtonMultipleController>("Red").selectedInput);
		Assert.True(Cursor("NoSelection", 2));
		Tap(KeyCode.Escape);
		Assert.Equal(2, keyboard.lastPlayerNumber);
		// Still a slot to fill, so it comes back at once, with the free number.
		Assert.Equal(2, keyboard.playerNumber);
		Assert.Equal(1, pad.playerNumber);
		Assert.Equal(POPUPTYPE.TEAM, Open());

		// A second pad takes the third list slot and number 2, with its cursor on NoSelection. The
		// keyboard drops to 0 and the first pad keeps 1.
		Input.SetJoystickNames("Pad", "Pad2");
		Engine.Run(2 * Engine.frameTime);
		Assert.Equal(3, inputs.Count);
		Assert.Equal(0, keyboard.playerNumber);
		Assert.Equal(2, inputs[2].playerNumber);
		Assert.True(Cursor("NoSelection", 2));
		Assert.Equal(1, pad.playerNumber);
	}
}
