/*
 * Countdown popup that shows 3, 2, 1 and then GO, and announces when it ends. OnOpen starts a
 * three second counter, and Update runs it down. When the counter goes negative, Update starts a
 * one second GO timer, then raises INGAME_LEVELSTART_321GO_FINISHED and closes the popup through
 * PopupManager. _UpdateText runs every frame to pick the sprite from the counter and restarts the
 * image animation whenever the shown number changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Popup321Go : APopup
{
    public AudioClip counterSound;

    // Link To UI Image
    public Image imageText;

    Animator imageAnimator;
    
    public Sprite spriteText3;
    public Sprite spriteText2;
    public Sprite spriteText1;
    public Sprite spriteTextGo;

    // Timers
    
    private float m_counterTimerCountdown = -1f;
    /// <summary>
    /// Its integer value is also the highest number shown.
    /// </summary>
    private float m_counterTimerDuration = 3f;
    /// <summary>
    /// This starts at -1 so the first value shown always triggers the animation.
    /// </summary>
    private float m_lastCounterInt = -1f;

    private float m_goTimerCountdown = -1f;
    private float m_goTimerDuration = 1f;

    private List<Sprite> m_spritesTextList = new List<Sprite>();

    public override POPUPTYPE GetPopupType()
    {
        return POPUPTYPE.LEVELSTART_321_GO;
    }

    public override void Awake()
    {
        base.Awake();
        imageAnimator = imageText.GetComponent<Animator>();

        m_spritesTextList.Add(spriteText3);
        m_spritesTextList.Add(spriteText2);
        m_spritesTextList.Add(spriteText1);
        m_spritesTextList.Add(spriteTextGo);
    }

    public override void Update()
    {
        base.Update();

        // Affichage du GO
        if (m_goTimerCountdown >= 0)
        {
            m_goTimerCountdown -= Time.deltaTime;

            if (m_goTimerCountdown < 0)
            {
                EventManager.Raise(new BaseEvent(GameEventTypes.INGAME_LEVELSTART_321GO_FINISHED));
                PopupManager.Instance.CloseCurrentPopup();
            }
        }
        // Affichage du 3, 2, 1...
        else if (m_counterTimerCountdown >= 0)
        {
            m_counterTimerCountdown -= Time.deltaTime;

            // GO
            if (m_counterTimerCountdown < 0)
            {
                // GO stays up for this long after the counter drops below zero.
                m_goTimerCountdown = m_goTimerDuration;
            }
        }

        _UpdateText();
    }

    // Call By Update

    private void _UpdateText()
    {
        // Timer actual countdown for Image
        int countDownInt = Mathf.CeilToInt(m_counterTimerCountdown);
        // CeilToInt keeps each digit up for a full second: 2.4 seconds left shows 3 and 0.4 shows
        // 1, while any negative value clamps to 0 and shows GO.
        countDownInt = Mathf.Clamp(countDownInt, 0, (int)m_counterTimerDuration);

        Sprite spriteSelected = null;

        switch (countDownInt)
        {
            case 0: spriteSelected = spriteTextGo; break;
            case 1: spriteSelected = spriteText1; break;
            case 2: spriteSelected = spriteText2; break;
            case 3: spriteSelected = spriteText3; break;
        }

        imageText.sprite = spriteSelected;
        if (spriteSelected != null)
        {
            // Fit image size to sprite

            float width = spriteSelected.rect.width;
            float height = spriteSelected.rect.height;
            // sizeDelta is set to the sprite's pixel rect so each digit keeps its own proportions.
            imageText.rectTransform.sizeDelta = new Vector2(width, height);
        }

        // Comparing with the last value fires TriggerRestart once per digit change rather than
        // every frame.
        if(countDownInt != m_lastCounterInt) 
        { 
            // Blink image
            imageAnimator.SetTrigger("TriggerRestart");

            m_lastCounterInt = countDownInt;
        }
    }

    public override void OnOpen()
    {
        // Calling _UpdateText here shows the 3 before the first Update runs.
        m_counterTimerCountdown = m_counterTimerDuration;
        _UpdateText();

        // play Tada
        SoundEffectManager.Instance.PlaySound(counterSound);
    }

    public override void OnClose()
    {
        // Setting both timers to -1 stops them, so a reopened popup starts fresh from OnOpen.
        m_counterTimerCountdown = -1;
        m_goTimerCountdown = -1;
    }
}
