using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rebinds the keyboard player's buttons from the pause popup: each GameInput.BUTTON in turn shows
/// its name and takes the next key pressed, then the pause popup opens again.
/// </summary>
public class PopupChangeControls : APopup
{
	private Text m_text;
	private int m_playerId = -1;
	private int m_buttonIndex = -1;
	private System.Array m_buttons = System.Enum.GetValues(typeof(GameInput.BUTTON));
	private System.Array m_keys = System.Enum.GetValues(typeof(KeyCode));

	public override POPUPTYPE GetPopupType()
	{
		return POPUPTYPE.CHANGE_CONTROLS;
	}

	public override void Awake()
	{
		base.Awake();
		m_text = GetComponentInChildren<Text>();
	}

	public override void OnOpen()
	{
		// The keyboard player's GameInput id is its index among the local inputs.
		m_playerId = GameManager.Instance.localPlayerInputs.IndexOf(GameManager.Instance.GetKeyboardInput());
		m_buttonIndex = 0;
		m_text.text = m_buttons.GetValue(m_buttonIndex).ToString();
	}

	public override void OnClose()
	{
		m_buttonIndex = -1;
	}

	public override void Update()
	{
		base.Update();

		if (m_buttonIndex < 0)
		{
			return;
		}

		foreach (KeyCode key in m_keys)
		{
			if (key != KeyCode.None && Input.GetKeyDown(key))
			{
				GameInput.AssignButton((GameInput.BUTTON)m_buttons.GetValue(m_buttonIndex), m_playerId, key);
				m_buttonIndex++;

				if (m_buttonIndex < m_buttons.Length)
				{
					m_text.text = m_buttons.GetValue(m_buttonIndex).ToString();
				}
				else
				{
					PopupManager.Instance.OpenPopup(POPUPTYPE.PAUSE);
				}
				return;
			}
		}
	}
}
