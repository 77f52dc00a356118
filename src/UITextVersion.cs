/*
 * Shows the version from GameManager in this object's Text, set once at Start; nothing happens
 * without a Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextVersion : MonoBehaviour
{
	private Text textField;

	void Awake()
	{
		textField = GetComponent<Text> ();
	}

	void Start()
	{
		_UpdateText ();
	}

	void Update()
	{
	}

	private void _UpdateText()
	{
		if (null == textField) 
		{
			return;
		}

		textField.text = GameManager.Instance.GameVersion;
	}
}
