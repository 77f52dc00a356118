/*
 * Handles the pause popup's menu events. It adds listeners for back, exit, retry and
 * change-controls when opened and removes them when closed, so its handlers fire only while it is
 * open. Back unpauses. Retry reloads the active scene by name. Change-controls switches to the
 * controls popup. Exit returns to the splash scene with the music stopped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TeamUtility.IO;

public class PopupPause : APopup
{
	public override POPUPTYPE GetPopupType(){ return POPUPTYPE.PAUSE;}

	public override void OnOpen ()
	{
		AddListeners ();
	}

	public override void OnClose ()
	{
		RemoveListeners ();
	}

	void AddListeners()
	{
		EventManager.AddListener<BaseEvent> (GameEventTypes.MENU_PAUSE_BACK, OnBack);
		EventManager.AddListener<BaseEvent> (GameEventTypes.MENU_PAUSE_EXIT, OnExit);
		EventManager.AddListener<BaseEvent> (GameEventTypes.INGAME_RETRY, OnRetry);
		EventManager.AddListener<BaseEvent> (GameEventTypes.MENU_PAUSE_CHANGECONTROLS, OnChangeControls);
	}

	void RemoveListeners()
	{
		EventManager.RemoveListener<BaseEvent> (GameEventTypes.MENU_PAUSE_BACK, OnBack);
		EventManager.RemoveListener<BaseEvent> (GameEventTypes.MENU_PAUSE_EXIT, OnExit);
		EventManager.RemoveListener<BaseEvent> (GameEventTypes.INGAME_RETRY, OnRetry);
		EventManager.RemoveListener<BaseEvent> (GameEventTypes.MENU_PAUSE_CHANGECONTROLS, OnChangeControls);
	}

	void OnChangeControls(BaseEvent e)
	{
		// PopupManager closes the current popup first, which runs OnClose and removes these
		// listeners before the controls popup opens.
		PopupManager.Instance.OpenPopup (POPUPTYPE.CHANGE_CONTROLS);
	}

	void OnRetry( BaseEvent e )
	{
		GameManager.Instance.LoadScene (SceneManager.GetActiveScene().name, true);
		SoundMenuManager.Instance.PlayButtonValidateSound();
	}

	void OnBack(BaseEvent e)
	{
		GameManager.Instance.Unpause ();
		SoundMenuManager.Instance.PlayButtonCancelSound();
	}

	void OnExit(BaseEvent e)
	{
		// The listeners are dropped here, ahead of the scene load, rather than waiting for
		// OnClose.
		RemoveListeners ();
		GameManager.Instance.LoadScene(Const.SCENE_MENUSPLASH, true);
		MusicManager.Instance.StopMusic (false);
		SoundMenuManager.Instance.PlayButtonValidateSound();
	}
}
