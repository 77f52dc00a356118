/*
 * Single-source background music with volume fades, reached through the static Instance set in
 * Awake. PlayMusic starts a looping clip at fadeOutMinVolume, and Update raises it to the volume
 * the source had in Awake. StopMusic either cuts at once or has Update lower the volume to zero
 * and then stop and clear the clip. Both fades run on fadeCountdown.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{

    //------------------------------------------------------------------------------------------
    // STATIC
    public static MusicManager Instance = null;


    //------------------------------------------------------------------------------------------
    // ENUM
    public enum FADESTATE { NONE, IN, OUT }

    //------------------------------------------------------------------------------------------
    // MEMBERS
    private AudioSource musicSource;

    public float fadeDuration = 1.0f;
    private float fadeCountdown = -1.0f;

    /// <summary>
    /// The volume the AudioSource had at Awake; both fades use it as their full level.
    /// </summary>
    private float maxVolume;
    private float fadeOutMinVolume = 0.2f;
    private FADESTATE fadeState = FADESTATE.NONE;

    //------------------------------------------------------------------------------------------
    // METHODS
    private void Awake()
    {
        Instance = this;
        musicSource = GetComponent<AudioSource>();
        this.maxVolume = musicSource.volume;
    }

    private void Update()
    {
        if (this.fadeState != FADESTATE.NONE)
        {
            this.fadeCountdown -= Time.deltaTime;

            // END OF COUNTDOWN
            if (fadeCountdown <= 0)
            {
                // AFTER FADE OUT
                if (this.fadeState == FADESTATE.IN)
                {
                    // At the end of FADESTATE.IN the source is silenced, stopped and cleared.
                    this.musicSource.volume = 0f;
                    this.musicSource.Stop();
                    this.musicSource.clip = null;
                }
                // AFTER FADE IN
                else if (this.fadeState == FADESTATE.OUT)
                {
                    // At the end of FADESTATE.OUT the volume snaps to maxVolume.
                    this.musicSource.volume = maxVolume;
                }
                this.fadeState = FADESTATE.NONE;
            }
            // COUNTDOWN IN PROGRESS 
            else
            {
                // The ratio runs from 1 down to 0 as the fade progresses.
                float ratio = fadeCountdown / fadeDuration;
                if (this.fadeState == FADESTATE.IN)
                {
                    // Volume equals ratio × maxVolume; with maxVolume 1 and half the fade left, it
                    // is 0.5.
                    this.musicSource.volume = (ratio) * maxVolume;
                }
                else if (this.fadeState == FADESTATE.OUT)
                {
                    // Volume rises from fadeOutMinVolume to maxVolume: with max 1, min 0.2 and
                    // ratio 0.25, it is 1 − 0.25 × 0.8 = 0.8.
                    this.musicSource.volume = maxVolume - ratio * (maxVolume - this.fadeOutMinVolume);
                }
            }
        }
    }

    public void PlayMusic(AudioClip audioClip)
    {
        // Asking for the clip already set does nothing, so an ongoing fade is not restarted, unless
        // that clip is fading out to stop.
        if (audioClip != musicSource.clip || this.fadeState == FADESTATE.IN)
        {
            // First stop
            this.StopMusic();

            // Play 
            this.musicSource.clip = audioClip;
            this.musicSource.loop = true;
            this.musicSource.volume = this.fadeOutMinVolume;
            this.musicSource.Play();

            // Fade
            fadeCountdown = fadeDuration;
            fadeState = FADESTATE.OUT;
        }
    }

    public void StopMusic(bool withoutFade = false)
    {
        if (withoutFade)
        {
            this.musicSource.volume = 0f;
            this.musicSource.Stop();
            this.musicSource.clip = null;
        }
        else
        {
            // The fade-down always starts from maxVolume, whatever the current volume is.
            this.musicSource.volume = this.maxVolume;
            fadeCountdown = fadeDuration;
            fadeState = FADESTATE.IN;
        }
    }
}
