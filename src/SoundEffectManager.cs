/*
 * Plays one-shot sound effects over a fixed pool of AudioSource channels created in Awake from a
 * prefab. PlaySound only queues a PENDING item and returns its id. Each Update walks the queue in
 * order, starting pending items on the first idle channel and dropping playing items whose channel
 * has stopped, vanished or moved to another clip. Items stay pending until a channel frees up.
 * StopSound and StopAll act on the same list, so an id stays usable only until its item is
 * dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundEffectManager : MonoBehaviour
{
    // Use to get an unique id for each sound item
    public static int soundItemIncr = 0;

    [System.Serializable]
    private class SoundEffectItem
    {
        public enum STATUS { PENDING, PLAYING }

        public int id;
        public AudioClip clip;
        public AudioSource channel;
        public STATUS status;
    }

    public static SoundEffectManager Instance;
    public AudioSource sourceChannelPrefab;

    public int nbChannels = 10;
    /// <summary>
    /// The queue of requested sounds, both pending and playing, kept in request order.
    /// </summary>
    private List<SoundEffectItem> m_soundItemsList = new List<SoundEffectItem>();
    private List<AudioSource> m_channelSourcesList = new List<AudioSource>();

    /// <summary>
    /// Unity methods
    /// </summary>
    private void Awake()
    {
        SoundEffectManager.Instance = this;

        // sourceChannelPrefab must be assigned before this runs; every channel is parented under
        // this object.
        for (int i = 0; i < this.nbChannels; ++i)
        {
            AudioSource channelSource = Instantiate(this.sourceChannelPrefab);
            channelSource.gameObject.name = "Channel" + i;
            channelSource.transform.parent = this.transform;

            this.m_channelSourcesList.Add(channelSource);
        }
    }

    private void Update()
    {
        this._UpdateSoundItemsList();
    }

    public int PlaySound(AudioClip audioClip)
    {
        if (null != audioClip)
        {
            SoundEffectItem soundItem = new SoundEffectItem();
            soundItem.id = soundItemIncr;
            soundItem.clip = audioClip;

            this.m_soundItemsList.Add(soundItem);

            soundItemIncr++;

            return soundItem.id;
        }

        // -1 marks a null clip: nothing is queued, and StopSound ignores negative ids.
        return -1;
    }

    public void StopSound(int soundId)
    {
        if (soundId < 0)
        {
            return;
        }
        // The id is looked up in the queue; a sound that Update has already dropped is silently
        // ignored.
        SoundEffectItem soundInChannel = this._GetSoundItem(soundId);
        if (soundInChannel == null)
        {
            return;
        }

        this._StopSound(soundInChannel);
    }

    /// <summary>
    /// Only the first queued item with this clip is stopped; if it is still pending, it is just
    /// removed and never plays.
    /// </summary>
    public void StopSound(AudioClip clip)
    {
        SoundEffectItem soundInChannel = this._GetSoundItem(clip);
        if (soundInChannel == null)
        {
            return;
        }
        this._StopSound(soundInChannel);
    }

    /// <summary>
    /// Clears every pooled channel and the queue, so pending sounds are discarded too.
    /// </summary>
    public void StopAll()
    {
        foreach (AudioSource sourceChannel in this.m_channelSourcesList)
        {
            sourceChannel.Stop();
            sourceChannel.clip = null;
        }
        this.m_soundItemsList.Clear();
    }

    private void _UpdateSoundItemsList()
    {
        if (this.m_soundItemsList.Count == 0)
        {
            return;
        }

        // Items are removed after the loop, because changing a List inside its own foreach throws
        // InvalidOperationException.
        List<SoundEffectItem> toRemoveList = new List<SoundEffectItem>();

        foreach (SoundEffectItem soundItem in this.m_soundItemsList)
        {
            switch (soundItem.status)
            {
                case SoundEffectItem.STATUS.PENDING:
                    // If every channel is busy, the item stays PENDING and is retried next frame;
                    // earlier items in the list get channels first.
                    AudioSource availableChannel = this._GetAvailableChannel();
                    if (null != availableChannel)
                    {
                        soundItem.channel = availableChannel;
                        soundItem.status = SoundEffectItem.STATUS.PLAYING;

                        availableChannel.clip = soundItem.clip;
                        availableChannel.Play();
                    }
                    break;

                case SoundEffectItem.STATUS.PLAYING:
                    // END OF PLAYING
                    if (null == soundItem.channel)
                    {
                        toRemoveList.Add(soundItem);
                    }
                    else if (!soundItem.channel.isPlaying)
                    {
                        toRemoveList.Add(soundItem);
                    }
                    // SWITCH CLIP
                    else if (soundItem.channel.clip != soundItem.clip)
                    {
                        // The channel now plays another item's clip, for example one that was
                        // pending earlier in the list and took it over, so this sound has ended.
                        toRemoveList.Add(soundItem);
                    }
                    break;
            }

        }

        // Remove played
        foreach (SoundEffectItem item in toRemoveList)
        {
            this.m_soundItemsList.Remove(item);
        }
    }

    private void _StopSound(SoundEffectItem item)
    {
        // The channel is stopped only while it still plays this item's clip, so a channel reused
        // by another sound is left alone.
        if (null != item.channel && item.channel.isPlaying && item.channel.clip == item.clip)
        {
            item.channel.Stop();
            item.clip = null;
        }
        this.m_soundItemsList.Remove(item);
    }

    private SoundEffectItem _GetSoundItem(int id)
    {
        foreach (SoundEffectItem item in this.m_soundItemsList)
        {
            if (item.id == id)
            {
                return item;
            }
        }
        return null;
    }

    private SoundEffectItem _GetSoundItem(AudioClip clip)
    {
        foreach (SoundEffectItem item in this.m_soundItemsList)
        {
            if (item.clip == clip)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first channel that is not playing, in creation order, or null when all are busy.
    /// </summary>
    private AudioSource _GetAvailableChannel()
    {
        foreach (AudioSource channel in this.m_channelSourcesList)
        {
            if (!channel.isPlaying)
            {
                return channel;
            }
        }

        return null;
    }

}
