/*
 * UI sound hooks that queue menu clips on SoundEffectManager.Instance, reached through the static
 * Instance set in Awake. The ids returned by PlaySound are discarded, so these sounds can only be
 * stopped by clip or through StopAll.
 */
using UnityEngine;

public class SoundMenuManager : MonoBehaviour
{
    public static SoundMenuManager Instance = null;

    public AudioClip buttonSelectSound;
    public AudioClip buttonValidateSound;

    // MENU
    public void PlayButtonSelectSound()
    {
        SoundEffectManager.Instance.PlaySound(this.buttonSelectSound);
    }

    public void PlayButtonCancelSound()
    {
        SoundEffectManager.Instance.PlaySound(this.buttonSelectSound);
    }

    public void PlayButtonValidateSound()
    {
        SoundEffectManager.Instance.PlaySound(this.buttonValidateSound);
    }


    //------------------------------------------------------------------------------------------
    // METHODS
    private void Awake()
    {
        Instance = this;
    }
}
