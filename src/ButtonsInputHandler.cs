/*
 * Drives keyboard, pad and mouse navigation over the ButtonMenu components found under this
 * object. Start gathers them, hooks their mouse over and out delegates, and picks a current
 * button. Each frame, Update reads every local player's axis to step the current button up or
 * down, then handles validate and cancel presses. UpdateButtons then marks only that button as
 * selected. CurrentButton is shared state that the mouse handlers, axis stepping and validation
 * all read and write, and the remembered default is restored each time the object is re-enabled.
 */
using System.Collections.Generic;
using UnityEngine;


public class ButtonsInputHandler : MonoBehaviour 
{
    // Axis

    public enum AXIS
    {
        HORIZONTAL,
        VERTICAL
    }

    /// <summary>
    /// VERTICAL reads the stick's y, while HORIZONTAL reads x with its sign flipped, so pushing
    /// right steps to the next button in the list.
    /// </summary>
    public AXIS navigationAxis = AXIS.VERTICAL;
    /// <summary>
    /// A stick value counts as a push only when its absolute value exceeds this; at 0.5, a y of 0.6
    /// moves the selection and 0.4 does not.
    /// </summary>
    public float deadzone = 0.5f;

    /// <summary>
    /// This is public so it can be preset, because Start only searches for an enabled button while
    /// it is still null.
    /// </summary>
    public ButtonMenu CurrentButton;
    /// <summary>
    /// This is the input whose stick is held past the deadzone. While it is set, no other stick
    /// push moves the selection, and it clears only when that same input returns inside the
    /// deadzone.
    /// </summary>
    private PlayerInput m_inputAxisUsed = null;

    private ButtonMenu m_defaultButton;

    // Signal on Back

    public GameEventTypes BackSignal = GameEventTypes.MENU_BACK;

    /// <summary>
    /// The list keeps the order GetComponentsInChildren returns, and that order defines what up and
    /// down mean.
    /// </summary>
    private List<ButtonMenu> m_buttonsList = new List<ButtonMenu>();
    

	void Start () 
    {
        // Init
        m_buttonsList.AddRange(GetComponentsInChildren<ButtonMenu>());

        foreach (ButtonMenu button in m_buttonsList)
        {
            button.onMouseOverDelegate += OnButtonMouseOver;
            button.onMouseOutDelegate += OnButtonMouseOut;
        }

        // The loop stops at the first enabled button, and its condition skips the search entirely
        // when CurrentButton was already set.
        for (int i = 0; i < m_buttonsList.Count && null == CurrentButton; ++i)
        {
            if (m_buttonsList[i].enabled)
            {
                CurrentButton = m_buttonsList[i];
            }
        }

        // Focus on current button
        m_defaultButton = CurrentButton;
        UpdateButtons();
    }


    // Called OnEnable & OnDisable because of splash screen
    void OnEnable()
    {
        // The guard is needed because OnEnable runs before Start on first activation, while the
        // default is still unset; on later enables the selection snaps back to the default.
        if (null != m_defaultButton)
        {
            CurrentButton = m_defaultButton;
            UpdateButtons();
        }
    }

    void OnDisable()
    {
        foreach (ButtonMenu button in m_buttonsList)
        {
            button.Reset();
        }
    }

    private void OnButtonMouseOver(ButtonBase button)
    {
        ButtonMenu buttonMenu = button as ButtonMenu;
        if (buttonMenu.enabled)
        {
            CurrentButton = buttonMenu;

            SoundMenuManager.Instance.PlayButtonSelectSound();
        }
    }

    private void OnButtonMouseOut(ButtonBase button)
    {
        // Only leaving the current button clears it, so moving out of a button the selection has
        // already left does nothing.
        if (CurrentButton != button)
        {
            return;
        }

        ButtonMenu buttonMenu = button as ButtonMenu;
        if (buttonMenu.enabled)
        {
            // This leaves no button selected, and the next stick push then selects index 0.
            CurrentButton = null;
        }
    }

    // Update
    void Update() 
    {
        if (null == GameManager.Instance.mainPlayerInput)
        {
            return;
        }

        // No navigation or validation is processed while a scene is loading.
        if (GameManager.Instance.IsSceneLoading())
        {
            return;
        }

        HandleInputAxis();
        HandleInputButtons();

        // This runs after input handling so the selected flags match the CurrentButton chosen this
        // frame.
        UpdateButtons();
    }

    // Navigation

    private void OnMoveUp()
    {
        if (null == CurrentButton)
        {
            SetButtonIndex(0);
            return;
        }

        // Skips disabled buttons and wraps around. If every button is disabled the loop stops
        // back on the button it started from.
        ButtonMenu startButton = CurrentButton;
        do
        {
            // This steps back one; from index 0, SetButtonIndex wraps -1 to the last button.
            SetButtonIndex(GetButtonIndex() - 1);
        }
        while (!CurrentButton.enabled && CurrentButton != startButton);
    }

    private void OnMoveDown()
    {
        if (null == CurrentButton)
        {
            SetButtonIndex(0);
            return;
        }

        ButtonMenu startButton = CurrentButton;
        do
        {
            // This steps forward one; from the last index, Count wraps to 0.
            SetButtonIndex(GetButtonIndex() + 1);
        }
        while (!CurrentButton.enabled && CurrentButton != startButton);
    }

    // Index relative methods

    private int GetButtonIndex()
    {
        if (null == CurrentButton)
        {
            // With no current button this returns -1, which is the same value IndexOf gives for a
            // button that is not in the list.
            return -1;
        }

        return m_buttonsList.IndexOf(CurrentButton);
    }

    private void SetButtonIndex(int index)
    {
        if (m_buttonsList.Count == 0)
        {
            return;
        }

        // Loop
        if (index < 0)
        {
            // Any negative index goes to the last button and any index at or past Count goes to
            // the first; with 4 buttons, -1 becomes 3 and 4 becomes 0.
            index = m_buttonsList.Count - 1;  
        }

        else if (index >= m_buttonsList.Count)
        {
            index = 0;
        }

        CurrentButton = m_buttonsList[index];

        // play Sound
        SoundMenuManager.Instance.PlayButtonSelectSound();
    }
    
    // Inputs
    private void HandleInputAxis()
    {
        foreach (PlayerInput playerInput in GameManager.Instance.localPlayerInputs)
        {
            Vector2 axisValues = playerInput.GetAxis();
            float navigationAxisValue = (navigationAxis == AXIS.VERTICAL) ? axisValues.y : -axisValues.x;

            if (Mathf.Abs(navigationAxisValue) > deadzone)
            {
                if (null == m_inputAxisUsed)
                {
                    // The input is latched before moving, so a held push moves the selection once
                    // rather than every frame.
                    m_inputAxisUsed = playerInput;

                    // Negative values (stick down, or right in HORIZONTAL mode) go to the next
                    // button; positive values go to the previous one.
                    if (navigationAxisValue < 0)
                    {
                        OnMoveDown();
                    }
                    else
                    {
                        OnMoveUp();
                    }
                }
            }
            else
            {
                if (m_inputAxisUsed == playerInput)
                {
                    m_inputAxisUsed = null;
                }
            }
        }
    }

    private void HandleInputButtons()
    {
        foreach (PlayerInput playerInput in GameManager.Instance.localPlayerInputs)
        {
            // Every local input is checked, so any player can validate the current button, and
            // that player's input is passed on to Trigger.
            if (playerInput.GetButtonDown(GameInput.BUTTON.MENU_VALIDATE))
            {
                if (null != CurrentButton)
                {
                    // trigger Mouse Click
                    CurrentButton.Trigger(playerInput);
                }
            }

            // An UNDEFINED BackSignal disables the back event; otherwise the raised event carries
            // the input that pressed cancel.
            if (playerInput.GetButtonDown(GameInput.BUTTON.MENU_CANCEL) && GameEventTypes.UNDEFINED != BackSignal)
            {
                // trigger back signal
                EventManager.Raise(new InputEvent(BackSignal, playerInput));
            }
        }
    }

    private void UpdateButtons()
    {
        foreach (ButtonMenu button in m_buttonsList)
        {
            // All flags are cleared first so that at most one button, the current one, ends up
            // selected.
            button.selected = false;
        }

        if (null != CurrentButton)
        {
            CurrentButton.selected = true;
        }
    }
}
