/*
 * Difficulty choice popup for single-player mode. While open, it listens for the three AI
 * difficulty events and for MENU_BACK. A difficulty event sets both teams to that AI control type,
 * records the input that chose it as mainPlayerInput, and opens the TEAM popup with the validate
 * sound. MENU_BACK opens the MAIN popup with the cancel sound.
 */
using UnityEngine;


public class PopupAI : APopup
{
    public override POPUPTYPE GetPopupType()
    {
        return POPUPTYPE.AI;
    }

    public override void OnOpen()
    {
        // Listeners are added here and removed in OnClose, so the popup reacts only while it is
        // open.
        AddListeners();
    }

    public override void OnClose()
    {
        RemoveListeners();
    }
    
    // Signals
    
    private void AddListeners()
    {
        EventManager.AddListener<InputEvent>(GameEventTypes.MENU_AI_EASY, OnNavigate);
        EventManager.AddListener<InputEvent>(GameEventTypes.MENU_AI_MEDIUM, OnNavigate);
        EventManager.AddListener<InputEvent>(GameEventTypes.MENU_AI_HARD, OnNavigate);
        EventManager.AddListener<InputEvent>(GameEventTypes.MENU_BACK, OnBack);

    }

    private void RemoveListeners()
    {
        EventManager.RemoveListener<InputEvent>(GameEventTypes.MENU_AI_EASY, OnNavigate);
        EventManager.RemoveListener<InputEvent>(GameEventTypes.MENU_AI_MEDIUM, OnNavigate);
        EventManager.RemoveListener<InputEvent>(GameEventTypes.MENU_AI_HARD, OnNavigate);
        EventManager.RemoveListener<InputEvent>(GameEventTypes.MENU_BACK, OnBack);

    }
    
    private void OnNavigate(InputEvent e)
	{
		// Attribute AI mode to both player
		
		SettingsManager.CONTROLTYPE selectedAIMode = SettingsManager.CONTROLTYPE.AI_EASY;
		
		switch (e.TypeEvent)
		{
			case GameEventTypes.MENU_AI_EASY: selectedAIMode = SettingsManager.CONTROLTYPE.AI_EASY; break;
			case GameEventTypes.MENU_AI_MEDIUM: selectedAIMode = SettingsManager.CONTROLTYPE.AI_MEDIUM; break;
			case GameEventTypes.MENU_AI_HARD: selectedAIMode = SettingsManager.CONTROLTYPE.AI_HARD; break;
		}
		
        GameManager.Instance.mainPlayerInput = e.input;
        SettingsManager.Instance.blueTeam = selectedAIMode;
		SettingsManager.Instance.redTeam = selectedAIMode;
		
		// One player is human, open team selection
		
		POPUPTYPE nextPopupType = POPUPTYPE.TEAM;
		
		PopupManager.Instance.OpenPopup(nextPopupType);

        // play Sound
        SoundMenuManager.Instance.PlayButtonValidateSound();
	}

    private void OnBack(InputEvent e)
    {
        POPUPTYPE nextPopupType = POPUPTYPE.MAIN;
		
		PopupManager.Instance.OpenPopup(nextPopupType);

        // play Sound
        SoundMenuManager.Instance.PlayButtonCancelSound();
    }

}
