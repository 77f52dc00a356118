/*
 * Each frame, keeps a menu button's child visuals in step with its selected and enabled flags.
 * Trigger raises an InputEvent of the configured type only while the button is enabled and the
 * type is not NONE. A mouse click goes through Trigger only when the button is already selected,
 * and it passes the keyboard input from GameManager.
 */
using UnityEngine;

public class ButtonMenu : ButtonBase 
{
    public GameEventTypes eventType = GameEventTypes.NONE;
    public bool selected = false;
	public bool enabled = true;

    protected override void Start()
    {
        base.Start();
        UpdateCursor();
		UpdateState ();
    }

    void OnEnable()
    {
        UpdateCursor();
		UpdateState ();
    }

    override protected void Update()
    { 
        base.Update();
        UpdateCursor();
		UpdateState ();
    }

    private void UpdateCursor()
    {
        transform.Find("cursor").gameObject.SetActive(selected && enabled);
    }

	/// <summary>
	/// Hides every child under "states", then shows exactly one of them: disabled wins over
	/// selected, and selected wins over idle.
	/// </summary>
	private void UpdateState()
	{
		foreach (Transform child in transform.Find ("states"))
		{
			child.gameObject.SetActive(false);
		}

		if (enabled)
		{
			if (selected)
			{	
				transform.Find ("states/selected").gameObject.SetActive (true);
			}
			else
			{
				transform.Find ("states/idle").gameObject.SetActive (true);
			}
		}
		else
		{
			transform.Find ("states/disabled").gameObject.SetActive (true);
		}
	}

	public void Trigger(PlayerInput input)
	{
		if (enabled && eventType != GameEventTypes.NONE)
		{
			EventManager.Raise(new InputEvent(eventType, input));
		}
	}

    override protected void OnMouseClick()
    {
		if (selected)
		{
			PlayerInput keyboardInput = GameManager.Instance.GetKeyboardInput ();
			if (keyboardInput != null)
			{
				Trigger(keyboardInput);
			}
		}
    }
}
