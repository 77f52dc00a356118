/*
 * Shows one player's life as child images named PV1, PV2 and so on, and blinks the images a hit
 * removes before hiding them. The first Update finds the microwave whose controller has this bar's
 * playerType and subscribes to its hit and die delegates. Each hit starts a blink over the lost
 * range and lowers life, and every Update advances the blink timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HUDLifeBar : MonoBehaviour 
{
    /// <summary>
    /// This must equal the controller playerType of the microwave this bar follows, since Init
    /// matches on it.
    /// </summary>
    public Const.PLAYER_TYPE playerType = Const.PLAYER_TYPE.UNDEFINED;

    // Imagelist of Life [1,2,3,4...]

    private List<Image> m_lifeBarImagesList = new List<Image>();

    /// <summary>
    /// This is set after the first Init whether or not a microwave was found, so the search runs
    /// only once.
    /// </summary>
    private bool m_isInitialized = false;
    private Microwave m_microwave = null;

    /// <summary>
    /// Life starts as the number of child images, so each image stands for one point of life.
    /// </summary>
    private int life;

    // Blink

    private bool m_isBlinking;
    /// <summary>
    /// Alpha toggles every 0.1 seconds during a 2 second blink, and a countdown of -1 means no
    /// blink has started.
    /// </summary>
    private float m_blinkInterval = 0.1f;
    private float m_blinkDuration = 2;
    private float m_blinkCountdown = -1;
    private List<Image> m_blinkLifeImagesList = new List<Image>();

    void Start() 
    {
	}

    void Awake()
    {
        m_lifeBarImagesList.AddRange(GetComponentsInChildren<Image>());
        life = m_lifeBarImagesList.Count;
    }

    // Init

    private void Init()
    {
        // Find Microwave MySelf

        List<IAtlasItem> microwaveList = new List<IAtlasItem>();
        WorldAtlas.Instance.GetByETYPE(ETYPE.MICROWAVE, ref microwaveList);
        // If several microwaves match, the last one in the list is kept.
        foreach (Microwave microwaveFromList in microwaveList)
        {
            if (microwaveFromList.controller.playerType == playerType)
            {
                m_microwave = microwaveFromList;
            }
        }

        // Microwave found, Listening for Hit and Dies
        if (null != m_microwave)
        {
            m_microwave.onHitDelegate += OnMicrowaveHit; // Listening Microwave Hit
            m_microwave.onDieDelegate += OnMicrowaveDie;  // Listening Microwave Die
        }

        // OK
        m_isInitialized = true;
    }

    private void OnMicrowaveHit(Alive entity, int damage, ETYPE source)
    {
        // Example: with life 5 and damage 2, images PV4 and PV5 blink, both ends included, and life
        // becomes 3.
        int imageFrom = life - damage + 1;
        int imageTo = life;
        Mathf.Clamp(imageFrom, 0, m_lifeBarImagesList.Count);
        Mathf.Clamp(imageTo, 0, m_lifeBarImagesList.Count);

        StartBlink(imageFrom, imageTo);

        // Life is lowered after the range is computed, because the range is based on the life
        // before the hit.
        life -= damage;
    }

    private void OnMicrowaveDie(Alive entity)
    {
        // Unsubscribing on death stops any further hits from changing life or starting a blink.
        m_microwave.onHitDelegate -= OnMicrowaveHit;
        m_microwave.onDieDelegate -= OnMicrowaveDie;
    }

    // Update
    void Update() 
    {
        // Detect Microwave
        if (!m_isInitialized)
        {
            // Init runs from Update on the first frame, and m_isInitialized keeps it from running
            // again.
            Init();
        }

        _UpdateBlink();
	}


    // Life method

    public void StartBlink( int startIndex, int endIndex)
    {
        // A new hit replaces any blink in progress; the images that blink was losing are hidden at
        // once.
        foreach (Image image in m_blinkLifeImagesList)
        {
            image.gameObject.SetActive(false);
        }
        m_blinkLifeImagesList = new List<Image>();

        // Indices with no matching PV image are skipped. With damage 0, startIndex exceeds
        // endIndex, the loop body never runs and no blink starts.
        for (int i = startIndex; i <= endIndex; i++)
        {
            Image image = GetImageForLife(i);
            if (null != image)
            {
                m_blinkLifeImagesList.Add(image);
            }

            m_isBlinking = true;
            m_blinkCountdown = m_blinkDuration;
        }
    }

    private void _UpdateBlink()
    {
        if (!m_isBlinking)
        {
            return;
        }

        m_blinkCountdown -= Time.deltaTime;
        
        // Blink terminé
        if (m_blinkCountdown <= 0f)
        {
            // When the blink ends, the lost images are deactivated rather than left transparent,
            // so the bar shows only the remaining life.
            foreach (Image image in m_blinkLifeImagesList)
            {
                image.gameObject.SetActive(false);
            }

            m_isBlinking = false;
            return;
        }

        // Blink loop
        int counter = Mathf.FloorToInt((m_blinkDuration - m_blinkCountdown) / m_blinkInterval);
        bool visible = (counter % 2 == 1);

        foreach (Image image in m_blinkLifeImagesList)
        {
            Color color = image.color;
            color.a = (visible ? 1f : 0f);
            image.color = color;
        }
    }

    // helpers

    public Image GetImageForLife(int life)
    {
        foreach (Image image in m_lifeBarImagesList)
        {
            // Matching is by exact GameObject name, so a life of 3 finds PV3; if nothing matches,
            // the method returns null.
            if (image.name.Equals("PV" + life))
            {
                return image;
            }
        }

        return null;
    }
}
