/*
 * Returns from the end screen to the splash scene on any button press from a local input, or on a
 * click of this object's ButtonBase. Both paths are ignored until FADEOUT_END arrives and while a
 * scene is loading.
 */
using System;
using UnityEngine;

public class MenuEndScreen : MonoBehaviour
{
	// Fields
	private bool m_inputsEnabled;
    private ButtonBase clickArea;
	
	// Methods
	private void Start()
	{
		clickArea = GetComponent<ButtonBase> ();
		clickArea.onMouseClickDelegate += onClick;

        // The listener removes itself on the first FADEOUT_END, so later fades change nothing.
        EventManager.AddListener<BaseEvent>(GameEventTypes.FADEOUT_END, OnFadeOutEnd);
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
			// Every value of GameInput.BUTTON counts. The break ends only the inner loop, so the
			// last local input pressing something is the one kept.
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
			MusicManager.Instance.StopMusic(false);
			GameManager.Instance.LoadScene(Const.SCENE_MENUSPLASH, true);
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
		
		GameManager.Instance.LoadScene(Const.SCENE_MENUSPLASH, true);
    }
	
	// Internal events/callbacks (alphabetical order)
	private void OnFadeOutEnd(BaseEvent e)
    {
        EventManager.RemoveListener<BaseEvent>(GameEventTypes.FADEOUT_END, OnFadeOutEnd);
        m_inputsEnabled = true;
    }
}
