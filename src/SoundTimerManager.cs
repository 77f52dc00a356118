/*
 * Loops one of two timer clips on the AudioSource of this object, reached through the static
 * Instance set in Awake. PlayFast and PlaySlow swap the clip and restart looping playback, but do
 * nothing when that clip is already assigned, so calling them every frame does not restart the
 * sound. Stop clears the clip, so the next Play call starts again from the beginning.
 */
using UnityEngine;

public class SoundTimerManager : MonoBehaviour
{

    //------------------------------------------------------------------------------------------
    // STATIC
    public static SoundTimerManager Instance = null;

    public AudioClip slowSound;
    public AudioClip fastSound;

    //------------------------------------------------------------------------------------------
    // MEMBERS
    private AudioSource audioSource;

    //------------------------------------------------------------------------------------------
    // METHODS
    private void Awake()
    {
        Instance = this;

        this.audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
    }

    public void PlayFast()
    {
        if (this.fastSound == this.audioSource.clip)
        {
            return;
        }

        this.audioSource.clip = this.fastSound;
        this.audioSource.loop = true;
        this.audioSource.Play();
    }

    public void PlaySlow()
    {
        if (this.slowSound == this.audioSource.clip)
        {
            return;
        }

        this.audioSource.clip = this.slowSound;
        this.audioSource.loop = true;
        this.audioSource.Play();
    }

    public void Stop()
    {
        this.audioSource.Stop();
        this.audioSource.clip = null;
    }
}
