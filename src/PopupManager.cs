/*
 * Registers the popups found under this object, keyed by type, and keeps at most one open. Awake
 * collects each child popup, including inactive ones, and leaves only the default one active.
 * Start then opens that default. OpenPopup closes the current popup before it activates, opens and
 * updates the next, so the old popup's OnClose runs before the new popup's OnOpen.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; each PopupManager that wakes overwrites it.
	/// </summary>
	public static PopupManager Instance = null;
	private APopup m_currentPopup;

	private Camera m_camera = null;

	public POPUPTYPE defaultPopup = POPUPTYPE.UNDEFINED;

	private Dictionary<POPUPTYPE, APopup> m_popupDictionnary = new Dictionary<POPUPTYPE, APopup>();

	private void Awake()
	{
		Instance = this;
		m_camera = GetComponentInChildren<Camera> ();

		// popups find
		APopup[] popups = GetComponentsInChildren<APopup>(true);
		foreach (APopup p in popups) 
		{
			// Popups of type UNDEFINED are logged and left out of the lookup, so OpenPopup can
			// never reach them.
			if (p.GetPopupType () == POPUPTYPE.UNDEFINED) 
			{
				Debug.LogWarning ("Unable to add undefined type popup with name " + p.gameObject.name);
				continue;
			}

			// The indexer assignment lets a later popup with a duplicate type replace the earlier
			// one instead of throwing.
			m_popupDictionnary[p.GetPopupType()] = p;
			p.gameObject.SetActive (p.GetPopupType () == defaultPopup);
		}
	}

	void Start()
	{
		if (defaultPopup != POPUPTYPE.UNDEFINED) {
			OpenPopup (defaultPopup);
		}
	}

	void Update()
	{
		if (null != m_camera && null != Camera.current) {
			// Only the position is copied; the popup camera's rotation is left as it is.
			m_camera.transform.position = Camera.current.transform.position;
		}
	}

	public void OpenPopup( POPUPTYPE ptype )
	{
		if( !m_popupDictionnary.ContainsKey(ptype) )
		{
			Debug.LogError("Unable to open popup with type " + ptype + ". Popup does not exist");
			return;
		}

		CloseCurrentPopup();

		m_currentPopup = m_popupDictionnary [ptype];
		if( m_currentPopup != null ) 
		{
			m_currentPopup.gameObject.SetActive( true );
			m_currentPopup.OnOpen();
			// Calling Update right away refreshes the popup in the frame it opens.
			m_currentPopup.Update();
		}
	}

	public void CloseCurrentPopup()
	{
		if (null == m_currentPopup) {
			return;
		}

		m_currentPopup.OnClose ();
		m_currentPopup.gameObject.SetActive( false );
		m_currentPopup = null;
	}
}
