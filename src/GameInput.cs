/*
 * Builds per-player input bindings on TeamUtility's InputManager. Awake loads template
 * configurations for each platform's gamepad and for the keyboard, and creates an empty runtime
 * configuration. Each AddController call copies one template's axes into that configuration, with
 * the player id added to every name. The static queries look up those suffixed names, so all of
 * them need Awake to have run, and a player's names exist only after AddController has run for
 * that player. ResetControls empties the runtime configuration and frees every device for a new
 * assignment.
 */
using UnityEngine;
using TeamUtility.IO;
//-----------------------------------------------------------
public class GameInput : MonoBehaviour {

	// VARIABLES //
	private static GameInput _instance = null;

	private const string	InputXBox360MacId		= "360Mac";
	private const string	InputXBox360PCId		= "360PC";
	private const string	InputJXDS7300AndroidId	= "JXDS7300Android";
	private const string	InputKeyboardQWERTYId	= "KeyboardQWERTY";
	private const string	InputKeyboardAZERTYId	= "KeyboardAZERTY";

	private InputConfiguration configXBox360Mac;
	private InputConfiguration configXBox360PC;
	private InputConfiguration configJXDS7300Android;
	private InputConfiguration configKeyboard;

	private InputConfiguration currentConfig;

	/// <summary>
	/// Counts the joysticks already handed out; the next joystick player gets this value as its
	/// Unity joystick number.
	/// </summary>
	private int nbJoystickUsed;
	private bool keyboardUsed;

	//------------------------	
	public enum AXIS {
		HORIZONTAL,
		VERTICAL,
		HORIZONTAL_DPAD,
		VERTICAL_DPAD,
		HORIZONTAL_RIGHTSTICK,
		VERTICAL_RIGHTSTICK,
		TRIGGER_LEFT,
		TRIGGER_RIGHT,
		MOUSE_X,
		MOUSE_Y,
	}
	/// <summary>
	/// Indexed by the AXIS value, so the entries must stay in the same order as the enum.
	/// </summary>
	private string[] axisIdTab = { 
		"Horizontal", 
		"Vertical",
		"HorizontalDpad",
		"VerticalDpad",
		"HorizontalRightStick",
		"VerticalRightStick",
		"TriggerLeft",
		"TriggerRight",
		"Mouse X",
		"Mouse Y",
	};
	//	------------------

	public enum BUTTON {
		CATCH,
		THROW,
		START,
		SELECT,
		MENU_VALIDATE,
		MENU_CANCEL,
		MENU_PAUSE,
		MENU_UNPAUSE,
		CHEAT_NEXT_LEVEL,
		CHEAT_PREV_LEVEL,
	}
	/// <summary>
	/// Indexed by the BUTTON value, in the same order as the enum.
	/// </summary>
	private string[] buttonIdTab = {
		"Catch",
		"Throw",
		"Start",
		"Select",
		"Menu_Validate",
		"Menu_Cancel",
		"Menu_Pause",
		"Menu_Unpause",
		"Cheat_NextLevel",
		"Cheat_PreviousLevel",
	};


	//------------------------	
	private string InputGameId = "Current";

	//------------------------	
	void Awake() {
		_instance = this;

		configXBox360Mac = InputManager.GetConfiguration(InputXBox360MacId);
		configXBox360PC = InputManager.GetConfiguration(InputXBox360PCId);
		configJXDS7300Android = InputManager.GetConfiguration(InputJXDS7300AndroidId);
		// A French system language gets the AZERTY keyboard template; every other language gets
		// QWERTY.
		switch (Application.systemLanguage) {
			case SystemLanguage.French:
				configKeyboard = InputManager.GetConfiguration(InputKeyboardAZERTYId);
				break;
			default:
				configKeyboard = InputManager.GetConfiguration(InputKeyboardQWERTYId);
				break;
		}

		currentConfig = InputManager.CreateInputConfiguration(InputGameId);

		// Player 0 is bound to the first free device as soon as input starts.
		ResetControls();
		AddController(0);
	}

	void Start () {
	}

	public static bool IsKeyboardUsed() {
		return _instance.keyboardUsed;
	}

	public static int GetNbControllersUsed() {
		return _instance.nbJoystickUsed;
	}

	public static int GetNbControllersAvailable() {
		return Input.GetJoystickNames().Length + 1;	//avoid TeamUtility detection of AndroidJoystick as jstick 0 instead 1
	}

	public static void ResetControls() {

		// The loop stops only when the axes list is empty, so each deletion must shrink it.
		while (_instance.currentConfig.axes.Count > 0) {
			InputManager.DeleteAxisConfiguration(_instance.currentConfig.name, _instance.currentConfig.axes[0].name);
		}

		_instance.nbJoystickUsed = 0;
		_instance.keyboardUsed = false;

		InputManager.SetConfiguration(_instance.InputGameId);
	}

	/// <summary>
	/// Each call takes the next unassigned joystick on macOS, Windows or Android; otherwise it
	/// takes the keyboard if that is still free; otherwise it binds nothing. Example with two
	/// joysticks on Windows: calls for players 0, 1 and 2 get joystick 0, joystick 1 and the
	/// keyboard, and a fourth call binds nothing.
	/// </summary>
	public static void AddController(int playerId) {

		int nbControllers = Input.GetJoystickNames().Length;

		InputConfiguration inputConfig = null;

		int unityJoystickNumber = 0;
		if(_instance.nbJoystickUsed < nbControllers) {
			switch (Application.platform) {
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.OSXPlayer:
					{
						inputConfig = _instance.configXBox360Mac;
						unityJoystickNumber = _instance.nbJoystickUsed;
						_instance.nbJoystickUsed++;
					}
					break;

				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.WindowsPlayer:
					{
						inputConfig = _instance.configXBox360PC;
						unityJoystickNumber = _instance.nbJoystickUsed;
						_instance.nbJoystickUsed++;
					}
					break;

				case RuntimePlatform.Android:
					{
						inputConfig = _instance.configJXDS7300Android;
						unityJoystickNumber = _instance.nbJoystickUsed;
						_instance.nbJoystickUsed++;
					}
					break;
			}
		}
		// Also reached on other platforms and once all joysticks are taken.
		if(inputConfig == null) {
			// KEYBOARD (CLAVIER) //
			if(!_instance.keyboardUsed) {
				inputConfig = _instance.configKeyboard;
				_instance.keyboardUsed = true;
			}
		}

		if(inputConfig != null) {
			foreach (AxisConfiguration axis in inputConfig.axes) {
				// The template axis itself is changed, and the keyboard path passes joystick 0.
				axis.joystick = unityJoystickNumber;
				// Each copy is named after the template axis plus the player id, so "Horizontal"
				// for player 1 becomes "Horizontal1".
				InputManager.CopyAxisConfiguration(_instance.InputGameId, axis.name + playerId.ToString(), unityJoystickNumber, axis);
			}
		}
	}


	// AXIS //
	public static float GetHorizontalAxis(int playerId) {
		// Stick and d-pad values are added and then clamped: stick 0.6 plus d-pad 1 gives 1, and
		// stick -0.3 plus d-pad 1 gives 0.7.
		float axe = InputManager.GetAxis(_instance.GetAxisName(GameInput.AXIS.HORIZONTAL, playerId));
		axe += InputManager.GetAxis(_instance.GetAxisName(GameInput.AXIS.HORIZONTAL_DPAD, playerId));
		axe = Mathf.Clamp(axe, -1, 1);
		return axe;
	}
	public static float GetVerticalAxis(int playerId) {
		float axe = InputManager.GetAxis(_instance.GetAxisName(GameInput.AXIS.VERTICAL, playerId));
		axe += InputManager.GetAxis(_instance.GetAxisName(GameInput.AXIS.VERTICAL_DPAD, playerId));
		axe = Mathf.Clamp(axe, -1, 1);
		return axe;
	}
	public static Vector2 GetAxis(int playerId) {
		return new Vector2(GetHorizontalAxis(playerId), GetVerticalAxis(playerId));
	}

	public static float GetHorizontalAxisRaw(int playerId) {
		// Same sum and clamp, applied to raw values.
		float axeRaw = InputManager.GetAxisRaw(_instance.GetAxisName(GameInput.AXIS.HORIZONTAL, playerId));
		axeRaw += InputManager.GetAxisRaw(_instance.GetAxisName(GameInput.AXIS.HORIZONTAL_DPAD, playerId));
		axeRaw = Mathf.Clamp(axeRaw, -1f, 1f);
		return axeRaw;
	}
	public static float GetVerticalAxisRaw(int playerId) {
		float axeRaw = InputManager.GetAxisRaw(_instance.GetAxisName(GameInput.AXIS.VERTICAL, playerId));
		axeRaw += InputManager.GetAxisRaw(_instance.GetAxisName(GameInput.AXIS.VERTICAL_DPAD, playerId));
		axeRaw = Mathf.Clamp(axeRaw, -1f, 1f);
		return axeRaw;
	}
	public static Vector2 GetAxisRaw(int playerId) {
		return new Vector2(GetHorizontalAxisRaw(playerId), GetVerticalAxisRaw(playerId));
	}


	public static Vector2 GetAxisRightStick(int playerId) {
		return new Vector2(GetHorizontalAxisRightStick(playerId), GetVerticalAxisRightStick(playerId));
	}

	public static Vector2 GetAxisMouse(int playerId) {
		// Mouse axes go through the same per-player names.
		return new Vector2(InputManager.GetAxis(_instance.GetAxisName(GameInput.AXIS.MOUSE_X, playerId)), InputManager.GetAxis(_instance.GetAxisName(GameInput.AXIS.MOUSE_Y, playerId)));
	}




	public static float GetHorizontalAxisRightStick(int playerId) {
		// Right stick and triggers are read alone, with no d-pad term and no clamp.
		return InputManager.GetAxis(_instance.GetAxisName(GameInput.AXIS.HORIZONTAL_RIGHTSTICK, playerId));
	}
	public static float GetVerticalAxisRightStick(int playerId) {
		return InputManager.GetAxis(_instance.GetAxisName(GameInput.AXIS.VERTICAL_RIGHTSTICK, playerId));
	}


	public static float GetTriggerLeft(int playerId) {
		return InputManager.GetAxis(_instance.GetAxisName(GameInput.AXIS.TRIGGER_LEFT, playerId));
	}
	public static float GetTriggerRight(int playerId) {
		return InputManager.GetAxis(_instance.GetAxisName(GameInput.AXIS.TRIGGER_RIGHT, playerId));
	}




	// BUTTONS //
	public static bool GetButton(BUTTON button, int playerId) {
		// Button state is read under the per-player name, so THROW for player 2 reads "Throw2".
		return (InputManager.GetButton(_instance.GetButtonName(button, playerId)));
	}
	public static bool GetButtonUp(BUTTON button, int playerId) {
		return (InputManager.GetButtonUp(_instance.GetButtonName(button, playerId)));
	}
	public static bool GetButtonDown(BUTTON button, int playerId) {
		return (InputManager.GetButtonDown(_instance.GetButtonName(button, playerId)));
	}

	private string GetButtonName(BUTTON button, int playerId) {
		return buttonIdTab[(int)button] + playerId.ToString();
	}
	private string GetAxisName(AXIS axis, int playerId) {
		return axisIdTab[(int)axis] + playerId.ToString();
	}


	//---//
	public static void AssignButton(BUTTON button, int playerId, KeyCode positive, KeyCode altPositive = KeyCode.None) {
		// The rebinding applies to one player only, because the name carries that player's suffix.
		InputManager.AssignButton(_instance.GetButtonName(button, playerId), positive, altPositive);
	}
}
//-----------------------------------------------------------
