/*
 * Game over popup that plays its sound on open. While open, it answers INGAME_RETRY by reloading
 * the active scene by name, and INGAME_EXIT by stopping the music and loading the splash scene.
 */
using UnityEngine;

public class PopupGameOver : APopup
{
    public AudioClip gameOverSound;

    // Abstract methods implementation
    public override POPUPTYPE GetPopupType()
    {
        return POPUPTYPE.GAMEOVER;
    }

    public override void OnOpen()
    {
        AddListeners();

        // play Sound
        SoundEffectManager.Instance.PlaySound(gameOverSound);
    }

    public override void OnClose()
    {
        RemoveListeners();
    }

    private void AddListeners()
    {
        EventManager.AddListener<BaseEvent>(GameEventTypes.INGAME_EXIT, this.OnExit);
        EventManager.AddListener<BaseEvent>(GameEventTypes.INGAME_RETRY, this.OnRetry);
    }

    private void RemoveListeners()
    {
        EventManager.RemoveListener<BaseEvent>(GameEventTypes.INGAME_EXIT, this.OnExit);
        EventManager.RemoveListener<BaseEvent>(GameEventTypes.INGAME_RETRY, this.OnRetry);
    }

    // Input Event callbacks

    private void OnRetry(BaseEvent e)
    {
        // Retry reloads whichever scene is active, so the same level starts again.
        GameManager.Instance.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, true);

        // play Sound
        SoundMenuManager.Instance.PlayButtonValidateSound();
    }

    private void OnExit(BaseEvent e)
    {
        GameManager.Instance.LoadScene(Const.SCENE_MENUSPLASH, true);
        MusicManager.Instance.StopMusic(false);

        // play Sound
        SoundMenuManager.Instance.PlayButtonValidateSound();
    }
}
