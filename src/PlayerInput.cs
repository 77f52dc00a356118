using UnityEngine;

/// <summary>
/// One local controller (keyboard or pad). Its GameInput player id is its index in
/// GameManager.localPlayerInputs when it is created; buttons and axes are read through GameInput
/// with that id.
/// </summary>
public class PlayerInput : MonoBehaviour
{
	/// <summary>
	/// Number given by the team choice; 0 means not playing.
	/// </summary>
	[System.NonSerialized]
	public int playerNumber = 0;
	[System.NonSerialized]
	public int lastPlayerNumber = 0;

	private int m_playerId = -1;
	private bool m_isKeyboard = false;

	void Awake()
	{
		m_playerId = GameManager.Instance.localPlayerInputs.Count;

		// The keyboard is this input's when this call is the one that took it.
		bool keyboardUsedBefore = GameInput.IsKeyboardUsed();
		GameInput.AddController(m_playerId);
		m_isKeyboard = !keyboardUsedBefore && GameInput.IsKeyboardUsed();
	}

	public bool IsKeyboard()
	{
		return m_isKeyboard;
	}

	public bool GetButtonDown(GameInput.BUTTON button)
	{
		return GameInput.GetButtonDown(button, m_playerId);
	}

	public Vector2 GetAxis()
	{
		return GameInput.GetAxis(m_playerId);
	}
}
