using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen black image between scenes. FadeIn takes the screen to black and FadeOut clears it,
/// each over fadeDuration, raising the START and END events of its direction.
/// </summary>
public class FadeManager : MonoBehaviour
{
	public enum FADESTATE
	{
		UNDEFINED = -1,

		NONE = 0,
		IN,
		OUT
	}

	public static FadeManager instance = null;

	public float fadeDuration = 0.5f;

	private Image m_image;
	private FADESTATE m_fadeState = FADESTATE.NONE;
	private float m_fadeCountdown = -1f;

	void Awake()
	{
		instance = this;
		m_image = GetComponentInChildren<Image>();
	}

	public void FadeIn()
	{
		EventManager.Raise(new BaseEvent(GameEventTypes.FADEIN_START));
		m_fadeState = FADESTATE.IN;
		m_fadeCountdown = fadeDuration;
	}

	public void FadeOut()
	{
		EventManager.Raise(new BaseEvent(GameEventTypes.FADEOUT_START));
		m_fadeState = FADESTATE.OUT;
		m_fadeCountdown = fadeDuration;
	}

	/// <summary>
	/// Black at once, with no event.
	/// </summary>
	public void SetFaddedIn()
	{
		m_fadeState = FADESTATE.NONE;
		SetAlpha(1f);
	}

	void Update()
	{
		if (m_fadeState == FADESTATE.NONE)
		{
			return;
		}

		m_fadeCountdown -= Time.deltaTime;

		// ratio runs from 1 down to 0, so IN goes to black and OUT goes clear.
		float ratio = Mathf.Max(m_fadeCountdown, 0f) / fadeDuration;
		SetAlpha(m_fadeState == FADESTATE.IN ? 1f - ratio : ratio);

		if (m_fadeCountdown <= 0f)
		{
			GameEventTypes endEvent = (m_fadeState == FADESTATE.IN) ? GameEventTypes.FADEIN_END : GameEventTypes.FADEOUT_END;
			m_fadeState = FADESTATE.NONE;
			EventManager.Raise(new BaseEvent(endEvent));
		}
	}

	private void SetAlpha(float alpha)
	{
		Color color = m_image.color;
		color.a = alpha;
		m_image.color = color;
	}
}
