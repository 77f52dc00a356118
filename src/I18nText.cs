/*
 * Sets a UI Text once at start according to the system language: French shows textFR, and any
 * other language shows textDefault.
 */
using UnityEngine;
using UnityEngine.UI;

public class I18nText : MonoBehaviour {
	[TextArea(3, 10)]
	public string textDefault;

	[TextArea(3, 10)]
	public string textFR;

	private Text m_text;

	void Awake() {
		m_text = GetComponent<Text>();
	}

	// Use this for initialization
	void Start () {
		UpdateText();
	}
		
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Runs only from Start, so a later change of language is not picked up.
	/// </summary>
	void UpdateText() {
		switch (Application.systemLanguage) {
			case SystemLanguage.French:
				m_text.text = textFR;
				break;
			default:
				m_text.text = textDefault;
				break;
		}
	}
}
