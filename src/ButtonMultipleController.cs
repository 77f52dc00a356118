/*
 * Shows one cursor for each player input added by callers, plus an idle or a selected state that
 * depends only on selectedInput. Update rebuilds both visuals from that list every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonMultipleController : ButtonBase 
{
	public PlayerInput selectedInput = null;
	List<PlayerInput> m_inputsCursors = new List<PlayerInput> ();

	public bool IsCursorContainsInput(PlayerInput input)
	{
		return m_inputsCursors.IndexOf (input) > -1;
	}

	/// <summary>
	/// Duplicates are ignored, so each input is listed at most once.
	/// </summary>
	public void AddCursorInput(PlayerInput input)
	{
		if (m_inputsCursors.IndexOf (input) > -1)
		{
			//Already in
			return;
		}
		m_inputsCursors.Add (input);
	}

	public void RemoveCursorInput(PlayerInput input)
	{
		if (m_inputsCursors.IndexOf (input) == -1)
		{
			//Not exist
			return;
		}

		m_inputsCursors.Remove (input);
	}

    override protected void Start()
    {
        base.Start();
        UpdateCursors();
		UpdateState ();
    }

    override protected void Update()
    {
        base.Update();
        UpdateCursors();
		UpdateState ();
    }

	private void UpdateState()
	{
		foreach (Transform child in transform.Find ("states"))
		{
			child.gameObject.SetActive(false);
		}

		if (selectedInput == null)
		{	
			transform.Find ("states/idle").gameObject.SetActive (true);
		}
		else
		{
			transform.Find ("states/selected").gameObject.SetActive (true);
		}
	}

    /// <summary>
    /// Each input turns on the child under "cursors" named "cursor" plus its player number, so
    /// player 2 lights cursors/cursor2.
    /// </summary>
    private void UpdateCursors()
    {
		foreach (Transform cursorTransform in transform.Find ("cursors"))
		{
			cursorTransform.gameObject.SetActive(false);
		}

		foreach (PlayerInput input in m_inputsCursors)
		{
			transform.Find("cursors/cursor" + input.playerNumber).gameObject.SetActive(true);
		}
    }

	public override void Reset ()
	{
		// The list is cleared and redrawn straight away instead of waiting for the next Update.
		base.Reset ();

		m_inputsCursors.Clear();

		UpdateCursors ();
		UpdateState ();
	}
}
