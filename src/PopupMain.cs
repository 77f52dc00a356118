/*
 * Main menu popup that starts its theme when opened and routes the three menu choices. One player
 * sets nbPlayer to 1 and opens the AI popup, and two players sets it to 2 and opens the TEAM
 * popup. Rules opens the RULES popup. Each choice plays the validate sound.
 */
using UnityEngine;


public class PopupMain : APopup
{
    // MusicClip
    public AudioClip mainThemeClip;
    
    // Abstract methods implementation

    public override POPUPTYPE GetPopupType()
    {
        return POPUPTYPE.MAIN;
    }

    public override void OnOpen()
    {
        AddListeners();

        // Start music
        if (null != mainThemeClip)
        {
            // Without a clip assigned, no music call is made here.
            MusicManager.Instance.PlayMusic(mainThemeClip);
        }
    }

    public override void OnClose()
    {
        RemoveListeners();
    }
    
    // Signals

    private void AddListeners()
    {
        EventManager.AddListener<BaseEvent>(GameEventTypes.MENU_MAIN_1P, OnNavigate);
        EventManager.AddListener<BaseEvent>(GameEventTypes.MENU_MAIN_2P, OnNavigate);
        EventManager.AddListener<BaseEvent>(GameEventTypes.MENU_MAIN_RULES, OnNavigate);
    }

    private void RemoveListeners()
    {
        EventManager.RemoveListener<BaseEvent>(GameEventTypes.MENU_MAIN_1P, OnNavigate);
        EventManager.RemoveListener<BaseEvent>(GameEventTypes.MENU_MAIN_2P, OnNavigate);
        EventManager.RemoveListener<BaseEvent>(GameEventTypes.MENU_MAIN_RULES, OnNavigate);
    }
    
    private void OnNavigate(BaseEvent e)
	{
        POPUPTYPE nextPopupType = POPUPTYPE.UNDEFINED;

        switch (e.TypeEvent)
        {
            case GameEventTypes.MENU_MAIN_1P: 
                nextPopupType = POPUPTYPE.AI; 
                // Only the 1P and 2P choices change nbPlayer, so RULES leaves it as it was.
                SettingsManager.Instance.nbPlayer = 1;
                break;
            case GameEventTypes.MENU_MAIN_2P: 
                nextPopupType = POPUPTYPE.TEAM; 
                SettingsManager.Instance.nbPlayer = 2;
                break;
            case GameEventTypes.MENU_MAIN_RULES: 
                nextPopupType = POPUPTYPE.RULES;
                break;
            // Any other event type returns before a popup is opened or a sound is played.
            default: return;
        }
        
        PopupManager.Instance.OpenPopup(nextPopupType);

        // play Sound
        SoundMenuManager.Instance.PlayButtonValidateSound();
	}
}
