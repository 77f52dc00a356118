/*
 * Splash screen that plays its theme and moves on to the rules scene. Input is ignored until
 * FADEOUT_END. After that, any button from a local input, or a click on this object's ButtonBase,
 * stores a main player input, plays the validate sound and loads the rules scene, leaving the
 * music playing.
 */
using System;
using UnityEngine;

public class MenuSplash : MonoBehaviour
{
    // MusicClip
    public AudioClip mainThemeClip;

	// Fields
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
	
	private void Update()
	{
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
            GameManager.Instance.mainPlayerInput = pressingInput;
			GameManager.Instance.LoadScene(Const.SCENE_MENURULES, true);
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
        // A mouse click is credited to the first keyboard input, and without a keyboard input the
        // click is ignored.
        foreach (PlayerInput p in GameManager.Instance.localPlayerInputs)
        {
            if (p.IsKeyboard())
            {
                SoundMenuManager.Instance.PlayButtonValidateSound();
                GameManager.Instance.mainPlayerInput = p;
                GameManager.Instance.LoadScene(Const.SCENE_MENURULES, true);
                break;
            }
        }
    }
	
	// Internal events/callbacks (alphabetical order)
	private void OnFadeOutEnd(BaseEvent e)
    {
        // The listener is one-shot: it removes itself and enables input on the first FADEOUT_END.
        EventManager.RemoveListener<BaseEvent>(GameEventTypes.FADEOUT_END, OnFadeOutEnd);
        m_inputsEnabled = true;
    }
}
