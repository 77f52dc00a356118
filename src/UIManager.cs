/*
 * Finds the HUD, popup and speech managers among its children on Awake. Every frame it keeps them
 * active only while the current scene is an in-game scene, and turns them off elsewhere.
 */
using UnityEngine;

public class UIManager : MonoBehaviour 
{
	private HUDManager hudManager;
	private PopupManager popupManager;
	private SpeechManager speechManager;

	private void Awake()
	{
		hudManager = GetComponentInChildren<HUDManager> ();
		popupManager = GetComponentInChildren<PopupManager> ();
		speechManager = GetComponentInChildren<SpeechManager> ();
	}

	void Start()
	{
	}

	void Update()
	{
		bool isInIngame = ( GameManager.Instance.IsCurrentSceneIsInGameScene () );
		hudManager.gameObject.SetActive( isInIngame );
		popupManager.gameObject.SetActive( isInIngame );
		speechManager.gameObject.SetActive (isInIngame);
	}
}
