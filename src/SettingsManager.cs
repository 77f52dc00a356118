using UnityEngine;

/// <summary>
/// Choices made in the main menu (number of players, who drives each team and with which input),
/// kept across scene loads for the game.
/// </summary>
public class SettingsManager : MonoBehaviour
{
	public enum CONTROLTYPE
	{
		UNDEFINED = -1,

		HUMAN_1 = 0,
		HUMAN_2,
		AI_EASY,
		AI_MEDIUM,
		AI_HARD
	}

	public static SettingsManager Instance = null;

	public int nbPlayer = 1;

	public CONTROLTYPE redTeam = CONTROLTYPE.UNDEFINED;
	public CONTROLTYPE blueTeam = CONTROLTYPE.UNDEFINED;

	public PlayerInput inputP1;
	public PlayerInput inputP2;

	private void Awake()
	{
		Instance = this;
	}
}
