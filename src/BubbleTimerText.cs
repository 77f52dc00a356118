/*
 * Shows a countdown label on a UI canvas over one microwave, chosen by player slot. Each frame
 * Update asks the world atlas for microwaves and takes the first for P1 or the second for P2. It
 * copies that microwave's remaining explosion time into the text, and hides the text and
 * background once no time remains. UpdateWorldPosition then maps worldPosition to canvas
 * coordinates, using the canvasRectTransform that Start sets.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BubbleTimerText : MonoBehaviour
{
	public enum PLAYER
	{
		UNDEFINED = -1,

		P1 = 0,
		P2
	}

	public PLAYER player = PLAYER.UNDEFINED;
	[HideInInspector] public Vector2 worldPosition = Vector2.zero;
	private Text textField;
	private RectTransform rectTransform;
	private RectTransform canvasRectTransform;
	private Image backgroundImage;

	void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		textField = GetComponentInChildren<Text>();
		backgroundImage = GetComponent <Image>();
	}

	void Start()
	{
		Canvas canvas = GetComponentInParent<Canvas>();
		canvasRectTransform = canvas.GetComponent<RectTransform>();

		// update position
		UpdateWorldPosition();
	}

	void Update()
	{
		Microwave microwave = null;

		List<IAtlasItem> microwaveList = new List<IAtlasItem>();
		WorldAtlas.Instance.GetByETYPE(ETYPE.MICROWAVE, ref microwaveList);

		switch( player )
		{
		case PLAYER.P1:
			// With fewer microwaves than the slot needs, microwave stays null and the label keeps
			// its last text.
			if (microwaveList.Count > 0)
			{
				microwave = microwaveList[0] as Microwave;
			}
			break;
		case PLAYER.P2:
			if (microwaveList.Count > 1)
			{
				microwave = microwaveList[1] as Microwave;
			}
			break;
		}

		if( null != microwave )
		{
			worldPosition = null!=microwave.anchorTimerText ? (Vector2)microwave.anchorTimerText.transform.position : (Vector2)microwave.transform.position;

			if (microwave.explosionCountdown > 0f)
			{
				// Rounding up shows a countdown of 0.2 as 01 rather than 00, and values under 10
				// get a leading zero, so 7 shows as 07.
				int seconds = Mathf.CeilToInt(microwave.explosionCountdown);
				string strSeconds = seconds.ToString();


				if (seconds < 10)
				{
					strSeconds = "0" + seconds;
				}

				// apply text value
				textField.text = strSeconds;

				textField.enabled = true;
				backgroundImage.enabled = true;
			}
			else
			{
				textField.text = string.Empty;

				textField.enabled = false;
				backgroundImage.enabled = false;
			}
		}

		// realign UI to pivot
		UpdateWorldPosition();
	}

	private void UpdateWorldPosition()
	{
		// Viewport coordinates run 0 to 1 across the camera rect; the next lines add the letterbox
		// offset, scale to pixels, then rescale screen pixels into canvas units.
		Vector3 pos = Camera.main.WorldToViewportPoint(worldPosition);

		// Article reference http://forum.unity3d.com/threads/world-position-to-the-canvas-ui-element.263232/#post-1728112
		pos.x = (((Screen.width - Camera.main.pixelWidth) / 2f) + (pos.x * Camera.main.pixelWidth)) * canvasRectTransform.rect.width / Screen.width;
		pos.y = (((Screen.height - Camera.main.pixelHeight) / 2f) + (pos.y * Camera.main.pixelHeight)) * canvasRectTransform.rect.height / Screen.height;

		transform.position = Vector3.zero;

		rectTransform.anchoredPosition = pos;
	}
}
