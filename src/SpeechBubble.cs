/*
 * Draws a text bubble tied to a world position on a canvas and removes it after a time to live.
 * SpeechManager sets text, worldPosition and localScale after instantiating it; Start and each
 * Update apply them. While the game is neither paused nor over, each frame repositions the bubble
 * and counts ttl down. When ttl reaches zero, SpeechManager destroys the bubble and drops it from
 * its list.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeechBubble : MonoBehaviour
{
	public string text;

	/// <summary>
	/// Seconds left before the bubble removes itself; ResetTtl restores the same 3 seconds.
	/// </summary>
	public float ttl = 3.0f;
	public Vector3 localScale = Vector3.one;
	[HideInInspector] public Vector2 worldPosition = Vector2.zero;
	private Text textField;
	private RectTransform rectTransform;
	private RectTransform canvasRectTransform;

	public void ResetTtl()
	{
		ttl = 3.0f;
	}

	void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		textField = GetComponentInChildren<Text>();
	}

	void Start()
	{
		Canvas canvas = GetComponentInParent<Canvas>();
		canvasRectTransform = canvas.GetComponent<RectTransform>();

		// apply scale
		rectTransform.localScale = localScale;

		// apply text value
		textField.text = text;

		// update position
		UpdateWorldPosition();
	}

	void Update()
	{
		// While paused or game over, the bubble neither moves nor counts down, so its lifetime is
		// frozen.
		if (GameManager.Instance.isGameOverActive == true) 
		{
			return;
		}

		if (GameManager.Instance.isPauseActive == true) 
		{
			return;
		}

		UpdateWorldPosition();

		// apply scale
		rectTransform.localScale = localScale;

		// apply text value
		textField.text = text;

		// A ttl already at or below zero is never counted again, so such a bubble stays until the
		// manager destroys it.
		if (ttl > 0f) 
		{
			ttl -= Time.deltaTime;
			if (ttl <= 0f) 
			{
				SpeechManager.Instance.DestroySpeechBubble(this);
			}
		}
	}

	private void UpdateWorldPosition()
	{
		// Same world-to-canvas mapping as the timer label: the letterbox offset plus the viewport
		// fraction in pixels, rescaled to canvas units.
		Vector3 pos = Camera.main.WorldToViewportPoint(worldPosition);

		// Article reference http://forum.unity3d.com/threads/world-position-to-the-canvas-ui-element.263232/#post-1728112
		pos.x = (((Screen.width - Camera.main.pixelWidth) / 2f) + (pos.x * Camera.main.pixelWidth)) * canvasRectTransform.rect.width / Screen.width;
		pos.y = (((Screen.height - Camera.main.pixelHeight) / 2f) + (pos.y * Camera.main.pixelHeight)) * canvasRectTransform.rect.height / Screen.height;

		transform.position = Vector3.zero;

		rectTransform.anchoredPosition = pos;
	}
}
