/*
 * Plays the main theme, then waits for MENU_PLAY, which stops the music and loads the main game
 * scene, or MENU_BACK, which loads the splash scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuMain : MonoBehaviour 
{
    // MusicClip
    public AudioClip mainThemeClip;

	void Start () 
    {
        AddListeners();

        if (null != mainThemeClip)
        {
            MusicManager.Instance.PlayMusic(mainThemeClip);
        }
	}
	
	void Update () 
    {
	}

    private void AddListeners()
    {
        EventManager.AddListener<BaseEvent>(GameEventTypes.MENU_PLAY, this.OnStartModeLocal);
        EventManager.AddListener<BaseEvent>(GameEventTypes.MENU_BACK, this.OnMenuBack);
    }

    private void RemoveListeners()
    {
        EventManager.RemoveListener<BaseEvent>(GameEventTypes.MENU_PLAY, this.OnStartModeLocal);
        EventManager.RemoveListener<BaseEvent>(GameEventTypes.MENU_BACK, this.OnMenuBack);
    }

    // Internal events/callbacks (alphabetical order)
    private void OnStartModeLocal(BaseEvent e)
    {
        // Listeners are removed before loading so that a repeated event cannot start a second
        // load.
        RemoveListeners();
        MusicManager.Instance.StopMusic(false);
        GameManager.Instance.LoadScene(Const.SCENE_GAMEMAIN, true);
    }

    private void OnMenuBack(BaseEvent e)
    {
        RemoveListeners();
        GameManager.Instance.LoadScene(Const.SCENE_MENUSPLASH, true);
    }
}
