/*
 * Runs the team pick screen, where each local input joins as a numbered player and claims the red
 * or blue team button. Joining gives an input a player number and parks its cursor on noSelection.
 * Stick moves and mouse hover move the cursor, validate claims the team under it and writes the
 * player's input and control type into SettingsManager, and cancel steps back. Ownership lives in
 * each button's selectedInput, with a per-input history for undo. Update polls every input each
 * frame and loads the game scene once the claimed teams reach nbPlayer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TeamUtility.IO;
using System.Collections.Generic;
using System.Linq;

public class PopupTeam : APopup
{
	public ButtonMultipleController btnRedTeam;
	public ButtonMultipleController btnBlueTeam;
	public ButtonMultipleController noSelection;
	public GameObject plugText;
	/// <summary>
	/// nbPlayer is copied from settings on open; nbActive counts inputs that hold a player number.
	/// Joins, auto-fill and the plug hint compare the two.
	/// </summary>
	public int nbPlayer;
	public int nbActive;

	/// <summary>
	/// Set once the game scene starts loading; from then on Update does nothing.
	/// </summary>
	private bool isStartingGame = false;
	/// <summary>
	/// Horizontal stick magnitude needed to move the cursor.
	/// </summary>
	private float deadzone = 0.3f;
	private List<ButtonMultipleController> m_allButtons = new List<ButtonMultipleController>();
	/// <summary>
	/// Selection history per active input, made when OnActivateInput gives it a number.
	/// </summary>
	Dictionary<PlayerInput, List<ButtonMultipleController>> m_selectedButtonsPerInput = new Dictionary<PlayerInput, List<ButtonMultipleController>>();

	public override POPUPTYPE GetPopupType(){ return POPUPTYPE.TEAM;}

	public override void OnOpen ()
	{
		nbPlayer = SettingsManager.Instance.nbPlayer;
		nbActive = 0;

		List<PlayerInput> inputs = GameManager.Instance.localPlayerInputs;
		foreach(PlayerInput i in inputs)
		{
			// Zero means no player number, so clearing them all makes every input join again from
			// scratch.
			i.playerNumber = 0;
		}

		if( null != GameManager.Instance.mainPlayerInput )
		{
			// The main input joins first and takes its lastPlayerNumber when it has one, otherwise
			// number 1.
			OnActivateInput (GameManager.Instance.mainPlayerInput);
		}

		AddListeners ();
	}

	public override void OnClose ()
	{
		RemoveListeners ();

		plugText.SetActive (false);

		foreach(ButtonMultipleController btn in m_allButtons)
		{
			btn.Reset ();
		}
	}

	void AddListeners()
	{
		EventManager.AddListener<BaseEvent> (GameEventTypes.MENU_BACK, OnBack);
	}

	void RemoveListeners()
	{
		EventManager.RemoveListener<BaseEvent> (GameEventTypes.MENU_BACK, OnBack);
	}

	void OnBack( BaseEvent e )
	{
		POPUPTYPE popup = (nbPlayer < 2) ? POPUPTYPE.AI : POPUPTYPE.MAIN;
		PopupManager.Instance.OpenPopup(popup);
	}

	override public void Start()
	{
		base.Start ();

		// The order red, blue, noSelection is also the search order of GetCursorButtonForInput.
		m_allButtons.Add(btnRedTeam);
		m_allButtons.Add(btnBlueTeam);
		m_allButtons.Add(noSelection);

		foreach (ButtonMultipleController btn in m_allButtons) 
		{
			btn.onMouseOverDelegate += new ButtonBase.OnMouseOverDelegate(OnButtonMouseOver);
			btn.onMouseOutDelegate += new ButtonBase.OnMouseOutDelegate (OnButtonMouseOut);
			btn.onMouseClickDelegate += new ButtonBase.OnMouseClickDelegate(OnButtonMouseClick);
		}

		plugText.SetActive (false);
	}

	override public void Update()
	{
		if (isStartingGame == true)
			return;

		base.Update ();

		HandleInputButtons ();
		HandleInputAxes ();

		// Only red and blue can be claimed, so two players must claim both teams, while one player
		// needs either team.
		if (GetSelectedButtons ().Count == nbPlayer) 
		{
			RemoveListeners ();
			MusicManager.Instance.StopMusic (false);
			GameManager.Instance.LoadScene (Const.SCENE_GAMEMAIN, true);
			isStartingGame = true;
		}

		PlayerInput keyboardInput = GetKeyboardInput ();
		// isKeyboardAlreadyActive is true only when the keyboard holds a number and is not the
		// main input, so this auto-fill never displaces a main keyboard.
		bool isKeyboardAlreadyActive = (keyboardInput.playerNumber != 0) && (keyboardInput != GameManager.Instance.mainPlayerInput);

		// try to fill automaticly the number of player missing in game
		if (nbActive < nbPlayer || isKeyboardAlreadyActive)  
		{
			List<PlayerInput> inputs = GameManager.Instance.localPlayerInputs;
			foreach (PlayerInput i in inputs) 
			{
				// Make sure to connect the keyboard as the second one only if all inputs are not connected
				if (i.playerNumber == 0 && !i.IsKeyboard()) 
				{
					// remove an active keyboard if needed
					if( nbActive == nbPlayer && isKeyboardAlreadyActive )
					{
						// Gamepads take priority over the keyboard. Example with two players:
						// gamepad A is the main input and player 1, and the keyboard filled slot
						// 2. When gamepad B shows up unnumbered, the keyboard is deactivated and
						// remembers 2, then B joins and gets 2.
						OnDesactivateInput( keyboardInput );
					}

					// OnActivateInput returns early once nbActive reaches nbPlayer, so gamepads
					// beyond the free slots stay unnumbered.
					OnActivateInput (i);
				}
			}

			// Connect the keyboard if we need someone to fill missing slot
			if( nbActive < nbPlayer && keyboardInput.playerNumber == 0 )
			{
				// The keyboard fills only a slot that no gamepad took in this pass.
				OnActivateInput( keyboardInput );
			}
		} 

		plugText.SetActive ((nbActive < nbPlayer));
	}

	void OnButtonMouseOver( ButtonBase button )
	{
		// Mouse events act for the keyboard input only, and only while it holds a player number.
		// Hovering noSelection is ignored, so the mouse never parks the cursor there.
		if (button == noSelection) { return; }

		ButtonMultipleController btn = (ButtonMultipleController)button;

		PlayerInput input = GetKeyboardInput ();
		if (null != input && input.playerNumber > 0) 
		{
			ClearCursorsForInput (input);
			btn.AddCursorInput (input);
			SoundMenuManager.Instance.PlayButtonSelectSound();
		}
	}

	void OnButtonMouseClick( ButtonBase button )
	{
		if (button == noSelection) { return; }

		ButtonMultipleController btn = (ButtonMultipleController)button;
		if (btn != noSelection) 
		{
			PlayerInput keyboard = GetKeyboardInput ();
			if (null != keyboard && keyboard.playerNumber > 0) 
			{
				OnSelectPlayerMember (keyboard);
			}
		}
	}

	void OnButtonMouseOut( ButtonBase button )
	{
	}

	void OnNextButtonClick( ButtonBase button )
	{
		PlayerInput input = GetKeyboardInput ();
		if (null != input && input.playerNumber > 0) {
			OnStartGame ();
		}
	}

	/// <summary>
	/// Cancel works in three tiers. First it drops the latest team claim and returns the cursor to
	/// the previous claim or to noSelection. With no claim, the main input unnumbers every input,
	/// clearing lastPlayerNumber too, and goes back. Any other input simply leaves.
	/// </summary>
	void OnCancelAction(PlayerInput input)
	{
		if (GetSelectedButtonsForInput (input).Count > 0) 
		{
			RemoveLastSelectedButtonForInput (input);
			ClearCursorsForInput (input);

			List<ButtonMultipleController> selectedButtonForInput = m_selectedButtonsPerInput [input];
			if (selectedButtonForInput.Count > 0) {
				selectedButtonForInput [selectedButtonForInput.Count - 1].AddCursorInput (input);
			} else {
				noSelection.AddCursorInput (input);
			}
		}
		else if( input == GameManager.Instance.mainPlayerInput )
		{
			List<PlayerInput> inputs = GameManager.Instance.localPlayerInputs;
			foreach(PlayerInput i in inputs)
			{
				ClearCursorsForInput (i);
				ClearSelectionsForInput (i);

				i.playerNumber = 0;
				i.lastPlayerNumber = 0;
			}

			// revenir au menu 1P / 2P
			OnBack(null);
		}
		else
		{
			OnDesactivateInput (input);
		}

		SoundMenuManager.Instance.PlayButtonCancelSound();
	}

	void OnStartGame()
	{
		GameManager.Instance.LoadScene (Const.SCENE_GAMEMAIN, true);
		MusicManager.Instance.StopMusic (false);
	}

	/// <summary>
	/// Gives the input its previous number if that number is still free, otherwise the lowest free
	/// one. Example with nbPlayer 2: if another input holds 1 and this input had lastPlayerNumber
	/// 2, it gets 2. If the other holds 2, only 1 is left, so it gets 1.
	/// </summary>
	void OnActivateInput( PlayerInput input )
	{
		if (input.playerNumber > 0) 
		{
			return;
		}

		if (nbActive >= nbPlayer) 
		{
			return;
		}
			
		List<int> numberAvailable = new List<int> ();
		for (int i = 1; i <= nbPlayer; ++i) {
			numberAvailable.Add (i);
		}

		List<int> numberAlreadyUsed = new List<int> ();
		List<PlayerInput> inputs = GameManager.Instance.localPlayerInputs;
		foreach (PlayerInput i in inputs) 
		{
			if( i.playerNumber > 0 )
			{
				numberAlreadyUsed.Add (i.playerNumber);
			}
		}

		IEnumerable<int>diff = numberAvailable.Except(numberAlreadyUsed);

		// A returning input keeps its old number only if no other input uses it now.
		if ((input.lastPlayerNumber > 0) && (numberAlreadyUsed.IndexOf (input.lastPlayerNumber) == -1)) 
		{
			input.playerNumber = input.lastPlayerNumber;
		} 
		else 
		{
			input.playerNumber = diff.ElementAt (0);
		}
		nbActive += 1;

		// A fresh history replaces any earlier list this input had.
		m_selectedButtonsPerInput [input] = new List<ButtonMultipleController> ();

		noSelection.AddCursorInput (input);

		List<ButtonMultipleController> lstSelectedButtons = GetSelectedButtons();
		// If the claims already equal nbPlayer, the first input holding the most claims gives up
		// its latest one and its cursor returns to noSelection, which leaves a team free for the
		// newcomer.
		if (lstSelectedButtons.Count == nbPlayer) 
		{
			PlayerInput inputToRemove = null;
			int nbSelected = 0;
			List<PlayerInput> allInputs = GameManager.Instance.localPlayerInputs;
			foreach (PlayerInput i in allInputs) 
			{
				if (input.playerNumber > 0) 
				{
					List<ButtonMultipleController> lstCurrentInput = GetSelectedButtonsForInput (i);
					if (lstCurrentInput.Count > nbSelected) 
					{
						nbSelected = lstCurrentInput.Count;
						inputToRemove = i;
					}
				}
			}

			if (null != inputToRemove) 
			{
				RemoveLastSelectedButtonForInput (inputToRemove);
				ClearCursorsForInput (inputToRemove);
				noSelection.AddCursorInput (inputToRemove);
			}
		}
	}

	void OnDesactivateInput( PlayerInput input )
	{
		if (input.playerNumber == 0) 
		{
			return;
		}
			
		// Saving the number lets OnActivateInput hand it back on rejoin, if no one has taken it
		// since.
		input.lastPlayerNumber = input.playerNumber;
		input.playerNumber = 0;
		nbActive -= 1;

		m_selectedButtonsPerInput.Remove (input);
		ClearCursorsForInput(input);
		ClearSelectionsForInput (input);
	}

	/// <summary>
	/// Toggles a claim on the team under the input's cursor. Nothing happens without a cursor, on
	/// noSelection, or when another input owns that team.
	/// </summary>
	void OnSelectPlayerMember( PlayerInput input )
	{
		ButtonMultipleController cursorButton = GetCursorButtonForInput (input);

		if( null == cursorButton )
		{
			return;
		}

		if (noSelection == cursorButton) 
		{
			return;
		}

		if( null == cursorButton.selectedInput )
		{
			// remove our current selection before selecting another one
			List<ButtonMultipleController> lst = GetSelectedButtonsForInput( input );
			// Claiming first releases the input's latest claim, so switching teams moves the claim
			// rather than adding a second one.
			if( lst.Count > 0 )
			{
				RemoveLastSelectedButtonForInput (input);
			}

			cursorButton.selectedInput = input;

			m_selectedButtonsPerInput [input].Add (cursorButton);

			// Player 1 maps to HUMAN_1 and inputP1, and any other number maps to HUMAN_2 and
			// inputP2. The team slot written depends on the claimed button, with red as the
			// fallback.
			SettingsManager.CONTROLTYPE teamType = ( input.playerNumber == 1 ) ? SettingsManager.CONTROLTYPE.HUMAN_1 : SettingsManager.CONTROLTYPE.HUMAN_2;

			if( input.playerNumber == 1 ) {
				SettingsManager.Instance.inputP1 = input;
			}else{
				SettingsManager.Instance.inputP2 = input;
			}

			if (cursorButton == btnBlueTeam) {
				SettingsManager.Instance.blueTeam = teamType;
			} else {
				SettingsManager.Instance.redTeam = teamType;
			}

			SoundMenuManager.Instance.PlayButtonValidateSound();
		}
		else if( cursorButton.selectedInput == input )
		{
			cursorButton.selectedInput = null;
			m_selectedButtonsPerInput[input].Remove(cursorButton);
		}
	}

	/// <summary>
	/// Pops the newest entry in the input's history and clears that button's owner. Unnumbered
	/// inputs and inputs without a history are ignored.
	/// </summary>
	void RemoveLastSelectedButtonForInput( PlayerInput input )
	{
		if (input.playerNumber == 0) {
			return;
		}

		if( m_selectedButtonsPerInput.ContainsKey(input) )
		{
			List<ButtonMultipleController> btns = m_selectedButtonsPerInput [input];

			if (btns.Count > 0) 
			{
				ButtonMultipleController button = btns [btns.Count - 1];
				button.selectedInput = null;
				btns.Remove (button);
			} 
		}
	}

	/// <summary>
	/// Returns the first button, in red, blue, noSelection order, whose cursor set holds the input,
	/// or null.
	/// </summary>
	ButtonMultipleController GetCursorButtonForInput( PlayerInput input )
	{
		foreach( ButtonMultipleController btn in m_allButtons )
		{
			if (btn.IsCursorContainsInput (input)) {
				return btn;
			}
		}

		return null;
	}

	void ClearCursorsForInput( PlayerInput input )
	{
		foreach( ButtonMultipleController btn in m_allButtons )
		{
			btn.RemoveCursorInput (input);
		}
	}

	void ClearSelectionsForInput( PlayerInput input )
	{
		// Clears ownership on the buttons but leaves the input's history list untouched.
		foreach( ButtonMultipleController btn in m_allButtons )
		{
			if (btn.selectedInput == input) {
				btn.selectedInput = null;
			}
		}
	}

	void HandleInputButtons()
	{
		// attente du chargement de la scene
		if(GameManager.Instance.IsSceneLoading())
		{
			return;
		}

		List<PlayerInput> inputs = GameManager.Instance.localPlayerInputs;
		
		foreach(PlayerInput i in inputs)
		{
			// START from a numbered input starts the game once all teams are claimed, and skips
			// the remaining inputs this frame. Otherwise START asks to join, which does nothing
			// for an input that is already numbered or when the slots are full.
			if( i.GetButtonDown (GameInput.BUTTON.START) )
			{
				if (GetSelectedButtons ().Count == nbPlayer && i.playerNumber > 0) 
				{
					OnStartGame ();
					return;
				} 
				else 
				{
					OnActivateInput (i);
				}
			}

			if( i.GetButtonDown (GameInput.BUTTON.MENU_VALIDATE) )
			{
				OnSelectPlayerMember (i);
			}

			if( i.GetButtonDown (GameInput.BUTTON.MENU_CANCEL) )
			{
				OnCancelAction (i);
			}
		}
	}

	void HandleInputAxes()
	{
		// attente du chargement de la scene
		if(GameManager.Instance.IsSceneLoading())
		{
			return;
		}

		List<PlayerInput> inputs = GameManager.Instance.localPlayerInputs;
		foreach(PlayerInput i in inputs)
		{
			if (i.playerNumber == 0) 
			{
				continue;
			}

			float x = i.GetAxis ().x;

			// Squaring compares magnitudes: x = -0.5 gives 0.25 > 0.09 and moves the cursor to
			// red, while x = 0.2 gives 0.04 and is ignored. Right goes to blue, left to red.
			if (x * x > deadzone * deadzone) {

				if (x > 0) {
					// The select sound plays only when the cursor actually changes button, even
					// though a held stick sets it again every frame.
					if( !btnBlueTeam.IsCursorContainsInput(i) )
					{
						SoundMenuManager.Instance.PlayButtonSelectSound();
					}

					ClearCursorsForInput (i);
					btnBlueTeam.AddCursorInput (i);
				} else {
					if( !btnRedTeam.IsCursorContainsInput(i) )
					{
						SoundMenuManager.Instance.PlayButtonSelectSound();
					}

					ClearCursorsForInput (i);
					btnRedTeam.AddCursorInput (i);
				}
			}
		}
	}

	/// <summary>
	/// Returns the first keyboard input in the local list, or null when there is none.
	/// </summary>
	PlayerInput GetKeyboardInput()
	{
		List<PlayerInput> inputs = GameManager.Instance.localPlayerInputs;
		foreach (PlayerInput i in inputs) 
		{
			if( i.IsKeyboard() )
			{
				return i;
			}
		}

		return null;
	}

	List<ButtonMultipleController> GetSelectedButtons()
	{
		List<ButtonMultipleController> lstSelected = new List<ButtonMultipleController> ();

		foreach( ButtonMultipleController btn in m_allButtons )
		{
			if (null != btn.selectedInput) {
				lstSelected.Add (btn);
			}
		}

		return lstSelected;
	}

	/// <summary>
	/// Reads ownership from the buttons themselves, not from the history dictionary.
	/// </summary>
	List<ButtonMultipleController> GetSelectedButtonsForInput( PlayerInput input )
	{
		List<ButtonMultipleController> lstSelected = new List<ButtonMultipleController> ();

		foreach( ButtonMultipleController btn in m_allButtons )
		{
			if (btn.selectedInput == input) {
				lstSelected.Add (btn);
			}
		}

		return lstSelected;
	}
}
