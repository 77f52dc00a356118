/*
 * Rules screen that plays its theme and starts the main game once the player acts. After
 * FADEOUT_END, any button from a local input makes that input the main player input, while a click
 * on this object's ButtonBase picks the first keyboard input instead. Either path plays the
 * validate sound, stops the music and loads the game scene.
 */
using System;
using UnityEngine;

public class MenuRules : MonoBehaviour
{
	// Fields

    // MusicClip
    public AudioClip mainThemeClip;
    private bool m_inputsEnabled;
    private ButtonBase clickArea;
	
	// Methods
	private void Start()
	{
        clickArea = GetComponent<ButtonBase> ();
        clickArea.onMouseClickDelegate += onClick;
        EventManager.AddListener<BaseEvent>(GameEventTypes.FADEOUT_END, OnFadeOutEnd);
            
        if (null != mainThemeClip)
        {
            MusicManager.Instance.PlayMusic(mainThemeClip);
        }
	}
	
	private void Update ()
	{
		// Nothing runs until at least one local input exists.
		if (GameManager.Instance.localPlayerInputs.Count == 0)
        {
            return;
        }
        
		if (!m_inputsEnabled)
		{
			return;
		}
		
		if (GameManager.Instance.IsSceneLoading())
		{
			return;
		}
		
		PlayerInput pressingInput = null;
		
		foreach (PlayerInput playerInput in GameManager.Instance.localPlayerInputs)
		{
			// Any GameInput.BUTTON counts. If several inputs press in the same frame, the last one
			// in localPlayerInputs is kept.
			foreach (GameInput.BUTTON button in Enum.GetValues(typeof(GameInput.BUTTON)))
			{
				if (playerInput.GetButtonDown(button))
				{					
					pressingInput = playerInput;
					break;
				}
			}
		}
		
		if (pressingInput != null)
		{
			SoundMenuManager.Instance.PlayButtonValidateSound();
			// The input that pressed a button is stored as mainPlayerInput before the scene load
			// begins.
			GameManager.Instance.mainPlayerInput = pressingInput;
			MusicManager.Instance.StopMusic(false);
			GameManager.Instance.LoadScene(Const.SCENE_GAMEMAIN, true);
		}
	}

    private void onClick(ButtonBase button)
    {
        if (!m_inputsEnabled)
		{
			return;
		}

		if (GameManager.Instance.IsSceneLoading())
		{
			return;
		}

        // A click proceeds only if some local input is a keyboard. The first keyboard input found
        // becomes mainPlayerInput, and if there is none the click does nothing.
        foreach (PlayerInput p in GameManager.Instance.localPlayerInputs)
        {
            if (p.IsKeyboard())
            {
                SoundMenuManager.Instance.PlayButtonValidateSound();
                GameManager.Instance.mainPlayerInput = p;
                MusicManager.Instance.StopMusic(false);
                GameManager.Instance.LoadScene(Const.SCENE_GAMEMAIN, true);
                break;
            }
        }

    }
	
	// Internal events/callbacks (alphabetical order)
	private void OnFadeOutEnd(BaseEvent e)
    {
        EventManager.RemoveListener<BaseEvent>(GameEventTypes.FADEOUT_END, OnFadeOutEnd);
        m_inputsEnabled = true;
    }
}
