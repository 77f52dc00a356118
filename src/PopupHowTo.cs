/*
 * Rules popup that, while open, answers both MENU_RULES_BACK and the generic MENU_BACK by opening
 * the MAIN popup and playing the cancel sound.
 */
using UnityEngine;


public class PopupHowTo : APopup
{
    public override POPUPTYPE GetPopupType()
    {
        return POPUPTYPE.RULES;
    }

    public override void OnOpen()
    {
        AddListeners();
    }

    public override void OnClose()
    {
        RemoveListeners();
    }
    
    // Signals
    
    private void AddListeners()
    {
        EventManager.AddListener<BaseEvent>(GameEventTypes.MENU_RULES_BACK, OnNavigate);
        // Both events go to the same handler, so either back path leads to MAIN.
        EventManager.AddListener<BaseEvent>(GameEventTypes.MENU_BACK, OnNavigate);
    }

    private void RemoveListeners()
    {
        EventManager.RemoveListener<BaseEvent>(GameEventTypes.MENU_RULES_BACK, OnNavigate);
        EventManager.RemoveListener<BaseEvent>(GameEventTypes.MENU_BACK, OnNavigate);
    }
    
    private void OnNavigate(BaseEvent e)
	{
		POPUPTYPE nextPopupType = POPUPTYPE.MAIN;
		
		PopupManager.Instance.OpenPopup(nextPopupType);

        // play Sound
        SoundMenuManager.Instance.PlayButtonCancelSound();
	}
}
