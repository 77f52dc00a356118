/*
 * Creates speech bubbles from a small or big prefab under this object's child canvas and keeps
 * them in a list, so they can be destroyed one at a time or all at once. A bubble whose ttl runs
 * out calls DestroySpeechBubble, which removes it from the list before destroying its object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SpeechManager : MonoBehaviour
{
	public enum BUBBLESIZE
	{
		SMALL = 0,
		BIG
	}

	public static SpeechManager Instance;
	public SpeechBubble SpeechBubbleSmallPrefab;
	public SpeechBubble SpeechBubbleBigPrefab;

	private Canvas canvas;

	List<SpeechBubble> speechBubblesList = new List<SpeechBubble>();

	public SpeechBubble CreateSpeechBubble(string text, BUBBLESIZE size, Vector2 position)
	{
		SpeechBubble speechBubblePrefab = GetSpeechBubblePrefab( size );

		SpeechBubble speechBubble = Instantiate(speechBubblePrefab);
		speechBubble.text = text;
		// SetParent keeps the world transform, which can change localScale under a scaled canvas.
		// The prefab scale copied below lets the bubble restore it in Start and Update.
		speechBubble.transform.SetParent(canvas.transform);
		speechBubble.worldPosition = position;
		speechBubble.localScale = speechBubblePrefab.GetComponent<RectTransform>().localScale;
		speechBubblesList.Add(speechBubble);
		return speechBubble;
	}

	public void DestroyAllSpeechBubbles()
	{
		foreach( SpeechBubble bubble in speechBubblesList )
		{
			// Bubbles destroyed elsewhere compare equal to null under Unity's object equality and
			// are skipped.
			if( null != bubble )
			{
				Destroy(bubble.gameObject);
			}
		}

		speechBubblesList.Clear ();
	}

	public void DestroySpeechBubble(SpeechBubble bubble)
	{
		speechBubblesList.Remove(bubble);
		Destroy(bubble.gameObject);
	}

	private SpeechBubble GetSpeechBubblePrefab( BUBBLESIZE size )
	{
		switch( size )
		{
		// Sizes other than SMALL and BIG yield null.
		case BUBBLESIZE.SMALL:		return SpeechBubbleSmallPrefab;
		case BUBBLESIZE.BIG:		return SpeechBubbleBigPrefab;
		default:					return null;
		}
	}

	void Awake()
	{
		Instance = this;
		canvas = GetComponentInChildren<Canvas>();
	}

	void Start()
	{
	}

	void Update()
	{
	}
}
